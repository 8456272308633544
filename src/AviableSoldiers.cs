/*
 * Configures one level's gameplay interface and AI from serialized per-scene switches, then keeps
 * the bottom button bars of the canvas laid out. Start defers to a coroutine that waits for
 * CanvasManager.instance, wraps every relevant canvas button in a ButtonSettings grouped into six
 * bars, and concatenates them into allButtons. The same coroutine pushes the configured values
 * into AiManager.team2, MoneyManager, CreateBackCanons, the team bases and AllSquadsController.
 * InitializeInterfaceFromLevelData can then re-enable buttons from LevelData, and any change of
 * visibility ends in RepositionButtons, which packs the visible buttons of each bar into a row.
 */
using AI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static BaseDestroying;

/// <summary>
/// Scene component reached through the static instance; the bool fields act as initial button
/// states or as values copied to other managers, several of them only when their matching
/// "change..." switch is on.
/// </summary>
public class AviableSoldiers : MonoBehaviour
{
    public enum ButtonType
    {
        LineInf,
        Snipers,
        Grenadiers,
        Shotgunners,
        CanonSquad,
        CanonArtillery,
        ChangeButton,
        ChangeInfButton,
        ChangeEngButton,
        ChangeBuildButton,
        ChangeFlagsButtons,
        GarbageButton,
        GabionButton,
        SandBagsButton,
        SpikesButton,
        TrapsButton,
        UnmineButton,
        AllSquadsFlag,
        LineInfFlag,
        SnipersFlag,
        GrenadiersFlag,
        ShotgunsFlag,
        CanonFlag,
        CivilSquad,
        Engineers,
        ChangeToUltaButton,
        FireUltra,
        SpikesUltra,
        MassiveArtilleryUltra,
        MinesUltra,
        SmokeUltra,
        UnmineUltra,
        ExplosiveBarrelsUltra
    }

    /// <summary>
    /// GetValues returns values sorted ascending, so Last() is the largest; with the consecutive
    /// values from 0 it gives 32 + 1 = 33.
    /// </summary>
    public static readonly int TotalButtonsTypeCount = (int)System.Enum.GetValues(typeof(ButtonType)).Cast<ButtonType>().Last() + 1;

    /// <summary>
    /// ChangeEngButton has no ButtonSettings in allButtons, so disabling it through the lookup
    /// methods only logs a warning.
    /// </summary>
    private static readonly ButtonType[] buttonsToDisableInMultiplayer = new ButtonType[] { ButtonType.ChangeBuildButton, ButtonType.ChangeEngButton };

    /// <summary>
    /// Used by InitializeInterfaceFromLevelData both to hide all seven ultra buttons and to find
    /// the button for each ultra a level grants.
    /// </summary>
    private static readonly Dictionary<UltraType, ButtonType> ultraTypeToButtonType = new Dictionary<UltraType, ButtonType>()
    {
        [UltraType.MassiveArtillery] = ButtonType.MassiveArtilleryUltra,
        [UltraType.ExplosiveBarrels] = ButtonType.ExplosiveBarrelsUltra,
        [UltraType.Fire] = ButtonType.FireUltra,
        [UltraType.Mines] = ButtonType.MinesUltra,
        [UltraType.Smoke] = ButtonType.SmokeUltra,
        [UltraType.Spikes] = ButtonType.SpikesUltra,
        [UltraType.Unmine] = ButtonType.UnmineUltra
    };

    /// <summary>
    /// True when the type is absent from the multiplayer block list; for example ChangeBuildButton
    /// gives false and LineInf gives true.
    /// </summary>
    public static bool CanActivateInMultiplayer(ButtonType buttonType) => Array.IndexOf(buttonsToDisableInMultiplayer, buttonType) < 0;

    /// <summary>
    /// aiEnabled can only switch the AI off in LateStart; a true value leaves AiManager's own
    /// setting unchanged.
    /// </summary>
    [Header("Спаун врагов на уровне")]
    [SerializeField] private bool aiEnabled = true;
    [Space]
    [SerializeField] private bool aiGetSlower = true;
    [SerializeField] private bool aiGetLessAccurate = true;
    /// <summary>
    /// Copied to AiManager.team2 in LateStart whenever that AI exists, regardless of changeAiSpawn.
    /// </summary>
    [SerializeField] private float slowPerMinute = 0.01f;
    [SerializeField] private float accurateMinusPerMinute = 0.03f;
    // Work without side effects by isActive variable inside //

