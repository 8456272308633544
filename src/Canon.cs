/*
 * Sets up a field cannon's look and crew and drives its shot and movement animations. Awake takes
 * four child sprite renderers by child order (top, bottom, wheel, shadow), so the prefab must keep
 * that order. Initialize runs once, from Start or earlier by a caller; it picks sprites and
 * colour, sets sorting orders, spawns an aiming soldier and a reloading soldier as children and
 * optionally flips the cannon. Sorting orders are kept in a fixed band around the top sprite so
 * that bottom, wheel, soldiers and shadow stack correctly. Shoot and ShootWithoutSound fire the
 * same animations and smoke; Shoot also adds sound and camera shake chosen by whether the cannon
 * is in the large camera view.
 */
using UnityEngine;

/// <summary>
/// Script for upgrading the canon visual
/// and moving the canon in any direction
/// </summary>
public class Canon : Killable
{
    protected SpriteRenderer bottomSpriteRenderer;
    protected SpriteRenderer topSpriteRenderer;
    protected SpriteRenderer wheelSpriteRenderer;
    protected SpriteRenderer shadowSpriteRenderer;

    #region Components and references

    protected Animator ThisAnimator;
    
    protected GameObject AimSoldier;
    protected GameObject ReloadSoldier;

    protected Animator AimerAnimator;
    protected Animator ReloaderAnimator;

    protected SpriteRenderer aimerSpriteRenderer;
    protected SpriteRenderer reloaderSpriteRenderer;

    #endregion

    [SerializeField] protected FieldCanonType fieldCanonType = FieldCanonType.FarExplode;
    [SerializeField] protected bool inTeam1;

    #region Properties

    public bool InTeam1
    {
        get => inTeam1;
        set => inTeam1 = value;
    }

    [SerializeField] private bool setSortingOrderByPosition;

    public bool SetSortingOrderByPosition
    {
        get => setSortingOrderByPosition;
        set => setSortingOrderByPosition = value;
    }

    [SerializeField] private bool flipCanon;

    public bool FlipCanon
    {
        get => flipCanon;
        set => flipCanon = value;
    }

    [SerializeField] private bool scaleChanged;

    public bool ScaleChanged
    {
        get => scaleChanged;
        set => scaleChanged = value;
    }

    #endregion
    
    [SerializeField] private bool addShadowsToSoldiers;

    /// <summary>
    /// Cached random picks for GetItemInArray. -1 means not chosen yet, and once set, later calls
    /// reuse the same choice.
    /// </summary>
    protected int topColorIndex = -1;
    protected int bottomTypeIndex = -1;
    protected int wheelTypeIndex = -1;

    /// <summary>
    /// Guards Initialize so a caller can run it before Start without Start repeating the setup.
    /// </summary>
    private bool initialized;
    
    #region UnityFunctions

    private void Awake()
    {
        // Resets rotation so the optional 180° Y flip in Initialize is applied from a known pose.
        transform.rotation = Quaternion.Euler(0, 0, 0);
        topSpriteRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
        bottomSpriteRenderer = transform.GetChild(1).GetComponent<SpriteRenderer>();
        wheelSpriteRenderer = transform.GetChild(2).GetComponent<SpriteRenderer>();
        shadowSpriteRenderer = transform.GetChild(3).GetComponent<SpriteRenderer>();
        ThisAnimator = GetComponent<Animator>();
    }

    private void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        if (initialized)
        {
            return;
        }
        initialized = true;

