using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A small battle level as its scene would hold it, wired the way Unity's loader sets [SerializeField] fields.
///   var battle = BattleScene.Build(levelBuildIndex);  // the level inactive (the boot root awake): adjust fields, prefabs, ChangeLevel perks before Start()
///   Engine.SceneContent[name] = () => BattleScene.Build(loading: true).Start();  // a level that a scene change loads
///   battle.Start(); Frames(3);     or   BattleScene.Booted()  (build, start, three frames)
///   battle.Tap(worldPoint) taps the field through the camera (touch down, held a frame, up; three frames).
///   BattleScene.Prefab(name, types) / Seal(prefab): in-memory prefab templates (asset-like, never in the world).
///   In place: infantry (squads, privates, officer, flag-bearer, fifer), engineers, field guns, traps, spike fields, the
///   team ultras, the multiplayer winner screen and the level's prices: hire or battle.Squads.InstantiateSquad(...) / CreateEngineers / CreateCanonSquad.
///   Soldier(name, type) / Squad(name, type, spawnType) / Clips(looping, names) build more.
///   battle.Village(x) between Build() and Start(): a flag level's village flag and civils.
///   Other prefabs (sandbags, the level's winner screen): set battle.Units / battle.Enviorment fields between Build() and Start().
/// </summary>
public class BattleScene
{
    public GameObject Root, Camera, CanvasObject, Boot;
    public LevelSettings Level;
    public AllSquadsController Squads;
    public CanvasManager Canvas;
    public MoveCamera MoveCamera;
    public GameManagerSO Units;
    public EnviormentManagerSO Enviorment;
    public LevelData Army;

    public static BattleScene Booted()
    {
        BattleScene battle = Build();
        battle.Start();
        for (int i = 0; i < 3; i++)
            Engine.Tick(1f / 60f);
        return battle;
    }

    /// <summary>With loading, the level is built by Engine.SceneContent into the scene being loaded, the boot root already up.</summary>
    public static BattleScene Build(int levelBuildIndex = 3, bool loading = false)
    {
        var b = new BattleScene();
        PlayerPrefs.SetInt("ai", 0);
        if (!loading)
        {
            SceneManager_SetBuild(levelBuildIndex);
            // The persistent root the boot scene brings, awake from here on (the level is no logo scene, so it stays).
            b.Boot = Program.Boot().gameObject;
        }

        b.Army = Army_();

        // Scene data assets.
        b.Units = Fill(ScriptableObject.CreateInstance<GameManagerSO>());
        b.Enviorment = Fill(ScriptableObject.CreateInstance<EnviormentManagerSO>());
        Prices(b.Units.StandartPrice);
        EnviormentPrefabs(b.Enviorment);
        InfantryPrefabs(b.Units);
        EngineerPrefabs(b.Units);
        CanonPrefabs(b.Units, b.Enviorment);

        b.Root = Inactive("Level");
        Transform root = b.Root.transform;
        b.Level = b.Root.AddComponent<LevelSettings>();
        Set(b.Level, "CameraEndPoses", new[] { 60f, 100f, 150f, 200f });
        b.Level.sizeOfLevel = LevelSettings.LevelSize.Small;
        b.Level.TeamManagerPrefab = Seal(Prefab("Team Manager", typeof(RecourceOfTeam)));
        b.Level.WoodPrefab = Seal(Prefab("Wood", typeof(SpriteRenderer), typeof(MoveToCorner)));
        GameManager gameManager = b.Root.AddComponent<GameManager>();
        Set(gameManager, "manager", b.Units);
        EnviormentManager enviorment = b.Root.AddComponent<EnviormentManager>();
        Set(enviorment, "manager", b.Enviorment);

        GameObject squads = Child(root, "All Squads", typeof(AllSquadsController), typeof(ExplosiveManager));
        b.Squads = squads.GetComponent<AllSquadsController>();
        b.Squads.DeadBodies = Seal(Prefab("Dead Bodies"));
        Set(b.Squads, "ultraRangeVisualizer", Fill(Child(squads.transform, "Ultra Range", typeof(UltraRangeVisualizer)).GetComponent<UltraRangeVisualizer>()));
        ExplosiveManager explosives = squads.GetComponent<ExplosiveManager>();
        foreach (string zone in new[] { "explosion", "grenadeExplosion", "shrapnel", "stoneHit", "molotovExplosion" })
        {
            KillZone kill = World.Get<KillZone>(explosives, zone);
            Set(kill, "team1KillLayerMask", (LayerMask)LayerMask.GetMask("Team1AZ"));
            Set(kill, "team2KillLayerMask", (LayerMask)LayerMask.GetMask("Team2AZ"));
        }
        EffectClips(b.Enviorment);
        b.Enviorment.WinnerScreenMultiplayer = MultiplayerWinnerScreen();
        EffectClips(explosives);
        foreach (GameObject ultra in b.Enviorment.ultraAttacks)
            EffectClips(ultra.GetComponent<UltraBase>());

        Child(root, "Pool", typeof(Pool));
        Child(root, "Shoots", typeof(ShootsManager));
        Child(root, "Build Objects");
        GameObject build1 = Child(root, "Building Team1", typeof(BuildingManager));
        build1.tag = "Team1";
        GameObject build2 = Child(root, "Building Team2", typeof(BuildingManager));
        build2.tag = "Team2";

        b.Camera = Child(root, "Main Camera", typeof(Camera), typeof(MoveCamera));
        b.Camera.tag = "MainCamera";
        b.Camera.GetComponent<Camera>().orthographicSize = 7f;
        b.Camera.transform.position = new Vector3(0f, 0f, -10f);
        b.MoveCamera = b.Camera.GetComponent<MoveCamera>();
        Set(b.MoveCamera, "selectCurve", AnimationCurve.Linear(0, 0, 1, 1));
        b.MoveCamera.SpeedCoefficient = new[] { 0.1f, 0.2f, 0.3f };
        b.MoveCamera.NearNear = Child(root, "Near Hills").transform;
        b.MoveCamera.NearFar = Child(root, "Far Hills").transform;
        b.MoveCamera.FarHills = Child(root, "Farthest Hills").transform;
        Child(b.Camera.transform, "Start Field", typeof(SpriteRenderer), typeof(BoxCollider2D));

        b.CanvasObject = BuildCanvas(root);
        Wire(Child(b.CanvasObject.transform, "Money And Wood", typeof(MoneyAndWoodUI)).GetComponent<MoneyAndWoodUI>());
        SquadInfoIcons(Wire(Child(b.CanvasObject.transform, "Squad Info", typeof(RectTransform), typeof(SquadInformationUI)).GetComponent<SquadInformationUI>()));
        Child(root, "Back Canons", typeof(CreateBackCanons));
        b.Canvas = b.CanvasObject.GetComponent<CanvasManager>();
        // The hire buttons call ButtonAction as the scene's listeners do; the level's button set.
        ButtonAction buttons = b.CanvasObject.AddComponent<ButtonAction>();
        Transform hire = b.CanvasObject.transform.Find("Soldiers");
        hire.GetChild(0).GetComponent<Button>().onClick.AddListener(buttons.OnPvtAdd);
        hire.GetChild(1).GetComponent<Button>().onClick.AddListener(buttons.OnSniperAdd);
        hire.GetChild(2).GetComponent<Button>().onClick.AddListener(buttons.OnGrenadierAdd);
        hire.GetChild(3).GetComponent<Button>().onClick.AddListener(buttons.OnShotgunAdd);
        b.Root.AddComponent<AviableSoldiers>();
        return b;
    }