    // Old switches from switch-cases in AI Manager //
    [Space]
    [SerializeField] private bool changeAiSpawn;
    /// <summary>
    /// These spawn switches reach the AI only when changeAiSpawn is set.
    /// </summary>
    [SerializeField] private bool canCreateEngineers = true;
    [SerializeField] private bool canCreatePvtSoldiers = true;
    [SerializeField] private bool canCreateSnipers = true;
    [SerializeField] private bool canCreateGrenadiers = true;
    [SerializeField] private bool canCreateShotgunners = true;
    [SerializeField] private bool canCreateCanons = true;
    [SerializeField] private bool canSendSquadsToEmptyCanons = true;
    //---------//

    [Header("Доступные войска на уровне")]
    // Remain availible for squads creation //
    [SerializeField] private bool LineInf = true;
    /// <summary>
    /// LineInf through Engineers are the starting visibility of the matching soldier buttons when
    /// LateStart builds them.
    /// </summary>
    [SerializeField] private bool Snipers = true;
    [SerializeField] private bool Grenadiers = true;
    [SerializeField] private bool Shotguns = true;
    [SerializeField] private bool CanonSquad = true;
    [SerializeField] private bool CanonArtillery = true;
    [SerializeField] private bool Engineers = true;
    //---------//

    //---------// Change Squad Button - moving to D pad //
    // From menu
    [Space]
    [SerializeField] private bool ChangeButton = true;

    //Availible from change slide button
    [SerializeField] private bool ultaButtons = true;

    /// <summary>
    /// These three values are applied only when changeMoneyAndWoodCountIcon is set.
    /// </summary>
    [SerializeField] private bool showMoneyAndWoodCountIcon = true;
    [SerializeField] private bool playCoinSound = true;
    [SerializeField] private bool addNewCoins = true;

    /// <summary>
    /// Starting visibility of the switch buttons that open the infantry, building and flag bars;
    /// ultaButtons above does the same for the ultra bar.
    /// </summary>
    [Header("Доступые кнопки для переключения")]
    [SerializeField] private bool infantryButtons;
    [SerializeField] private bool buildingButtons;
    [SerializeField] private bool flagsButtons;

    // End of change buttons //

    [Header("Доступные флаги для перемещения")]
    // Availible move flags menu //
    [SerializeField] private bool allSquadsFlag = true;
    [SerializeField] private bool lineInfFlag = true;
    [SerializeField] private bool snipersFlag = true;
    [SerializeField] private bool grenadiersFlag = true;
    [SerializeField] private bool shotgunsFlag = true;
    [SerializeField] private bool canonFlag = true;
    //---------//

    [Space]
    // Show base on level (base on scene, not from lovel loader) //
    [SerializeField] private bool showTeam1Base = true;
    [SerializeField] private bool showTeam2Base = true;

    //---------// Enabled buttons and icons //
    [Header("Настройки иконки денег")]
    [SerializeField] private bool changeMoneyAndWoodCountIcon;

    //---------//

    [Header("Доступные кнопки в меню строительства")]
    [SerializeField] private bool garbageButton;
    [SerializeField] private bool gabionsButton;
    [SerializeField] private bool sandbagsButton;
    [SerializeField] private bool spikesButton;
    [SerializeField] private bool trapsButton;
    [SerializeField] private bool unmineButton;

    /// <summary>
    /// Starting visibility of each ultra button; InitializeInterfaceFromLevelData overrides these
    /// from the level data.
    /// </summary>
    [Header("Ультра атаки")]
    [SerializeField] private bool fireUltra;
    [SerializeField] private bool spikesUltra;
    [SerializeField] private bool massiveArtilleryUltra;
    [SerializeField] private bool minesUltra;
    [SerializeField] private bool smokeUltra;
    [SerializeField] private bool unmineUltra;
    [SerializeField] private bool explosiveBarrelsUltra;

    //---------//

    //---------//

    // Change start menu //
    [Header("Настройки стартовой панели кнопок")]
    [SerializeField] private bool changeStartButtons;
    /// <summary>
    /// Cast to int and passed to CanvasManager.ActivateMenu at the end of LateStart when
    /// changeStartButtons is set.
    /// </summary>
    [SerializeField] private CanvasManager.MenuType startMenu;

