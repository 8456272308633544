/*
 * Acts as the scene-wide hub for both armies, reached through the static instance. It keeps
 * per-team registries of infantry squads (one SoldiersSquadInfo per InfantrySquadType),
 * field-canon squads, engineers, civilians, back canons and ultra attacks, and raises events that
 * mirror squad, soldier, canon and grenade actions. Button methods such as PlusToInfantrySquad,
 * AddCanonSquad, PrepareCanonToShoot, SetCurrentUltra and SetCurrentFlag choose one pending mode,
 * price it against the current team's resources and show the click zone. The next Clicked call
 * then pays and spawns, fires or places a flag, and SetPvtSquadButtonsToNull clears the pending
 * state. CurrentTeamIs1, curRecource and curPriceList decide which side the buttons act for, and
 * ChangeTeamTo switches all three together.
 */
using AI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AllSquadsController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so other components can reach this controller once Awake has run; the
    /// last instance to wake overwrites it.
    /// </summary>
    public static AllSquadsController instance;

    /// <summary>
    /// The events below are raised only by the forwarding methods of the same name further down, so
    /// a listener sees every such action no matter which squad caused it; parameter order matches
    /// those methods' signatures.
    /// </summary>
    public event Action<bool> teamChanged;
    /// <summary>
    /// Arguments follow SquadCreated: squad type as int, soldier count, officer, flagman, fleitman,
    /// target position, team, squad id, first soldier id.
    /// </summary>
    public event Action<int, int,bool, bool, bool, Vector2, bool, byte, ushort> squadCreated;
    /// <summary>
    /// Raised from Clicked just before a player squad is spawned, with the pending type, count and
    /// extras; a listener can set DisableSpawn to true to stop that spawn, because Clicked checks
    /// the flag right after the event.
    /// </summary>
    public event Action<InfantrySquadType, int,bool,bool,bool> squadTryToCreate;
    public event Action<InfantrySquadType, int> soldiersToSquadAdded;

    public event Action<SquadMultplayerInfo, Vector2, bool> squadMoved; // NETWORK!
    public event Action<SquadMultplayerInfo, SquadMultplayerInfo, bool> squadsAdded; //NETWORK!
    public event Action<SquadMultplayerInfo> squadDied;
    public event Action<SquadMultplayerInfo, int, Vector2> squadScared;
    public event Action< bool, float> civilSquadScared;

    //first Value is in team1, second value is engineers count
    public event Action<bool, int> engineersCreatedByPlayer; //NETWORK!
    public event Action<bool, ushort> engineerDied;
    public event Action<Engineer, Recource> engineerSetedNewRecource;
    public event Action<Engineer, Vector2> engineerGoingToBase;

    public event Action<bool> soldiersBaseDestroyed;
    public event Action<bool, float> soldiersBaseHpChanged;

    public event Action<bool, Vector2, int, float> farCanonShootStarted; //NETWORK!
    public event Action<bool, Vector2, Vector2> farCanonsShootStartedBetweenPoints;//NETWORK!

    public event Action<bool,Vector2,byte,int> ultraStarted; // NETWORK!


    public event Action<SquadMultplayerInfo, ushort, Vector2> soldierGoToHelp; // NETWORK!
    public event Action<SquadMultplayerInfo, ushort, DeathCaseForNetwok> soldierDied;// NETWORK!
    public event Action<SquadMultplayerInfo, ushort, byte> soldierDamaged; //NETWORK!

    public event Action<bool, byte,Vector2,short, FieldCanonWeapon> canonSquadShooted; // NETWORK!
    public event Action<bool,  byte, Vector2> canonSquadKilled; // NETWORK!

    public event Action<EmptyCanon, SquadScriptArtillery, FieldCanonType> squadCameToCanon; //NETWORK!

    public event Action<Vector2, Vector2, bool, GrenadeType> grenadeThrowed; //NETWORK!

    /// <summary>
    /// Starts empty and is replaced by the current team's array in Awake and again in ChangeTeamTo.
    /// </summary>
    public SoldiersSquadInfo[] currentTeamInfantrySquads = new SoldiersSquadInfo[0];
    /// <summary>
    /// Indexed by (int)InfantrySquadType, one entry per squad type, built in
    /// InitializeInfantrySquads.
    /// </summary>
    public SoldiersSquadInfo[] team1InfantrySquads;
    public SoldiersSquadInfo[] team2InfantrySquads;
    [Space]
    public CanonSquadsInfo team1Canons = new CanonSquadsInfo(4);
    public CanonSquadsInfo team2Canons = new CanonSquadsInfo(4);
    [SerializeField]
    SquadEngineer Team1Engineers;
    [SerializeField]
    SquadEngineer Team2Engineers;
    [Space]
    public SquadCivils Team1CivilSquad;
    public SquadCivils Team2CivilSquad;
    [Space]
    public List<EmptyCanon> emptyCanons = new List<EmptyCanon>();

    [SerializeField]
    UltraRangeVisualizer ultraRangeVisualizer;
    UltrasHandler team1UltraAttacks;
    UltrasHandler team2UltraAttacks;
    /// <summary>
    /// Points to the handler of the team that the buttons act for; canon firing and
    /// RenderCanonButton read only this one.
    /// </summary>
    BackCanonsHandler currentTeamBackCanons;
    BackCanonsHandler team1BackCanons;
    BackCanonsHandler team2BackCanons;
    [Space]
    //This int varible is showing how many drafted soldiers will be recruting
    [SerializeField]
    int soldiersToCreateCount = 0;
    //This class varible is show to this soldiers what style they would have to fight in
    [SerializeField]
    InfantrySquadType squadToCreateType;
    //This int varible is showing how many engineers will be recruting
    int engineersToCreateCount = 0;
    /// <summary>
    /// True while the field-canon squad button is pressed and the next field click will place a
    /// canon squad.
    /// </summary>
    bool createCanonSquadCanon = false;
    /// <summary>
    /// True while a back-canon shot is armed and waits for its target click.
    /// </summary>
    bool inCanonMode;
    //This int is showing how many civil people will be recruting
    int civilsToCreateCount = 0;
    //This bool is showing which team controls.
    //If it is true, squads created by clicking will be in team1, and if it is false, they go to team 2
    [Space]
    public bool CurrentTeamIs1 = true;
    /// <summary>
    /// Hard caps on the engineer count per team, checked in PlusToEngineerSquad, CreateEngineers
    /// and CheckEngineersCount.
    /// </summary>
    public int maxEngineersTeam1 = 8;
    public int maxEngineersTeam2 = 8;
    /// <summary>
    /// Replaced in Start by a 30-slot ring buffer used by AddDestroyedCanon.
    /// </summary>
    public GameObject[] DestroyedCanons;
    /// <summary>
    /// Holds a prefab until Awake replaces it with a spawned instance parented to this controller.
    /// </summary>
    public GameObject DeadBodies;

    public Transform DeadBodiesTransform;

    private MultiplayerObjectManager multiplayerObjectManager;
    /// <summary>
    /// True as soon as any infantry type of team 1 holds at least one squad; Count here is the
    /// number of squads, not soldiers.
    /// </summary>
    public bool HasTeam1Squads
    {
        get
        {
            foreach (SoldiersSquadInfo infantrySquadInfo in team1InfantrySquads)
            {
                if (infantrySquadInfo.Count > 0)
                    return true;
            }

            return false;
        }
    }
    public bool HasTeam2Squads
    {
        get
        {
            foreach (SoldiersSquadInfo infantrySquadInfo in team2InfantrySquads)
            {
                if (infantrySquadInfo.Count > 0)
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Six movable flags per team; slot 0 comes from the "move all" prefab and slots 1 to 5 from
    /// the ordinary flag prefab, all spawned in Start.
    /// </summary>
    FlagToMoveSoldiers[] team1FlagToMove = new FlagToMoveSoldiers[6];
    FlagToMoveSoldiers[] team2FlagToMove = new FlagToMoveSoldiers[6];
    /// <summary>
    /// Index of the flag whose button is pressed, or -1 when no flag is being placed.
    /// </summary>
    private int currentFlag = -1;
    /// <summary>
    /// Ultra waiting for a target click; None means no ultra is armed.
    /// </summary>
    private UltraType currentUltraToStart = UltraType.None;
    /// <summary>
    /// The spawn-area highlight shown while any spawn mode is pending and hidden again when the
    /// mode ends.
    /// </summary>
    GameObject StartField;

    public bool AddFlagMan = false;
    public bool AddFleitMan = false;
    public bool AddOfficer = false;

    [SerializeField]
    private PriceList curPriceList;
    [SerializeField]
    RecourceOfTeam curRecource;
    /// <summary>
    /// Resource pool of the team the buttons act for; ChangeTeamTo and SetCurrentRecource switch
    /// it.
    /// </summary>
    [SerializeField]
    int currentMoneyPrice;
    [SerializeField]
    int currentWoodPrice;
    public string CurrentTeamTag;
    private ExplosiveManager ThisExplosiveManager;

    private FadeInOutAnimation shootZone;
    private CanvasManager canvas;
    private MoneyAndWoodUI moneyAndWood;

    public bool inBuildingMode;
    public int DeadPeople;

    public bool SoldiersInstantExploding;
    public float rifleShootCoefficient;
    bool canonShootsBetweenPoints = false;
    bool showingArtilleryTarget = false;
    /// <summary>
    /// Counts target clicks in the two-point canon mode: 0 means waiting for the first point, 1
    /// means the first point is stored.
    /// </summary>
    int canonClickPointCount = 0;
    Vector2 firstClickedCanonShootPosition;

    public UnityVector2Event OnCanonShoot = new UnityVector2Event();
    public UnityBoolEvent OnInCanonModeActive = new UnityBoolEvent();

    public AutoSquadsConnector AutoSquadsConnector
    {
        get;
        private set;
    }

    public SelectedSquads SelectedSquads
    {
        get;
        private set;
    }

    public SquadArtilleryCanonsUpdater SquadArtilleryCanonsUpdater
    {
        get;
        private set;
    }

    /// <summary>
    /// Clamps negative values to 0, so subtracting an extra soldier's price that was never added
    /// cannot make the shown price negative; for example 10 minus 15 stores 0.
    /// </summary>
    private int CurrentMoneyPrice
    {
        get
        {
            return currentMoneyPrice;
        }
        set
        {
            currentMoneyPrice = Mathf.Clamp(value, 0, int.MaxValue);
        }
    }

    private int CurrentWoodPrice
    {
        get
        {
            return currentWoodPrice;
        }
        set
        {
            currentWoodPrice = Mathf.Clamp(value, 0, int.MaxValue);
        }
    }

    /// <summary>
    /// Set in Start when the "ai" PlayerPref is 1, which is also its default when the key is
    /// missing.
    /// </summary>
    bool hasAI;

    bool disableSpawn = false;

    public bool DisableSpawn
    {
        get
        {
            return disableSpawn;
        }
        set
        {
            disableSpawn = value;
        }
    }

    /// <summary>
    /// True while any click mode is pending: a soldier, engineer or civil count above zero, an
    /// armed back canon, building mode, canon-squad placement, a chosen flag or an armed ultra.
    /// </summary>
    public bool PrepearingToSpawnSomething
    {
        get
        {
            return soldiersToCreateCount > 0 || 
                engineersToCreateCount > 0 || 
                inCanonMode || 
                inBuildingMode || 
                createCanonSquadCanon ||
                civilsToCreateCount > 0 || 
                currentFlag >= 0 || 
                currentUltraToStart != UltraType.None;
        }
    }
    public SoldiersSquadInfo[] GetTeamInfantrySquads(bool team1)
    {
        if (team1)
        {
            return team1InfantrySquads;
        }
        else
        {
            return team2InfantrySquads;
        }
    }
    /// <summary>
    /// Casts the enum to an array index, so it relies on the arrays having one entry per enum value
    /// in declaration order.
    /// </summary>
    public SoldiersSquadInfo GetTeamInfantrySquadsOfType(bool team1, InfantrySquadType type)
    {
        if (team1)
        {
            return team1InfantrySquads[(int)type];
        }
        else
        {
            return team2InfantrySquads[(int)type];
        }
    }

    public CanonSquadsInfo GetTeamCanonSquads(bool team1)
    {
        if (team1)
        {
            return team1Canons;
        }
        else
        {
            return team2Canons;
        }
    }

    public SquadCivils GetTeamCivilsSquad(bool team1)
    {
        if (team1)
        {
            return Team1CivilSquad;
        }
        else
        {
            return Team2CivilSquad;
        }
    }

    public BackCanonsHandler GetTeamBackCanons(bool team1)
    {
        if (team1)
        {
            return team1BackCanons;
        }
        else
        {
            return team2BackCanons;
        }
    }

    public UltrasHandler GetTeamUltrasHandler(bool team1)
    {
        if (team1)
        {
            return team1UltraAttacks;
        }
        else
        {
            return team2UltraAttacks;
        }
    }

    public bool TeamHasSquads(bool team1)
    {
        if (team1)
        {
            return HasTeam1Squads;
        }
        else
        {
            return HasTeam2Squads;
        }
    }

    public SquadCivils GetCivilSquadByTeam1(bool team1)
    {
        if (team1)
            return Team1CivilSquad;
        else
            return Team2CivilSquad;
    }

    /// <summary>
    /// Registries are built here rather than in Start so they exist before any other component's
    /// Start queries them.
    /// </summary>
    private void Awake()
    {
        instance = this;
        // Replaces the prefab reference with the spawned instance so later dead bodies can be
        // parented under DeadBodiesTransform.
        DeadBodies = Instantiate(DeadBodies, transform.position, transform.rotation,transform);
        DeadBodiesTransform = DeadBodies.GetComponent<Transform>();

        multiplayerObjectManager = gameObject.AddComponent<MultiplayerObjectManager>();
        multiplayerObjectManager.InitializeInstance();

        InitializeInfantrySquads();

        // Must follow InitializeInfantrySquads, since before that both team arrays are still null.
        currentTeamInfantrySquads = CurrentTeamIs1 ? team1InfantrySquads : team2InfantrySquads;
    }

    /// <summary>
    /// Drops every listener of the cleared events so subscribers from the closing scene are not
    /// kept reachable through this object, then shuts down the selection and ultra helpers.
    /// </summary>
    private void OnDestroy()
    {
        squadCreated = null;
        squadTryToCreate = null;
        soldiersToSquadAdded = null;
        squadMoved = null;

        soldierDied = null;
        soldierDamaged = null;
        soldierGoToHelp = null;

        squadDied = null;
        squadScared = null;
        civilSquadScared = null;

        farCanonShootStarted = null;

        ultraStarted = null;

        squadsAdded = null;

        soldiersBaseHpChanged = null;
        soldiersBaseDestroyed = null;

        teamChanged = null;

        engineersCreatedByPlayer = null;
        engineerDied = null;
        engineerSetedNewRecource = null;
        engineerGoingToBase = null;

        grenadeThrowed = null;

        canonSquadShooted = null;
        canonSquadKilled = null;

        SelectedSquads.OnDestroy();
        team1UltraAttacks.OnDestroy();
        team2UltraAttacks.OnDestroy();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Stays null unless AI is enabled; the civil-AI branch below only uses it when hasAI is
        // true.
        AiManager aiManager = null;
        // Created here, so SelectedSquads is null until Start has run and any click or deselect
        // that arrives earlier would find no selection object.
        SelectedSquads = new SelectedSquads();

        canvas = CanvasManager.instance;

        moneyAndWood = MoneyAndWoodUI.Instance;

        ThisExplosiveManager = ExplosiveManager.instance;

        StartField = MoveCamera.instance.StartField.gameObject;
        // Hidden at start; the spawn button methods show it only while a spawn mode is pending.
        StartField.SetActive(false);

        SetImageForTeam();
        // Back canons must exist before RenderCanonButton, which reads currentTeamBackCanons.
        InitializeBackCanons();

        RenderCanonButton();
        InstantiateSquadOfEngineers();

        // Ultra handlers are created before the range visualizer is initialized and before
        // updateTasks collects them.
        InitalizeUltraAttacks();
        ultraRangeVisualizer.Initialize();

        // Fixed ring size for AddDestroyedCanon; the 31st destroyed canon overwrites and destroys
        // the first.
        DestroyedCanons = new GameObject[30];
        if (PlayerPrefs.GetInt("ai", 1) == 1)
        {
            aiManager = gameObject.AddComponent<AiManager>();
            hasAI = true;
        }

        if (CaptureFlag.instance != null)
        {
            // Civil squads exist only on levels with a CaptureFlag; each team gets its own
            // instance, told apart by tag.
            Team1CivilSquad = Instantiate(GameManager.instance.GetCivilSquadPrefab(), transform).GetComponent<SquadCivils>();
            Team1CivilSquad.tag = "Team1";
            Team2CivilSquad = Instantiate(GameManager.instance.GetCivilSquadPrefab(), transform).GetComponent<SquadCivils>();
            Team2CivilSquad.tag = "Team2";

            // Only the team 2 civils get AI control, and only in single-player levels.
            if(hasAI && !LevelSettings.instance.IsMultiplayerLevel)
            {
                AiCivils team2Civils = Team2CivilSquad.gameObject.AddComponent<AiCivils>();
                aiManager.SetCivils(team2Civils);
            }
        }

        // Always starts with team 1 prices; ChangeTeamTo switches the list when the player changes
        // side.
        curPriceList = LevelSettings.instance.team1Prices;
        
        gameObject.AddComponent<MoneyManager>();

        team1FlagToMove = new FlagToMoveSoldiers[6];
        team2FlagToMove = new FlagToMoveSoldiers[6];

        // Slot 0 of each team is the "move all" flag; SetFlagOnMap hides flags 1 to 4 when it is
        // placed.
        team1FlagToMove[0] = Instantiate(EnviormentManager.instance.GetFlagToMoveAllPrefab(), new Vector3(), Quaternion.identity, transform).GetComponent<FlagToMoveSoldiers>();
        team2FlagToMove[0] = Instantiate(EnviormentManager.instance.GetFlagToMoveAllPrefab(), new Vector3(), Quaternion.identity, transform).GetComponent<FlagToMoveSoldiers>();

        team1FlagToMove[0].SetProperties(0, true);
        team2FlagToMove[0].SetProperties(0, false);

        for (int i = 1; i < team1FlagToMove.Length; i++)
        {
            team1FlagToMove[i] = Instantiate(EnviormentManager.instance.GetFlagToMovePrefab(), new Vector3(), Quaternion.identity, transform).GetComponent<FlagToMoveSoldiers>();
            team1FlagToMove[i].SetProperties(i, true);
            team2FlagToMove[i] = Instantiate(EnviormentManager.instance.GetFlagToMovePrefab(), new Vector3(), Quaternion.identity, transform).GetComponent<FlagToMoveSoldiers>();
            team2FlagToMove[i].SetProperties(i, false);
        }
        // The connector is both stored for outside access and ticked through tickTasks below.
        AutoSquadsConnector = new AutoSquadsConnector(this, true, CurrentTeamIs1,7,7);
        var team1Artilery = GetTeamInfantrySquadsOfType(true, InfantrySquadType.Artillery);
        var team2Artilery = GetTeamInfantrySquadsOfType(false, InfantrySquadType.Artillery);
        SquadArtilleryCanonsUpdater = new SquadArtilleryCanonsUpdater(team1Artilery, team2Artilery, this);
        // Tick tasks run one per frame in TickUpdate, with half a second between rounds, instead
        // of every frame.
        tickTasks = new ITick[]
        {
            new SquadsMaxPositionCalculator(this),
            AutoSquadsConnector,
        };
        // Update tasks receive Time.deltaTime every frame from Update.
        updateTasks = new IUpdate[]
        {
            team1BackCanons,
            team2BackCanons,
            team1UltraAttacks,
            team2UltraAttacks,
            new MusicantVolumeUpdater(this),
        };
        // The last three coroutines check LevelSettings.GameEnded and stop after the game ends;
        // the battle cry loop does not.
        StartCoroutine(PlayBattleCry());
        StartCoroutine(FindCoversForSoldier());
        StartCoroutine(FindCloserEnemiesForSoldiers());
        StartCoroutine(TickUpdate());
    }

    //NETWORK!
    public void SoldiersBaseDestroyed(bool team1BaseDestroyed)
    {
        // Each forwarder raises its event only when someone listens; those marked NETWORK in this
        // file carry actions that listeners can send to the other player.
        soldiersBaseDestroyed?.Invoke(team1BaseDestroyed);
    }

    //NETWORK!
    public void SoldiersBaseHpChanged(bool team1Base, float value)
    {
        soldiersBaseHpChanged?.Invoke(team1Base, value);
    }

    //NETWORK!
    public void SquadsAdded(SquadMultplayerInfo fromSquadInfo, SquadMultplayerInfo toSquadInfo, bool updatePositions)
    {
        squadsAdded?.Invoke(fromSquadInfo, toSquadInfo, updatePositions);
    }

    //NETWORK!
    public void SquadMoved(SquadMultplayerInfo squadInfo, Vector2 targetToMove, bool rushing = false)
    {
        squadMoved?.Invoke(squadInfo, targetToMove,rushing);
    }


    //NETWORK!
    public void SquadCreated(int squadType,int count,bool officer,bool flagman, bool fleitman, Vector2 targetPosition, bool inTeam1, byte squadId, ushort soldierStartId)
    {
        squadCreated?.Invoke(squadType, count, officer, flagman, fleitman, targetPosition, inTeam1, squadId, soldierStartId);
    }
    //NETWORK!
    public void SoldierDied(SquadMultplayerInfo squadInfo, ushort soldierIndex, DeathCaseForNetwok deathCase)
    {
        soldierDied?.Invoke(squadInfo, soldierIndex, deathCase);
    }

    //NETWORK!
    public void SoldierDamaged(SquadMultplayerInfo squadInfo, ushort soldierIndex, byte damage)
    {
        soldierDamaged?.Invoke(squadInfo, soldierIndex, damage);
    }

    //NETWORK!
    public void SoldierGoToHelp(SquadMultplayerInfo squadInfo, ushort soldierIndex, Vector2 position)
    {
        soldierGoToHelp?.Invoke(squadInfo, soldierIndex, position);
    }
    //NETWORK!
    public void GrenadeThrowed(Vector2 from, Vector2 to, bool team1Throwed, GrenadeType grenadeType)
    {
        grenadeThrowed?.Invoke(from, to, team1Throwed, grenadeType);
    }

    public void FarCanonShootStarted(bool team1,Vector2 position, int startSeed, float range)
    {
        farCanonShootStarted?.Invoke(team1, position, startSeed, range);
    }

    //NETWORK!
    public void FarCanonShootStartedBetweenPoints(bool team1, Vector2 startPoint, Vector2 endPoint)
    {
        farCanonsShootStartedBetweenPoints?.Invoke(team1, startPoint, endPoint);
    }

    //NETWORK!
    public void UltraStarted(bool team1, Vector2 position, UltraType ultraType, int seed)
    {
        // The ultra type is narrowed to a byte before it is passed to listeners.
        ultraStarted?.Invoke(team1, position, (byte)ultraType, seed);
    }

    //NETWORK!
    public void SquadDied(SquadMultplayerInfo squadInfo)
    {
        squadDied?.Invoke(squadInfo);
    }

    //NETWORK!
    public void SquadScared(SquadMultplayerInfo squadInfo, int scareSeed, Vector2 position)
    {
        squadScared?.Invoke(squadInfo, scareSeed, position);
    }

    public void CivilSquadScared(bool team1Squad,float scareTime)
    {
        civilSquadScared?.Invoke(team1Squad, scareTime);
    }

    //NETWORK!
    public void EngineerDied(bool inTeam1, ushort engineerIndex)
    {
        engineerDied?.Invoke(inTeam1, engineerIndex);
    }

    //NETWORK!
    public void EngineerSetedNewRecource(Engineer engineer, Recource newRecource)
    {
        engineerSetedNewRecource?.Invoke(engineer, newRecource);
    }

    //NETWORK!
    public void EngineerGoingToBase(Engineer engineer, Vector2 basePosition)
    {
        engineerGoingToBase?.Invoke(engineer, basePosition);
    }

    //NETWORK!
    public void CanonSquadKilled(bool team1, byte squadIndex, Vector2 position)
    {
        canonSquadKilled?.Invoke(team1, squadIndex, position);
    }

    //NETWORK!
    public void CanonSquadShooted(bool inTeam1, byte squadIndex, Vector2 position, short seed, FieldCanonWeapon canonWeapon)
    {
        canonSquadShooted?.Invoke(inTeam1, squadIndex, position, seed, canonWeapon);
    }


    public void SquadCameToEmptyCanon(EmptyCanon emptyCanon, SquadScriptArtillery artillerySquad, FieldCanonType fieldCanonType)
    {
        squadCameToCanon?.Invoke(emptyCanon, artillerySquad, fieldCanonType);
    }

    /// <summary>
    /// Ignores clicks on or above the UI click-zone top and clears disableSpawn; otherwise clamps
    /// the y coordinate to the playable band from -7 to 3 and handles only the first pending mode
    /// in this order: selected squads, infantry spawn, engineers, civils, canon squad, flag, ultra,
    /// back-canon shot.
    /// </summary>
    public void Clicked(Vector2 clickPosition, bool firstSquadActive)
    {
        if (clickPosition.y >= canvas.ClickZoneTopPosition)
        {
            disableSpawn = false;
            return;
        }

        // For example a click at y 5.2 below the zone top becomes y 3, and one at y -9 becomes y
        // -7.
        clickPosition.y = Mathf.Clamp(clickPosition.y, -7f, 3f);


        if (SelectedSquads.HasSquads)
        {
            // With a squad selected, a click orders it instead of spawning anything; when
            // firstSquadActive is true the click is left to the selection.
            if (!firstSquadActive)
                SelectedSquads.OnClick(clickPosition);
        }
        else if (soldiersToCreateCount != 0)
        {
            // The event goes out before the spawn so a handler can veto it through DisableSpawn.
            squadTryToCreate?.Invoke(squadToCreateType, soldiersToCreateCount,AddOfficer,AddFlagMan,AddFleitMan);
            if (!disableSpawn)
                InstantiateSquadByClick(clickPosition);
        }
        else if (engineersToCreateCount != 0)
        {
            InstantiateEngineersByClick();
        }
        else if (civilsToCreateCount != 0)
        {
            InstantiateCivilsSquad(clickPosition);
        }
        else if (createCanonSquadCanon)
        {
            InstantiateCanonSquad(clickPosition);
        }

        else if (currentFlag >= 0)
        {
            SetFlagOnMap(clickPosition);
        }
        else if (currentUltraToStart != UltraType.None)
        {
            // An ultra only starts inside the zones drawn by the visualizer; any other click plays
            // the "none" sound and keeps the ultra armed.
            if (ultraRangeVisualizer.PositionInsideAviableZone(clickPosition))
            {
                StartUltraOnClick(clickPosition);
            }
            else
            {
                AudioManager.instance.PlayNoneClick();
            }
        }
        else if (currentTeamBackCanons.CanCanonShoot && inCanonMode)
        {
            if (!canonShootsBetweenPoints)
            {
                // Money and wood are taken in two calls; failing either cancels the whole mode.
                if (!curRecource.TryMinusMoney(CurrentMoneyPrice) || !curRecource.TryMinusWood(CurrentWoodPrice))
                {
                    SetPvtSquadButtonsToNull();
                    return;
                }
                else
                {
                    // Single-point mode: one click pays, starts explosions at that point and
                    // disarms the canons until they reload.
                    ThisExplosiveManager.StartExplosions(clickPosition, CurrentTeamIs1);
                    currentTeamBackCanons.CanCanonShoot = false;
                    inCanonMode = false;
                    RenderCanonButton();
                    OnCanonShoot.Invoke(clickPosition);
                    canvas.HideClickZone();
                    SetPvtSquadButtonsToNull();
                }
            }
            else
            {
                //Show First Point
                if (canonClickPointCount == 0)
                {
                    // First click of two-point mode only stores and marks the start point; nothing
                    // is paid yet.
                    firstClickedCanonShootPosition = clickPosition;
                    canonClickPointCount += 1;
                    shootZone = ThisExplosiveManager.ShowShootPoint(firstClickedCanonShootPosition, 100);
                    showingArtilleryTarget = true;
                }
                else
                {
                    if (!curRecource.TryMinusMoney(CurrentMoneyPrice) || !curRecource.TryMinusWood(CurrentWoodPrice))
                    {
                        SetPvtSquadButtonsToNull();
                        return;
                    }
                    else
                    {
                        ThisExplosiveManager.HideTargetZone(shootZone);
                        showingArtilleryTarget = false;
                        ThisExplosiveManager.StartExplosionsBetweenPoints(firstClickedCanonShootPosition, clickPosition, CurrentTeamIs1);
                        currentTeamBackCanons.CanCanonShoot = false;
                        inCanonMode = false;
                        RenderCanonButton();
                        // Listeners get the midpoint of the two clicks; for example (0, 0) and
                        // (10, -2) give (5, -1).
                        OnCanonShoot.Invoke((clickPosition + firstClickedCanonShootPosition) / 2);
                        canonClickPointCount = 0;
                        SetPvtSquadButtonsToNull();
                    }
                }
            }
        }

        // Reset after every handled click so a vetoed spawn only blocks that one click.
        disableSpawn = false;
    }

    /// <summary>
    /// Cancels every pending mode at once: selection, flag, ultra, spawn counts, the armed back
    /// canon and any two-point target marker.
    /// </summary>
    public void DisableSquadAndSpawn()
    {
        DisabelAllSquads();
        SetCurrentFlag(-1);
        SetCurrentUltra(UltraType.None);
        DoNotSpawnSquad();

        inCanonMode = false;
        if (CanonShootBetweenPoints && showingArtilleryTarget)
        {
            ThisExplosiveManager.HideTargetZone(shootZone);
            showingArtilleryTarget = false;
        }
        canonClickPointCount = 0;
        RenderCanonButton();
        canvas.HideClickZone();
    }

    public void DisabelAllSquads()
    {
        // The +1 circles are shown only for the single selected squad's team and type, so only
        // that set needs to be hidden before unselecting.
        if (SelectedSquads.SquadsCount == 1)
        {
            if (SelectedSquads[0] is SquadScript squadScript)
            {
                DisableAddSquadRenderer(squadScript.inTeam1, squadScript.squadSpawnType);
            }
        }

        SelectedSquads.UnSelectAllSquads();
    }
    public void DoNotSpawnSquad()
    {
        SetPvtSquadButtonsToNull();
    }
    /// <summary>
    /// Checks whether the next step is affordable; with 4 pending soldiers at 10 money each it asks
    /// for 50 money.
    /// </summary>
    bool HasMoneyToAddNewSoldier(int moneyPrice, int woodPrice)
    {
        return curRecource.HasEnoughMoneyAndWood(moneyPrice * (soldiersToCreateCount + 1), woodPrice * (soldiersToCreateCount + 1));
    }


    /// <summary>
    /// Each press adds a third of the squad type's maximum size, rebuilds the price, and turns on
    /// the officer, flagman and musician extras at one third, two thirds and full size when the
    /// type allows them. Returns true while more can still be added; false at the maximum, when out
    /// of space or when resources run short.
    /// </summary>
    public bool PlusToInfantrySquad(InfantrySquadType squadType)
    {
        InfantrySquadType oldType = squadToCreateType;
        squadToCreateType = squadType;
        var infantarySquads = GetTeamInfantrySquadsOfType(CurrentTeamIs1, squadType);
        DisabelAllSquads();
        inCanonMode = false;
        canonClickPointCount = 0;
        RenderCanonButton();
        int priceM = infantarySquads.priceMoney;
        int priceW = infantarySquads.priceWood;
        int maxSquadSize = infantarySquads.maxSquadSize;
        bool hasOfficer = infantarySquads.aviableAdditionalSoldiers.HasFlag(AviableAdditionalSoldiers.Officer);
        bool hasFlagMan = infantarySquads.aviableAdditionalSoldiers.HasFlag(AviableAdditionalSoldiers.Flagman);
        bool hasFleitMan = infantarySquads.aviableAdditionalSoldiers.HasFlag(AviableAdditionalSoldiers.Music);


        if (infantarySquads.HasSpaceForNewSoldiers)
        {
            // The affordability check only applies when pressing the same type again; switching
            // type clears the old count below and starts over.
            if (oldType == squadToCreateType)
            {
                if (!HasMoneyToAddNewSoldier(priceM, priceW))
                {
                    canvas.ShowNotEnoughRecources();
                    if (soldiersToCreateCount == 0)
                        SetPvtSquadButtonsToNull();
                    return false;
                }
            }

            if (soldiersToCreateCount == 0 || oldType != squadToCreateType)
                SetPvtSquadButtonsToNull();
            StartField.SetActive(true);
            canvas.ShowClickZone();
            // With maxSquadSize 12 each press adds 4, giving 4, 8 and 12; a size of 10 adds 3,
            // giving 3, 6, 9 and then 12 clamped to 10.
            soldiersToCreateCount += maxSquadSize / 3;
            // Listeners get the count before it is clamped to maxSquadSize or cut by what the team
            // can afford.
            soldiersToSquadAdded?.Invoke(squadToCreateType, soldiersToCreateCount);
            if (soldiersToCreateCount > maxSquadSize)
            {
                soldiersToCreateCount = maxSquadSize;
            }
            // May lower the count to what money and wood allow; if that reaches 0 the mode is
            // cancelled right below.
            CheckPriceSoldiers(ref soldiersToCreateCount, priceM, priceW);
            CurrentMoneyPrice = soldiersToCreateCount * priceM;
            CurrentWoodPrice = soldiersToCreateCount * priceW;
            moneyAndWood.SetCurrentPrice(CurrentMoneyPrice, CurrentWoodPrice);
            if (soldiersToCreateCount == 0)
            {
                SetPvtSquadButtonsToNull();
                canvas.ShowNotEnoughRecources();
                return false;
            }
            if (soldiersToCreateCount == maxSquadSize)
            {
                SetInfantryButtonMax(squadType);
            }
            canvas.infantryButtons[(int)squadType].SetCount(soldiersToCreateCount);

            if (soldiersToCreateCount >= maxSquadSize && hasFleitMan)
            {
                AddFleitMan = true;
            }

            // maxSquadSize / 3 * 2 uses integer division first; for 10 it is 3 * 2 = 6.
            if (soldiersToCreateCount >= maxSquadSize / 3 * 2 && hasFlagMan)
            {
                AddFlagMan = true;
            }

            if (soldiersToCreateCount >= maxSquadSize / 3 && hasOfficer)
            {
                AddOfficer = true;
            }

            return soldiersToCreateCount != maxSquadSize;
        }
        else
        {
            SetPvtSquadButtonsToNull();
            return false;
        }
    }

    /// <summary>
    /// Each press adds two engineers for the current team, limited by the team's free engineer
    /// slots and its resources. Returns false when the slots are full or the resources are short,
    /// so the caller can stop offering more.
    /// </summary>
    public bool PlusToEngineerSquad()
    {

        SquadEngineer engineers;

        int maxEngineersCount;

        if (CurrentTeamIs1)
        {
            engineers = Team1Engineers;
            maxEngineersCount = maxEngineersTeam1;
        }
        else
        {
            engineers = Team2Engineers;
            maxEngineersCount = maxEngineersTeam2;
        }

        var generalEngineerInfo = LevelData.Instance.GetEngineerInfoOfTeam(CurrentTeamIs1);
        int engineerPriceM = generalEngineerInfo.AllInfo.PriceMoney;
        int engineerPriceW = generalEngineerInfo.AllInfo.PriceWood;
        DisabelAllSquads();
        inCanonMode = false;
        canonClickPointCount = 0;
        RenderCanonButton();
        if (engineers.EngineersCount < maxEngineersCount)
        {
            // Checks the price for one more engineer than already pending; pending engineers are
            // not yet counted in EngineersCount.
            if (!curRecource.HasEnoughMoneyAndWood(engineerPriceM * (engineersToCreateCount + 1), engineerPriceW * (engineersToCreateCount + 1)))
            {
                canvas.ShowNotEnoughRecources();

                if (engineersToCreateCount == 0)
                    SetPvtSquadButtonsToNull();

                return false;
            }

            if (engineersToCreateCount == 0)
                SetPvtSquadButtonsToNull();
            StartField.SetActive(true);
            canvas.ShowClickZone();
            engineersToCreateCount += 2;

            // With a cap of 8 and 5 engineers alive, presses give 2 and then 4, which is cut back
            // to 3.
            if (engineersToCreateCount + engineers.EngineersCount >= maxEngineersCount)
                engineersToCreateCount = maxEngineersCount - engineers.EngineersCount;

            CheckPrice(ref engineersToCreateCount, engineerPriceM, engineerPriceW);
            CurrentMoneyPrice = engineersToCreateCount * engineerPriceM;
            CurrentWoodPrice = engineersToCreateCount * engineerPriceW;
            moneyAndWood.SetCurrentPrice(CurrentMoneyPrice, CurrentWoodPrice);
            if (engineersToCreateCount == maxEngineersCount - engineers.EngineersCount)
            {
                SetEngineersButtonMax();
            }
            canvas.engineerButton.SetCount(engineersToCreateCount);

            return engineersToCreateCount != maxEngineersCount - engineers.EngineersCount;
        }
        else
        {
            SetPvtSquadButtonsToNull();
            return false;
        }

    }

    /// <summary>
    /// Civils are counted in units of four per entry in civilians, capped at 120 units, so 30
    /// entries fill the squad. Each press adds 40, then caps, limits by price and rounds down to a
    /// multiple of four.
    /// </summary>
    public bool PlusToCivilsSquad()
    {
        // Only requires enough resources for four more civils, the smallest amount that can be
        // spawned.
        if (!curRecource.HasEnoughMoneyAndWood(curPriceList.civilM * (civilsToCreateCount + 4), curPriceList.civilW * (civilsToCreateCount + 4)))
        {
            canvas.ShowNotEnoughRecources();
            return false;
        }

        if (civilsToCreateCount == 0)
            SetPvtSquadButtonsToNull();
        civilsToCreateCount += 40;
        if (CurrentTeamIs1)
        {
            // With 25 entries already present the room is 120 - 100 = 20, so a request of 40
            // becomes 20.
            if (civilsToCreateCount > (120 - Team1CivilSquad.civilians.Count * 4))
                civilsToCreateCount = 120 - Team1CivilSquad.civilians.Count * 4;
        }
        else
        {
            if (civilsToCreateCount > (120 - Team2CivilSquad.civilians.Count * 4))
                civilsToCreateCount = 120 - Team2CivilSquad.civilians.Count * 4;
        }

        if (civilsToCreateCount != 0)
        {
            CheckPrice(ref civilsToCreateCount, curPriceList.civilM, curPriceList.civilW);
            // After price limiting, for example 23 becomes 20, so only whole groups of four are
            // paid for and spawned.
            civilsToCreateCount = (civilsToCreateCount / 4) * 4;
            CurrentMoneyPrice = civilsToCreateCount * curPriceList.civilM;
            CurrentWoodPrice = civilsToCreateCount * curPriceList.civilW;
            moneyAndWood.SetCurrentPrice(CurrentMoneyPrice, CurrentWoodPrice);
            inCanonMode = false;
            canonClickPointCount = 0;
            RenderCanonButton();
            DisabelAllSquads();
            StartField.SetActive(true);
            canvas.ShowClickZone();
            canvas.civilsButton.SetCount(civilsToCreateCount);
        }

        else
        {
            return false;
        }

        if (CurrentTeamIs1)
        {
            if (civilsToCreateCount + Team1CivilSquad.civilians.Count * 4 == 120)
            {
                SetCivilsButtonMax();
                return false;
            }
            else
            {
                DisableCivilsButtonMax();
                return true;
            }
        }
        else
        {
            if (civilsToCreateCount + Team2CivilSquad.civilians.Count * 4 == 120)
            {
                SetCivilsButtonMax();
                return false;
            }
            else
            {
                DisableCivilsButtonMax();
                return true;
            }

        }
    }

    /// <summary>
    /// Lowers count to what money allows, then, using that count, to what wood allows; a price of 0
    /// skips its check. With 100 money and a price of 30, 5 becomes 3.
    /// </summary>
    private void CheckPriceSoldiers(ref int count, int priceM, int priceW)
    {
        if (!curRecource.HasEnoughMoney(count * priceM) && priceM != 0)
        {
            count = curRecource.MoneyCount / priceM;
        }
        if (!curRecource.HasEnoughWood(count * priceW) && priceW != 0)
        {
            count = curRecource.WoodCount / priceW;
        }
    }
    /// <summary>
    /// Same reduction as CheckPriceSoldiers, used for engineers and civils.
    /// </summary>
    private void CheckPrice(ref int count, int priceM, int priceW)
    {
        if (!curRecource.HasEnoughMoney(count * priceM) && priceM != 0)
        {
            count = curRecource.MoneyCount / priceM;
        }
        if (!curRecource.HasEnoughWood(count * priceW) && priceW != 0)
        {
            count = curRecource.WoodCount / priceW;
        }
    }
    /// <summary>
    /// Toggles field-canon squad placement: a second press cancels it. Arming needs a free canon
    /// slot and enough resources for one canon, and stores that single price as the pending price.
    /// </summary>
    public bool AddCanonSquad()
    {
        inCanonMode = false;
        canonClickPointCount = 0;
        RenderCanonButton();
        DisabelAllSquads();
        var fieldCanonInfo = LevelData.Instance.GetFieldCanonInfoOfTeam(CurrentTeamIs1);
        int fieldCanonPriceM = fieldCanonInfo.AllInfo.PriceMoney;
        int fieldCanonPriceW = fieldCanonInfo.AllInfo.PriceWood;
        if (createCanonSquadCanon)
        {
            SetPvtSquadButtonsToNull();
            createCanonSquadCanon = false;
            inCanonMode = false;
            canonClickPointCount = 0;
            RenderCanonButton();
            canvas.canonSquadButton.SetPressedState(false);
            StartField.SetActive(false);
            canvas.HideClickZone();
            return true;
        }
        else if (GetTeamCanonSquads(CurrentTeamIs1).HasSpaceForNewCanons)
        {
            bool has = curRecource.HasEnoughMoneyAndWood(fieldCanonPriceM, fieldCanonPriceW);
            if (!has)
            {
                canvas.ShowNotEnoughRecources();
                SetPvtSquadButtonsToNull();
                return false;
            }

            if (!createCanonSquadCanon)
                SetPvtSquadButtonsToNull();
            createCanonSquadCanon = true;
            inCanonMode = false;
            canonClickPointCount = 0;
            RenderCanonButton();
            canvas.canonSquadButton.SetPressedState(createCanonSquadCanon);
            StartField.SetActive(createCanonSquadCanon);
            canvas.ShowClickZone();
            CurrentMoneyPrice = fieldCanonPriceM;
            CurrentWoodPrice = fieldCanonPriceW;
            moneyAndWood.SetCurrentPrice(CurrentMoneyPrice, CurrentWoodPrice);
            return true;
        }
        else
        {
            SetPvtSquadButtonsToNull();
            return false;
        }
    }

    /// <summary>
    /// Toggles the artillery squad mode: a second press while an artillery squad is pending cancels
    /// it, otherwise it arms a crew of 2 with an officer. The whole-squad price from the general
    /// squad info is used once, not per soldier.
    /// </summary>
    public bool AddArtilleryCanonSquad()
    {
        inCanonMode = false;
        canonClickPointCount = 0;
        RenderCanonButton();
        DisabelAllSquads();
        var artillerySquadInfo = LevelData.Instance.GetGeneralSquadInfoOfType(CurrentTeamIs1, InfantrySquadType.Artillery);
        int canonPriceM = artillerySquadInfo.AllInfo.PriceMoney;
        int canonPriceW = artillerySquadInfo.AllInfo.PriceWood;
        if (squadToCreateType == InfantrySquadType.Artillery && soldiersToCreateCount > 0)
        {
            SetPvtSquadButtonsToNull();
            soldiersToCreateCount = 0;
            AddOfficer = false;
            inCanonMode = false;
            canonClickPointCount = 0;
            RenderCanonButton();
            canvas.canonArtillerySquadButton.SetPressedState(false);
            StartField.SetActive(false);
            canvas.HideClickZone();
            return true;
        }
        else if (GetTeamInfantrySquadsOfType(CurrentTeamIs1, InfantrySquadType.Artillery).HasSpaceForNewSoldiers)
        {
            bool has = curRecource.HasEnoughMoneyAndWood(canonPriceM, canonPriceW);
            if (!has)
            {
                canvas.ShowNotEnoughRecources();
                SetPvtSquadButtonsToNull();
                return false;
            }

            if (!(squadToCreateType == InfantrySquadType.Artillery && soldiersToCreateCount > 0))
                SetPvtSquadButtonsToNull();

            squadToCreateType = InfantrySquadType.Artillery;
            soldiersToCreateCount = 2;
            AddOfficer = true;
            inCanonMode = false;
            canonClickPointCount = 0;
            RenderCanonButton();
            canvas.canonArtillerySquadButton.SetPressedState(true);
            StartField.SetActive(true);
            canvas.ShowClickZone();
            CurrentMoneyPrice = canonPriceM;
            CurrentWoodPrice = canonPriceW;
            moneyAndWood.SetCurrentPrice(CurrentMoneyPrice, CurrentWoodPrice);
            return true;
        }
        else
        {
            SetPvtSquadButtonsToNull();
            return false;
        }
    }

    /// <summary>
    /// Toggles one extra soldier (officer, flagman or musician) through the ref flag: turning it
    /// off subtracts its price from the pending total, turning it on first checks that the new
    /// total is affordable. Returns false and optionally shows the warning when nothing changed.
    /// </summary>
    public bool AddAdditionalSoldierToSquad(ref bool addToSquad, int moneyPrice, int woodPrice, ButtonInfo button, bool showNotEnough = true)
    {
        bool change = false;
        if (addToSquad)
        {
            addToSquad = false;
            CurrentMoneyPrice -= moneyPrice;
            CurrentWoodPrice -= woodPrice;
            change = true;

        }
        else
        {
            if (curRecource.HasEnoughMoneyAndWood(CurrentMoneyPrice + moneyPrice, CurrentWoodPrice + woodPrice))
            {
                addToSquad = true;
                CurrentMoneyPrice += moneyPrice;
                CurrentWoodPrice += woodPrice;
                change = true;
            }
        }
        if (change)
        {
            inCanonMode = false;
            canonClickPointCount = 0;
            RenderCanonButton();
            button.SetPressedState(addToSquad);
            moneyAndWood.SetCurrentPrice(CurrentMoneyPrice, CurrentWoodPrice);
            return true;
        }
        else
        {
            if (showNotEnough)
                canvas.ShowNotEnoughRecources();
            return false;
        }
    }


    /// <summary>
    /// Spawns after delayTime seconds, 5 by default; the squad data is looked up when the delay
    /// ends, not when this is called.
    /// </summary>
    public void SpawnSquadDelayed(InfantrySquadType squadType, bool inTeam1, int count,bool officer, bool flagman, bool fleitman, Vector2 targetPosition,bool activateOnStart,bool teleportSquad=false,bool squadInField = false,float delayTime = 5)
    {
        StartCoroutine(SpawnDelyaed(squadType, inTeam1, count,officer, flagman, fleitman, targetPosition,activateOnStart,teleportSquad, squadInField, delayTime));
    }

    IEnumerator SpawnDelyaed(InfantrySquadType squadType,bool inTeam1, int count, bool officer, bool flagman, bool fleitman, Vector2 targetPosition, bool activateOnStart, bool teleportSquad = false, bool squadInField = false, float delayTime = 5)
    {

        yield return CachedWaitTime.GetWaitTime(delayTime);

        InstantiateSquad(squadType,inTeam1, count, officer, flagman,fleitman, targetPosition, activateOnStart,teleportSquad, squadInField);
    }

    /// <summary>
    /// Uses the stored squad data of the team and type; the other overload lets a caller pass
    /// different data.
    /// </summary>
    public SquadScript InstantiateSquad(InfantrySquadType squadType, bool inTeam1, int count, bool officer, bool flagman, bool fleitman, Vector2 targetPosition, bool activateOnStart,bool teleportSquad = false,bool squadInField = false)
    {
        var squadInfo= GetTeamInfantrySquadsOfType(inTeam1, squadType).squadData;
        return InstantiateSquad(squadType, inTeam1, count, officer, flagman, fleitman, targetPosition, activateOnStart,squadInfo, teleportSquad, squadInField);
    }
    /// <summary>
    /// Creates the squad object from the prefab of its type, tags it with the team, registers it
    /// and raises squadCreated before initializing it. The count is capped at the type's
    /// maxSquadSize and extras the type does not allow are turned off; unknown types throw.
    /// </summary>
    public SquadScript InstantiateSquad(InfantrySquadType spawnType, bool inTeam1, int count, bool officer, bool flagman, bool fleitman, Vector2 targetPosition, bool activateOnStart, GeneralSquadInfo generalSquadInfo, bool teleportSquad = false, bool squadInField = false)
    {
        GameObject instantiatedSquad;

        var squads = GetTeamInfantrySquadsOfType(inTeam1, spawnType);

        if (count > squads.maxSquadSize)
            count = squads.maxSquadSize;

        var squadAviableAdditional = squads.aviableAdditionalSoldiers;

        if (officer&&!squadAviableAdditional.HasFlag(AviableAdditionalSoldiers.Officer))
        {
            officer = false;
        }
        if (flagman && !squadAviableAdditional.HasFlag(AviableAdditionalSoldiers.Flagman))
        {
            flagman = false;
        }
        if(fleitman && !squadAviableAdditional.HasFlag(AviableAdditionalSoldiers.Music))
        {
            fleitman = false;
        }
        switch (squads.type)
        {
            case InfantrySquadType.LineInfantry:
                instantiatedSquad = Instantiate(GameManager.instance.GetPvtSquadPrefab(), transform);
                break;
            case InfantrySquadType.Snipers:
                instantiatedSquad = Instantiate(GameManager.instance.GetSniperSquadPrefab(), transform);
                break;
            case InfantrySquadType.Grenadiers:
                instantiatedSquad = Instantiate(GameManager.instance.GetGrenadierSquadPrefab(), transform);
                break;
            case InfantrySquadType.Shotgun:
                instantiatedSquad = Instantiate(GameManager.instance.GetShotgunSquadPrefab(), transform);
                break;
            // Artillery crews are fixed: always an officer, no flagman or musician, and exactly 2
            // soldiers, whatever the caller passed.
            case InfantrySquadType.Artillery:
                officer = true;
                flagman = false;
                fleitman = false;
                instantiatedSquad = Instantiate(GameManager.instance.GetArtilleryCanonSquadPrefab(), transform);
                count = 2;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(spawnType));
        }

        SquadScript squadScript = instantiatedSquad.GetComponent<SquadScript>();
        squadScript.activateOnStart = activateOnStart;
        squadScript.createdInField = squadInField;
        squadScript.startTargetToMove = targetPosition;
        squadScript.TeleportToPosition = teleportSquad;
        if (inTeam1)
            squadScript.tag = "Team1";
        else
            squadScript.tag = "Team2";
        // These fields are set before Initialize so the squad builds itself from them.
        squadScript.startSize = count;
        squadScript.HasFlagMan = flagman;
        squadScript.HasFleitMan = fleitman;
        squadScript.HasOfficer = officer;

        // Registering comes first because the multiplayer ids read right after are only assigned
        // by the registry.
        squads.AddSquad(squadScript, count);
        byte squadId = squadScript.MultiplayerSquadId;
        ushort soldierStartId = squads.GetCurrentNewSoldierMultiplayerId();
       

        SquadCreated((int)spawnType, count, officer, flagman, fleitman, targetPosition, inTeam1, squadId, soldierStartId);
        squadScript.Initialize(generalSquadInfo, spawnType);
        return squadScript;
    }

    /// <summary>
    /// Pays the pending price, spawns the pending squad at the click point and resets the extras.
    /// The click zone stays visible because SetPvtSquadButtonsToNull is called with false.
    /// </summary>
    public void InstantiateSquadByClick(Vector2 clickPosition)
    {
        if (!curRecource.TryMinusMoney(CurrentMoneyPrice) || !curRecource.TryMinusWood(CurrentWoodPrice))
        {
            SetPvtSquadButtonsToNull();
            return;
        }

        InstantiateSquad(squadToCreateType, CurrentTeamIs1,soldiersToCreateCount,AddOfficer, AddFlagMan, AddFleitMan,clickPosition, true);
        AddOfficer = false;
        AddFlagMan = false;
        AddFleitMan = false;

        CheckInfantrySoldiersCount(squadToCreateType);
        SetPvtSquadButtonsToNull(false);
    }

    public AiSquad AiInstantiateSquad(InfantrySquadType squadType, int size, bool hasOfficer, bool hasFlagMan, bool hasFleitMan,bool team1, float basePosition)
    {

        // The target is a random x within 10 units of basePosition and a random y from
        // Random.Range(2, -5); AI squads do not start active.
        var targetPosition = new Vector2(basePosition + UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(2f, -5f));

        GameObject gameObject = InstantiateSquad(squadType, team1, size, hasOfficer, hasFlagMan, hasFleitMan, targetPosition, false).gameObject;

        return gameObject.AddComponent<AiSquad>(); 
        
    }

    /// <summary>
    /// count is in civil units of four per entry; with 28 entries (112 units) a request of 20 is
    /// cut to 8, and nothing happens when there is no room.
    /// </summary>
    public void CreateCivilsSquad(bool inTeam1, int count, Vector3 targetToMove)
    {
        SquadCivils civilSquad = (inTeam1 == true) ? Team1CivilSquad : Team2CivilSquad;

        if (count + civilSquad.civilians.Count * 4 >= 120)
            count = 120 - civilSquad.civilians.Count * 4;

        if (count == 0)
            return;
        civilSquad.InstantiateCivilians(count, targetToMove, false);
    }

    /// <summary>
    /// Pays first, then spawns the pending civils at the target for the current team and refreshes
    /// the max label.
    /// </summary>
    void InstantiateCivilsSquad(Vector2 target)
    {
        if (!curRecource.TryMinusMoney(CurrentMoneyPrice) || !curRecource.TryMinusWood(CurrentWoodPrice))
        {
            SetPvtSquadButtonsToNull();
            return;
        }

        SquadCivils civilSquad;

        if (CurrentTeamIs1)
            civilSquad = Team1CivilSquad;
        else
            civilSquad = Team2CivilSquad;
        civilSquad.InstantiateCivilians(civilsToCreateCount, target, true);
        SetPvtSquadButtonsToNull(false);
        CheckCivilsCount();
    }

    /// <summary>
    /// Unlike CreateCivilsSquad, civilsCount here counts entries, capped at 30, and is multiplied
    /// by four when spawning; 27 entries and a request of 5 spawn 12 units.
    /// </summary>
    public void AiInstantiateCivilsSquads(int civilsCount, bool team1)
    {
        SquadCivils civilSquad = (team1 == true) ? Team1CivilSquad : Team2CivilSquad;

        if (civilsCount + civilSquad.civilians.Count >= 30)
            civilsCount = 30 - civilSquad.civilians.Count;

        if (civilsCount == 0)
            return;
        civilSquad.InstantiateCivilians(civilsCount * 4, civilSquad.TargetToMove, false);
    }

    /// <summary>
    /// Central reset of every pending spawn mode: clears extras, counts and prices, releases the
    /// spawn buttons, hides the spawn field and the extra-soldier buttons, and recomputes every
    /// "max" label. Pass false to keep the click zone shown after a successful spawn.
    /// </summary>
    void SetPvtSquadButtonsToNull(bool hideCkickZone = true)
    {
        AddFleitMan = false;
        AddFlagMan = false;
        AddOfficer = false;
        CurrentMoneyPrice = 0;
        CurrentWoodPrice = 0;
        moneyAndWood.SetCurrentPrice(0, 0);
        soldiersToCreateCount = 0;
        engineersToCreateCount = 0;
        civilsToCreateCount = 0;
        canvas.flagmanButton.SetPressedState(AddFlagMan);
        canvas.fleitmanButton.SetPressedState(AddFleitMan);
        canvas.officerButton.SetPressedState(AddOfficer);
        createCanonSquadCanon = false;
        canvas.canonSquadButton.SetPressedState(createCanonSquadCanon);
        canvas.canonArtillerySquadButton.SetPressedState(false);
        StartField.SetActive(false);
        if(hideCkickZone)
            canvas.HideClickZone();

        canvas.officerButton.SetActive(false);
        canvas.flagmanButton.SetActive(false);
        canvas.fleitmanButton.SetActive(false);

        canvas.engineerButton.HideCount();
        canvas.civilsButton.HideCount();

        // The loop walks every InfantrySquadType by index, hiding each button's pending count
        // after updating its max state.
        int infantryTypesCount = EnumHelper.GetItemsCount<InfantrySquadType>();

        for(int i =0; i < infantryTypesCount; i++)
        {
            InfantrySquadType type = (InfantrySquadType)i;
            CheckInfantrySoldiersCount(type).HideCount();
        }

        CheckCanonsCount();
        CheckEngineersCount();

        // Civil squads exist only on CaptureFlag levels, so their label is checked only when team
        // 1's squad exists.
        if (Team1CivilSquad)
            CheckCivilsCount();
    }

    //When "canon squad" button is active, this method is triggered, when player click on the field
    void InstantiateCanonSquad(Vector2 targetToMove)
    {
        // Pays, creates the canon squad of the team's canon type at the click target and reports
        // it through squadCreated with the canon type in the count slot and fixed values for the
        // type code and first soldier id.
        if (!curRecource.TryMinusMoney(CurrentMoneyPrice) || !curRecource.TryMinusWood(CurrentWoodPrice))
        {

            SetPvtSquadButtonsToNull();
            return;
        }

        FieldCanonType canonType = LevelData.Instance.GetFieldCanonInfoOfTeam(CurrentTeamIs1).CanonType;
        CanonSquad newCanonSquad = CreateCanonSquad(canonType, CurrentTeamIs1, targetToMove, true);
        moneyAndWood.SetCurrentPrice(0, 0);

        SquadCreated(5, (int)canonType, false, false, false, targetToMove, CurrentTeamIs1, newCanonSquad.MultiplayerSquadId, 1337);

        StartField.SetActive(false);
        canvas.HideClickZone();
        createCanonSquadCanon = false;
        canvas.canonSquadButton.SetPressedState(createCanonSquadCanon);
    }

    /// <summary>
    /// Spawns a canon squad, tags it for its team, initializes it with startHp, 6 by default, and
    /// adds it to that team's canon registry.
    /// </summary>
    public CanonSquad CreateCanonSquad(FieldCanonType fieldCanonType, bool team1, Vector2 targetToMove, bool activateOnStart,bool startInField = false,int startHp = 6)
    {
        GameObject fieldCannon = Instantiate(GameManager.instance.GetCanonSquadPrefab(), transform);
        fieldCannon.tag = (team1 == true) ? "Team1" : "Team2";

        CanonSquad newCanonSquad = fieldCannon.GetComponent<CanonSquad>();
        newCanonSquad.startTargetToMove = targetToMove;
        newCanonSquad.activateOnStart = activateOnStart;
        newCanonSquad.Initialize(fieldCanonType, startInField,startHp);
        GetTeamCanonSquads(team1).AddSquad(newCanonSquad);
        return newCanonSquad;
    }
    public AiCanon AiInstantiateCanonSquad(FieldCanonType fieldCanonType, bool team1, Vector2 targetToMove)
    {
        var squadScript = CreateCanonSquad(fieldCanonType, team1, targetToMove, false);

        GameObject gameObject = squadScript.gameObject;

        AiCanon aiCanon = gameObject.AddComponent<AiCanon>();

        return aiCanon;
    }

    /// <summary>
    /// Flips the side and delegates, so ChangeTeamTo does all the switching work.
    /// </summary>
    public void ChangeTeam()
    {
        CurrentTeamIs1 = !CurrentTeamIs1;
        ChangeTeamTo(CurrentTeamIs1);
    }

    /// <summary>
    /// Switches which team the buttons act for: repoints squads, back canons, prices and team icon,
    /// cancels every pending mode, then swaps the price list and resource pool and refreshes all
    /// button states. DisableSquadAndSpawn runs while curRecource still holds the old team.
    /// </summary>
    public void ChangeTeamTo(bool newTeamIsTeam1)
    {
        CurrentTeamIs1 = newTeamIsTeam1;
        teamChanged?.Invoke(newTeamIsTeam1);

        currentTeamInfantrySquads = CurrentTeamIs1 ? team1InfantrySquads : team2InfantrySquads;

        currentTeamBackCanons = GetTeamBackCanons(newTeamIsTeam1);
        currentTeamBackCanons.OnTeamChanged();

        team1UltraAttacks.OnTeamChanged();
        team2UltraAttacks.OnTeamChanged();


        canvas.SetPrices(CurrentTeamIs1);
        SetImageForTeam();
        DisableSquadAndSpawn();

        RenderCanonButton();
        if (CurrentTeamIs1)
        {
            curPriceList = LevelSettings.instance.team1Prices;
            curRecource = RecourceOfTeam.team1;
        }
        else
        {
            curPriceList = LevelSettings.instance.team2Prices;
            curRecource = RecourceOfTeam.team2;
        }
        MoveCamera.instance.SetStartFieldTeamPosition(CurrentTeamIs1);
        DisableCivilsSpawn();
        SetCivilsButton();


        int infantryTypesCount = EnumHelper.GetItemsCount<InfantrySquadType>();

        for (int i = 0; i < infantryTypesCount; i++)
        {
            InfantrySquadType type = (InfantrySquadType)i;
            CheckInfantrySoldiersCount(type);
        }


        CheckCanonsCount();
        CheckEngineersCount();

        if (Team1CivilSquad)
            CheckCivilsCount();
    }

    /// <summary>
    /// Besides the icon, sets CurrentTeamTag, which matches the tags given to spawned squads.
    /// </summary>
    void SetImageForTeam()
    {
        if (!CurrentTeamIs1)
        {
            canvas.TeamIcon.sprite = canvas.Team2Sprite;
            CurrentTeamTag = "Team2";
        }
        else
        {
            canvas.TeamIcon.sprite = canvas.Team1Sprite;
            CurrentTeamTag = "Team1";
        }
    }
    //When player click on the squad and click on "add soldier" button
    //Here all squads are checked(if they have enough space for created soldiers)
    //If so, a circle appears near of this squads(+1 circle), if player click
    //on this circle, new soldiers is added
    public void CheckSquadsForAddSoldiers(bool inTeam1, int soldiersCount, bool squadHasFlagMan, bool squadHasFleitMan, bool squadHasOfficer, InfantrySquadType squadType, float squadPositionX)
    {
        // Hides old circles first, so circles are only shown for squads of the same team and type
        // as the one selected.
        DisableAddSquadRenderer(inTeam1, squadType);

        if (SelectedSquads.SquadsCount == 1)
        {
            if (SelectedSquads.FirstSquad is SquadScript squadScript)
            {
                SoldiersSquadInfo squads = GetTeamInfantrySquadsOfType(inTeam1, squadType);

                // Walks backwards and skips the selected squad, which cannot be merged into
                // itself.
                for (int i = squads.Count - 1; i >= 0; i--)
                {
                    SquadScript squad = squads[i];

                    if (squad != squadScript)
                        squad.CheckIfSquadCanAddSoldiers(soldiersCount, squadHasFlagMan, squadHasFleitMan, squadHasOfficer, squadPositionX);
                }
            }
        }
    }

    void DisableAddSquadRenderer(bool team1, InfantrySquadType squadType)
    {
        SoldiersSquadInfo squads = GetTeamInfantrySquadsOfType(team1, squadType);

        for (int i = squads.Count - 1; i >= 0; i--)
        {
            squads[i].SetRenderOfAddSquad(false);
        }
    }

    /// <summary>
    /// Toggles the armed back-canon shot. It does nothing and returns false while the canons are
    /// reloading; arming needs enough resources for the far-canon price, which becomes the pending
    /// price.
    /// </summary>
    public bool PrepareCanonToShoot()
    {
        DisabelAllSquads();
        DoNotSpawnSquad();
        if (!currentTeamBackCanons.CanCanonShoot)
            return false;

        canonClickPointCount = 0;
        var fieldCanonInfo = LevelData.Instance.GetFarCanonInfoOfTeam(CurrentTeamIs1);
        int canonPriceM = fieldCanonInfo.AllInfo.PriceMoney;
        int canonPriceW = fieldCanonInfo.AllInfo.PriceWood;

        if (inCanonMode)
        {
            inCanonMode = false;
            DisabelAllSquads();
            DoNotSpawnSquad();
            RenderCanonButton();
            SetPvtSquadButtonsToNull();
            return true;
        }
        else
        {
            if (curRecource.HasEnoughMoneyAndWood(canonPriceM, canonPriceW))
            {

                inCanonMode = true;
                DisabelAllSquads();
                DoNotSpawnSquad();
                RenderCanonButton();
                CurrentMoneyPrice = canonPriceM;
                CurrentWoodPrice = canonPriceW;
                moneyAndWood.SetCurrentPrice(CurrentMoneyPrice, CurrentWoodPrice);
                return true;
            }
            else
            {
                canvas.ShowNotEnoughRecources();
                return false;
            }
        }
    }

    public void ReloadCanons(bool team1Reload, int reloadTime)
    {
        GetTeamBackCanons(team1Reload).Reload(reloadTime);
    }

    public void OnUltraReloadEnded(UltraType ultraType, bool isTeam1)
    {

    }

    /// <summary>
    /// Three states: ready and not armed (button enabled, released), ready and armed (button
    /// pressed, click zone and armed indicator shown), or reloading (button disabled).
    /// </summary>
    public void RenderCanonButton()
    {
        if (!inCanonMode && currentTeamBackCanons.CanCanonShoot)
        {
            canvas.canonButton.Interactable = true;
            canvas.canonButton.SetPressedState(false);
            canvas.InCanonMode.SetActive(false);
            OnInCanonModeActive.Invoke(false);
        }
        else if (currentTeamBackCanons.CanCanonShoot && inCanonMode)
        {
            canvas.canonButton.Interactable = true;
            canvas.canonButton.SetPressedState(true);
            canvas.ShowClickZone();
            canvas.InCanonMode.SetActive(true);
            OnInCanonModeActive.Invoke(true);
        }
        else
        {
            canvas.canonButton.Interactable = false;
            canvas.InCanonMode.SetActive(false);
            OnInCanonModeActive.Invoke(false);
        }
    }

    /// <summary>
    /// Builds one SoldiersSquadInfo per InfantrySquadType for each team from the level data, stored
    /// at the enum's integer value.
    /// </summary>
    private void InitializeInfantrySquads()
    {
        int soldierTypesCount = EnumHelper.GetItemsCount<InfantrySquadType>();

        LevelData levelData = LevelData.Instance;

        SoldiersSquadInfo[] InitializeSquadInfo(bool team1)
        {
            SoldiersSquadInfo[] newSqudInfo = new SoldiersSquadInfo[soldierTypesCount];
            for (int i = 0; i < soldierTypesCount; i++)
            {
                InfantrySquadType type = (InfantrySquadType)i;
                var generalSquadInfo = levelData.GetGeneralSquadInfoOfType(team1, type);
                newSqudInfo[i] = new SoldiersSquadInfo(generalSquadInfo);
            }
            return newSqudInfo;
        }

        team1InfantrySquads = InitializeSquadInfo(true);
        team2InfantrySquads = InitializeSquadInfo(false);
    }

    private void InitializeBackCanons()
    {
        // One shared callback for both teams: any reload end just redraws the button, which reads
        // only the current team's handler.
        Action<IUpdate> onReloadEnded = new Action<IUpdate>(OnReloadEnded);
        team1BackCanons = new BackCanonsHandler(true, this, onReloadEnded);
        team2BackCanons = new BackCanonsHandler(false, this, onReloadEnded);
        // Starts on team 1 whatever CurrentTeamIs1 is; ChangeTeamTo repoints it.
        currentTeamBackCanons = team1BackCanons;
    }

    private void OnReloadEnded(IUpdate sender)
    {
        RenderCanonButton();
    }

    private void InitalizeUltraAttacks()
    {
        GameObject[] ultraAttacksPrefabs = EnviormentManager.instance.GetUltraAttacks();

        // A new root object groups the ultra instances of both teams.
        Transform parent = new GameObject("Ultra Attacks").transform;

        team1UltraAttacks = new UltrasHandler(true);
        team2UltraAttacks = new UltrasHandler(false);

        CreateUltraAttacksAndAddToHandlers(ultraAttacksPrefabs, team1UltraAttacks, parent);
        CreateUltraAttacksAndAddToHandlers(ultraAttacksPrefabs, team2UltraAttacks, parent);
    }

    /// <summary>
    /// Each team gets its own instance of every ultra prefab, so the teams' ultras never share
    /// state.
    /// </summary>
    private void CreateUltraAttacksAndAddToHandlers(GameObject[] ultraAttacksPrefabs, UltrasHandler ultrasHandler, Transform parent)
    {
        foreach (GameObject ultraPrefab in ultraAttacksPrefabs)
        {
            GameObject instantiatedUltra = Instantiate(ultraPrefab, parent);
            UltraBase ultraBase = instantiatedUltra.GetComponent<UltraBase>();
            ultrasHandler.AddUltra(ultraBase);
        }
    }

    public void CheckCivilsCount()
    {
        if (CurrentTeamIs1)
        {
            // 30 entries equal the 120-unit civil cap used by the spawn methods.
            if (Team1CivilSquad.civilians.Count == 30)
            {
                SetCivilsButtonMax();
            }
            else
            {
                DisableCivilsButtonMax();
            }
        }
        else
        {
            if (Team2CivilSquad.civilians.Count == 30)
            {
                SetCivilsButtonMax();
            }
            else
            {
                DisableCivilsButtonMax();
            }
        }
    }

    public void CheckEngineersCount()
    {
        if (CurrentTeamIs1)
        {
            if (Team1Engineers.EngineersCount >= maxEngineersTeam1)
            {
                SetEngineersButtonMax();
            }
            else
            {
                DisableEngineersButtonMax();
            }
        }
        else
        {
            if (Team2Engineers.EngineersCount >= maxEngineersTeam2)
            {
                SetEngineersButtonMax();
            }
            else
            {
                DisableEngineersButtonMax();
            }
        }
    }

    public void CheckCanonsCount()
    {
        if (GetTeamCanonSquads(CurrentTeamIs1).HasSpaceForNewCanons)
            DisableCanonsButtonMax();
        else
            SetCanonsButtonMax();
    }

    /// <summary>
    /// Shows the max label when the type has no room for new soldiers, or when the pending count of
    /// that same type is already at full size; returns the button so callers can chain calls on it.
    /// </summary>
    public CountButtonInfo CheckInfantrySoldiersCount(InfantrySquadType squadType)
    {
        var infantarySquads = GetTeamInfantrySquadsOfType(CurrentTeamIs1, squadType);

        if (!infantarySquads.HasSpaceForNewSoldiers || (soldiersToCreateCount == infantarySquads.maxSquadSize && squadToCreateType == squadType))
        {
            return SetInfantryButtonMax(squadType);
        }
        else
        {
            return DisableInfantryButtonMax(squadType);
        }
    }

    private CountButtonInfo SetInfantryButtonMax(InfantrySquadType squadType)
    {
        CountButtonInfo buttonRenderer = canvas.infantryButtons[(int)squadType];
        buttonRenderer.SetMaxTextActive(true);
        return buttonRenderer;
    }

    private CountButtonInfo DisableInfantryButtonMax(InfantrySquadType squadType)
    {
        CountButtonInfo buttonRenderer = canvas.infantryButtons[(int)squadType];
        buttonRenderer.SetMaxTextActive(false);
        return buttonRenderer;
    }

    private void SetCanonsButtonMax()
    {
        canvas.canonSquadButton.SetMaxTextActive(true);
    }

    private void DisableCanonsButtonMax()
    {
        canvas.canonSquadButton.SetMaxTextActive(false);
    }

    private void SetCivilsButtonMax()
    {
        canvas.civilsButton.SetMaxTextActive(true);
    }

    private void DisableCivilsButtonMax()
    {
        canvas.civilsButton.SetMaxTextActive(false);
    }

    private void SetEngineersButtonMax()
    {
        canvas.engineerButton.SetMaxTextActive(true);
    }

    private void DisableEngineersButtonMax()
    {
        canvas.engineerButton.SetMaxTextActive(false);
    }

    /// <summary>
    /// Clamps the request to the free slots; with a cap of 8, 7 engineers alive and a request of 3,
    /// only 1 is created. Non-positive requests return at once.
    /// </summary>
    public void CreateEngineers(bool team1,int count)
    {
        if (count <= 0)
            return;

        SquadEngineer squadEngineer;
        int maxEngineersCount;

        if (team1)
        {
            squadEngineer = Team1Engineers;
            maxEngineersCount = maxEngineersTeam1;
        }
        else
        {
            squadEngineer = Team2Engineers;
            maxEngineersCount = maxEngineersTeam2;
        }


        int engineersCurrentCount = squadEngineer.EngineersCount;
        if (engineersCurrentCount + count > maxEngineersCount)
        {
            count = maxEngineersCount - engineersCurrentCount;
        }
        squadEngineer.InstantiateEngeineers(count);
    }

    /// <summary>
    /// Each team gets one engineer squad object, told apart by its tag.
    /// </summary>
    private void InstantiateSquadOfEngineers()
    {
        GameObject SquadEnginneersTeamUchastniki = Instantiate(GameManager.instance.GetEngineerSquadPrefab(), transform);
        SquadEnginneersTeamUchastniki.tag = "Team1";
        Team1Engineers = SquadEnginneersTeamUchastniki.GetComponent<SquadEngineer>();

        SquadEnginneersTeamUchastniki = Instantiate(GameManager.instance.GetEngineerSquadPrefab(), transform);
        SquadEnginneersTeamUchastniki.tag = "Team2";
        Team2Engineers = SquadEnginneersTeamUchastniki.GetComponent<SquadEngineer>();
    }

    /// <summary>
    /// Pays the pending price in one call, creates the engineers and reports the count before
    /// SetPvtSquadButtonsToNull clears it.
    /// </summary>
    public void InstantiateEngineersByClick()
    {
        if (!curRecource.TryMinusMoneyAndWood(CurrentMoneyPrice, CurrentWoodPrice))
        {
            SetPvtSquadButtonsToNull();
            return;
        }
        CreateEngineers(CurrentTeamIs1, engineersToCreateCount);
        engineersCreatedByPlayer?.Invoke(CurrentTeamIs1, engineersToCreateCount);
        SetPvtSquadButtonsToNull();

        CheckEngineersCount();
    }

    /// <summary>
    /// Keeps the last 30 wrecks: the slot at currentCanon has its old wreck destroyed before the
    /// new one is stored, then the index wraps to 0.
    /// </summary>
    public void AddDestroyedCanon(GameObject canon)
    {
        if (DestroyedCanons[currentCanon] != null)
        {
            Destroy(DestroyedCanons[currentCanon]);
        }
        DestroyedCanons[currentCanon] = canon;
        currentCanon++;
        if (currentCanon >= DestroyedCanons.Length)
        {
            currentCanon = 0;
        }
    }

    /// <summary>
    /// Finds the registry from the squad's own multiplayer info, logs an error when removal fails,
    /// optionally raises squadDied, and destroys the object even if removal failed.
    /// </summary>
    public void DestroySquad(SquadScript squad, bool triggerEvent)
    {
        SquadMultplayerInfo multplayerInfo = squad.MultiplayerInfo;

        bool destroyedSuccess = GetTeamInfantrySquadsOfType(multplayerInfo.inTeam1, multplayerInfo.SquadTypeAsInfantry).RemoveSquad(squad);

        if (!destroyedSuccess)
        {
            Debug.LogError("Не удалось удалить отряд из списка отрядов!");
        }

        if(triggerEvent)
            SquadDied(squad.MultiplayerInfo);

        Destroy(squad.gameObject);
    }

    [SerializeField]
    int currentCanon;

    public void CreateCanonInField(FieldCanonType fieldCanonType, Vector3 position, bool team1, Quaternion rotation, bool hasAmmo, bool addAi, int startHp = 6)
    {
        CreateCanonInField(fieldCanonType, position, -1, -1, -1, team1, rotation, hasAmmo, addAi,false, startHp);
    }

    /// <summary>
    /// Places a ready-made canon at a fixed spot, already in the field, with the given sprite
    /// parts, rotation and ammo state; AI control is added only if an AiManager exists for that
    /// team.
    /// </summary>
    public void CreateCanonInField(FieldCanonType fieldCanonType, Vector3 position,int top,int bottom,int wheel, bool team1, Quaternion rotation, bool hasAmmo, bool addAi,bool activateSquad,int startHp)
    {
        CanonSquad newCanonScript = CreateCanonSquad(fieldCanonType, team1, position, activateSquad, true, startHp);
        newCanonScript.SetSprites(top, bottom,wheel, position, rotation, hasAmmo);

        if (addAi && AiManager.GetAiManager(team1) != null)
        {
            AiManager.GetAiManager(team1).AddNewAiCanon(newCanonScript.gameObject.AddComponent<AiCanon>());
        }
    }

    /// <summary>
    /// Only acts when civils are pending, so other pending modes keep their spawn field and click
    /// zone.
    /// </summary>
    public void DisableCivilsSpawn()
    {
        if(civilsToCreateCount != 0)
        {
            civilsToCreateCount = 0;
            StartField.SetActive(false);
            canvas.HideClickZone();
            canvas.civilsButton.HideCount();
        }
    }

    /// <summary>
    /// On CaptureFlag levels the civils button is usable only by the team holding the village:
    /// France maps to team 1, Russia to team 2, any other owner disables it.
    /// </summary>
    public void SetCivilsButton()
    {
        if (CaptureFlag.instance)
        {
            switch (CaptureFlag.instance.villageOwner)
            {
                case CaptureFlag.VillageOwner.France:
                    canvas.civilsButton.Interactable = CurrentTeamIs1 == true;
                    break;
                case CaptureFlag.VillageOwner.Russia:
                    canvas.civilsButton.Interactable = CurrentTeamIs1 == false;
                    break;
                default:
                    canvas.civilsButton.Interactable = false;
                    break;
            }
        }
    }

    /// <summary>
    /// After cancelling input, sends a random half of each team's squads (a coin flip per squad)
    /// towards a point: past FinalXEndPose when team 1 wins, at x -40 and -25 otherwise.
    /// </summary>
    public void SoldiersGoToDefeatedBase(bool team1Win)
    {
        DisableSquadAndSpawn();

        Vector2 team1Base, team2Base;

        if (team1Win)
        {
            team1Base = new Vector2(LevelSettings.instance.FinalXEndPose + 5, 0);
            team2Base = new Vector2(LevelSettings.instance.FinalXEndPose + 20, 0);
        }
        else
        {
            team1Base = new Vector2(-40, 0);
            team2Base = new Vector2(-25, 0);
        }

        for (int i = 0; i < team1InfantrySquads.Length; i++)
        {
            SoldiersSquadInfo squads = team1InfantrySquads[i];
            for (int j = squads.Count - 1; j >= 0; j--)
            {
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    squads[j].SquadTargetToMove = team1Base;
                }
            }
        }

        for (int i = 0; i < team2InfantrySquads.Length; i++)
        {
            SoldiersSquadInfo squads = team2InfantrySquads[i];
            for (int j = squads.Count - 1; j >= 0; j--)
            {
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    squads[j].SquadTargetToMove = team2Base;
                }
            }
        }
    }

    /// <summary>
    /// Clears the middle of the level: squads near the centre or crossing it are sent back towards
    /// their side's edge, civils likewise, and all engineers and canon squads are removed.
    /// </summary>
    public void MoveSoldiersAwayFromCenterOfLevel()
    {
        // With a CameraEndPose of 200 the centre is 100, and the bases become x 0 and x 200.
        float centerOfLevel = LevelSettings.instance.CameraEndPose / 2;

        Vector2 team1Base = new Vector2(0, 0);
        Vector2 team2Base = new Vector2(LevelSettings.instance.CameraEndPose, 0);

        for (int i = 0; i < team1InfantrySquads.Length; i++)
        {
            CheckSquadsAndSetPositionNearBase(team1InfantrySquads[i], team1Base, team2Base, centerOfLevel);
        }


        for (int i = 0; i < team2InfantrySquads.Length; i++)
        {
            CheckSquadsAndSetPositionNearBase(team2InfantrySquads[i], team1Base, team2Base, centerOfLevel);
        }

        if(Team1CivilSquad != null && Team2CivilSquad != null)
        {
            Team1CivilSquad.SetTargetToMove(GetPositionForSquadIfInCenter(Team1CivilSquad.Position, Team1CivilSquad.TargetToMove.x, team1Base, team2Base, centerOfLevel), false);
            Team2CivilSquad.SetTargetToMove(GetPositionForSquadIfInCenter(Team2CivilSquad.Position, Team2CivilSquad.TargetToMove.x, team1Base, team2Base, centerOfLevel), false);
        }

        Team1Engineers.KillAllEngineers();
        Team2Engineers.KillAllEngineers();

        var canonSquads = GetTeamCanonSquads(true);

        // Walks backwards because DestroySquad may remove the entry from this registry while
        // looping.
        for (int i = canonSquads.Count - 1; i >= 0; i--)
        {
            canonSquads[i].DestroySquad();
        }

        canonSquads = GetTeamCanonSquads(false);

        for (int i = canonSquads.Count - 1; i >= 0; i--)
        {
            canonSquads[i].DestroySquad();
        }
    }

    /// <summary>
    /// A squad is moved when its position or target lies within the bound of 20 around the centre,
    /// or when it is heading across the centre; it then goes to the base on its current side,
    /// pushed up to 30 units further out. For example a squad at x 130 moving to 80 is sent to x
    /// 200 to 230.
    /// </summary>
    void CheckSquadsAndSetPositionNearBase(SoldiersSquadInfo squads, Vector2 team1Base, Vector2 team2Base, float centerOfLevel)
    {
        for (int i = squads.Count, j = 0; j < i; j++)
        {
            var squad = squads[j];
            float squadPositionX = squad.ActualCenterOfSquadX();
            float squadTargetToMoveX = squad.SquadTargetToMove.x;

            bool positionNearCenter = CachedMath.PositionInBounds(squadPositionX, centerOfLevel, 20);
            bool targetToMoveNearCenter = CachedMath.PositionInBounds(squadTargetToMoveX, centerOfLevel, 20);

            bool squadPositionLeftThenGo = (squadPositionX < centerOfLevel && squadTargetToMoveX > centerOfLevel);
            bool squadPositionRightThenGo = (squadPositionX > centerOfLevel && squadTargetToMoveX < centerOfLevel);

            if (positionNearCenter || targetToMoveNearCenter || squadPositionLeftThenGo || squadPositionRightThenGo)
            {
                if (squadPositionX > centerOfLevel)
                {
                    Vector2 newPos = team2Base;
                    newPos.x += UnityEngine.Random.Range(0f, 30f);
                    squad.SquadTargetToMove = newPos;
                }
                else
                {
                    Vector2 newPos = team1Base;
                    newPos.x -= UnityEngine.Random.Range(0f, 30f);
                    squad.SquadTargetToMove = newPos;
                }
                squad.CalculatePosOfSoldier(false);
            }
        }
    }

    /// <summary>
    /// Civil variant with a bound of 10: returns the base on the squad's side when it is near or
    /// heading across the centre, otherwise its current position, so the squad stops where it is.
    /// </summary>
    Vector2 GetPositionForSquadIfInCenter(Vector2 squadPosition, float targetToMove, Vector2 team1Base, Vector2 team2Base, float centerOfLevel)
    {
        bool squadPositionNearCenter = CachedMath.PositionInBounds(squadPosition.x, centerOfLevel, 10);
        bool targetToMoveNearCenter = CachedMath.PositionInBounds(targetToMove, centerOfLevel, 10);
        bool squadPositionLeftThenGo = (squadPosition.x < centerOfLevel && targetToMove > squadPosition.x);
        bool squadPositionRightThenGo = (squadPosition.x > centerOfLevel && targetToMove < centerOfLevel);

        if (squadPositionNearCenter || targetToMoveNearCenter || squadPositionLeftThenGo || squadPositionRightThenGo)
        {
            if (squadPosition.x > centerOfLevel)
            {
                return team2Base;
            }
            else
            {
                return team1Base;
            }
        }
        else
        {
            return squadPosition;
        }
    }

    /// <summary>
    /// Sums MovingSoldiers over every squad of both teams on each read.
    /// </summary>
    public int AllMovingSoldiers
    {
        get
        {
            int movingSoldiers = 0;

            foreach (SoldiersSquadInfo infantrySquadInfo in team1InfantrySquads)
            {
                for (int i = infantrySquadInfo.Count - 1; i >= 0; i--)
                {
                    movingSoldiers += infantrySquadInfo[i].MovingSoldiers;
                }
            }
            foreach (SoldiersSquadInfo infantrySquadInfo in team2InfantrySquads)
            {
                for (int i = infantrySquadInfo.Count - 1; i >= 0; i--)
                {
                    movingSoldiers += infantrySquadInfo[i].MovingSoldiers;
                }
            }

            return movingSoldiers;
        }
    }

    /// <summary>
    /// Only the argument for the current side is kept.
    /// </summary>
    public void SetCurrentRecource(RecourceOfTeam team1,RecourceOfTeam team2)
    {
        if (CurrentTeamIs1) //If we are on team1 than...
            curRecource = team1;
        else
            curRecource = team2; //vice versa
    }
    
    /// <summary>
    /// Integers outside 0 to 7 are logged and treated as None, which clears any armed ultra.
    /// </summary>
    public bool SetCurrentUltra(int ultra)
    {
        if(ultra < 0 || ultra > 7)
        {
            Debug.LogError("Ultra Index Is Out Of Range. Seted To None");
            return SetCurrentUltra(UltraType.None);
        }
        return SetCurrentUltra((UltraType)ultra);
    }

    /// <summary>
    /// Choosing the armed ultra again disarms it. Every ultra button is released first, then the
    /// chosen one is pressed and its allowed zones are drawn from the ultra's offsets to both
    /// bases; the method always returns true.
    /// </summary>
    public bool SetCurrentUltra(UltraType newUltra)
    {
        bool isClear = newUltra == currentUltraToStart;
        if (isClear)
        {
            newUltra = UltraType.None;
        }

        currentUltraToStart = newUltra;

        foreach (var button in canvas.ultraButtons)
        {
            button.Value.SetPressedState(false);
        }

        if (newUltra != UltraType.None)
        {
            DisabelAllSquads();
            canvas.ShowClickZone();
            canvas.ultraButtons[newUltra].SetPressedState(true);
            UltraBase ultra = GetTeamUltrasHandler(CurrentTeamIs1).GetUltra(newUltra);
            ultraRangeVisualizer.VisualizeZones(CurrentTeamIs1, ultra.OffsetFromTeamBase,ultra.OffsetFromEnemyBase);
        }
        else if (isClear)
        {
            canvas.HideClickZone();
        }
        if (newUltra == UltraType.None)
        {
            ultraRangeVisualizer.HideZones();
        }

        return true;
    }

    /// <summary>
    /// A negative value cancels flag placement and resets every flag button to white; otherwise the
    /// chosen button turns grey, the previous one white, and the click zone is shown.
    /// </summary>
    public void SetCurrentFlag(int flagType)
    {
        if (flagType < 0)
        {
            for (int i = canvas.flagButtonsImages.Length, j = 0; j < i; j++)
            {
                canvas.flagButtonsImages[j].color = white;
            }
        }
        else
        {
            canvas.ShowClickZone();
            DisabelAllSquads();
            if (currentFlag >= 0)
            {
                canvas.flagButtonsImages[currentFlag].color = white;
            }

            canvas.flagButtonsImages[flagType].color = grey;
        }
        currentFlag = flagType;
    }

    /// <summary>
    /// The ultra result is not checked; the target marker is shown and the ultra disarmed either
    /// way.
    /// </summary>
    void StartUltraOnClick(Vector2 position)
    {
        StartUltraAt(position, CurrentTeamIs1, currentUltraToStart);

        ThisExplosiveManager.ShowShootPoint(position, 6);
        SetCurrentUltra(UltraType.None);
        canvas.HideClickZone();
    }

    bool StartUltraAt(Vector2 position, bool team1Ultra, UltraType type)
    {
        return GetTeamUltrasHandler(team1Ultra).StartUltra(type, position);
    }

    /// <summary>
    /// Relies on currentFlag being at least 0, which Clicked checks first. Placing flag 0 hides
    /// flags 1 to 4 of that team.
    /// </summary>
    public void SetFlagOnMap(Vector3 pos)
    {
        if (CurrentTeamIs1)
        {
            team1FlagToMove[currentFlag].SetPosition(pos);

            if(currentFlag == 0)
            {
                team1FlagToMove[1].DisableFlag();
                team1FlagToMove[2].DisableFlag();
                team1FlagToMove[3].DisableFlag();
                team1FlagToMove[4].DisableFlag();
            }
        }
        else
        {
            team2FlagToMove[currentFlag].SetPosition(pos);

            if (currentFlag == 0)
            {
                team2FlagToMove[1].DisableFlag();
                team2FlagToMove[2].DisableFlag();
                team2FlagToMove[3].DisableFlag();
                team2FlagToMove[4].DisableFlag();
            }
        }
        SetCurrentFlag(-1);
        canvas.HideClickZone();
    }



    static Color grey = new Color(0.5f, 0.5f, 0.5f, 1f);
    static Color white = new Color(1f, 1f, 1f, 1f);

    public float rifleReloadCoefficient = 1f;

    /// <summary>
    /// The check runs one frame later through a coroutine, not inside the caller.
    /// </summary>
    public void AllSquadsCheckEnemys(bool team1Check)
    {
        StartCoroutine(CheckEnemys(team1Check));
    }

    IEnumerator CheckEnemys(bool team1Check)
    {
        yield return null;

        if (team1Check)
        {
            for (int i = 0; i < team1InfantrySquads.Length; i++)
            {
                SoldiersSquadInfo squads= team1InfantrySquads[i];
                for (int j = squads.Count - 1; j >= 0; j--)
                {
                    squads[j].CheckEnemys();
                }
            }
            if (Team1CivilSquad)
            {
                Team1CivilSquad.CheckEnemys();
            }
        }
        else
        {
            for (int i = 0; i < team2InfantrySquads.Length; i++)
            {
                SoldiersSquadInfo squads = team2InfantrySquads[i];
                for (int j = squads.Count - 1; j >= 0; j--)
                {
                    squads[j].CheckEnemys();
                }
            }
            if (Team2CivilSquad)
            {
                Team2CivilSquad.CheckEnemys();
            }
        }

        var canonTeam = GetTeamCanonSquads(team1Check);
        for (int i = canonTeam.Count - 1; i >= 0; i--)
        {
            canonTeam[i].CheckEnemys();
        }
    }

    public bool CanonShootBetweenPoints { get => canonShootsBetweenPoints; set => canonShootsBetweenPoints = value; }

    public AllSquadsController() : base()
    {
    }
    #region Update
    private IUpdate[] updateTasks = Array.Empty<IUpdate>();
    private ITick[] tickTasks = Array.Empty<ITick>();
    void Update()
    {
        float deltaTime = Time.deltaTime;
        foreach (var updateTask in updateTasks)
        {
            updateTask.Update(deltaTime);
        }
    }

    IEnumerator TickUpdate()
    {
        // Runs one tick task per frame and then waits half a second, so with two tasks a round
        // takes two frames plus half a second.
        while (!LevelSettings.instance.GameEnded)
        {
            for (int i = 0; i < tickTasks.Length; ++i)
            {
                tickTasks[i].Tick();
                yield return null;
            }

            yield return CachedWaitTime.HalfSecond;
        }
    }

    /// <summary>
    /// Alternates teams with a random 5 to 10 second wait before each cry.
    /// </summary>
    IEnumerator PlayBattleCry()
    {
        while (true)
        {
            yield return CachedWaitTime.GetRandomWaitTimeInRange(5, 10);
            PlayBattleCry(1,team1InfantrySquads);
            yield return CachedWaitTime.GetRandomWaitTimeInRange(5, 10);
            PlayBattleCry(1, team2InfantrySquads);
        }
    }

    /// <summary>
    /// Waits three frames before starting, then checks cover for one squad per frame, all of team 1
    /// then all of team 2.
    /// </summary>
    IEnumerator FindCoversForSoldier()
    {
        yield return null;
        yield return null;
        yield return null;

        while (!LevelSettings.instance.GameEnded)
        {
            int count = team1InfantrySquads.Length, index = 0;
            while (index < count)
            {
                SoldiersSquadInfo squads = team1InfantrySquads[index];

                for (int i = squads.Count - 1; i >= 0; i--)
                {
                    // Squads can be removed during the yields, so the index is rechecked against
                    // the current count before use.
                    if (i < squads.Count)
                    {
                        SquadScript squad = squads[i];
                        if (squad != null)
                        {
                            squad.TryFindCovers();
                            yield return null;
                        }
                    }
                }

                ++index;
            }
            yield return null;

            count = team2InfantrySquads.Length;
            index = 0;
            while (index < count)
            {
                SoldiersSquadInfo squads = team2InfantrySquads[index];

                for (int i = squads.Count - 1; i >= 0; i--)
                {
                    if (i < squads.Count)
                    {
                        SquadScript squad = squads[i];
                        if (squad != null)
                        {
                            squad.TryFindCovers();
                            yield return null;
                        }
                    }
                }

                ++index;
            }

            yield return null;
        }
    }
    /// <summary>
    /// TryFindCloserEnemies returns its cost; the loop yields a frame once 1000 cost units have
    /// built up, and the leftover carries into the next team's walk. It waits four frames before
    /// starting and never checks GameEnded.
    /// </summary>
    IEnumerator FindCloserEnemiesForSoldiers()
    {
        SquadScript script = null;
        const int maxOperations = 1000;
        int operationsCount = 0;
        yield return null;
        yield return null;
        yield return null;
        yield return null;

        while (true)
        {
            int count = team1InfantrySquads.Length, index = 0;
            while (index < count)
            {
                SoldiersSquadInfo squads = team1InfantrySquads[index];

                for (int i = squads.Count - 1; i >= 0; i--)
                {
                    script = squads[i];
                    if (script != null)
                    {
                        operationsCount += script.TryFindCloserEnemies();

                        if (operationsCount >= maxOperations)
                        {
                            operationsCount = 0;
                            yield return null;
                        }
                    }
                }

                ++index;
            }

            count = team2InfantrySquads.Length;
            index = 0;
            while (index < count)
            {
                SoldiersSquadInfo squads = team2InfantrySquads[index];

                for (int i = squads.Count - 1; i >= 0; i--)
                {
                    script = squads[i];
                    if (script != null)
                    {
                        operationsCount += script.TryFindCloserEnemies();
                        
                        if (operationsCount >= maxOperations)
                        {
                            operationsCount = 0;
                            yield return null;
                        }
                    }
                }

                ++index;
            }

            yield return null;
        }
    }
