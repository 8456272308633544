/*
 * Lets a player pick a defensive structure type, pay for it, then create, drag and drop it with
 * touch input, while keeping the ordered list of placed structures that engineers take work from.
 * There is one instance per team, stored in the static team1 and team2 fields by tag in Awake;
 * only the Team1-tagged one gets the canvas, the prices and the click layer mask, and Update stays
 * off until something enables the component. A touch that begins at world y ≤ 3 either grabs an
 * existing movable structure through Raycast or pays for and spawns the selected type, which then
 * follows the finger through Replace and is dropped through Place when the touch ends. The price
 * shown in MoneyAndWoodUI is pushed only when it changes. Each list entry is told its slot through
 * SetNewIndex, and every removal, sort or addition keeps those indices matching the list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Building;
using Mirror;
using UnityEngine;

public class BuildingManager : MonoBehaviour
{
    /// <summary>
    /// The menu choice. Null means nothing is selected; it has no Instantiate case and both of its
    /// prices are 0.
    /// </summary>
    public enum BuildObjects {
        GabionWall,
        Spikes,
        Trap,
        SandBags,
        Garbage,
        Null,
        UnmineField
    }
    
    //////////Current objectInHand properties \\\\\\\\\\\\ 
    [SerializeField] private BuildObjects currentBuildObject = BuildObjects.Null;

    #region properties of objects
    /// <summary>
    /// Counts used both to size the spawned group and to multiply the unit price, e.g. GabionsCount
    /// 5 with gabionM 10 costs 50 money.
    /// </summary>
    [SerializeField] private int GabionsCount = 5;
    
    [SerializeField] private int SpikesCount = 3;
    /// <summary>
    /// Spikes are priced as SpikesCount × SpikesInSpikes units, so the defaults cost 12 × spikeM.
    /// </summary>
    [SerializeField] private int SpikesInSpikes = 4;
    
    [SerializeField] private int SandbagsCount = 3;

    [SerializeField] private int GarbageCount = 6;
    #endregion

    /// <summary>
    /// Each entry's SetNewIndex value must equal its position here, because RemoveObject and the
    /// spawn calls rely on that match.
    /// </summary>
    [Space(10)] public List<IBuildable> objectsToBuild = new List<IBuildable>();
    
    #region Statict references
    [HideInInspector] public static BuildingManager team1;
    [HideInInspector] public static BuildingManager team2;
    #endregion

    [Space]
    [SerializeField] private int moneyPrice;
    [SerializeField] private int woodPrice;
    private BuildingPriceList prices;
    /// <summary>
    /// Set by ReturnPrice so the next Update pushes the price again even if it has not changed. It
    /// is cleared at the end of every Update.
    /// </summary>
    private bool lastFrameReturnedMoney;
    /// <summary>
    /// The structure currently held by the finger. While this is set, touches drag and place it
    /// instead of spawning new ones.
    /// </summary>
    [SerializeField] private IBuildable currentActiveBuildObject;
    private CanvasManager canvas;
    private Vector3 mousePos;
    /// <summary>
    /// True on frames where a structure is being held.
    /// </summary>
    public bool HasInterface;
    private int layerId;

    #region Unityfunctions
    private void Awake()
    {
        // Only the Team1 instance waits a frame for the canvas and builds the click mask. The
        // Team2 instance leaves canvas, prices and layerId unset.
        if (CompareTag("Team1"))
        {
            BuildingManager.team1 = this;
            StartCoroutine(WaitForCanvas());
            layerId =
                LayerMask.GetMask("BuildClickZone");
        }
        else
        {
            BuildingManager.team2 = this;
        }

        // Awake replaces the list, so any entries serialized in the scene are dropped.
        objectsToBuild = new List<IBuildable>();
        // Starts disabled, so Update does not run until another component sets enabled back to
        // true.
        enabled = false;
    }
    
    private void Update()
    {
        #region Bottom part
        //handle first touch
        if (Input.touchCount != 0 && Input.GetTouch(0).phase == TouchPhase.Began)
        {
            mousePos = MoveCamera.MainCamera.ScreenToWorldPoint(InputPcMobile.ScreenClickPosition);
            //if we are in bottom part
            if (mousePos.y <= 3)
            {
                // Raycast returns true only when it picked up an existing movable structure. In
                // that case nothing new is bought.
                if (Raycast() == false) //if we haven't selected building to move or to activate click zone
                { //we want to start instantiating building
                    // PayPrice deducts money and wood before the object exists, and the new object
                    // becomes active at once, so the Moved/Ended branches on the following frames
                    // drag and place it.
                    if(PayPrice())//if we can pay for this, we instantiate this
                    {
                        switch (currentBuildObject) //we create current building that user have chosen
                        {
                            case BuildObjects.GabionWall:
                                InstantiateGabionWall();
                                break;
                            case BuildObjects.Spikes:
                                InstantiateSpikes();
                                break;
                            case BuildObjects.Trap:
                                InstantiateTrap();
                                break;
                            case BuildObjects.SandBags:
                                InstantiateSandbags();
                                break;
                            case BuildObjects.Garbage:
                                InstantiateGarbage();
                                break;
                            case BuildObjects.UnmineField:
                                InstantiateUnmineField();
                                break;
                        }
                    }
                    else{ CanvasManager.instance.ShowNotEnoughRecources(); } //we don't instantiate because not enough money
                }
            }
            //if we cilcked in the sky for replacing
            else if (mousePos.y > 3)
            {//if we had opened canvas to create a new build resource, we close it
                // Touching above y = 3 while holding something clears both the menu choice and the
                // held object through SetCurrentObject(-1).
                if (currentActiveBuildObject != null)
                {
                    //we set build to null because we want to select next build recource to move
                    SetCurrentObject(-1);
                }
            }
        }
        //handle second and thirs touch
        else if ((Input.touchCount != 0 && Input.GetTouch(0).phase == TouchPhase.Moved) ||
                 (Input.touchCount != 0 && Input.GetTouch(0).phase == TouchPhase.Stationary))
        {
            mousePos = MoveCamera.MainCamera.ScreenToWorldPoint(InputPcMobile.ScreenClickPosition);
            if (currentActiveBuildObject != null)
            {
                // The held object follows the finger on every Moved or Stationary frame.
                currentActiveBuildObject.Replace(mousePos);
            }
        }
        //handle third touch
        else if (Input.touchCount != 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            mousePos = MoveCamera.MainCamera.ScreenToWorldPoint(InputPcMobile.ScreenClickPosition);
            if (currentActiveBuildObject != null)
            {
                // Once placed, the object stays in objectsToBuild for the engineers but is no
                // longer held.
                currentActiveBuildObject.Place(mousePos);
                //after we placed this object we make it null, because we don't need it anymore
                currentActiveBuildObject = null;
                // The click zone is hidden only when no build type is still selected.
                if (currentBuildObject == BuildObjects.Null)
                {
                    canvas.HideClickZone();
                }
            }
        }
        #endregion
        
        #region Interface
        if (currentActiveBuildObject != null)//we move already created build
        {
            HasInterface = true;
            // While a held object is in the sky, its own price is shown negated, e.g.
            // CurrentMoneyPrice 40 is sent as -40. The field still keeps the positive 40 for the
            // change check.
            if (currentActiveBuildObject.InTheSky)
            {
                //changing price interface, if every frame recalling the GetMoney() we get lags
                if (moneyPrice != currentActiveBuildObject.CurrentMoneyPrice || woodPrice != currentActiveBuildObject.CurrentWoodPrice)
                {
                    moneyPrice = currentActiveBuildObject.CurrentMoneyPrice;
                    woodPrice = currentActiveBuildObject.CurrentWoodPrice;
                    MoneyAndWoodUI.Instance.SetCurrentPrice(-moneyPrice,-woodPrice);
                }
            }
            else //changing to 0/0
            {
                if (moneyPrice != 0 || woodPrice != 0)
                {
                    moneyPrice = 0;
                    woodPrice = 0;
                    MoneyAndWoodUI.Instance.SetCurrentPrice(moneyPrice,woodPrice);
                }
            }
        }
        else//we don't do anything
        {
            HasInterface = false;
            //changing money, if every frame recalling the GetMoney() we get lags
            if (currentBuildObject != BuildObjects.Null)
            {
                // With no held object, the UI shows what the selected type would cost at the
                // current counts.
                if (lastFrameReturnedMoney || moneyPrice != CurrentMoneyPrice() || woodPrice != CurrentWoodPrice())
                {
                    moneyPrice = CurrentMoneyPrice();
                    woodPrice = CurrentWoodPrice();
                    MoneyAndWoodUI.Instance.SetCurrentPrice(moneyPrice,woodPrice);
                }
            }
            if (currentBuildObject == BuildObjects.Null)//changing to 0/0
            {
                if (moneyPrice != 0 || woodPrice != 0)
                {
                    moneyPrice = 0;
                    woodPrice = 0;
                    MoneyAndWoodUI.Instance.SetCurrentPrice(moneyPrice,woodPrice);
                }
            }
        }

        // Cleared after the price block so a refund forces exactly one extra refresh.
        lastFrameReturnedMoney = false;
        #endregion
    }

    #endregion
    
    #region Public functions

    /// <summary>
    /// Registers a freshly spawned structure and makes it the held one for the rest of the touch.
    /// </summary>
    private void AddToObjectsToBuild(IBuildable build)
    {
        objectsToBuild.Add(build);
        currentActiveBuildObject = build;
    }
    
    //Methods creating and initializing different objects after the player chooses and places them
    #region Instances of building objects
    //gabion wall
    private void InstantiateGabionWall()
    {
        // Gabion walls are parented under the level's buildObjects transform, while every other
        // type is parented under this manager.
        GameObject gabions = Instantiate(EnviormentManager.instance.GetGabionWallGroup(), LevelSettings.instance.buildObjects);
        //place gabions
        gabions.GetComponent<GabionWallGroup>().SetGabionCount(GabionsCount, mousePos, objectsToBuild.Count);
        AddToObjectsToBuild(gabions.GetComponent<IBuildable>());
    }
    //spikes
    private void InstantiateSpikes()
    {
        GameObject spikes = Instantiate(EnviormentManager.instance.GetSpikesGroup(), transform);
        spikes.GetComponent<SpikesGroup>().SetSpikesCount(SpikesCount, SpikesInSpikes, mousePos, objectsToBuild.Count);
        AddToObjectsToBuild(spikes.GetComponent<IBuildable>());
    }
    //trap
    private void InstantiateTrap()
    {
        GameObject traps = Instantiate(EnviormentManager.instance.GetTrapGroup(), transform);
        traps.GetComponent<TrapGroup>().SetProperties(mousePos, objectsToBuild.Count);
        AddToObjectsToBuild(traps.GetComponent<IBuildable>());
    }
    //sandbags
    private void InstantiateSandbags()
    {
        GameObject sandbags = Instantiate(EnviormentManager.instance.GetSandbagsGroup(), transform);
        sandbags.GetComponent<SandbagsGroup>().SetProperties( SandbagsCount, mousePos, objectsToBuild.Count);
        AddToObjectsToBuild(sandbags.GetComponent<IBuildable>());
    }
    //garbage
    private void InstantiateGarbage()
    {
        GameObject garbage = Instantiate(EnviormentManager.instance.GetGarbageGroup(), transform);
        garbage.GetComponent<GarbageGroup>().SetProperties( GarbageCount, mousePos, objectsToBuild.Count);
        AddToObjectsToBuild(garbage.GetComponent<IBuildable>());
    }
    //unmineField
    private void InstantiateUnmineField()
    {
        GameObject field = Instantiate(EnviormentManager.instance.GetUnmineFieldGroup(), transform);
        field.GetComponent<UnmineFieldGroup>().SetProperties(mousePos, objectsToBuild.Count);
        AddToObjectsToBuild(field.GetComponent<IBuildable>());
    }
    #endregion

    //Called when closing building menu
    public void ClosedBuildingMenu()
    {
        UnmineFieldGroup unmineField = null;
        //replace all unmine fields to normal ones
        for (int i = objectsToBuild.Count - 1; i >= 0; i--)
        {
            unmineField = objectsToBuild[i] as UnmineFieldGroup;
            if (unmineField != null)
            {
                Instantiate(EnviormentManager.instance.GetUnmineFieldPrefab(), unmineField.transform.position, unmineField.transform.rotation, transform);
                Destroy(unmineField.gameObject);
                objectsToBuild.RemoveAt(i);
            }
        }
        // The remaining entries are ordered left to right by x, then renumbered so each index
        // matches its new slot.
        SortBuildingObjects();
        ReindexList();
    }

    private void SortBuildingObjects()
    {
        // Ascending x order means engineers calling GetFreeRecource get the leftmost free
        // structure after the menu closes.
        objectsToBuild.Sort((IBuildable b1, IBuildable b2) =>
        {
            return b1.Position.x.CompareTo(b2.Position.x);
        });
    }
    
    /// <summary>
    /// If the removed entry is being held, it is let go first. ReindexList then shifts later
    /// indices down, e.g. removing 1 from four entries turns old slots 2 and 3 into 1 and 2.
    /// </summary>
    public void RemoveObject(int index)
    {
        if (objectsToBuild[index] == currentActiveBuildObject)
        {
            currentActiveBuildObject = null;
        }
        objectsToBuild.RemoveAt(index);
        ReindexList();
    }

    /// <summary>
    /// Indices 0 to 5 map to the menu types; any other value, such as -1, selects Null. The held
    /// object is always cleared.
    /// </summary>
    public void SetCurrentObject(int index)
    {
        if (index == 0){ currentBuildObject = BuildObjects.GabionWall; }
        else if (index == 1){ currentBuildObject = BuildObjects.Spikes;}
        else if (index == 2){ currentBuildObject = BuildObjects.Trap;}
        else if (index == 3){ currentBuildObject = BuildObjects.SandBags;}
        else if (index == 4){ currentBuildObject = BuildObjects.Garbage;}
        else if (index == 5){ currentBuildObject = BuildObjects.UnmineField;}
        //if value is -1, we make current build null
        else {currentBuildObject = BuildObjects.Null;}
        
        currentActiveBuildObject = null;
        canvas.ActivateBuildingButton(currentBuildObject);
    }

    #region GetAndSetBuildInfo
    /// <summary>
    /// The float is truncated by the cast, e.g. 3.7 becomes 3, and the new count is written to the
    /// matching canvas text.
    /// </summary>
    public void SetGabionsCount(float count)
    {
        GabionsCount = (int) count;
        canvas.GabionsCountText.text = GabionsCount.ToString();
    }
    public void SetSpikesCount(float count)
    {
        SpikesCount = (int) count;
        canvas.SpikesCountText.text = SpikesCount.ToString();
    }
    public void SetSpikesInSpikesCount(float count)
    {
        SpikesInSpikes = (int) count;
        canvas.SpikesInSpikeCountText.text = SpikesInSpikes.ToString();
    }
    public void SetSandbagsCount(float count)
    {
        SandbagsCount = (int) count;
        canvas.SandbagsCountText.text = SandbagsCount.ToString();
    }
    public void SetGarbageCount(float count)
    {
        GarbageCount = (int) count;
        canvas.GarbageCountText.text = GarbageCount.ToString();
    }
    #endregion
    #endregion
    
    #region Private functions

    /// <summary>
    /// Called onStart to get static instance of that script
    /// </summary>
    private IEnumerator WaitForCanvas()
    {
        // Waits one frame so that CanvasManager.instance is assigned before it is read.
        yield return null;
        canvas = CanvasManager.instance;
        //only wait for first script, because the second is created after first, so calling another coroutine is waste
        prices = LevelSettings.instance.team1BuildingsPrices;
    }
    
    /// <summary>
    /// Checks if we clicked on some build, or on click zone
    /// </summary>
    private bool Raycast()
    {
        // A zero-direction ray of length 20 acts as a point query at mousePos on the
        // BuildClickZone layer only.
        mousePos.z = 10;
        RaycastHit2D hit = Physics2D.Raycast(mousePos, Vector2.zero, 20,layerId);
        // A hit is grabbed only when its IBuildable is movable and reports Building() as false.
        if (hit && hit.transform.GetComponentInParent<IBuildable>() != null && hit.transform.GetComponentInParent<IBuildable>().Building() == false && hit.transform.GetComponentInParent<IBuildable>().CanMove())
        {
            currentActiveBuildObject = hit.transform.GetComponentInParent<IBuildable>();
            canvas.ShowClickZone();
            return true;
        }
        if (hit && hit.transform.GetComponentInParent<IClickable>() != null)
        {
            // Clickables receive ClickState.Start, but false is still returned, so the same touch
            // can go on to buy and spawn the selected type.
            hit.transform.GetComponentInParent<IClickable>().OnClick(ClickState.Start);
            return false;
        }
        return false;
    }

    /// <summary>
    /// Restores the invariant that each entry's index equals its list position after removals or
    /// sorting.
    /// </summary>
    private void ReindexList()
    {
        for (int i = 0; i < objectsToBuild.Count; i++)
        {
            objectsToBuild[i].SetNewIndex(i);
        }
    }
    #endregion

    #region EngineersCommands
    /// <summary>
    /// Returns the first entry in list order whose Building() is false, or null when there is none.
    /// </summary>
    public IBuildable GetFreeRecource() //called from engineer, gives a free build
    {
        for (int i = 0; i < objectsToBuild.Count; i++)
        {
            if (objectsToBuild[i].Building() == false)
            {
                return objectsToBuild[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Same test as GetFreeRecource: true exactly when FreeObjects() would be above 0.
    /// </summary>
    public bool NeedEngineers()
    {
        for (int i = 0; i < objectsToBuild.Count; i++)
        {
            if (objectsToBuild[i].Building() == false)
            {
                return true;
            }
        }
        return false;
    }

    public int FreeObjects()
    {
        int count = 0;
        for (int i = 0; i < objectsToBuild.Count; i++)
        {
            if (objectsToBuild[i].Building() == false)
            {
                count++;
            }
        }
        return count;
    }
    #endregion
    
    #region Money and wood pay

    /// <summary>
    /// Unit price times the current count for the selected type. Traps and unmine fields are fixed
    /// prices, and Null returns 0.
    /// </summary>
    private int CurrentMoneyPrice()
    {
        switch (currentBuildObject)
        {
            case BuildObjects.GabionWall:
                return GabionsCount * prices.gabionM;
            case BuildObjects.Spikes:
                return SpikesCount * SpikesInSpikes * prices.spikeM;
            case BuildObjects.Trap:
                return prices.trapM;
            case BuildObjects.SandBags:
                return SandbagsCount * prices.sandbagM;
            case BuildObjects.Garbage:
                return GarbageCount * prices.garbageM;
            case BuildObjects.UnmineField:
                return prices.unmineFieldM;
        }

        return 0;
    }
    
    private int CurrentWoodPrice()
    {
        switch (currentBuildObject)
        {
            case BuildObjects.GabionWall:
                return GabionsCount * prices.gabionW;
            case BuildObjects.Spikes:
                return SpikesCount * SpikesInSpikes * prices.spikeW;
            case BuildObjects.Trap:
                return prices.trapW;
            case BuildObjects.SandBags:
                return SandbagsCount * prices.sandbagW;
            case BuildObjects.Garbage:
                return GarbageCount * prices.garbageW;
            case BuildObjects.UnmineField:
                return prices.unmineFieldW;
        }

        return 0;
    }

    /// <summary>
    /// The parameters shadow the moneyPrice and woodPrice fields, so only the team totals change
    /// here. The flag makes the next Update refresh the shown price.
    /// </summary>
    public void ReturnPrice(int moneyPrice, int woodPrice)
    {
        AudioManager.instance.PlayCoinsSound();
        
        RecourceOfTeam.team1.ChangeMoneyCount(moneyPrice);
        RecourceOfTeam.team1.ChangeWoodCount(woodPrice);
        lastFrameReturnedMoney = true;
    }

    /// <summary>
    /// Both resources are checked before either is deducted, so a failed check takes nothing.
    /// </summary>
    private bool PayPrice()
    {
        RecourceOfTeam team = RecourceOfTeam.team1;
        if (team.HasEnoughMoneyAndWood(CurrentMoneyPrice(), CurrentWoodPrice()))
        {
            team.TryMinusMoney(CurrentMoneyPrice());
            team.TryMinusWood(CurrentWoodPrice());
            return true;
        }
        else
        {
            return false;
        }
    }
    #endregion
    
    #region Team2

    /// <summary>
    /// Null targets are ignored. The index is set to the slot the target takes after the Add, and
    /// the target is not made the held object.
    /// </summary>
    public void AddObjectToBuild(IBuildable target)
    {
        if (target == null)
            return;
        
        target.SetNewIndex(objectsToBuild.Count);
        objectsToBuild.Add(target);
    }
    #endregion
}