        // Sorting orders are set before the soldiers are spawned, because InstantiateSoldiers
        // derives the soldier orders from the bottom renderer's current order.
        SetCanonSprites(fieldCanonType);
        if (setSortingOrderByPosition)
        {
            SetOrderInLayer(0);
        }
        InstantiateSoldiers();
        // The flip comes after spawning, so the child soldiers turn with the cannon.
        if (flipCanon)
        {
            transform.rotation = Quaternion.Euler(0, 180, 0);
        }
    }
    #endregion
    
    protected virtual void InstantiateSoldiers()
    {
        //to change the position of soldiers in scale is changed
        float additionScale = 1f;
        if (scaleChanged)
        {
            additionScale = transform.localScale.x;
        }
        
        Vector3 soldierPosition = transform.position;
        soldierPosition.x += 0.1f * additionScale;
        AimSoldier = Instantiate(GameManager.instance.GetSimpleSoldierPrefab(), soldierPosition, Quaternion.identity, transform);
        AimSoldier.SetActive(true);
        AimerAnimator = AimSoldier.GetComponent<Animator>();
        AimerAnimator.runtimeAnimatorController = GameManager.instance.GetArtilleryController(inTeam1, false);
        AimerAnimator.SetBool("AIM", true);
        // A random speed between 0.8 and 1.2 keeps the two crew members from animating in
        // lockstep.
        AimerAnimator.speed = Random.Range(0.8f, 1.2f);
        aimerSpriteRenderer = AimSoldier.GetComponent<SpriteRenderer>();
        if (addShadowsToSoldiers)
        {
            Instantiate(EnviormentManager.instance.GetSoldierShadow(), soldierPosition, Quaternion.identity, AimSoldier.transform);
        }

        soldierPosition.y += 0.1f * additionScale;
        soldierPosition.x = transform.position.x + 2.2f * additionScale;
        ReloadSoldier = Instantiate(GameManager.instance.GetSimpleSoldierPrefab(), soldierPosition, Quaternion.identity, transform);
        ReloadSoldier.SetActive(true);
        ReloaderAnimator = ReloadSoldier.GetComponent<Animator>();
        ReloaderAnimator.runtimeAnimatorController = GameManager.instance.GetArtilleryController(inTeam1, false);
        ReloaderAnimator.speed = Random.Range(0.8f, 1.2f);
        reloaderSpriteRenderer = ReloadSoldier.GetComponent<SpriteRenderer>();
        // The reloader is mirrored so it faces the aimer across the cannon.
        reloaderSpriteRenderer.flipX = true;
        if (addShadowsToSoldiers)
        {
            Instantiate(EnviormentManager.instance.GetSoldierShadow(), soldierPosition, Quaternion.identity, ReloadSoldier.transform);
        }
        

        // The aimer sits just behind the bottom sprite, and the reloader sits 20 orders further
        // back.
        aimerSpriteRenderer.sortingOrder = bottomSpriteRenderer.sortingOrder - 1;
        reloaderSpriteRenderer.sortingOrder = bottomSpriteRenderer.sortingOrder-20;
        
        // The first child of each spawned soldier is removed.
        Destroy(AimSoldier.transform.GetChild(0).gameObject);
        Destroy(ReloadSoldier.transform.GetChild(0).gameObject);
    }
    
    #region SetSCanon

    /// <summary>
    /// The top sprite depends on the cannon type. Colour, bottom and wheel are random picks cached
    /// in the index fields, so re-calling keeps the same look.
    /// </summary>
    protected void SetCanonSprites(FieldCanonType fieldCanonType)
    {
        GeneralFieldCanonInfoGroup allInfo = LevelData.Instance.GetAllFieldCanonInfoGroup();
        GeneralFieldCanonInfo currentInfoGroup = allInfo.GetInfoByEnum(fieldCanonType);
        /////Top
        topSpriteRenderer.sprite = currentInfoGroup.TopSprite;
        topSpriteRenderer.color = GetItemInArray(allInfo.AviableTopColors, ref topColorIndex);
        //Bottom
        bottomSpriteRenderer.sprite = GetItemInArray(allInfo.BottomSprites, ref bottomTypeIndex);
        //wheels
        wheelSpriteRenderer.sprite = GetItemInArray(allInfo.Wheels, ref wheelTypeIndex);
    }
    #endregion

    #region Movement and animations
    public virtual void Shoot()
    {
        // Animation stays active during the shot even when off-screen; ShootAnimationEnded
        // switches it back to full culling.
        ThisAnimator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
        ThisAnimator.SetTrigger("Shoot");

        Vector2 canonPosition = transform.position;
        Vector2 smokeOffset = LevelData.Instance.GetFieldCanonInfoByEnum(fieldCanonType).CanonSmokeOffset;
        ShootsManager.instance.ShowCanonSmoke(canonPosition, smokeOffset, !inTeam1, topSpriteRenderer.sortingOrder+100, transform.localScale.x, null);
        AimerAnimator.SetTrigger("Shoot");
        ReloaderAnimator.SetTrigger("Shoot");
        
        // Negative when the cannon is left of the camera. The signed distance is passed to the
        // shot sound.
        float distance = canonPosition.x - CachedMath.CameraPositionX;
        
        // A cannon inside the large camera view gets the near sound and a 0.10/0.2 shake; other
        // cannons get the far sound and a small added shake.
        if (CachedMath.InCameraViewBig(canonPosition.x))
        {
            AudioManager.instance.PlayCanonShotSound(distance);
            MoveCamera.instance.ShakeCamera(0.10f, 0.2f);
        }
        else
        {
            AudioManager.instance.PlayFarCanonShotSound(distance);
            MoveCamera.instance.AddToShakeCamera(0.01f,0.1f);
        }
    }

    public void ShootAnimationEnded()
    {
        ThisAnimator.cullingMode = AnimatorCullingMode.CullCompletely;
    }

    #region Helper functions
    
    /// <summary>
    /// Selects a random sprite from array and caches it (in possible index)
    /// if there is some cached sprite, we return it
    /// </summary>
    public static T GetItemInArray<T>(T[] array, ref int possibleIndex)
    {
        if (possibleIndex < 0 || possibleIndex >= array.Length)
        {
            possibleIndex = Random.Range(0, array.Length);
        }

        return array[possibleIndex];
    }
    
    /// <summary>
    /// Same animation triggers and smoke as Shoot, but with no sound, no shake and no culling
    /// change, and with the smoke placed under shootParent.
    /// </summary>
    public void ShootWithoutSound(Transform shootParent)
    {
        ThisAnimator.SetTrigger("Shoot");
        
        Vector2 smokeOffset = LevelData.Instance.GetFieldCanonInfoByEnum(fieldCanonType).CanonSmokeOffset;
        ShootsManager.instance.ShowCanonSmoke(transform.position, smokeOffset, !inTeam1, topSpriteRenderer.sortingOrder+100, transform.localScale.x, shootParent);
        AimerAnimator.SetTrigger("Shoot");
        ReloaderAnimator.SetTrigger("Shoot");
    }
    #endregion
    
    /// <summary>
    /// Background cannons get fixed orders by depth; the Explode background type uses the -4000
    /// band, other types use the -19000 band. A canonCount outside 0 to 2 leaves the top order
    /// unchanged.
    /// </summary>
    public void SetOrderInLayer(int canonCount)// canonCount is 0, 1 or 2
    {
        if (!setSortingOrderByPosition)
        {//background canon
            if (LevelSettings.instance.backgroundCanonType != LevelSettings.BackgroundCanonType.Explode)
            {
                switch (canonCount)
                {
                    case 0://main canon
                        topSpriteRenderer.sortingOrder = -19900;
                        break;
                    case 1://middle canon
                        topSpriteRenderer.sortingOrder = -19500;
                        break;
                    case 2://far canon
                        topSpriteRenderer.sortingOrder = -19000;
                        break;
                }
            }
            else
            {
                switch (canonCount)
                {
                    case 0://main canon
                        topSpriteRenderer.sortingOrder = -4900;
                        break;
                    case 1://middle canon
                        topSpriteRenderer.sortingOrder = -4500;
                        break;
                    case 2://far canon
                        topSpriteRenderer.sortingOrder = -4000;
                        break;
                }
            }
        }
        else
        {//player's canon
            // Player cannons are ordered by the y of the bottom sprite, one above the value from
            // CachedMath.
            topSpriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(bottomSpriteRenderer.transform.position.y) + 1;
        }
        
        // Bottom goes just below the top and the wheel just above, e.g. a top of -19500 gives
        // -19501 and -19499.
        bottomSpriteRenderer.sortingOrder = topSpriteRenderer.sortingOrder - 1;
        wheelSpriteRenderer.sortingOrder = topSpriteRenderer.sortingOrder + 1;

        int shadowSortingOrder = -4940;
        // A top order below -18000 marks the far background band, so the shadow moves to -19940
        // instead of -4940.
        if (topSpriteRenderer.sortingOrder < -18000)
        {
            shadowSortingOrder = -19940;
        }

        shadowSpriteRenderer.sortingOrder = shadowSortingOrder;
    }
    
    /// <summary>
    /// Applies an explicit order: aimer at value-2 and reloader at value-3, below the bottom at
    /// value-1. The shadow is set separately.
    /// </summary>
    public void SetOrderInLayerByNumber(int value, int shadowSortingOrder)
    {
        topSpriteRenderer.sortingOrder = value;
        bottomSpriteRenderer.sortingOrder = value - 1;
        wheelSpriteRenderer.sortingOrder = value + 1;

        aimerSpriteRenderer.sortingOrder = value - 2;
        reloaderSpriteRenderer.sortingOrder = value - 3;

        shadowSpriteRenderer.sortingOrder = shadowSortingOrder;
    }

    public void SetReloadState(bool isReloading)
    {
        ReloaderAnimator.SetBool("Reload",isReloading);
    }

    public void SetMovingAnimation(bool value)//set moving animation
    {
        // Move is only triggered when starting. Stopping just clears the bools.
        if (value)//if we have some value, we start an animation
        {
            AimerAnimator.SetTrigger("Move");
            ReloaderAnimator.SetTrigger("Move");
        }
        
        ThisAnimator.SetBool("Move",value);
        AimerAnimator.SetBool("IsMoving", value);
        ReloaderAnimator.SetBool("IsMoving",value);
    }
    
    public void HideSoldiers()
    {
        AimSoldier.SetActive(false);
        ReloadSoldier.SetActive(false);
    }
    #endregion
}
