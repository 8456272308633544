/*
 * Per-scene singleton that holds level setup (AI tuning, starting resources, prices, size, type,
 * perks) and starts the level up. Awake registers the instance, derives the camera end and team 2
 * start from the level size, detects multiplayer, picks a seed and fixes negative starting
 * resources. Start fills in missing price lists, spawns team managers and bases when a canvas
 * exists, starts music, loads perks and creates helper managers. It then initializes perks in
 * single player and plays the start dialog and objective. Setting GameEnded raises LevelEnded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Mirror;
using Perks;

public class LevelSettings : MonoBehaviour
{
    #region Variables

    [Space]
    [SerializeField] private GroundType groundType;

    [SerializeField] private Dialog levelStartDialog;
    [SerializeField] private Dialog levelEndDialog;

    [Space]
    [SerializeField] private ObjectivesSO levelObjective;

    [Space]
    [SerializeField] private Perks.PerkScriptable[] team1PerksScriptable;
    [SerializeField] private Perks.PerkScriptable[] team2PerksScriptable;
    /// <summary>
    /// Built from the scriptables by InitializePerks in single player or by
    /// InitializePerkFromMultiplayer.
    /// </summary>
    private Perk[] team1Perks;
    private Perk[] team2Perks;

    #region Ai settings

    [SerializeField] [Range(0.3f, 2)] private float aiSpawnRate = 0.66f;
    [SerializeField] [Range(0.1f, 2)] private float aiShootCoefficient = 1;


    /// <summary>
    /// Passed to SetStartAndCurrentHp in InstantiateTeamBases; only the team 2 base gets these
    /// values.
    /// </summary>
    [SerializeField] [Range(1, 200)] private float team2BaseStartHp = 100;
    [SerializeField] [Range(1, 200)] private float team2BaseMaxHp = 100;

    public float AiSpawnRate { get { return aiSpawnRate; } set { aiSpawnRate = value; } }
    public float AiShootCoefficient { get { return aiShootCoefficient; } set { aiShootCoefficient = value; } }

    #endregion Ai settings

    [Space]
    [SerializeField] private int team1StartMoney = 2000;
    [SerializeField] private int team1StartWood = 1000;

    [SerializeField] private int team2StartMoney = 2200;
    [SerializeField] private int team2StartWood = 1200;

    public int Team1StartMoney { get { return team1StartMoney; } }
    public int Team1StartWood { get { return team1StartWood; } }

    public int Team2StartMoney { get { return team2StartMoney; } }
    public int Team2StartWood { get { return team2StartWood; } }

    [SerializeField] private bool gameEnded = false;
    public bool GameEnded
    {
        get { return gameEnded; }
        // Every assignment raises LevelEnded with the current Team1Win, so Team1Win must be set
        // before GameEnded. The end dialog plays only on a team 1 win when one is configured.
        set
        {
            gameEnded = value;
            LevelEnded?.Invoke(Team1Win);

            if (levelEndDialog != null && Team1Win)
                DialogSystem.instance.StartDialog(levelEndDialog);

        }
    }

    public event System.Action<bool> LevelEnded;
    public bool Team1Win = false;

    /// <summary>
    /// Team 2's default is overwritten in Awake with FinalXEndPose.
    /// </summary>
    [HideInInspector] public float Team1StartPos = -20;
    [HideInInspector] public float Team2StartPos = 60;

    /// <summary>
    /// Assigned in Awake, so other scripts can use it from their Start onward.
    /// </summary>
    public static LevelSettings instance;

    public LevelSize sizeOfLevel;
    public LevelType levelType;
    public Weather weather;
    public BackgroundCanonType backgroundCanonType;
    public BackGrondCreateType backgroundCreateType;
    public ExplosionHolesType explosionHolesType;
    [Space]
    public Vector3 StartPos;
    /// <summary>
    /// Indexed by level size in SetLevelSize.
    /// </summary>
    [SerializeField] private float[] CameraEndPoses;
    [HideInInspector] public float FinalXEndPose;
    [HideInInspector] public float CameraEndPose;

    public GameObject TeamManagerPrefab;
    public GameObject WoodPrefab;

    private RecourceOfTeam Team1Manager;
    private RecourceOfTeam Team2Manager;

    private SoldiersBase Team1Base;
    private SoldiersBase Team2Base;
    [HideInInspector] public Transform buildObjects;

    public bool IsMultiplayerLevel { get; private set; }

    public bool IsServer { get; set; } = false;

    public int LevelSeed { get; set; }

    /// <summary>
    /// True in single player or on the multiplayer server.
    /// </summary>
    public bool IsMainPlayer { get { return (!IsMultiplayerLevel || (IsMultiplayerLevel && IsServer)); } }

    #region PriceLists

    [Space]
    [Header("Цена на ремонт базы")]
    public BaseInfoPrices basePrices;

    [Header("Цены на предметы и солдат на уровне")]
    public PriceList team1Prices;
    public PriceList team2Prices;

    [Header("Цены на постройке на уровне для первой команды")]
    public BuildingPriceList team1BuildingsPrices;

    #endregion

    private TreeFadeManager treeFadeManager;
    private AllCoversManager allCoversManager;

    #endregion Variables

    #region Level Size Enum

    public enum LevelSize
    {
        Small,
        Medium,
        Big,
        Giant
    }

    #endregion

    #region Level Type Enum

    public enum LevelType
    {
        Field, //Поле
        Village, //Деревня
        City, //Город
        Forest, //Лес
        Swamp, //Болото
        Greenwood, //Лиственный лес
        BurnedForest //Сгоревший лес
    }

    #endregion

    #region Weather Enum
    public enum Weather
    {
        None,
        Rain
    }
    #endregion

    #region BackgroundCanon Enum
    public enum BackgroundCanonType
    {
        FarPosition,
        NearPosition,
        Explode
    }
    #endregion

    #region additionall settings

    #region ExplosionHoles Enum
    public enum ExplosionHolesType
    {
        WithoutBackground,
        WithBackground,
        WithoutBottomBorder
    }
    #endregion

    #endregion

    #region Unity functions

    private void Awake()
    {
        instance = this;

        SetLevelSize();

        // Must follow SetLevelSize, which computes FinalXEndPose.
        Team2StartPos = FinalXEndPose;

        // Transform.Find returns null if no child has this name.
        buildObjects = transform.Find("Build Objects");

        //Check if level is multiplayer
        if(FindObjectOfType<NetworkManager>() != null)
        {
            IsMultiplayerLevel = true;

            LevelSeed = 1000;
        }
        else
        {
            // In single player the seed is the scene's build index; index 0 falls back to 1000.
            LevelSeed = SceneManager.GetActiveScene().buildIndex;

            //Set standart seed
            if (LevelSeed == 0)
                LevelSeed = 1000;
        }

        //Set standart money for level
        if (team1StartMoney < 0)
            team1StartMoney = 2000;

        if (team1StartWood < 0)
            team1StartWood = 1000;

        if (team2StartMoney < 0)
            team2StartMoney = 2200;

        if (team2StartWood < 0)
            team2StartWood = 1200;


        CreateLevelGroundInfo();
    }


    private void Start()
    {
        #region sets standart price lists

        // Missing price lists fall back to GameManager's standard lists.
        if (team1Prices == null)
            team1Prices = GameManager.instance.GetStandartPriceList();

        if (team2Prices == null)
            team2Prices = GameManager.instance.GetStandartPriceList();

        if (team1BuildingsPrices == null)
            team1BuildingsPrices = GameManager.instance.GetStandartBuildingPriceList();

        if (basePrices == null)
            basePrices = GameManager.instance.GetStandartBasePrices();

        #endregion

        // Managers and bases are spawned only when a CanvasManager exists; their positions use the
        // start positions set in Awake.
        if (CanvasManager.instance != null)
        {
            InstatntiateTeamManagers();
            InstantiateTeamBases();

            CanvasManager.instance.SetPrices(true);
        }

        AudioManager.instance.ChangeMusicSmooth(AudioManager.instance.RandomMusicClip, 1);

        gameObject.AddComponent<Effects>();

        // Perks come from ChangeLevel, with true for team 1 and false for team 2.
        team1PerksScriptable = ChangeLevel.instance.GetTeamPerks(true).ToArray();
        team2PerksScriptable = ChangeLevel.instance.GetTeamPerks(false).ToArray();

        if (team1PerksScriptable == null)
            team1PerksScriptable = new Perks.PerkScriptable[0];

        if (team2PerksScriptable == null)
            team2PerksScriptable = new Perks.PerkScriptable[0];

        // In multiplayer the camera stays locked behind a waiting screen, and perks are set up
        // later through InitializePerkFromMultiplayer instead of the coroutine below.
        if (IsMultiplayerLevel)
        {
            CanvasManager.instance.ShowWaitingForOtherPlayer();
            MoveCamera.instance.CameraEnabled = false;
        }

        CreateTreeFadeManager();
        CreateAllCoversManager();

        if (!IsMultiplayerLevel)
            StartCoroutine(InitializePerks());

        StartCoroutine(StartLevelDialogAndObjective());
    }

    private void OnDestroy()
    {
        LevelEnded = null;
    }

    #endregion

    #region Methods

    #region Initializing

    private IEnumerator InitializePerks()
    {
        // Perk creation is delayed by two frames after Start.
        yield return null;
        yield return null;

        team1Perks = new Perk[team1PerksScriptable.Length];
        team2Perks = new Perk[team2PerksScriptable.Length];

        for (int i = 0; i < team1Perks.Length; i++)
        {
            // Each scriptable creates a fresh perk through NewPerk, which is then initialized for
            // its team.
            Perk perk = team1PerksScriptable[i].NewPerk;
            perk.Initialize(true);
            team1Perks[i] = perk;
        }

        for (int i = 0; i < team2Perks.Length; i++)
        {
            Perk perk = team2PerksScriptable[i].NewPerk;
            perk.Initialize(false);
            team2Perks[i] = perk;
        }
    }

    public void InitializePerkFromMultiplayer()
    {
        // Reads the perk scriptables that Start loaded from ChangeLevel, so it is meant to be
        // called after Start.
        team1Perks = new Perk[team1PerksScriptable.Length];
        team2Perks = new Perk[team2PerksScriptable.Length];

        for (int i = 0; i < team1Perks.Length; i++)
        {
            Perk perk = team1PerksScriptable[i].NewPerk;
            perk.InitializeInMultiplayer(true);
            team1Perks[i] = perk;
        }

        for (int i = 0; i < team2Perks.Length; i++)
        {
            Perk perk = team2PerksScriptable[i].NewPerk;
            perk.InitializeInMultiplayer(false);
            team2Perks[i] = perk;
        }
    }

    #endregion

    private IEnumerator StartLevelDialogAndObjective()
    {
        // The dialog starts one second in, and the objective's first entry is set 0.1 seconds
        // later.
        yield return CachedWaitTime.OneSecond;

        if (levelStartDialog != null)
            DialogSystem.instance.StartDialog(levelStartDialog);

        yield return CachedWaitTime.PointOneSeconds;

        if(levelObjective != null)
            Objective.instance.Set(levelObjective.Get(0));
    }

    #region Base methods

    private void SetLevelSize()
    {
        int levelSize;

        // When a LevelEditorSettings exists, its size overrides the inspector size.
        if (LevelEditorSettings.instance == null)
            levelSize = (int)sizeOfLevel;
        else
            levelSize = LevelEditorSettings.instance.LevelSize;

        // Example: with 3 entries, Giant (index 3) is out of range, so CameraEndPose becomes 150
        // and FinalXEndPose 170.
        if (levelSize < CameraEndPoses.Length)
            CameraEndPose = CameraEndPoses[levelSize];
        else
            CameraEndPose = 150;

        FinalXEndPose = CameraEndPose + 20;
    }

    private void InstatntiateTeamManagers()
    {
        // Managers sit 3 units inside each start position. Example: team 1 at −20 gives −17, and
        // team 2 at 170 gives 167.
        GameObject newTeam1Manager = Instantiate(TeamManagerPrefab, new Vector3(Team1StartPos + 3, 0, 0), transform.rotation, transform);

        Team1Manager = newTeam1Manager.GetComponent<RecourceOfTeam>();
        Team1Manager.Initialize(true);

        GameObject newTeam2Manager = Instantiate(TeamManagerPrefab, new Vector3(Team2StartPos - 3, 0, 0), transform.rotation, transform);

        Team2Manager = newTeam2Manager.GetComponent<RecourceOfTeam>();
        Team2Manager.Initialize(false);

        AllSquadsController.instance.SetCurrentRecource(Team1Manager, Team2Manager);
    }

    public RecourceOfTeam GetTeamManager(bool team1)
    {
        return team1 ? Team1Manager : Team2Manager;
    }

    private void InstantiateTeamBases()
    {
        GameObject basePrefab = EnviormentManager.instance.GetBasePrefab();

        // Bases sit 5 units inside each start position, for example −15 and 165.
        GameObject team1Base = Instantiate(basePrefab, new Vector3(Team1StartPos + 5, 0), Quaternion.identity, transform);
            
        // The tags mark which team owns each base object.
        team1Base.tag = "Team1";

        Team1Base = team1Base.GetComponent<SoldiersBase>();

        GameObject team2Base = Instantiate(basePrefab, new Vector3(Team2StartPos - 5, 0), Quaternion.identity, transform);

        team2Base.tag = "Team2";

        Team2Base = team2Base.GetComponent<SoldiersBase>();

        Team2Base.SetStartAndCurrentHp(team2BaseMaxHp, team2BaseStartHp);
    }

    private void CreateTreeFadeManager()
    {
        GameObject fadeManager = new GameObject("Tree Fade Manager");

        treeFadeManager = fadeManager.AddComponent<TreeFadeManager>();
    }

    private void CreateAllCoversManager()
    {
        GameObject newManager = new GameObject("All Covers Manager");

        allCoversManager = newManager.AddComponent<AllCoversManager>();
    }

    private void CreateLevelGroundInfo()
    {
        // The ground info object is created in Awake and receives this level's groundType.
        GameObject newObj = new GameObject("Level GRound Info", typeof(LevelGroundInfo));

        newObj.GetComponent<LevelGroundInfo>().Initialize(groundType);
    }

    #endregion

    #endregion
}