    //---------//

    // Show artillery hill and enable or disable turrets [auto hide from scene] //
    [Header("Показывать холмы с артиллерией")]
    [SerializeField] private bool changeArtilleryHills;
    [Space]
    [SerializeField] private bool showTeam1ArtilleryHill;
    [SerializeField] private bool showTeam2ArtilleryHill;
    /// <summary>
    /// Written to AiManager.team2.ArtilleryAviable only when changeArtilleryHills is set and
    /// CreateBackCanons.instance exists.
    /// </summary>
    [SerializeField] private bool AiArtilleryAviable;
    //---------//

    //---------//Show team bases
    [Header("Показывать базы солдат")]
    [SerializeField] private bool changeBaseVisual;

    /// <summary>
    /// When set, LateStart turns off AllSquadsController's automatic squad connector.
    /// </summary>
    [Header("Отключить автоматическое объединение отрядов")]
    [SerializeField] private bool disableAutoSquadConnect;

    [Header("Отключить на уровне строения базы")]
    [SerializeField] private BaseDestroying.DestroyablePart[] team1DisableParts = new DestroyablePart[0];
    [SerializeField] private BaseDestroying.DestroyablePart[] team2DisableParts = new DestroyablePart[0];

    /// <summary>
    /// Cached in Start and again in LateStart; stays null if the canvas never appears, which leaves
    /// every button array null.
    /// </summary>
    private CanvasManager canvas;
    /// <summary>
    /// Concatenation of the six bar arrays below; the lookup methods scan it linearly and find each
    /// ButtonType at most once.
    /// </summary>
    private ButtonSettings[] allButtons;
    private ButtonSettings[] soldiersLeftButtons;
    private ButtonSettings[] soldiersRightButtons;
    private ButtonSettings[] changeButtons;
    private ButtonSettings[] buildingMenuButtons;
    private ButtonSettings[] flagMenuButtons;
    private ButtonSettings[] ultraButtons;

    /// <summary>
    /// Assigned in Awake, so the last component to awaken in a scene is the one other code reaches.
    /// </summary>
    public static AviableSoldiers instance;


    /// <summary>
    /// Wraps one button GameObject with its type and a cached visibility flag that layout reads
    /// instead of querying the hierarchy.
    /// </summary>
    public class ButtonSettings
    {
        private GameObject gameObject;
        private RectTransform rect;

        public ButtonType buttonType;
        /// <summary>
        /// Must stay equal to the GameObject's own active state; SetActive and the three-argument
        /// constructor update both together.
        /// </summary>
        public bool isActive;

        public Vector2 Position => rect.anchoredPosition;

        /// <summary>
        /// Toggling through this method rather than the GameObject directly keeps isActive and
        /// layout in step.
        /// </summary>
        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
            isActive = value;
        }

        public void SetPostion(Vector2 position)
        {
            rect.anchoredPosition = position;
        }

        /// <summary>
        /// Expects the icon Image on the button's second child, index 1; a button with fewer
        /// children throws.
        /// </summary>
        public void SetIcon(Sprite icon, Vector2 iconSize)
        {
            RectTransform iconRect = gameObject.transform.GetChild(1).GetComponent<RectTransform>();
            iconRect.sizeDelta = iconSize;
            iconRect.GetComponent<UnityEngine.UI.Image>().sprite = icon;
        }

        /// <summary>
        /// Takes the current activeSelf as the starting isActive, so the wrapper reflects whatever
        /// the scene already shows.
        /// </summary>
        public ButtonSettings(GameObject gameObject, ButtonType buttonType)
        {
            this.gameObject = gameObject;
            rect = gameObject.GetComponent<RectTransform>();
            this.buttonType = buttonType;
            this.isActive = gameObject.activeSelf;
        }