    /// <summary>What a flag level's scene holds: the village flag at x with its background pole, and the civils prefabs.</summary>
    public CaptureFlag Village(float x)
    {
        CivilPrefabs(Units);
        GameObject pole = Child(Root.transform, "Flag Pole", typeof(SpriteRenderer), typeof(BackgroundFlagPole));
        Set(pole.GetComponent<BackgroundFlagPole>(), "flagTransform", Child(pole.transform, "Flag", typeof(SpriteRenderer), typeof(Animator)).transform);
        Set(pole.GetComponent<BackgroundFlagPole>(), "flagManager", Fill(ScriptableObject.CreateInstance<FlagManagerSO>()));
        CaptureFlag flag = Child(Root.transform, "Village Flag", typeof(CaptureFlag)).GetComponent<CaptureFlag>();
        flag.transform.position = new Vector3(x, 0f);
        Set(flag, "flagPole", pole.GetComponent<BackgroundFlagPole>());
        return flag;
    }

    /// <summary>Wakes the scene as Unity does after loading it.</summary>
    public void Start() => Root.SetActive(true);

    /// <summary>A tap on the field at a world point: touch down, held still for a frame (as a finger's tap is), then up.</summary>
    public void Tap(Vector2 world)
    {
        Vector2 screen = Camera.GetComponent<Camera>().WorldToScreenPoint(world);
        Input.SetTouches(new Touch { position = screen, phase = TouchPhase.Began });
        Engine.Tick(1f / 60f);
        Input.SetTouches(new Touch { position = screen, phase = TouchPhase.Stationary });
        Engine.Tick(1f / 60f);
        Input.SetTouches(new Touch { position = screen, phase = TouchPhase.Ended });
        Engine.Tick(1f / 60f);
        Input.SetTouches();
    }

    // ---- the army the level data gives both teams (the shipped asset holds only their skins) ----

