/*
 * Keeps reusable battle-scene objects in queues and lists so that soldiers, signs, decals, fire
 * damage, cannons, traps and civilians are taken from storage instead of being created and
 * destroyed each time. Each Get, Create or TryGet method dequeues a stored object, or instantiates
 * a new one when storage is empty. The matching Return method deactivates the object, reparents it
 * under this object and stores it again. Awake sets the static instance and caches delegates, and
 * Start fills most stores and builds the decal textures and baker, so several stores are null
 * until Start has run. Death animations go from ShowDyingSoldier or ShowAnimatedDecal through
 * DyingSoldier callbacks, then either to AddDecal or to a fading ColorChangingDecal that Update
 * advances each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PoolItems;

public class Pool : MonoBehaviour
{
    /// <summary>
    /// Parent that every returned object is moved under; cached in Awake.
    /// </summary>
    private Transform thisTransform;
    /// <summary>
    /// Set in Awake to the most recently awakened Pool; other code reaches the stores through it.
    /// </summary>
    public static Pool instance;

    /// <summary>
    /// Built once in Awake from the Get methods, so handing one out through
    /// GetSoldierCreationFunction does not allocate a new delegate on each call.
    /// </summary>
    private System.Func<Vector2, Transform, PvtSoldier> riflemanSoldiersFunc;
    private System.Func<Vector2, Transform, PvtSoldier> grenadierSoldiersFunc;
    private System.Func<Vector2, Transform, PvtSoldier> shotgunSoldiersFunc;
    private System.Func<Vector2, Transform, PvtSoldier> artillerySoldiersFunc;

    /// <summary>
    /// One queue per infantry prefab; the capacities only set initial sizes. Start does not fill
    /// these queues or the three below, so the first requests instantiate prefabs, and the queues
    /// fill only through the Return methods.
    /// </summary>
    private Queue<PvtSoldier> pvtSoldiers = new Queue<PvtSoldier>(512);
    private Queue<PvtSoldier> pvtGrenadiers = new Queue<PvtSoldier>(128);
    private Queue<PvtSoldier> pvtShotgunners = new Queue<PvtSoldier>(128);
    private Queue<PvtSoldier> pvtArtillerySoldiers = new Queue<PvtSoldier>(32);

    private Queue<Officer> officers = new Queue<Officer>(50);
    private Queue<FlagMan> flagmans = new Queue<FlagMan>(50);
    private Queue<FleitMan> fleitmans = new Queue<FleitMan>(50);

    /// <summary>
    /// Filled only by ReturnCivilRun; CreateCivils instantiates a new civilian while it is empty.
    /// </summary>
    private Queue<GameObject> civilsRun = new Queue<GameObject>();

    /// <summary>
    /// Created in Start with 64 initialized, inactive instances.
    /// </summary>
    private Queue<FireDamage> fireDamages;



    /// <summary>
    /// Built in CreateDecalTexures during Start; decalBaker receives every sprite passed to
    /// AddDecal.
    /// </summary>
    private DecalTexturesGroup decalTexturesGroup;
    private DecalsGroupBaker decalBaker;

    [Space]

    private Queue<GameObject> simpleSoliders;

    /// <summary>
    /// Shared by ShowDyingSoldier and ShowAnimatedDecal; both end callbacks put the object back
    /// here.
    /// </summary>
    private Queue<DyingSoldier> dyingSoldiers;

    /// <summary>
    /// Objects advanced every frame in Update; an entry stays here until OnUpdateEnded removes it.
    /// </summary>
    private List<IUpdateEndable> updateTargets = new List<IUpdateEndable>(128);

    /// <summary>
    /// Both materials are read from EnviormentManager in Start; dying soldiers use the standard
    /// material and animated decals use the shadow clouds material.
    /// </summary>
    private Material standartSpriteMaterial;
    private Material shadowCloudsMaterial;


    /// <summary>
    /// Idle fading decals. CreateColorChangingDecal takes them from here and OnUpdateEnded puts
    /// them back.
    /// </summary>
    private Queue<ColorChangingDecal> colorChangingDecals;

    /// <summary>
    /// Generic pools keyed by item type. CreatePools registers three types, and GetPool looks a
    /// pool up by its type argument.
    /// </summary>
    private Dictionary<System.Type, PoolGeneric> pools = new Dictionary<System.Type, PoolGeneric>();

    [Space]

    [SerializeField] 
    private bool explosionActivatesTrap = false;
    public bool ExplosionActivatesTrap
    {
        get
        {
            return explosionActivatesTrap;
        }
        set
        {
            explosionActivatesTrap = value;
        }
    }

    /// <summary>
    /// Inactive cannons waiting for reuse; active ones are kept in
    /// AllSquadsController.instance.emptyCanons.
    /// </summary>
    private Queue<EmptyCanon> emptyCanons = new Queue<EmptyCanon>(40);

    /// <summary>
    /// Next multiplayer index for CreateEmptyCanon; it wraps from 254 back to 0.
    /// </summary>
    private byte newEmptyCanonMultiplayerIndex = 0;
    private byte newArtillerySquadMultiplayerIndex = 0;

    /// <summary>
    /// Cached once so that each SetActionOnEnd or Show call passes the same delegate instance
    /// instead of allocating a new one.
    /// </summary>
    private System.Action<IUpdateEndable> updateEnded;

    private System.Action<DyingSoldier, Vector2, SpriteRenderer> soldierDeadAnimationEnded;
    private System.Action<DyingSoldier, Vector2, SpriteRenderer> decalAnimationEnded;

    /// <summary>
    /// Inactive traps waiting for CreateTrap; in this class the two alive-team lists are read only
    /// by the HP setters.
    /// </summary>
    private List<GameObject> traps = new List<GameObject>();
    public List<Trap> aliveTeam1Traps = new List<Trap>();
    public List<Trap> aliveTeam2Traps = new List<Trap>();
    [SerializeField]
    private int trapsStartHpTeam1 = 1;
    public int TrapsStartHpTeam1
    {
        get { return trapsStartHpTeam1; }
        // Setting the value also pushes it to every trap in aliveTeam1Traps, so traps already
        // placed take the new start HP.
        set
        {
            trapsStartHpTeam1 = value;
            SetNewStartHpForTraps(aliveTeam1Traps, value);
        }
    }
    [SerializeField]
    private int trapsStartHpTeam2 = 1;
    public int TrapsStartHpTeam2
    {
        get { return trapsStartHpTeam2; }
        // Same as the team 1 setter, applied to aliveTeam2Traps.
        set
        {
            trapsStartHpTeam2 = value;
            SetNewStartHpForTraps(aliveTeam2Traps, value);
        }
    }

    public System.Action<bool, byte> NewSquadSendedToEmptyCanon;

    private Queue<AttentionSign> attentionSigns = new Queue<AttentionSign>();
    private Queue<SquadIsActiveSign> squadIsActiveSigns = new Queue<SquadIsActiveSign>();
    private Queue<AddSquadSign> addSquadSigns = new Queue<AddSquadSign>();
    private List<AddSquadSign> activatedAddSquadSigns = new List<AddSquadSign>(100);

    public event System.Action<Spikes> SpikesCreated;
    public event System.Action<Spikes> SpikesDestroyed;

    /// <summary>
    /// Reads from decalBaker, which stays null until Start has run CreateDecalTexures.
    /// </summary>
    public int CurrentDecalSortingOrder { get { return decalBaker.CurrentSortingOrder; } }

    /// <summary>
    /// Applies the new start HP to every listed trap. The traps stay listed while alive.
    /// </summary>
    private void SetNewStartHpForTraps(List<Trap> traps, int newStartHp)
    {
        int count = traps.Count;
        for (int i = count - 1; i >= 0; i--)
        {
            traps[i].SetNewStartHp(newStartHp);
        }
    }

    void Update()
    {
        // The sign count is read once before the loop, so a sign added during this loop is first
        // updated on the next frame.
        int activateCount = activatedAddSquadSigns.Count;
        float deltaTime = Time.deltaTime;
        for (int i = 0; i < activateCount; i++)
        {
            activatedAddSquadSigns[i].Update(deltaTime);
        }
        // Runs backwards so that, if a target's end callback runs OnUpdateEnded inside its own
        // Update, the removal shifts only entries that were already visited and none is skipped.
        for (int i = updateTargets.Count - 1; i >= 0; i--)
        {
            updateTargets[i].Update(deltaTime);
        }
    }

    void Awake()
    {
        // Awake runs before any Start, so other components can use Pool.instance in their Start,
        // but the stores themselves are filled only in this object's Start.
        instance = this;
        thisTransform = GetComponent<Transform>();
        soldierDeadAnimationEnded = new System.Action<DyingSoldier, Vector2, SpriteRenderer>(OnSoldierDeadAnimationEnd);
        decalAnimationEnded = new System.Action<DyingSoldier, Vector2, SpriteRenderer>(OnDecalAnimationEnd);
        riflemanSoldiersFunc = GetPvtSoldier;
        grenadierSoldiersFunc = GetGrenadier;
        shotgunSoldiersFunc = GetShotgun;
        artillerySoldiersFunc = GetArtilleryPvt;
    }

    void OnDestroy()
    {
        // Drops subscribers and end callbacks so that pooled objects and listeners no longer hold
        // delegates into this destroyed pool.
        NewSquadSendedToEmptyCanon = null;
        SpikesCreated = null;
        SpikesDestroyed = null;
        var count = updateTargets.Count;
        for (int i = 0; i < count; i++)
        {
            updateTargets[i].ClearOnEndAction();
        }
        updateEnded = null;
        soldierDeadAnimationEnded = null;
        decalAnimationEnded = null;
    }

    private void Start()
    {
        updateEnded = OnUpdateEnded;
        // Initial counts are 64 simple soldiers, 100 attention signs, 130 add-squad signs, 128
        // active signs, 128 fading decals, 64 dying soldiers and 64 fire damages. Demand beyond
        // these instantiates more, except for the three sign kinds, whose getters return nothing
        // once they run out.
        CreateSimpleSoldiers(64);
        CreateAttentionSigns();
        CreateAddSquadSigns();
        CreateSquadIsActiveSigns(128);
        CreatePools();

        // The textures and baker must exist before anything calls AddDecal, because AddDecal hands
        // sprites straight to decalBaker.
        CreateDecalTexures();
        CacheDecals();

        CreateColorChangingDecals(128);
        CreateDyingSoldiers(64);

        FireDamage fireDamagePrefab = EnviormentManager.instance.GetFireDamagePrefab();
        // Capacity is 128, but only 64 instances are created, each initialized and then made
        // inactive.
        fireDamages = CreatePrefabsAndInitialize<FireDamage>(128, 64, fireDamagePrefab, true);

        shadowCloudsMaterial = EnviormentManager.instance.GetShadowCloudsMaterial();
        standartSpriteMaterial = EnviormentManager.instance.GetStandartSpriteMaterial();
    }

    private void OnUpdateEnded(IUpdateEndable obj)
    {

        // Removing the object stops Update from calling it, and its end action is cleared. Only
        // ColorChangingDecal objects are queued again here.
        updateTargets.Remove(obj);
        obj.ClearOnEndAction();
        if (obj is ColorChangingDecal)
        {
            colorChangingDecals.Enqueue(obj as ColorChangingDecal);
        }
    }

    public PoolGeneric<T> GetPool<T>() where T : MonoBehaviour, IPoolable
    {
        // Throws KeyNotFoundException for a type that CreatePools did not register, and
        // InvalidCastException if the stored pool is for another item type.
        return (PoolGeneric<T>)pools[typeof(T)];
    }

    private T GetSoldier<T>(Vector2 position, Transform parent, Queue<T> soldiers, GameObject prefab) where T : GeneralSettings
    {
        // A reused soldier gets its hit collider back on, since the Return methods turn it off,
        // and is moved to the requested parent and position. A new soldier is placed by
        // Instantiate. Both paths end with the soldier active.
        T instance;
        if (soldiers.Count != 0)
        {
            instance = soldiers.Dequeue();
            instance.hitCollider.enabled = true;
            instance.SetParent(parent);
            instance.Position = position;
        }
        else
        {
            instance = Instantiate(prefab, position, Quaternion.identity, parent).GetComponent<T>();
        }
        instance.SetActive(true);
        return instance;
    }

    public System.Func<Vector2, Transform, PvtSoldier> GetSoldierCreationFunction(InfantrySquadType squadType)
    {
        // The squad type picks both the prefab and the queue. ReturnSoldier must receive the same
        // squad type so the soldier goes back to the queue it came from. Unlisted types throw.
        switch (squadType)
        {
            case InfantrySquadType.LineInfantry:
            case InfantrySquadType.Snipers:
                return riflemanSoldiersFunc;
            case InfantrySquadType.Grenadiers:
                return grenadierSoldiersFunc;
            case InfantrySquadType.Shotgun:
                return shotgunSoldiersFunc;
            case InfantrySquadType.Artillery:
                return artillerySoldiersFunc;
        }
        throw new System.NotImplementedException("No Such Squad Type!");
    }

    public PvtSoldier GetPvtSoldier(Vector2 pos, Transform parent)
    {
        return GetSoldier(pos, parent, pvtSoldiers, GameManager.instance.GetPvtPrefab());
    }

    public PvtSoldier GetShotgun(Vector2 pos, Transform parent)
    {
        return GetSoldier(pos, parent, pvtShotgunners, GameManager.instance.GetShotgunnerPrefab());
    }
    

    public PvtSoldier GetArtilleryPvt(Vector2 pos, Transform parent)
    {
        return GetSoldier(pos, parent, pvtArtillerySoldiers, GameManager.instance.GetPvtArtilleryPrefab());
    }

    public PvtSoldier GetGrenadier(Vector2 pos, Transform parent)
    {
        return GetSoldier(pos, parent, pvtGrenadiers, GameManager.instance.GetGrenadierPrefab());
    }

    public Officer GetOfficer(Vector2 pos, Transform parent)
    {
        return GetSoldier(pos, parent, officers, GameManager.instance.GetOfficerPrefab());
    }

    public FlagMan GetFlagMan(Vector2 pos, Transform parent)
    {
        return GetSoldier(pos, parent, flagmans, GameManager.instance.GetFlagManPrefab());
    }

    public FleitMan GetFleitMan(Vector2 pos, Transform parent)
    {
        return GetSoldier(pos, parent, fleitmans, GameManager.instance.GetFleitManPrefab());
    }

    public void ReturnSoldier(PvtSoldier soldier, InfantrySquadType squadType)
    {
        // Before deactivation, the body is moved to a random point with x between -1500 and -900
        // and y 100, and the hit collider is disabled; GetSoldier re-enables the collider on
        // reuse.
        soldier.ThisRigidBody.position = new Vector2(Random.Range(-1500f, -900f), 100f);
        soldier.hitCollider.enabled = false;
        soldier.gameObject.SetActive(false);
        soldier.SetParent(thisTransform);

        switch (squadType)
        {
            case InfantrySquadType.LineInfantry:
            case InfantrySquadType.Snipers:
                pvtSoldiers.Enqueue(soldier);
                return;

            case InfantrySquadType.Grenadiers:
                pvtGrenadiers.Enqueue(soldier);
                return;
            
            case InfantrySquadType.Shotgun:
                pvtShotgunners.Enqueue(soldier);
                return;

            case InfantrySquadType.Artillery:
                pvtArtillerySoldiers.Enqueue(soldier);
                return;
        }
        // Reached for an unlisted squad type. By then the soldier has already been deactivated and
        // reparented, but it has not been queued.
        throw new System.NotImplementedException();
    }

    public void ReturnOfficer(Officer officer)
    {
        // Same parking steps as ReturnSoldier, but deactivation goes through officer.SetActive
        // instead of the GameObject.
        officer.ThisRigidBody.position = new Vector2(Random.Range(-1500f, -900f), 100f);
        officer.hitCollider.enabled = false;
        officer.SetActive(false);
        officer.SetParent(thisTransform);
        officers.Enqueue(officer);
    }

    public void ReturnFlagman(FlagMan flagman)
    {
        flagman.ThisRigidBody.position = new Vector2(Random.Range(-1500f, -900f), 100f);
        flagman.hitCollider.enabled = false;
        flagman.SetActive(false);
        flagman.SetParent(thisTransform);

        flagmans.Enqueue(flagman);
    }

    public void ReturnFleitman(FleitMan fleitman)
    {
        fleitman.ThisRigidBody.position = new Vector2(Random.Range(-1500f, -900f), 100f);
        fleitman.hitCollider.enabled = false;
        fleitman.SetActive(false);
        fleitman.SetParent(thisTransform);

        fleitmans.Enqueue(fleitman);
    }
 


    public EmptyCanon TryGetEmptyCanonByMultiplayerIndex(byte index)
    {
        // Searches the live cannon list from the end and returns the first match, or null. Indices
        // wrap after 254, so once 255 cannons have been created, two live cannons can share an
        // index; the one nearer the end of the list is then returned.
        List<EmptyCanon> emptyCanons = AllSquadsController.instance.emptyCanons;
        for (int i = emptyCanons.Count - 1; i >= 0; i--)
        {
            if(emptyCanons[i].multiplayerIndex == index)
            {
                return emptyCanons[i];
            }
        }
        return null;
    }

    public void CreatePit(Vector2 position, bool isGiant, GroundType groundType)
    {
        // The sprite is chosen by height, pit size and ground type. The decal gets a random flip
        // and a colour built from a random value between 0.7 and 1.
        var sprite = Pit.GetSpriteByPosition(position.y, isGiant, groundType);
        var color = CachedColors.RepeatedColor(Random.Range(0.7f, 1f), 1f);
        AddDecal(sprite, position, CachedMath.RandomBool, color);
    }

    public void AddDecal(Sprite sprite, Vector2 position, bool flipX, Color decalColor)
    {
        // Only queues the sprite with decalBaker, whose BakePerFrameCount was set to 4 in
        // CreateDecalTexures.
        decalBaker.AddSpriteToBakeInThread(position, sprite, flipX, decalColor);
    }

    public void CreateColorChangingDecal(Sprite sprite, Vector2 position, bool flipX, Color startColor, Color endColor, float timeToLerp,
        ColorChangingDecal.ToDoOnEnd onEnd, bool ifInvisibleSkipLerp, float additionalSpriteSize = 0)
    {
        // An off-screen decal skips the fade. With Bake as its end action it is baked at once in
        // its end colour; with any other end action it is dropped. additionalSpriteSize is passed
        // on to the visibility test.
        if (ifInvisibleSkipLerp && !CachedMath.InCameraViewBig(position.x, additionalSpriteSize))
        {
            if (onEnd == ColorChangingDecal.ToDoOnEnd.Bake)
            {
                AddDecal(sprite, position, flipX, endColor);
            }
            return;
        }

        ColorChangingDecal changingDecal;
        if (colorChangingDecals.Count == 0)
        {
            changingDecal = NewColorChangingDecal();
        }
        else
        {
            changingDecal = colorChangingDecals.Dequeue();
        }

        // Gives the fading decal a sorting order 1000 above the baker's current one; for example,
        // a baker at -14000 gives -13000.
        int sortingOrder = decalBaker.CurrentSortingOrder + 1000;

        // The shared updateEnded delegate routes the decal to OnUpdateEnded, which removes it from
        // updateTargets and returns it to colorChangingDecals.
        changingDecal.SetActionOnEnd(updateEnded);
        changingDecal.ActivateColorChanging(sprite, position, flipX, startColor, endColor, timeToLerp, onEnd, sortingOrder);
        updateTargets.Add(changingDecal);
    }

    public void CreateDeadBody(Vector2 position, Sprite sprite, bool flipX)
    {
        // Fades from white to the dead-body colour over a time of 1 and is then baked; off-screen
        // bodies are baked at once in the dead-body colour.
        CreateColorChangingDecal(sprite, position, flipX, CachedColors.white, CachedColors.deadBody, 1, ColorChangingDecal.ToDoOnEnd.Bake, true);
    }

    public void ShowAnimatedDecal(Vector2 position, SpriteAnimatorController animatorController, int animationHash, bool flipX, int sortingOrder, Color color, bool skipIfInvisible)
    {
        DyingSoldier dyingDecal;
        // Off-screen animations are not played; the animation's last frame is baked directly with
        // the given colour.
        if (skipIfInvisible && !CachedMath.InCameraViewBig(position.x))
        {
            var lastFrame = animatorController.GetAnimation(animationHash).LastFrame;
            AddDecal(lastFrame, position, flipX, color);
            return;
        }
        if (dyingSoldiers.Count > 0)
        {
            dyingDecal = dyingSoldiers.Dequeue();
        }
        else
        {
            dyingDecal = DyingSoldier.CreateNew(thisTransform);
        }

        // decalAnimationEnded points to OnDecalAnimationEnd, which bakes the renderer's current
        // sprite and puts the object back in the queue.
        dyingDecal.Show(position, animatorController, animationHash, flipX, color, sortingOrder, decalAnimationEnded, shadowCloudsMaterial);
    }

    private void OnDecalAnimationEnd(DyingSoldier soldier, Vector2 position, SpriteRenderer spriteRenderer)
    {
        // Bakes whatever sprite, flip and colour the renderer holds at that moment.
        AddDecal(spriteRenderer.sprite, position, spriteRenderer.flipX, spriteRenderer.color);
        dyingSoldiers.Enqueue(soldier);
    }

    public void ShowDyingSoldier(Vector2 position, SpriteAnimatorController animatorController, int animationHash, bool flipX, bool skipIfInvisible)
    {
        DyingSoldier dyingSoldier;
        // An off-screen soldier skips the death animation and goes straight to a fading dead body
        // built from the last frame.
        if (skipIfInvisible && !CachedMath.InCameraViewBig(position.x))
        {
            var lastFrame = animatorController.GetAnimation(animationHash).LastFrame;
            CreateDeadBody(position, lastFrame, flipX);
            return;
        }
        if (dyingSoldiers.Count > 0)
        {
            dyingSoldier = dyingSoldiers.Dequeue();
        }
        else
        {
            dyingSoldier = DyingSoldier.CreateNew(thisTransform);
        }
        // The sorting order comes from the y position here, while ShowAnimatedDecal takes it from
        // the caller.
        int sortingOrder = CachedMath.GetSortingOrderByPosition(position.y);
        dyingSoldier.Show(position, animatorController, animationHash, flipX, CachedColors.white, sortingOrder, soldierDeadAnimationEnded, standartSpriteMaterial);
    }

    private void OnSoldierDeadAnimationEnd(DyingSoldier soldier, Vector2 position, SpriteRenderer spriteRenderer)
    {
        // The final frame becomes a fading dead body, and the animator object is free for reuse at
        // once.
        CreateDeadBody(position, spriteRenderer.sprite, spriteRenderer.flipX);
        dyingSoldiers.Enqueue(soldier);
    }

    public GameObject GetSimpleSoldier(Vector3 position, Transform parent)
    {
        GameObject instance;
        if (simpleSoliders.Count != 0)
        {
            instance = simpleSoliders.Dequeue();
            instance.transform.position = position;
            instance.transform.SetParent(parent);
            instance.SetActive(true);
            // Only reused soldiers get the Live trigger; a fresh instance starts in its prefab's
            // animator state.
            instance.GetComponent<Animator>().SetTrigger("Live");
        }
        else
        {
            instance = Instantiate(GameManager.instance.GetSimpleSoldierPrefab(), position, Quaternion.identity, parent);
            instance.SetActive(true);
        }
        return instance;
    }


    private void CreatePools()
    {
        // A new scene object parents all three generic pools, which are given sizes of 16, 16 and
        // 64.
        var allPooledItemsParent = new GameObject("Pooled Items").transform;
        var coinPickUpPrefab = EnviormentManager.instance.CoinPickUpPrefab;
        var woodPickUpPrefab = EnviormentManager.instance.WoodPickUpPrefab;
        var explosiveBarrel = EnviormentManager.instance.ExplosiveBarrelPrefab;

        PoolGeneric<CoinsPickUp> coinPickUpPool = new PoolGeneric<CoinsPickUp>(coinPickUpPrefab, 16, allPooledItemsParent);
        PoolGeneric<PoolItems.WoodPickUp> woodPickUpPool = new PoolGeneric<PoolItems.WoodPickUp>(woodPickUpPrefab, 16, allPooledItemsParent);
        PoolGeneric<ExplosiveBarrel> explosiveBarrelPool = new PoolGeneric<ExplosiveBarrel>(explosiveBarrel, 64, allPooledItemsParent);

        pools.Add(typeof(CoinsPickUp), coinPickUpPool);
        pools.Add(typeof(PoolItems.WoodPickUp), woodPickUpPool);
        pools.Add(typeof(ExplosiveBarrel), explosiveBarrelPool);
    }

    private void CreateDyingSoldiers(int count)
    {
        dyingSoldiers = new Queue<DyingSoldier>(count);
        for (int i = 0; i < count; i++)
        {
            // Each one is created under this object and deactivated before it is queued.
            var soldier = DyingSoldier.CreateNew(thisTransform);
            soldier.Deactivate();
            dyingSoldiers.Enqueue(soldier);
        }
    }

    private void CreateDecalTexures()
    {
        //// Decal positions consts

        int pixelsPerUnit = 24;
        int texturePixelOffset = 0;
        Vector2Int textureSizeInPixels = new Vector2Int(63, 64);

        // Width of one tile in world units: 63 / 24 = 2.625.
        float unitDecalSize = (float)textureSizeInPixels.x / (float)pixelsPerUnit;
        float startPositionTrans = -23; //// Const Start X position
        float endPositionTrans = LevelSettings.instance.CameraEndPose + 25f;
        // Six rows when explosion holes have a background, otherwise five.
        int yCount = LevelSettings.instance.explosionHolesType == LevelSettings.ExplosionHolesType.WithBackground ? 6 : 5;
        // Columns needed to span the range, plus one. Example: CameraEndPose 100 gives (125 + 23)
        // / 2.625 = 56.38, which rounds up to 57, so 58 columns.
        int xCount = Mathf.CeilToInt((endPositionTrans - startPositionTrans) / unitDecalSize) + 1;
        float yPos = -7.8f;//// Const Y position
        Color32 start = new Color32(255, 255, 255, 0);
        Vector2 pivot = new Vector2(0.5f, 0.5f);
        int startSortingOrder = -15000;

        GameObject theDecalsGroup = new GameObject("Decal Textures Group", new System.Type[] { typeof(DecalTexturesGroup) });
        theDecalsGroup.transform.position = new Vector3(startPositionTrans, yPos, 0);
        decalTexturesGroup = theDecalsGroup.GetComponent<DecalTexturesGroup>();

        // Initialization runs explicitly after all settings are assigned, instead of on the
        // group's own start.
        decalTexturesGroup.InitializeOnStart = false;

        decalTexturesGroup.TextureCountX = xCount;
        decalTexturesGroup.TextureCountY = yCount;

        decalTexturesGroup.TexturePixelOffset = texturePixelOffset;
        decalTexturesGroup.TexturePixelsPerUnit = pixelsPerUnit;

        decalTexturesGroup.TextureSizeInPixels = textureSizeInPixels;
        decalTexturesGroup.TexturePivot = pivot;
        decalTexturesGroup.StartColor = start;
        decalTexturesGroup.StartSortingOrder = startSortingOrder;

        decalTexturesGroup.Initialize();

        int tileCount = xCount * yCount;
        // The baker's sorting order starts at -15000 + tileCount + 10. Example: 58 by 6 tiles
        // gives -15000 + 348 + 10 = -14642.
        decalBaker = DecalsGroupBaker.CreateDecalsBaker(decalTexturesGroup, 512, startSortingOrder + tileCount + 10);
        decalBaker.BakePerFrameCount = 4;
    }

    /// <summary>
    /// Static, but it reads EnviormentManager.instance, so that manager must already exist when
    /// this runs.
    /// </summary>
    public static void CacheDecals()
    {
        var decalSprites = EnviormentManager.instance.GetDecalSprites();

        foreach (var sprite in decalSprites)
        {
            SpritesForDecals.AddSprite(sprite);
        }
    }

    private void CreateColorChangingDecals(int count)
    {
        colorChangingDecals = new Queue<ColorChangingDecal>(count);
        for (int i = 0; i < count; i++)
        {
            colorChangingDecals.Enqueue(NewColorChangingDecal());
        }
    }

    private ColorChangingDecal NewColorChangingDecal()
    {
        // Each fading decal owns a new SpriteRenderer object parented under this transform.
        return new ColorChangingDecal(new GameObject("Color Changing Decal", new System.Type[] { typeof(SpriteRenderer) }), transform);
    }

    private void CreateSimpleSoldiers(int count)
    {
        simpleSoliders = new Queue<GameObject>(count);
        var soldierPrefab = GameManager.instance.GetSimpleSoldierPrefab();
        for (int i = 0; i < count; i++)
        {
            // Instantiated under this object. Each keeps the prefab's active state until
            // GetSimpleSoldier sets it active.
            simpleSoliders.Enqueue(Instantiate(soldierPrefab, thisTransform));
        }
    }

    private void CreateAttentionSigns()
    {
        // Fixed count; TryGetAttentionSign returns null once all of them are out.
        int count = 100;
        Sprite attentionSprite = GameManager.instance.GetSmallAttentionSignSprite();
        for (int i = 0; i < count; i++)
        {
            GameObject gameObject = new GameObject("Attention Sign", new System.Type[] { typeof(SpriteRenderer) });
            gameObject.transform.SetParent(thisTransform);
            attentionSigns.Enqueue(new AttentionSign(gameObject, attentionSprite));
        }
    }

    private void CreateAddSquadSigns()
    {
        // Fixed count; TryGetAddSquadSign returns null once all of them are out.
        int count = 130;
        Sprite addSquadSprite = GameManager.instance.GetAddSquadSignSprite();
        for (int i = 0; i < count; i++)
        {
            GameObject gameObject = new GameObject("Add Squad", new System.Type[] { typeof(SpriteRenderer) });
            gameObject.transform.SetParent(thisTransform);
            addSquadSigns.Enqueue(new AddSquadSign(gameObject, addSquadSprite));
        }
    }


    private void CreateSquadIsActiveSigns(int count)
    {
        squadIsActiveSigns = new Queue<SquadIsActiveSign>(count + 1);
        Sprite sprite = GameManager.instance.GetSquadIsActiveSignSprite();
        for (int i = 0; i < count; i++)
        {
            GameObject gameObject = new GameObject("Is Active", new System.Type[] { typeof(SpriteRenderer) });
            gameObject.transform.SetParent(thisTransform);
            squadIsActiveSigns.Enqueue(new SquadIsActiveSign(gameObject, sprite));
        }
    }

    public void ReturnEmptyCanon(EmptyCanon canon)
    {
        // Also removes the cannon from the live list searched by
        // TryGetEmptyCanonByMultiplayerIndex, then parks it inactive under this object.
        emptyCanons.Enqueue(canon);
        AllSquadsController.instance.emptyCanons.Remove(canon);
        canon.transform.SetParent(thisTransform);
        canon.gameObject.SetActive(false);
    }

    public void KillArtillerySoldier(GameObject soldier, bool flipX)
    {
        // Reparenting means the soldier is not destroyed along with its former parent while the
        // routine runs. The coroutine is hosted by this pool, so it keeps running whatever happens
        // to that parent.
        soldier.transform.parent = thisTransform;
        StartCoroutine(KillArtillerySoldierRoutine(soldier, flipX));
    }

    IEnumerator KillArtillerySoldierRoutine(GameObject soldier, bool flipX)
    {
        var anim = soldier.GetComponent<Animator>();
        // AlwaysAnimate lets the death animation run even when the soldier is not visible;
        // CullCompletely is restored at the end, before reuse.
        anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        yield return CachedWaitTime.PointOneSeconds;
        anim.SetTrigger("Dead");
        yield return CachedWaitTime.GetWaitTime(4f);
        // The soldier is returned before its sprite is read. Deactivating does not change the
        // SpriteRenderer's sprite, and SetParent keeps the world position, so the dead body uses
        // the last shown frame at the place of death.
        ReturnSimpleSoldier(soldier);
        var spriteRenderer = soldier.GetComponent<SpriteRenderer>();
        CreateDeadBody(soldier.transform.position, spriteRenderer.sprite, flipX);
        // Resets the flip so the next user of this pooled soldier starts unflipped.
        spriteRenderer.flipX = false;
        anim.cullingMode = AnimatorCullingMode.CullCompletely;
    }

    public void ReturnSimpleSoldier(GameObject soldier)
    {
        soldier.transform.SetParent(thisTransform);
        soldier.SetActive(false);
        // Rotation is reset because GetSimpleSoldier sets only position and parent on reuse.
        soldier.transform.rotation = Quaternion.identity;
        simpleSoliders.Enqueue(soldier);
    }

    public void CreateEmptyCanon(FieldCanonType fieldCanonType, Vector3 position, Quaternion rotation, int top, int bottom, int wheel, bool hasAmmo)
    {
        EmptyCanon emptyCanon;

        if (emptyCanons.Count != 0)
        {
            emptyCanon = emptyCanons.Dequeue();
        }
        else
        {
            emptyCanon = Instantiate(EnviormentManager.instance.GetEmptyCanonPrefab(), thisTransform).GetComponent<EmptyCanon>();
        }
        // Example: when a cannon takes index 254, the counter becomes 255 and is reset to 0, so
        // 255 is never assigned.
        emptyCanon.multiplayerIndex = newEmptyCanonMultiplayerIndex;
        newEmptyCanonMultiplayerIndex++;
        if(newEmptyCanonMultiplayerIndex == 255)
        {
            newEmptyCanonMultiplayerIndex = 0;
        }
        emptyCanon.SetProperties(fieldCanonType, position, rotation, top, bottom, wheel, hasAmmo);
        emptyCanon.gameObject.SetActive(true);
        // Registered in the live list so TryGetEmptyCanonByMultiplayerIndex can find it;
        // ReturnEmptyCanon removes it again.
        AllSquadsController.instance.emptyCanons.Add(emptyCanon);
        
    }

    public void ReturnTrap(GameObject trap)
    {
        trap.SetActive(false);
        trap.transform.SetParent(thisTransform);
        traps.Add(trap);
    }

    public void CreateTrap(Vector3 pos, string team)
    {
        GameObject trap;
        if (traps.Count != 0)
        {
            // Takes the earliest returned trap; RemoveAt(0) shifts the rest of the list down.
            trap = traps[0];
            trap.transform.position = pos;
            traps.RemoveAt(0);
        }
        else
        {
            trap = Instantiate(EnviormentManager.instance.GetTrapPrefab(), pos, Quaternion.identity, thisTransform);
        }
        // The team string becomes the object's tag, so it must be a tag defined in the project, or
        // Unity throws.
        trap.tag = team;
        // OnActivate(false) runs before the object is set active.
        trap.GetComponent<Trap>().OnActivate(false);
        trap.SetActive(true);
    }

    public void ReturnCivilRun(GameObject civil)
    {
        var rb = civil.GetComponent<Rigidbody2D>();
        // Parked like soldiers: the rigid body is moved to a random x between -1500 and -900 at y
        // 100, and the edge collider in its children is disabled before the object is deactivated.
        rb.position = new Vector2(Random.Range(-1500f, -900f), 100f);
        var edgeCollider = civil.GetComponentInChildren<EdgeCollider2D>();
        edgeCollider.enabled = false;
        civilsRun.Enqueue(civil);
        civil.transform.SetParent(thisTransform);
        civil.SetActive(false);
    }

    public void CreateCivils(Vector2 startPos, Vector2 targetPos, int animIndex = -1)
    {
        GameObject civil, collider;
        if (civilsRun.Count != 0)
        {
            civil = civilsRun.Dequeue();
            collider = civil.transform.GetChild(1).gameObject;
            // Both paths reset the tags to Untagged and put the collider child on the
            // DestroyableCover layer.
            civil.tag = "Untagged";
            collider.tag = "Untagged";
            collider.layer = LayerMask.NameToLayer("DestroyableCover");
            civil.transform.position = startPos;
            civil.SetActive(true);
            // Initialize runs after SetActive(true); animIndex defaults to -1.
            civil.GetComponent<CivilRun>().Initialize(startPos, targetPos, animIndex);
        }
        else
        {
            civil = Instantiate(GameManager.instance.GetCivilRunPrefab(), startPos, Quaternion.identity, thisTransform);
            collider = civil.transform.GetChild(2).gameObject;
            civil.tag = "Untagged";
            collider.tag = "Untagged";
            collider.layer = LayerMask.NameToLayer("DestroyableCover");
            civil.SetActive(true);
            civil.GetComponent<CivilRun>().Initialize(startPos, targetPos, animIndex);
        }
    }

    public AttentionSign TryGetAttentionSign(Transform newParent, bool bigSign)
    {
        if (attentionSigns.Count == 0)
        {
            return null;
        }
        // The sprite is chosen on each take, so the same sign can switch between big and small
        // between uses.
        Sprite sprite = bigSign ? GameManager.instance.GetBigAttentionSignSprite() : GameManager.instance.GetSmallAttentionSignSprite();
        AttentionSign attention = attentionSigns.Dequeue();
        attention.ChangeParentAndPosition(newParent);
        attention.SetSprite(sprite);
        attention.SetActive(true);
        return attention;
    }

    public void ReturnAttentionSign(AttentionSign sign)
    {
        sign.ChangeParentAndPosition(thisTransform);
        sign.SetActive(false);
        attentionSigns.Enqueue(sign);
    }

    public AddSquadSign TryGetAddSquadSign(Transform newParent)
    {
        if (addSquadSigns.Count == 0)
        {
            return null;
        }
        AddSquadSign sign = addSquadSigns.Dequeue();
        sign.ChangeParentAndPosition(newParent);
        sign.SetActive(true);
        // Tracked so that Update advances the sign each frame until ReturnAddSquadSign removes it.
        activatedAddSquadSigns.Add(sign);
        return sign;
    }

    public void ReturnAddSquadSign(AddSquadSign sign)
    {
        activatedAddSquadSigns.Remove(sign);
        sign.ChangeParentAndPosition(thisTransform);
        sign.SetActive(false);
        addSquadSigns.Enqueue(sign);
    }

    public bool TryGetSquadIsActiveSign(Transform newParent, out SquadIsActiveSign result)
    {
        // Returns false with a null result once all the stored signs are out.
        if (squadIsActiveSigns.Count == 0)
        {
            result = null;
            return false;
        }
        var sign = squadIsActiveSigns.Dequeue();
        sign.ChangeParentAndPosition(newParent);
        sign.SetActive(true);
        result = sign;
        return true;
    }

    public void ReturnSquadIsActiveSign(SquadIsActiveSign sign)
    {
        // Only deactivates and queues the sign; it keeps its current parent until the next
        // TryGetSquadIsActiveSign reparents it.
        sign.SetActive(false);
        squadIsActiveSigns.Enqueue(sign);
    }

    public void OnSpikesCreated(Spikes spikes)
    {
        // Relays to subscribers; with none, nothing happens.
        SpikesCreated?.Invoke(spikes);
    }

    public void OnSpikesDestroyed(Spikes spikes)
    {
        SpikesDestroyed?.Invoke(spikes);
    }

    public FireDamage GetFireDamage()
    {
        FireDamage fireDamage;
        // Stored objects are returned as they are, inactive after Start, while new ones are
        // initialized here; neither path calls SetActive.
        if (fireDamages.Count > 0)
        {
            fireDamage = fireDamages.Dequeue();
        }
        else
        {
            fireDamage = Instantiate(EnviormentManager.instance.GetFireDamagePrefab(), thisTransform);
            fireDamage.Initialize();
        }
        return fireDamage;
    }

    public void ReturnFireDamage(FireDamage fireDamage)
    {
        // EndFire runs on every return, before the object is queued for reuse.
        fireDamage.EndFire();
        fireDamages.Enqueue(fireDamage);
    }

    Queue<T> CreatePrefabs<T>(int capacity, int prefabsCount, T prefab, bool disablePrefabs) where T : MonoBehaviour
    {
        // Builds a queue of prefabsCount instances under this object, optionally inactive;
        // capacity only sizes the queue.
        Queue<T> prefabsType = new Queue<T>(capacity);

        for (int i = 0; i < prefabsCount; i++)
        {
            var instance = Instantiate(prefab, thisTransform);
            if (disablePrefabs)
            {
                instance.gameObject.SetActive(false);
            }
            prefabsType.Enqueue(instance);
        }

        return prefabsType;
    }

    Queue<T> CreatePrefabsAndInitialize<T>(int capacity, int prefabsCount, T prefab, bool disablePrefabs) where T : MonoBehaviour, IInitializeable
    {
        Queue<T> prefabsType = new Queue<T>(capacity);

        for (int i = 0; i < prefabsCount; i++)
        {
            var instance = Instantiate(prefab, thisTransform);
            // Initialize is called while the instance is still active, before it is optionally
            // deactivated.
            instance.Initialize();

            if (disablePrefabs)
            {
                instance.gameObject.SetActive(false);
            }
            prefabsType.Enqueue(instance);
        }

        return prefabsType;
    }
}