        /// <summary>
        /// Runs the two-argument constructor first, then forces the given visibility, overriding
        /// the activeSelf it read.
        /// </summary>
        public ButtonSettings(GameObject gameObject, ButtonType buttonType, bool active) : this(gameObject, buttonType)
        {
            gameObject.SetActive(active);
            this.isActive = active;
        }
    }


    /// <summary>
    /// Set in Awake so other components can read the instance in their own Start.
    /// </summary>
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The coroutine does the real setup because the canvas may not be ready in this frame.
    /// </summary>
    private void Start()
    {
        canvas = CanvasManager.instance;
        StartCoroutine(LateStart());
    }

    /// <summary>
    /// Waits up to two frames for CanvasManager.instance; only the button and layout steps depend
    /// on it, the manager settings below run either way.
    /// </summary>
    private IEnumerator LateStart()
    {
        // Skipping one frame lets every other Start run first, including whatever registers the
        // canvas.
        yield return null;
        canvas = CanvasManager.instance;
        if (!canvas)
        {
            yield return null;
            canvas = CanvasManager.instance;
        }

        // Each bar is an ordered array; the order here is the order RepositionButtons lays them
        // out, and allButtons joins all six for lookup by type.
        if (canvas)
        {
            //---------// Set Left Buttons Active //
            soldiersLeftButtons = new ButtonSettings[6];
            // The bool passed to each wrapper is the serialized starting state; omitting it keeps
            // the button's current scene state, as for CivilSquad.
            soldiersLeftButtons[0] = new ButtonSettings(canvas.pvtButton.GameObject, ButtonType.LineInf, LineInf);
            soldiersLeftButtons[1] = new ButtonSettings(canvas.sniperButton.GameObject, ButtonType.Snipers, Snipers);
            soldiersLeftButtons[2] = new ButtonSettings(canvas.grenadierButton.GameObject, ButtonType.Grenadiers, Grenadiers);
            soldiersLeftButtons[3] = new ButtonSettings(canvas.shotgunButton.GameObject, ButtonType.Shotgunners, false);
            soldiersLeftButtons[4] = new ButtonSettings(canvas.canonSquadButton.GameObject, ButtonType.CanonSquad, CanonSquad);
            soldiersLeftButtons[5] = new ButtonSettings(canvas.civilsButton.GameObject, ButtonType.CivilSquad);

            //---------// Set Right Buttons Active //
            soldiersRightButtons = new ButtonSettings[3];
            // Right bar is laid out from right to left, so index 0, the change button, sits
            // furthest right.
            soldiersRightButtons[0] = new ButtonSettings(canvas.OneButtonChange, ButtonType.ChangeButton, ChangeButton);
            soldiersRightButtons[1] = new ButtonSettings(canvas.canonButton.GameObject, ButtonType.CanonArtillery, CanonArtillery);
            soldiersRightButtons[2] = new ButtonSettings(canvas.engineerButton.GameObject, ButtonType.Engineers, Engineers);

            //---------// Turn Change Menu Buttons //
            changeButtons = new ButtonSettings[]
            {
            new ButtonSettings(canvas.activateSoldiers.gameObject, ButtonType.ChangeInfButton, infantryButtons),
            new ButtonSettings(canvas.activateBuilding.gameObject, ButtonType.ChangeBuildButton, buildingButtons),
            new ButtonSettings(canvas.activateFlags.gameObject, ButtonType.ChangeFlagsButtons, flagsButtons),
            new ButtonSettings(canvas.activateUlta.gameObject, ButtonType.ChangeToUltaButton, ultaButtons)
            };

            //---------// Turn Build Menu Buttons //
            buildingMenuButtons = new ButtonSettings[]
            {
            new ButtonSettings(canvas.GarbageButton.gameObject, ButtonType.GarbageButton, garbageButton),
            new ButtonSettings(canvas.GabionWallsButton.gameObject, ButtonType.GabionButton, gabionsButton),
            new ButtonSettings(canvas.SandbagsButton.gameObject, ButtonType.SandBagsButton, sandbagsButton),
            new ButtonSettings(canvas.SpikesButton.gameObject, ButtonType.SpikesButton, spikesButton),
            new ButtonSettings(canvas.TrapButton.gameObject, ButtonType.TrapsButton, trapsButton),
            new ButtonSettings(canvas.UnmineFieldButton.gameObject, ButtonType.UnmineButton, unmineButton),
            };

            //---------// Turn Flag Menu Buttons //
            flagMenuButtons = new ButtonSettings[]
            {
            new ButtonSettings(GetGameObjectFromCanvasFlags(0), ButtonType.AllSquadsFlag, allSquadsFlag),
            new ButtonSettings(GetGameObjectFromCanvasFlags(1), ButtonType.LineInfFlag, lineInfFlag),
            new ButtonSettings(GetGameObjectFromCanvasFlags(2), ButtonType.SnipersFlag, snipersFlag),
            new ButtonSettings(GetGameObjectFromCanvasFlags(3), ButtonType.GrenadiersFlag, grenadiersFlag),
            new ButtonSettings(GetGameObjectFromCanvasFlags(4), ButtonType.ShotgunsFlag, shotgunsFlag),
            new ButtonSettings(GetGameObjectFromCanvasFlags(5), ButtonType.CanonFlag, canonFlag),
            };

            //---------// Turn Ultra Buttons //
            ultraButtons = new ButtonSettings[]
            {
            new ButtonSettings(GetUltraButton(UltraType.MassiveArtillery), ButtonType.MassiveArtilleryUltra, massiveArtilleryUltra),
            new ButtonSettings(GetUltraButton(UltraType.Smoke), ButtonType.SmokeUltra, smokeUltra),
            new ButtonSettings(GetUltraButton(UltraType.Fire), ButtonType.FireUltra, fireUltra),
            new ButtonSettings(GetUltraButton(UltraType.ExplosiveBarrels), ButtonType.ExplosiveBarrelsUltra, explosiveBarrelsUltra),
            new ButtonSettings(GetUltraButton(UltraType.Spikes), ButtonType.SpikesUltra, spikesUltra),
            new ButtonSettings(GetUltraButton(UltraType.Mines), ButtonType.MinesUltra, minesUltra),
            new ButtonSettings(GetUltraButton(UltraType.Unmine), ButtonType.UnmineUltra, unmineUltra),
            };

            //Set Part

            allButtons = CachedMath.ConcatArrays(soldiersLeftButtons, soldiersRightButtons, changeButtons, buildingMenuButtons, flagMenuButtons, ultraButtons);



        }

        //---------// Turn on|off canons //
        if (changeArtilleryHills && CreateBackCanons.instance)
        {
            // Team 1 hill visibility first, team 2 second.
            CreateBackCanons.instance.SetCanonTeamsHillsActive(showTeam1ArtilleryHill, showTeam2ArtilleryHill);
            // Artillery permission reaches the AI only if an AI for team 2 exists.
            if (AiManager.team2 != null)
                AiManager.team2.ArtilleryAviable = AiArtilleryAviable;

        }


        //Enable and disable money icon (enable in main menu, disable on levels)
        if (changeMoneyAndWoodCountIcon)
        {
            // Assumes MoneyManager.instance exists when this switch is on.
            MoneyManager.instance.PlayCoinsSound = playCoinSound;
            MoneyManager.instance.AddNewCoins = addNewCoins;
            ShowMoneyAndWoodCount(showMoneyAndWoodCountIcon);
        }

        //---------// Disable parts of team base //
        if (team1DisableParts != null && team1DisableParts.Length != 0)
            SoldiersBase.team1.BaseDestoy.HideObjects(team1DisableParts);
        // Team 1 and team 2 base parts are hidden separately and only when their arrays hold
        // entries.
        if (team2DisableParts != null && team2DisableParts.Length != 0)
            SoldiersBase.team2.BaseDestoy.HideObjects(team2DisableParts);


        //Enable or Disable AI
        if (AiManager.team2 != null)
        {
            // All AI changes target only the second team's AiManager.
            AiManager ai = AiManager.team2;

            // The AI is only ever disabled here, never re-enabled.
            if (!aiEnabled)
                ai.AIEnabled = false;


            // Enable or disable AI to spawn different units //
            if (changeAiSpawn)
            {
                // Shotgunner spawning is not forwarded here; only these six switches are.
                ai.CanCreateEngineers = canCreateEngineers;
                ai.CanCreatePvtSoldiers = canCreatePvtSoldiers;
                ai.CanCreateSnipers = canCreateSnipers;
                ai.CanCreateGrenadiers = canCreateGrenadiers;
                ai.CanCreateCanons = canCreateCanons;
                ai.CanSendSquadsToEmptyCanons = canSendSquadsToEmptyCanons;
            }

            // Turn on/off slow down and accurate changes for AI //
            ai.AISpawnGetSlower = aiGetSlower;
            // These four values are written whenever team 2 AI exists, so the inspector defaults
            // always overwrite the AI's own.
            ai.AIGetLessAccurate = aiGetLessAccurate;
            ai.SlowPerMinute = slowPerMinute;
            ai.AccurateMinusPerMinute = accurateMinusPerMinute;
        }
        //---------//

        //Show Soldiers bases on level
        if (changeBaseVisual)
        {
            // Deactivating a base GameObject hides it together with everything under it.
            SoldiersBase.team1.gameObject.SetActive(showTeam1Base);
            SoldiersBase.team2.gameObject.SetActive(showTeam2Base);
        }

        // Layout needs the arrays built above, so it runs only when the canvas was found.
        if (canvas)
            RepositionButtons();

        //Disable Auto Squad Connect
        if (disableAutoSquadConnect)
        {
            AllSquadsController.instance.AutoSquadsConnector.IsOn = false;
        }

        // Two more frames pass before the start menu is opened.
        yield return null;
        yield return null; //Wait for SquadChanger loading
        if (changeStartButtons)
        {
            // Uses canvas without a null check, so this switch needs the canvas to have been
            // found.
            canvas.ActivateMenu((int)startMenu);
        }
    }

    /// <summary>
    /// Rebuilds button visibility and icons from LevelData for one team; must run after LateStart
    /// has filled allButtons, and repositions once at the end rather than per button.
    /// </summary>
    public void InitializeInterfaceFromLevelData(bool isTeam1, bool isMultiplayer)
    {
        // LevelData.Instance must already hold the level's configuration.
        LevelData data = LevelData.Instance;

        // Setup General Squads available //

        int usedSquadsCount = data.GetUsedSquadsCountOfTeam(isTeam1);

        // Index i is cast both to ButtonType and to InfantrySquadType, so squad 0 drives the
        // LineInf button, 1 Snipers, up to 4 CanonSquad.
        for (int i = 0; i < usedSquadsCount; i++)
        {
            // SetButtonsActiveWithoutReposition returns the wrapper so the icon can be set on the
            // same button.
            ButtonSettings button = SetButtonsActiveWithoutReposition(true, (ButtonType)i);

            // AllInfo supplies the icon sprite and its in-game size.
            DescriptionSO descriptionSO = data.GetGeneralSquadInfoOfType(isTeam1, (InfantrySquadType)i).AllInfo;
            SetButtonIcon(button, descriptionSO);
        }

        // Hides the rest of the first five buttons; with usedSquadsCount 2, buttons 2, 3 and 4
        // (Grenadiers, Shotgunners, CanonSquad) are hidden.
        for (int i = usedSquadsCount; i < 5; i++)
        {
            SetButtonsActiveWithoutReposition(false, (ButtonType)i);
        }


        // Local helper shared by the squad, canon and engineer steps.
        void SetButtonIcon(ButtonSettings button, DescriptionSO description)
        {
            // Size scales by 100; a SizeInGame of (0.8, 0.8) gives an icon of 80 by 80.
            button.SetIcon(description.Icon, 100f * description.SizeInGame);
        }


        // Setup Canon Squad //

        GeneralFieldCanonInfo canonInfo = data.GetFieldCanonInfoOfTeam(isTeam1);
        // A null canon info means the team has no field canon, which hides both its squad button
        // and its move flag.
        bool isCanonButtonActive = canonInfo != null;


        // The CanonSquad button hidden by the loop above is shown again here when the canon info
        // exists.
        var canonSquadButton = SetButtonsActiveWithoutReposition(isCanonButtonActive, ButtonType.CanonSquad);
        SetButtonsActiveWithoutReposition(isCanonButtonActive, ButtonType.CanonFlag);

        // Icon only set when visible, because canonInfo is null otherwise.
        if (isCanonButtonActive)
        {
            SetButtonIcon(canonSquadButton, canonInfo.AllInfo);
        }


        // Setup Engineer squad //

        GeneralEngineerInfo engineerInfo = data.GetEngineerInfoOfTeam(isTeam1);
        // Same null-means-absent rule for engineers.
        bool isEngineersButtonActive = engineerInfo != null;


        var engineersButton = SetButtonsActiveWithoutReposition(isEngineersButtonActive, ButtonType.Engineers);

        if (isEngineersButtonActive)
        {
            SetButtonIcon(engineersButton, engineerInfo.AllInfo);
        }


        // Setup Canon

        GeneralFarCanonInfo farCanonInfo = data.GetFarCanonInfoOfTeam(isTeam1);
        // Far canon info also drives the artillery hill for this team through
        // CreateBackCanons.instance, which must exist.
        bool isCanonButtonAvailible = farCanonInfo != null;

        // The hill visibility is set for the given team only.
        CreateBackCanons.instance.SetCanonHillActive(isTeam1, isCanonButtonAvailible);

        var canonButton = SetButtonsActiveWithoutReposition(isCanonButtonAvailible, ButtonType.CanonArtillery);

        if (isCanonButtonAvailible)
        {
            SetButtonIcon(canonButton, farCanonInfo.AllInfo);
        }

        // Disable Buttons only for multiplayer game [dirty]

        if (isMultiplayer)
        {
            // Applied after the squad steps so multiplayer blocks win over level data.
            for (int i = 0; i < buttonsToDisableInMultiplayer.Length; i++)
            {
                SetButtonsActiveWithoutReposition(false, buttonsToDisableInMultiplayer[i]);
            }
        }


        // Setup Ultra Attacks

        int ultraAttacksCount = data.GetUltraAttacksCountOfTeam(isTeam1);

        // All ultra buttons start hidden, then only those the level grants are shown.
        foreach (ButtonType buttonType in ultraTypeToButtonType.Values)
        {
            SetButtonsActiveWithoutReposition(false, buttonType);
        }

        // With no ultras the bar's switch button is hidden too.
        if (ultraAttacksCount == 0)
        {
            SetButtonsActiveWithoutReposition(false, ButtonType.ChangeToUltaButton);
        }
        else
        {
            // Each index maps to its ultra through LevelData; two entries of the same UltraType
            // just show the same button twice.
            for (int i = 0; i < ultraAttacksCount; i++)
            {
                GeneralUltraInfo generalUltraInfo = data.GetUltraAttackInfoOfTeamByIndex(isTeam1, i);

                // Every UltraType the level lists must be a key of the map, or the indexer throws
                // KeyNotFoundException.
                ButtonType buttonType = ultraTypeToButtonType[generalUltraInfo.UltraType];

                SetButtonsActiveWithoutReposition(true, buttonType);
            }
        }

        // Turn On Change button //

        SetButtonsActiveWithoutReposition(true, ButtonType.ChangeInfButton);


        // Flags Buttons
        bool flagButtonActive = (usedSquadsCount > 0) || isCanonButtonActive;

        // The flags bar is offered when any infantry squad or a field canon exists; zero squads
        // and no canon hides it.
        SetButtonsActiveWithoutReposition(flagButtonActive, ButtonType.ChangeFlagsButtons);



        // One layout pass after all visibility changes above.
        RepositionButtons();
    }

    /// <summary>
    /// Each flag image sits inside its button, so the parent GameObject is the clickable button;
    /// indices 0 to 5 follow the flagMenuButtons order.
    /// </summary>
    private GameObject GetGameObjectFromCanvasFlags(int index)
    {
        return canvas.flagButtonsImages[index].transform.parent.gameObject;
    }

    /// <summary>
    /// Looks up the ultra button by UltraType in the canvas map.
    /// </summary>
    private GameObject GetUltraButton(UltraType ultraType) => canvas.ultraButtons[ultraType].GameObject;

    /// <summary>
    /// Falls back to CanvasManager.instance when the cached canvas is not set yet; does nothing
    /// when neither exists.
    /// </summary>
    public void ShowMoneyAndWoodCount(bool value)
    {
        if (canvas != null)
        {
            canvas.OpenBaseInfoButton.gameObject.SetActive(value);
        }
        else if (CanvasManager.instance != null)
        {
            CanvasManager.instance.OpenBaseInfoButton.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Every button whose type is in the list is toggled, then the whole layout is recomputed once.
    /// </summary>
    public void SetButtonsActive(bool value, params ButtonType[] buttonTypes)
    {
        foreach (ButtonSettings st in allButtons)
        {
            foreach (ButtonType type in buttonTypes)
            {
                if (st.buttonType == type)
                {
                    st.SetActive(value);
                }
            }
        }
        RepositionButtons();
    }

    /// <summary>
    /// Stops at the first match and repositions afterwards.
    /// </summary>
    public void SetButtonsActive(bool value, ButtonType buttonType)
    {
        foreach (ButtonSettings st in allButtons)
        {
            if (st.buttonType == buttonType)
            {
                st.SetActive(value);
                break; //Can't have more than 1
            }
        }
        RepositionButtons();
    }

    /// <summary>
    /// For batch changes; the caller must run RepositionButtons afterwards. A type without a
    /// wrapper in allButtons logs a warning and returns null.
    /// </summary>
    public ButtonSettings SetButtonsActiveWithoutReposition(bool value, ButtonType buttonType)
    {
        foreach (ButtonSettings st in allButtons)
        {
            if (st.buttonType == buttonType)
            {
                st.SetActive(value);
                return st; //Can't have more that 1
            }
        }
        Debug.LogWarning($"Button Type Of {buttonType} NOT FOUND", this);
        return null;
    }

    /// <summary>
    /// Positions are anchoredPosition values tuned for a 16:9 canvas; the building, flag and ultra
    /// bars share the left bar's start, so they occupy the same place.
    /// </summary>
    public void RepositionButtons()
    {
        //Set for 16:9

        Vector2 soldiersLeftButtonsStartPosition = new Vector2(220, -65);
        // 130 units apart per visible button: right bar from x -195 going left, left bar from x
        // 220 going right.
        Vector2 soldiersRightButtonsStartPosition = new Vector2(-195, -65);
        Vector2 buttonsOffset = new Vector2(130, 0);

        //Set Position For Left

        PositionInLine(soldiersLeftButtons, soldiersLeftButtonsStartPosition, buttonsOffset);

        //Set Position For Right Buttons

        PositionInLine(soldiersRightButtons, soldiersRightButtonsStartPosition, -buttonsOffset);

        // The change buttons keep their own y and only shift along x from -195.
        PositionInLineByYPosition(changeButtons, soldiersRightButtonsStartPosition.x, -buttonsOffset);

        // Set Position for Building Menu

        PositionInLine(buildingMenuButtons, soldiersLeftButtonsStartPosition, buttonsOffset);

        // Set Position for Flag Menu

        PositionInLine(flagMenuButtons, soldiersLeftButtonsStartPosition, buttonsOffset);

        // Set Position for Ultra Buttons
        PositionInLine(ultraButtons, soldiersLeftButtonsStartPosition, buttonsOffset);
    }

    /// <summary>
    /// Each button sits one offset past the previous one only if that previous one is visible; with
    /// start (220, -65) and buttons visible, hidden, visible, they land at 220, 350 and 350, so the
    /// visible ones pack together. Needs at least one element.
    /// </summary>
    private void PositionInLine(ButtonSettings[] buttons, Vector2 startPosition, Vector2 offset)
    {
        buttons[0].SetPostion(startPosition);
        for (int i = 1; i < buttons.Length; i++)
        {
            // Convert turns a hidden previous button into a zero step, stacking the next button on
            // top of it.
            Vector2 newPosition = buttons[i - 1].Position + offset * Convert(buttons[i - 1].isActive);
            buttons[i].SetPostion(newPosition);
        }
    }

    /// <summary>
    /// Same packing as PositionInLine but only along x, keeping each button's existing y.
    /// </summary>
    private void PositionInLineByYPosition(ButtonSettings[] buttons, float startPosition, Vector2 offset)
    {
        buttons[0].SetPostion(new Vector2(startPosition, buttons[0].Position.y));
        for (int i = 1; i < buttons.Length; i++)
        {
            // The y is taken from the current button, not the previous, so vertical offsets set in
            // the scene survive.
            Vector2 newPosition = new Vector2(buttons[i - 1].Position.x + offset.x * Convert(buttons[i - 1].isActive), buttons[i].Position.y);
            buttons[i].SetPostion(newPosition);
        }
    }

    /// <summary>
    /// 1 for visible and 0 for hidden, used as a multiplier on the offset.
    /// </summary>
    private int Convert(bool activeInHierarchy)
    {
        return System.Convert.ToInt32(activeInHierarchy);
    }

    /// <summary>
    /// Same 1 or 0 conversion, read from the GameObject's own active flag.
    /// </summary>
    private int Convert(RectTransform rect)
    {
        return System.Convert.ToInt32(rect.gameObject.activeSelf);
    }
}