    private static LevelData Army_()
    {
        LevelData data = LevelData.Instance;
        foreach (string team in new[] { "team1Army", "team2Army" })
        {
            object army = typeof(LevelData).GetField(team, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(data);
            var squads = new GeneralSquadInfo[Enum.GetValues(typeof(InfantrySquadType)).Length];
            for (int i = 0; i < squads.Length; i++)
            {
                GeneralSquadInfo info = Fill(ScriptableObject.CreateInstance<GeneralSquadInfo>());
                info.SquadType = (InfantrySquadType)i;
                Set(info, "maxSoldiersTotalCount", 40);
                Set(info, "maxSquadSize", 10);
                Set(info, "maxHealh", 1);
                Set(info, "runSpeedRange", new Vector2(2f, 2.5f));
                Set(info, "rushSpeedRange", new Vector2(3f, 3.5f));
                Set(info, "maxShootRangeDistance", 12f);
                Set(info, "maxEndurance", 10f);
                Set(info, "enduranceToStartRush", 5f);
                Set(info, "chanceToShoot", 100f);
                Set(info, "minChanceBayonet", 30);
                Set(info, "bayonetSkill", 50);
                Set(info, "chanceToKillOnCharge", 50);
                Set(info, "waitBeforeShoot", new Vector2(0.2f, 0.5f));
                Set(info, "waitBeforeStartReload", new Vector2(0.2f, 0.5f));
                Set(info, "reloadTimeWithoutOfficer", new Vector2(3f, 4f));
                Set(info, "reloadTimeWithOfficer", new Vector2(2f, 3f));
                Set(info, "timeBetweenShots", new Vector2(0.1f, 0.3f));
                Set(info.AllInfo, "priceMoney", 50);
                Set(info.AllInfo, "priceWood", 10);
                squads[i] = info;
            }
            Set(army, "squads", squads);
            Set(army, "usedSquadsCount", 4);
            Set(army, "engineer", Fill(ScriptableObject.CreateInstance<GeneralEngineerInfo>()));
            Set(army, "fieldCanon", Fill(ScriptableObject.CreateInstance<GeneralFieldCanonInfo>()));
            Set(army, "farCanon", Fill(ScriptableObject.CreateInstance<GeneralFarCanonInfo>()));
        }
        var canons = new List<GeneralFieldCanonInfo>();
        foreach (FieldCanonType type in Enum.GetValues(typeof(FieldCanonType)))
        {
            GeneralFieldCanonInfo canon = Fill(ScriptableObject.CreateInstance<GeneralFieldCanonInfo>());
            Set(canon, "canonType", type);
            Set(canon, "moveSpeed", 1.5f);
            Set(canon, "shootDistanceRange", new Vector2(10f, 30f));
            canons.Add(canon);
        }
        GeneralFieldCanonInfoGroup group = Fill(ScriptableObject.CreateInstance<GeneralFieldCanonInfoGroup>());
        Set(group, "allFieldCanonInfo", canons.ToArray());
        Set(group, "aviableTopColors", new[] { Color.white });
        Set(data, "allFieldCanonInfoGroup", group);
        return data;
    }

    // ---- the standard price list the level's team prices fall back to: hires cost, and kills pay a share of the victim's price ----

    private static void Prices(PriceList prices)
    {
        (prices.pvtM, prices.pvtW, prices.sniperM, prices.sniperW, prices.grenadierM, prices.grenadierW) = (30, 5, 40, 5, 45, 5);
        (prices.shotgunM, prices.shotgunW, prices.officerM, prices.officerW, prices.flagmanM, prices.flagmanW) = (40, 5, 100, 20, 60, 10);
        (prices.fleitmanM, prices.fleitmanW, prices.engineerM, prices.engineerW, prices.canonSquadM, prices.canonSquadW) = (60, 10, 80, 0, 240, 60);
        (prices.canonArtillerySquadM, prices.canonArtillerySquadW, prices.canonFireM, prices.canonFireW, prices.civilM, prices.civilW) = (30, 5, 300, 0, 20, 4);
        (prices.t2pvtM, prices.t2pvtW, prices.t2sniperM, prices.t2sniperW, prices.t2grenadierM, prices.t2grenadierW) = (30, 5, 40, 5, 45, 5);
        prices.ultraPrices = new UltraPrice[0];
    }

    // ---- prefabs: the scenery/effect templates the managers pool ----

    private static void EnviormentPrefabs(EnviormentManagerSO env)
    {
        GameObject basePrefab = Art("Base", 10, typeof(BoxCollider2D), typeof(SoldiersBase));
        basePrefab.transform.GetChild(1).gameObject.AddComponent<BasePart>();
        Set(basePrefab.GetComponent<SoldiersBase>(), "FlagTransform", basePrefab.transform.GetChild(0).GetChild(0));
        Set(basePrefab.GetComponent<SoldiersBase>(), "manager", Fill(ScriptableObject.CreateInstance<FlagManagerSO>()));
        env.BasePrefab = Seal(basePrefab);
        env.BaseBackgroundFrench = env.BaseBackgroundRussian = new[] { Seal(Art("Base Back", 7, typeof(BaseDestroying))) };
        env.CanonPrefab = Seal(Art("Back Canon", typeof(Canon)));
        env.CoinPickUpPrefab = Seal(Art("Coins", typeof(PoolItems.CoinsPickUp)));
        env.WoodPickUpPrefab = Seal(Art("Wood", typeof(PoolItems.WoodPickUp)));
        env.ExplosiveBarrelPrefab = Seal(Art("Barrel", typeof(PoolItems.ExplosiveBarrel)));
        env.ultraAttacks = new GameObject[0];
        env.FlagToMovePrefab = Seal(Art("Flag To Move", typeof(FlagToMoveSoldiers)));
        env.FlagToMoveAllPrefab = Seal(Art("Flag To Move All", typeof(FlagToMoveSoldiers)));
        env.FallingArtilleryPrefab = Seal(Art("Falling Artillery", typeof(FallingArtillery)));
        env.GrenadePrefab = Seal(Art("Grenade", typeof(GrenadeFly)));
        env.fireDamagePrefab = Seal(Art("Fire Damage", typeof(FireDamage))).GetComponent<FireDamage>();
        env.canvasElementHighlighter = Seal(Wire(Prefab("Element Highlighter", typeof(RectTransform), typeof(ElementHighlighter)).GetComponent<ElementHighlighter>()).gameObject);

        // Traps (a hit box, the kill zone child) and spike fields (three spikes, the kill zone as fourth child); team 2's engineers' trap finder.
        GameObject trap = Prefab("Trap", typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D), typeof(Trap));
        Child(trap.transform, "Kill Zone", typeof(BoxCollider2D), typeof(TrapKillZone)).GetComponent<BoxCollider2D>().isTrigger = true;
        env.TrapPrefab = Seal(trap);
        env.DestroyedTrap = Seal(Prefab("Destroyed Trap", typeof(SpriteRenderer)));
        GameObject spikes = Prefab("Spikes", typeof(PolygonCollider2D), typeof(Spikes));
        for (int i = 0; i < 3; i++)
            Child(spikes.transform, "Spike", typeof(SpriteRenderer));
        Child(spikes.transform, "Kill Zone", typeof(BoxCollider2D), typeof(SpikesKillZone)).GetComponent<BoxCollider2D>().isTrigger = true;
        env.Spikes = Seal(spikes);
        env.SpikePrefab = Seal(Prefab("Spike", typeof(SpriteRenderer)));
        env.Team2TrapsFinder = Seal(Prefab("Traps Finder", typeof(AI.TrapsFinderTeam2)));

        // Every team ultra (the fire one with its fire zone), 6 shells each.
        var ultras = new List<GameObject>();
        foreach (Type type in new[] { typeof(MassiveArtilleryUltra), typeof(SmokeTerritoryUltra), typeof(CreateFireUltra),
            typeof(CreateBarrelsUltra), typeof(CreateSpikesUltra), typeof(MineTerritoryUltra), typeof(UnmineTerritoryUltra) })
        {
            GameObject ultra = Art(type.Name, type);
            Set(ultra.GetComponent<UltraBase>(), "artilleryCount", 6);
            if (ultra.GetComponent<UnmineTerritoryUltra>() is UnmineTerritoryUltra unmine)
            {
                Set(unmine, "unmineHitRadius", 0.5f);
                Set(unmine, "layerToHit", (LayerMask)(-1));
            }
            if (ultra.GetComponent<CreateFireUltra>() is CreateFireUltra fire)
                Set(fire, "fire", Child(ultra.transform, "Fire Zone", typeof(BoxCollider2D), typeof(FireDamage)).GetComponent<FireDamage>());
            ultras.Add(Seal(ultra));
        }
        env.ultraAttacks = ultras.ToArray();
    }