#endregion

    #region Clicked soldier
    /// <summary>
    /// Only the current team's squads are searched, so enemy soldiers are never picked by a click.
    /// </summary>
    public void TryFindAndAddAllClickedSoldier(Vector2 position, ref List<IClickable> allClicked)
    {
        SoldiersSquadInfo[] squads = GetTeamInfantrySquads(CurrentTeamIs1);
        for (int squadIndex = 0; squadIndex < squads.Length; squadIndex++)
        {
            GetAllClickedSoldiers(squads[squadIndex], position, ref allClicked);
        }
    }

    void GetAllClickedSoldiers(SoldiersSquadInfo squads, Vector2 clickPosition, ref List<IClickable> allClicked)
    {
        for (int i = squads.Count, j = 0; j < i; j++)
        {
            squads[j].TryGetClickedSoldier(clickPosition, ref allClicked);
        }
    }
    #endregion

    #region Culling Animations
    bool tryCullTeam1 = true;

    /// <summary>
    /// Each call culls only one team and flips tryCullTeam1, so a team is refreshed every second
    /// call.
    /// </summary>
    public void CullSquadAnimators()
    {
        if (tryCullTeam1)
        {
            for (int i = 0; i < team1InfantrySquads.Length; i++)
            {
                TryCullSquads(team1InfantrySquads[i]);
            }
        }
        else
        {
            for (int i = 0; i < team2InfantrySquads.Length; i++)
            {
                TryCullSquads(team2InfantrySquads[i]);
            }
        }

        tryCullTeam1 = !tryCullTeam1;
    }

    void TryCullSquads(SoldiersSquadInfo squads)
    {
        for (int i = squads.Count, j = 0; j < i; j++)
        {
            SquadScript squad = squads.squads[j];
            if (squad.initializationFinished)
            {
                // Squads still initializing are skipped; the others play animations only while
                // their centre is within the camera's enlarged view with a margin of 10.
                squad.SetAnimatorVisible(CachedMath.InCameraViewBig(squads[j].ActualCenterOfSquadX(), 10f));
            }
        }
    }
    #endregion
    #region Battle Cry
    /// <summary>
    /// Picks a random squad type, a random squad of it and a random soldier to cry; if the pick
    /// finds no soldier it retries up to tryCount more times, once for the value 1 used here.
    /// </summary>
    void PlayBattleCry(int tryCount, SoldiersSquadInfo[] infantrySquads)
    {
        int squadIndex = UnityEngine.Random.Range(0, infantrySquads.Length);

        SquadScript squad = infantrySquads[squadIndex].GetRandomSquad();

        if (squad != null && squad.Soldiers.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, squad.Soldiers.Count);

            squad.Soldiers[index].TryPlayBattleCry();

            return;
        }
        else
        {
            if (tryCount > 0)
                PlayBattleCry(tryCount - 1,infantrySquads);
        }
    }
    #endregion
}