    /// <summary>The multiplayer winner screen: the flag on its pole, the texts and the winner's general in two layers.</summary>
    private static GameObject MultiplayerWinnerScreen()
    {
        GameObject screen = Prefab("Multiplayer Winner Screen", typeof(LevelWinnerMultiplayerBackground));
        LevelWinnerMultiplayerBackground winner = screen.GetComponent<LevelWinnerMultiplayerBackground>();
        Set(winner, "flagManager", Fill(ScriptableObject.CreateInstance<FlagManagerSO>()));
        Set(winner, "flag", Child(Child(screen.transform, "Flagpole").transform, "Flag", typeof(SpriteRenderer), typeof(Animator)).transform);
        Set(winner, "battleTimeText", Child(screen.transform, "Battle Time", typeof(Text), typeof(Animator)).GetComponent<Text>());
        GeneralSkin general = Child(screen.transform, "General", typeof(GeneralSkin)).GetComponent<GeneralSkin>();
        Set(general, "parts", System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(new[] { "Body", "Hat" },
            part => Child(general.transform, part, typeof(SpriteRenderer), typeof(SpriteAnimator)).GetComponent<SpriteAnimator>())));
        Set(winner, "winnerGeneralSkin", general);
        return Seal(Wire(winner).gameObject);
    }

    /// <summary>Every effect animation of the owner's data (nested data too) and effect prefabs: one "Hit" frame that plays once.</summary>
    private static void EffectClips(object owner, int depth = 0)
    {
        for (Type t = owner.GetType(); t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (f.FieldType == typeof(SpriteAnimatorController))
                    f.SetValue(owner, Clips(0, "Hit"));
                else if (f.FieldType == typeof(SpriteAnimatorController[]))
                    f.SetValue(owner, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(new int[6], _ => Clips(0, "Hit"))));
                else if (f.GetValue(owner) is object value)
                    foreach (object item in value is Array array ? System.Linq.Enumerable.Cast<object>(array) : new[] { value })
                        if (item is GameObject prefab)
                            foreach (SpriteAnimator animator in prefab.GetComponentsInChildren<SpriteAnimator>(true))
                                Set(animator, "controller", Clips(0, "Hit"));
                        else if (item is ScriptableObject data && depth < 2)
                            EffectClips(data, depth + 1);
    }

    // ---- infantry: soldier and squad templates as GameManagerSO and Pool hand them out ----

    private static void InfantryPrefabs(GameManagerSO units)
    {
        units.PvtPrefab = units.SniperPrefab = units.GrenadierPrefab = Soldier("Pvt", typeof(PvtSoldier));
        units.ShotgunnerPrefab = Soldier("Shotgunner", typeof(Shotgunner));
        units.OfficerPrefab = Soldier("Officer", typeof(Officer));
        units.FlagManPrefab = Soldier("Flag Man", typeof(FlagMan));
        units.FleitManPrefab = Soldier("Fleit Man", typeof(FleitMan));
        units.PvtSquadPrefab = Squad("Line Squad", typeof(SquadScript), InfantrySquadType.LineInfantry);
        units.SniperSquadPrefab = Squad("Sniper Squad", typeof(SquadScript), InfantrySquadType.Snipers);
        units.GrenadierSquadPrefab = Squad("Grenadier Squad", typeof(SquadScript), InfantrySquadType.Grenadiers);
        units.ShotgunSquadPrefab = Squad("Shotgun Squad", typeof(SquadScript), InfantrySquadType.Shotgun);
    }

    /// <summary>The engineer squad (bags of 5 logs) with its wood finder child, and its engineer (sprite, animator, body; a bayonet zone and a hit box on his team's layer, which also hears the team zone, as children).</summary>
    private static void EngineerPrefabs(GameManagerSO units)
    {
        GameObject engineer = Prefab("Engineer", typeof(SpriteRenderer), typeof(Animator), typeof(Rigidbody2D), typeof(Engineer));
        engineer.GetComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0f));
        Child(engineer.transform, "Bayonet", typeof(BayonetFight));
        Child(engineer.transform, "Hit", typeof(BoxCollider2D), typeof(CoverManagerSoldier), typeof(DeliverRecource));

        GameObject squad = Prefab("Engineers", typeof(SquadEngineer));
        Set(squad.GetComponent<SquadEngineer>(), "EngineerPrefab", Seal(engineer));
        Set(squad.GetComponent<SquadEngineer>(), "engineers", new List<Engineer>());
        Set(squad.GetComponent<SquadEngineer>(), "maxRecourceInBag", 5);
        Child(squad.transform, "Wood Finder", typeof(FindRecources));
        units.EngineerSquadPrefab = Seal(squad);
    }

    /// <summary>
    /// The field-gun squad (destination marker; range body with its left and right trigger boxes on it); its gun (body with
    /// the bayonet trigger; gun with top, bottom, wheel and selection sprites and an ActiveZone hit box); the empty gun; a
    /// sprite on the gun crew.
    /// </summary>
    private static void CanonPrefabs(GameManagerSO units, EnviormentManagerSO env)
    {
        GameObject squad = Prefab("Canon Squad", typeof(CanonSquad));
        Child(squad.transform, "Destination", typeof(SpriteRenderer));
        GameObject range = Child(squad.transform, "Range", typeof(Rigidbody2D), typeof(CanonSquadRangeOfShoot));
        foreach (string side in new[] { "leftRange", "rightRange" })
        {
            BoxCollider2D box = range.AddComponent<BoxCollider2D>();
            (box.isTrigger, box.size) = (true, new Vector2(1f, 20f));
            Set(range.GetComponent<CanonSquadRangeOfShoot>(), side, box);
        }
        units.CanonSquadPrefab = Seal(squad);

        GameObject body = Prefab("Canon", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(CanonBayonetFight));
        body.GetComponent<CircleCollider2D>().isTrigger = true;
        body.GetComponent<CanonBayonetFight>().EnemysVeryNear = new List<Killable>();
        GameObject gun = Child(body.transform, "Gun", typeof(Animator), typeof(CanonInSquad));
        foreach (string part in new[] { "Top", "Bottom", "Wheel", "Selection" })
            Child(gun.transform, part, typeof(SpriteRenderer));
        GameObject hit = Child(gun.transform, "Hit", typeof(BoxCollider2D));
        hit.tag = "ActiveZone";
        Set(gun.GetComponent<CanonInSquad>(), "hitZone", hit.GetComponent<BoxCollider2D>());
        env.SquadCanon = Seal(body);
        GameObject empty = Prefab("Empty Canon", typeof(EmptyCanon));
        GameObject look = Child(empty.transform, "Look");
        foreach (string part in new[] { "Top", "Bottom", "Wheel" })
            Child(look.transform, part, typeof(SpriteRenderer));
        env.EmptyCanonPrefab = Seal(empty);
        units.ArtillerySoldierPrefab.GetComponent<SpriteRenderer>().sprite = (Sprite)Placeholder(typeof(Sprite), 0);
    }

    /// <summary>
    /// The civils prefabs of the unit data: the squad (destination marker first, its crowd sound), a group of
    /// four (body; hit box first, close-combat trigger second) and the plain sprite man each of the four is.
    /// </summary>
    private static void CivilPrefabs(GameManagerSO units)
    {
        GameObject squad = Prefab("Civils", typeof(SquadCivils));
        Child(squad.transform, "Destination", typeof(SpriteRenderer));
        Child(squad.transform, "Crowd", typeof(AudioSource));
        units.CivilsSquadPrefab = Seal(squad);

        GameObject group = Prefab("Civilian", typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(Civilian));
        Child(group.transform, "Hit", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
        GameObject fight = Child(group.transform, "Bayonet", typeof(CircleCollider2D), typeof(CivilBayonetFight));
        fight.GetComponent<CircleCollider2D>().isTrigger = true;
        fight.GetComponent<CircleCollider2D>().radius = 0.3f;
        Set(group.GetComponent<Civilian>(), "MinChanceBayonet", 60f);
        units.CivilsPrefab = Seal(group);

        GameObject man = Prefab("Civil Guy", typeof(SpriteRenderer), typeof(SpriteAnimator));
        units.SimpleSpriteSoldier = Seal(man);
        SpriteAnimatorController clips = Clips(3, "Idle", "Run", "Attack", "Dead");
        foreach (SoldierSpritesInfo info in System.Linq.Enumerable.Concat(new[] { units.CivilFranceFlagInfo, units.CivilRussianFlagInfo }, units.civilsInfo))
            Set(info, "spriteAnimatorController", clips);
    }

    /// <summary>A squad soldier template: sprite, animators, body, its own bayonet check and a cover zone child, which is his hit collider on his team's layer.</summary>
    public static GameObject Soldier(string name, Type soldierType)
    {
        GameObject soldier = Prefab(name, typeof(SpriteRenderer), typeof(Animator), typeof(SpriteAnimator), typeof(Rigidbody2D));
        GameObject hit = Child(soldier.transform, "Cover Zone", typeof(BoxCollider2D), typeof(CoverManagerRifleman));
        hit.tag = "ActiveZone";
        Set(soldier.AddComponent(soldierType), "hitCollider", hit.GetComponent<BoxCollider2D>());
        Fill(soldier.GetComponent(soldierType));
        soldier.AddComponent<BayonetFightSquad>();
        return Seal(soldier);
    }

    /// <summary>A squad template: the squad script, its range-of-shoot zone as first child and a click marker.</summary>
    public static GameObject Squad(string name, Type squadType, InfantrySquadType spawnType)
    {
        GameObject squad = Prefab(name);
        Child(squad.transform, "Range Of Shoot", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SquadRangeOfShootScript));
        GameObject marker = Child(squad.transform, "Click Position", typeof(SpriteRenderer));
        SquadScript script = (SquadScript)Fill(squad.AddComponent(squadType));
        script.squadSpawnType = spawnType;
        script.SquadClickPosition = marker;
        return Seal(squad);
    }

    /// <summary>A blank art prefab: a renderer, animators (the sprite one with blank clips) and child sprite parts (each with three pieces when more than six), plus the given components.</summary>
    public static GameObject Art(string name, params Type[] components) => Art(name, 6, components);

    public static GameObject Art(string name, int parts, params Type[] components)
    {
        GameObject art = Prefab(name, typeof(SpriteRenderer), typeof(Animator), typeof(SpriteAnimator));
        Set(art.GetComponent<SpriteAnimator>(), "controller", SoldierClips());
        for (int i = 0; i < parts; i++)
        {
            GameObject part = Child(art.transform, name + " part " + i, typeof(SpriteRenderer), typeof(Animator));
            for (int j = 0; j < (parts > 6 ? 3 : 0); j++)
                Child(part.transform, "piece " + j, typeof(SpriteRenderer), typeof(Animator));
        }
        foreach (Type t in components)
            Fill(art.AddComponent(t));
        return art;
    }

    // ---- the battle HUD: CanvasManager reads its controls by child position ----

    private static GameObject BuildCanvas(Transform parent)
    {
        GameObject canvas = Child(parent, "Canvas", typeof(RectTransform), typeof(CanvasScaler), typeof(CanvasManager));
        Ui(canvas.transform, "Click Zone");
        Ui(canvas.transform, "Base Info Button");
        Ui(canvas.transform, "Soldiers", 13, 6, 5, 5);
        Ui(canvas.transform, "Building", 11, 6, 5);
        GameObject select = Ui(canvas.transform, "Menu Select", 5, 5);
        select.AddComponent<ButtonMenuSelect>();
        CanvasManager manager = canvas.GetComponent<CanvasManager>();
        manager.FlagsButtons = Ui(canvas.transform, "Flags", 6);
        manager.UltaButtons = Ui(canvas.transform, "Ultras", 7, 4, 5);
        manager.TeamButton = Ui(canvas.transform, "Team", 2).GetComponent<Button>();
        // The canvas scales to 1920 x 1080; the team button sits at the top, 170 down to its lower edge (world y 4.8 at size 7).
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
        RectTransform team = manager.TeamButton.GetComponent<RectTransform>();
        (team.anchoredPosition, team.sizeDelta) = (new Vector2(-120f, -90f), new Vector2(160f, 160f));
        manager.openChatButton = Ui(canvas.transform, "Chat").GetComponent<Button>();
        manager.NotEnoughRec = Ui(canvas.transform, "Not Enough");
        manager.NotEnoughRec.AddComponent<Animator>();
        manager.MainMenu = Ui(canvas.transform, "Level End");
        manager.ExitZone = Ui(canvas.transform, "Exit Zone");
        manager.BaseInfo = Ui(canvas.transform, "Base Info");
        Wire(manager.BaseInfo.AddComponent<BaseInfo>());
        Set(manager, "waitingForPlayer", Ui(canvas.transform, "Waiting"));
        GameObject village = Ui(canvas.transform, "Village Owner", 1);
        manager.VillageOwnerAnimator = village.AddComponent<Animator>();
        return canvas;
    }

    /// <summary>A UI node (image, text, button, slider) with children: widths[0] children each with widths[1..].</summary>
    private static GameObject Ui(Transform parent, string name, params int[] widths)
    {
        GameObject node = Child(parent, name, typeof(RectTransform), typeof(Image), typeof(Text), typeof(Button), typeof(Slider));
        node.GetComponent<Button>().targetGraphic = node.GetComponent<Image>();
        if (widths.Length > 0)
            for (int i = 0; i < widths[0]; i++)
                Ui(node.transform, name + " " + i, widths[1..]);
        return node;
    }

    /// <summary>The selected-squad panel's icon per squad type and its row of icons for a mixed selection.</summary>
    private static void SquadInfoIcons(SquadInformationUI info)
    {
        Type iconType = typeof(SquadInformationUI).GetNestedType("IconInfo", BindingFlags.NonPublic);
        Type rowType = typeof(SquadInformationUI).GetNestedType("MultipleSquadIconInfo", BindingFlags.NonPublic);
        Array icons = Array.CreateInstance(iconType, Enum.GetValues(typeof(SquadInfo.SquadType)).Length - 1);
        for (int i = 0; i < icons.Length; i++)
        {
            object icon = Activator.CreateInstance(iconType, true);
            Set(icon, "type", (SquadInfo.SquadType)i);
            Set(icon, "sprite", Placeholder(typeof(Sprite), 0));
            icons.SetValue(icon, i);
        }
        Array row = Array.CreateInstance(rowType, icons.Length);
        for (int i = 0; i < row.Length; i++)
        {
            object item = Activator.CreateInstance(rowType, true);
            Set(item, "icon", Ui(info.transform, "Icon " + i).GetComponent<Image>());
            Set(item, "countText", Ui(info.transform, "Count " + i).GetComponent<Text>());
            row.SetValue(item, i);
        }
        Set(info, "multipleIconsInfo", icons);
        Set(info, "multipleIcons", row);
    }

    /// <summary>Each unset serialized UI control or object field of a HUD component gets its own child control.</summary>
    public static T Wire<T>(T component) where T : Component
    {
        for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!Object_.IsSerialized(f) || f.GetValue(component) is object value && !value.Equals(null))
                    continue;
                if (f.FieldType == typeof(GameObject))
                    f.SetValue(component, Ui(component.transform, f.Name));
                else if (typeof(Component).IsAssignableFrom(f.FieldType))
                {
                    GameObject node = Ui(component.transform, f.Name);
                    f.SetValue(component, node.GetComponent(f.FieldType) ?? node.AddComponent(f.FieldType));
                }
            }
        return component;
    }

    // ---- building blocks ----

    public static GameObject Inactive(string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        foreach (Type t in components)
            go.AddComponent(t);
        return go;
    }

    public static GameObject Child(Transform parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        foreach (Type t in components)
            go.AddComponent(t);
        return go;
    }

    /// <summary>A prefab template under construction: inactive, so nothing on it wakes.</summary>
    public static GameObject Prefab(string name, params Type[] components) => Inactive(name, components);

    private static readonly FieldInfo isAsset = typeof(GameObject).GetField("isAsset", BindingFlags.Instance | BindingFlags.NonPublic);

    /// <summary>Makes the template an asset as a loaded prefab is: active, yet never in the world.</summary>
    public static GameObject Seal(GameObject prefab)
    {
        foreach (Transform t in prefab.GetComponentsInChildren<Transform>(true))
            isAsset.SetValue(t.gameObject, true);
        prefab.SetActive(true);
        return prefab;
    }

    private static readonly Dictionary<Type, object> art = new Dictionary<Type, object>();

    /// <summary>
    /// Blank art for a data asset: every unset sprite, clip, controller, material, curve, nested data asset
    /// and array of those gets a placeholder (arrays hold six, enough for every team/state index the code uses).
    /// </summary>
    public static T Fill<T>(T asset, int depth = 0) where T : class
    {
        for (Type t = asset.GetType(); t != null && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.GetValue(asset) is object value && !(value is Array a && !a.GetType().GetElementType().IsValueType && System.Linq.Enumerable.All(System.Linq.Enumerable.Cast<object>(a), e => e == null)))
                    continue;
                Type ft = f.FieldType;
                if (asset is Component && (ft == typeof(GameObject) || ft == typeof(GameObject[])))
                    continue;
                if (asset is Component owner && typeof(Component).IsAssignableFrom(ft) && ft.Namespace == "UnityEngine" && Object_.IsSerialized(f))
                {
                    GameObject part = Child(owner.transform, f.Name);
                    f.SetValue(asset, ft == typeof(Transform) ? part.transform : part.AddComponent(ft));
                    continue;
                }
                if (ft.IsArray && Placeholder(ft.GetElementType(), depth) is object item)
                {
                    Array array = Array.CreateInstance(ft.GetElementType(), 6);
                    for (int i = 0; i < 6; i++)
                        array.SetValue(i == 0 ? item : Placeholder(ft.GetElementType(), depth), i);
                    f.SetValue(asset, array);
                }
                else if (Placeholder(ft, depth) is object single)
                    f.SetValue(asset, single);
            }
        return asset;
    }

    private static class Object_
    {
        public static bool IsSerialized(FieldInfo f) => !f.IsStatic && (f.IsPublic || f.IsDefined(typeof(SerializeField)));
    }

    private static object Placeholder(Type type, int depth)
    {
        if (type == typeof(Sprite))
            return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        if (type == typeof(AudioClip))
            return AudioClip.Create("clip", 100, 1, 44100, false);
        if (type == typeof(RuntimeAnimatorController))
            return new RuntimeAnimatorController();
        if (type == typeof(Material))
            return new Material((Shader)null);
        if (type == typeof(SpriteAnimatorController))
            return SoldierClips();
        if (type == typeof(AnimationCurve))
            return AnimationCurve.Linear(0, 0, 1, 1);
        if (type == typeof(GameObject))
            return Seal(Art("Art"));
        if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && depth < 3)
            return Fill(ScriptableObject.CreateInstance(type), depth + 1);
        return null;
    }

    private static readonly string[] soldierClips = { "Idle", "Idle_Stand", "Idle_Sit", "Run", "Rush", "Aim_Stand", "Aim_Sit",
        "Aim_Start", "Aim_Start_NonLine", "Aim_End", "Aim_End_NonLine", "Shoot_Sit", "Shoot_Stand", "Reload_Stand_Start", "Reload_Stand_End",
        "Reload_Sit_Start", "Reload_Sit_End", "From_Run_To_Rush", "Throw_Wait", "Throw_Grenade",
        "Dead_0", "Dead_1", "Dead_2", "Dead_3", "Bayonet_0", "Bayonet_1", "Bayonet_2", "Shoot", "Hit" };

    /// <summary>A sprite animator controller with the named clips, one blank frame each; the first `looping` of them loop.</summary>
    public static SpriteAnimatorController Clips(int looping, params string[] names)
    {
        SpriteAnimatorController controller = ScriptableObject.CreateInstance<SpriteAnimatorController>();
        Sprite frame = (Sprite)Placeholder(typeof(Sprite), 0);
        var clips = new SpriteAnimation[names.Length];
        for (int i = 0; i < clips.Length; i++)
            clips[i] = new SpriteAnimation(names[i], new[] { frame }, SpriteAnimation.FrameRateType.Constant, 0.1f, null, false, null, i < looping, false, null);
        Set(controller, "animations", clips);
        return controller;
    }

    /// <summary>Every clip a soldier plays; the held poses (first seven) loop.</summary>
    private static SpriteAnimatorController SoldierClips() => Clips(7, soldierClips);

    private static void SceneManager_SetBuild(int index)
    {
        var names = new List<string> { "StartLogo", "MainMenu", "Intro" };
        while (names.Count <= index)
            names.Add("Battle " + names.Count);
        UnityEngine.SceneManagement.SceneManager.SetBuildScenes(names.ToArray());
        UnityEngine.SceneManagement.SceneManager.LoadScene(index);
        Engine.Tick(0f);
    }

    public static void Set(object target, string field, object value) => World.Set(target, field, value);
}
