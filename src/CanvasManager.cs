/*
 * Builds and drives the in-game HUD canvas: a bottom bar whose button groups (soldiers, building,
 * flags, ultimate abilities) are swapped by a small menu selector, plus popups, prices and a red
 * "click zone" strip. Awake finds every widget by fixed child index, so the scene hierarchy order
 * is part of the contract, and wraps buttons in
 * ButtonInfo/CountButtonInfo/ReloadButtonInfo/PriceInfo helpers. ActivateMenu is the single switch
 * point between menus: it undoes the building mode's frozen time and paused audio before entering
 * the next menu, refreshes visibility through ActivateButtonsAndIcons, then raises OnMenuChange.
 * The click zone's height follows camera zoom through the MoveCamera size event, and its tint is
 * governed jointly by clickZoneShowed and canShowClickZone.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CanvasManager : MonoBehaviour
{
    private static Vector2 shortBackground = new Vector2(160, 85);
    private static Vector2 longBackground = new Vector2(250, 85);

    /// <summary> Текущее меню. </summary> 
    public MenuType CurrentMenu;

    /// <summary>
    /// Values are cast from the int that menu buttons pass to ActivateMenu, so their order fixes
    /// the ids 0 to 4.
    /// </summary>
    public enum MenuType { Soldiers, Specialists, Building, Flags, Ulta }

    /// <summary>
    /// Assigned in Awake; if several instances exist, the one whose Awake ran last is the one
    /// stored.
    /// </summary>
    public static CanvasManager instance;

    public bool InMenu;

    private static Color faded = new Color(1, 1, 1, 0.33f);
    private static Color white = new Color(1, 1, 1, 1);
    private static Color grey = Color.grey;
    private static Color32 alpha = new Color32(0, 0, 0, 0);
    /// <summary>
    /// Semi-transparent red (alpha 80 of 255) used for the normal and highlighted states of the
    /// click zone while it is shown.
    /// </summary>
    private static Color32 redAlpha = new Color32(255, 0, 0, 80);
    /// <summary>
    /// Darker red with the same alpha, used only as the pressed colour of the shown click zone.
    /// </summary>
    private static Color32 darkRedAlpha = new Color32(128, 0, 0, 80);

    public Sprite PressedButton;
    public Sprite UnPressedButton;
    public Sprite Team1Sprite;
    public Sprite Team2Sprite;

    private RectTransform canvasRectTransform;
    private RectTransform ClickZone;
    private Image ClickZoneImage;
    private Button ClickZoneButton;

    /// <summary>
    /// ColorBlock is a struct, so both blocks are independent copies of the click zone button's
    /// colours taken in Awake; redBlock is then tinted while alphaBlock keeps the original colours.
    /// </summary>
    private ColorBlock redBlock;
    private ColorBlock alphaBlock;

    /// <summary> Кнопка для открытия меня информации. </summary> 
    [HideInInspector] public Button OpenBaseInfoButton;

    /// <summary> Элемент в иерархии, в котором лежат все кнопки для призыва </summary> 
    [HideInInspector] public GameObject SoldiersButtons;
    /// <summary>
    /// Indexed by InfantrySquadType in SetPrices, so the order filled in Awake must match that
    /// enum's order.
    /// </summary>
    public CountButtonInfo[] infantryButtons;
    public CountButtonInfo pvtButton;
    public CountButtonInfo sniperButton;
    public CountButtonInfo grenadierButton;
    public CountButtonInfo shotgunButton;
    public ButtonInfo officerButton;
    public ButtonInfo flagmanButton;
    public ButtonInfo fleitmanButton;
    public CountButtonInfo engineerButton;
    public CountButtonInfo civilsButton;
    public ReloadButtonInfo canonButton;
    public CountButtonInfo canonSquadButton;
    public CountButtonInfo canonArtillerySquadButton;
    /// <summary> Кнопки в меню, связанном с выбором цели для вращающихся орудий </summary> 
    [HideInInspector] public GameObject InCanonMode;
    private Text inCanonModeText;

    /// <summary> Элемент в иерархии, в котором лежат все кнопки для строительства </summary> 
    [HideInInspector] public GameObject BuildingButtons;

    // Защитные структуры
    // Защитные структуры - стены из габионов
    [HideInInspector] public GameObject GabionsCount;
    [HideInInspector] public Slider GabionsSlider;
    [HideInInspector] public Text GabionsCountText;

    // Защитные структуры - ежи
    [HideInInspector] public GameObject SpikesCount;
    [HideInInspector] public Slider SpikesSlider;
    [HideInInspector] public Text SpikesCountText;
    [HideInInspector] public Slider SpikesInSpikeSlider;
    [HideInInspector] public Text SpikesInSpikeCountText;

    // Защитные структуры - мешки с песком
    [HideInInspector] public GameObject SandbagsCount;
    [HideInInspector] public Slider SandbagsSlider;
    [HideInInspector] public Text SandbagsCountText;

    // Защитные структуры - мусор
    [HideInInspector] public GameObject GarbageCount;
    [HideInInspector] public Slider GarbageSlider;
    [HideInInspector] public Text GarbageCountText;

    // Защитные структуры - стена из габионов
    /// <summary> Кнопка для начала строительства стены из габионов </summary> 
    [HideInInspector] public Button GabionWallsButton;
    [HideInInspector] public Image GabionWallButtonImage;
    [HideInInspector] public PriceInfo GabionsPrice;

    // Защитные структуры - ежи
    /// <summary> Кнопка для начала строительства ежей </summary> 
    [HideInInspector] public Button SpikesButton;
    [HideInInspector] public Image SpikesButtonImage;
    [HideInInspector] public PriceInfo SpikesPrice;

    // Защитные структуры - ловушки
    /// <summary> Кнопка для начала строительства ловушек </summary> 
    [HideInInspector] public Button TrapButton;
    [HideInInspector] public Image TrapButtonImage;
    [HideInInspector] public PriceInfo TrapPrice;

    // Защитные структуры - мешки с песком 
    /// <summary> Кнопка для начала строительства мешков с песком </summary> 
    [HideInInspector] public Button SandbagsButton;
    [HideInInspector] public Image SandbagsButtonImage;
    [HideInInspector] public PriceInfo SandbagsPrice;

    // Защитные структуры - мусор
    /// <summary> Кнопка для начала строительства мусора </summary> 
    [HideInInspector] public Button GarbageButton;
    [HideInInspector] public Image GarbageButtonImage;
    [HideInInspector] public PriceInfo GarbagePrice;

    // Защитные структуры - разминирование поля
    /// <summary> Кнопка для разминирования поля </summary> 
    [HideInInspector] public Button UnmineFieldButton;
    [HideInInspector] public Image UnmineFieldButtonImage;
    [HideInInspector] public PriceInfo UnmineFieldPrice;

    /// <summary> Элемент в иерархии, в котором лежат все кнопки с флагами </summary> 
    public GameObject FlagsButtons;

    /// <summary>
    /// Replaced by a new six-slot array in Awake, which fills it from the first six children of
    /// FlagsButtons.
    /// </summary>
    [HideInInspector] public Image[] flagButtonsImages = new Image[6];

    /// <summary> Скрипт постоянно показывающегося меню, в котором можно выбрать меню из списка ниже </summary> 
    [HideInInspector] public ButtonMenuSelect buttonSelect;

    /// <summary> Элемент в иерархии, в котором лежат постоянно активная кнопка (в которую переходят кнопки из меню) </summary> 
    [HideInInspector] public GameObject OneButtonChange;
    [HideInInspector] public GameObject OneButtonBuilding;
    [HideInInspector] public GameObject OneButtonRifle;
    [HideInInspector] public GameObject OneButtonFlag;
    [HideInInspector] public GameObject OneButtonUlta;
    [HideInInspector] public Image oneButtonBuildingIcon;
    [HideInInspector] public Image oneButtonRifleIcon;
    [HideInInspector] public Image oneButtonFlagIcon;
    [HideInInspector] public Image oneButtonUltaIcon;
    [HideInInspector] public Button activateSoldiers;
    [HideInInspector] public Button activateBuilding;
    [HideInInspector] public Button activateFlags;
    [HideInInspector] public Button activateUlta;

    /// <summary> Элемент в иерархии, в котором лежат все кнопки с уьтами </summary> 
    public GameObject UltaButtons;

    /// <summary>
    /// Filled in Awake with seven fixed UltraType keys; SetPrices reads it through the indexer,
    /// which throws for any ultimate type not among those keys.
    /// </summary>
    [HideInInspector]
    public System.Collections.Generic.Dictionary<UltraType, ReloadButtonInfo> ultraButtons;

    public Button TeamButton;
    [HideInInspector] public Image TeamIcon;
    public Button openChatButton;

    /// <summary> Всплывающая надпись об отсутствии ресурсов </summary> 
    public GameObject NotEnoughRec;

    /// <summary> Элемент в иерархии, в котором лежат надпись об окончании миссии </summary> 
    public GameObject MainMenu;

    /// <summary> Области справа и слева от карты </summary> 
    public GameObject ExitZone;

    /// <summary> Информация о кооперативном уровне </summary> 
    public GameObject BaseInfo;

    [SerializeField] private GameObject waitingForPlayer;

    /// <summary> Всплывающее окно о смене территории </summary> 
    public Animator VillageOwnerAnimator;
    /// <summary> Текст о смене владельца территории </summary> 
    [HideInInspector] public Text VillageOwnerText;

    private CanvasScaler canvasScaler;

    private AudioManager audio;

    /// <summary>
    /// True only for a single-player level with the "ai" preference set to something other than 1;
    /// it decides whether the soldiers and specialists menus show the team switch button.
    /// </summary>
    private bool teamChangeActive;

    /// <summary>
    /// Tracks whether the click zone is logically shown, independent of canShowClickZone, so
    /// SetShowClikcZone can restore the red tint after being turned off and on.
    /// </summary>
    private bool clickZoneShowed;

    /// <summary>
    /// Runs before Start and caches every widget by child index, so reordering children in the
    /// canvas hierarchy breaks the lookups below. Static sprites are handed to ButtonInfo first so
    /// the button wrappers created later can use them.
    /// </summary>
    private void Awake()
    {
        instance = this;
        ButtonInfo.pressedButton = PressedButton;
        ButtonInfo.unPressedButton = UnPressedButton;
        canvasScaler = GetComponent<CanvasScaler>();

        canvasRectTransform = GetComponent<RectTransform>();

        int i = 0;

        // Child 0 is the click zone, child 1 the base info button, child 2 the soldier group,
        // child 3 the building group, child 4 the menu selector.
        ClickZone = transform.GetChild(i).GetComponent<RectTransform>();
        ClickZoneImage = ClickZone.GetComponent<Image>();
        ClickZoneButton = ClickZone.GetComponent<Button>();
        i++;

        OpenBaseInfoButton = transform.GetChild(i).GetComponent<Button>();
        i++;

        SoldiersButtons = transform.GetChild(i).gameObject;
        i++;

        BuildingButtons = transform.GetChild(i).gameObject;
        i++;

        buttonSelect = transform.GetChild(i).GetComponent<ButtonMenuSelect>();
        int j = 0;
        // The selector's first four children are the menu buttons in the order ultimate, flags,
        // building, soldiers; child 4 holds the always-visible icons, whose child 0 is skipped and
        // children 1 to 4 are building, rifle, flag and ultimate.
        activateUlta = buttonSelect.transform.GetChild(j++).GetComponent<Button>();
        activateFlags = buttonSelect.transform.GetChild(j++).GetComponent<Button>();
        activateBuilding = buttonSelect.transform.GetChild(j++).GetComponent<Button>();
        activateSoldiers = buttonSelect.transform.GetChild(j++).GetComponent<Button>();
        OneButtonChange = buttonSelect.transform.GetChild(j++).gameObject;
        OneButtonBuilding = OneButtonChange.transform.GetChild(1).gameObject;
        OneButtonRifle = OneButtonChange.transform.GetChild(2).gameObject;
        OneButtonFlag = OneButtonChange.transform.GetChild(3).gameObject;
        OneButtonUlta = OneButtonChange.transform.GetChild(4).gameObject;
        oneButtonBuildingIcon = OneButtonBuilding.GetComponent<Image>();
        oneButtonRifleIcon = OneButtonRifle.GetComponent<Image>();
        oneButtonFlagIcon = OneButtonFlag.GetComponent<Image>();
        oneButtonUltaIcon = OneButtonUlta.GetComponent<Image>();

        // Soldier group children by index: 0 private, 1 sniper, 2 grenadier, 3 shotgun, 4 officer,
        // 5 flagman, 6 fleitman, 7 cannon, 8 cannon squad, 9 civilians, 10 engineer, 11 the
        // cannon-mode panel.
        j = 0;

        // Info about soldiers buttons

        pvtButton = new CountButtonInfo(SoldiersButtons.transform.GetChild(j));
        pvtButton.HideCount();
        j++;

        sniperButton = new CountButtonInfo(SoldiersButtons.transform.GetChild(j));
        sniperButton.HideCount();
        j++;

        grenadierButton = new CountButtonInfo(SoldiersButtons.transform.GetChild(j));
        grenadierButton.HideCount();
        j++;

        shotgunButton = new CountButtonInfo(SoldiersButtons.transform.GetChild(j));
        shotgunButton.HideCount();
        j++;

        officerButton = new ButtonInfo(SoldiersButtons.transform.GetChild(j), true);
        j++;

        flagmanButton = new ButtonInfo(SoldiersButtons.transform.GetChild(j), true);
        j++;

        fleitmanButton = new ButtonInfo(SoldiersButtons.transform.GetChild(j), true);
        j++;

        canonButton = new ReloadButtonInfo(SoldiersButtons.transform.GetChild(j));
        j++;

        // The cannon squad button is child 8, and the artillery squad button is nested inside it
        // as that button's child 5 rather than being a sibling.
        var childItem = SoldiersButtons.transform.GetChild(j);
        canonSquadButton = new CountButtonInfo(childItem);
        canonSquadButton.HideCount();

        canonArtillerySquadButton = new CountButtonInfo(childItem.GetChild(5));
        canonArtillerySquadButton.HideCount();

        j++;
        civilsButton = new CountButtonInfo(SoldiersButtons.transform.GetChild(j));
        civilsButton.HideCount();
        j++;

        engineerButton = new CountButtonInfo(SoldiersButtons.transform.GetChild(j));
        engineerButton.HideCount();
        j++;

        // Child 11 is the cannon-mode panel; its first child is the text that SetInCanonModeText
        // later changes.
        InCanonMode = SoldiersButtons.transform.GetChild(j).gameObject;
        inCanonModeText = InCanonMode.transform.GetChild(0).GetComponent<Text>();

        // Only these five count buttons are priced by infantry type in SetPrices, where index i
        // gets the price for (InfantrySquadType)i.
        infantryButtons = new CountButtonInfo[]
        {
        pvtButton,
        sniperButton,
        grenadierButton,
        shotgunButton,
        canonArtillerySquadButton,
        };

        // Building group child 0 is skipped; children 1 to 10 alternate buttons and count panels:
        // gabion button, gabion panel, spikes button, spikes panel, trap, sandbags button,
        // sandbags panel, garbage button, garbage panel, unmine field.
        j = 1;
        // Info about building buttons

        // Защитные структуры
        GabionWallsButton = BuildingButtons.transform.GetChild(j).GetComponent<Button>();
        GabionWallButtonImage = GabionWallsButton.targetGraphic as Image;
        // Each building button keeps its price display at its own child 2.
        GabionsPrice = new PriceInfo(GabionWallsButton.transform.GetChild(2));
        j++;

        GabionsCount = BuildingButtons.transform.GetChild(j).gameObject;
        // Every count panel puts its slider at child 0 and its value label at child 2; the label
        // is seeded from the slider's starting value.
        GabionsSlider = GabionsCount.transform.GetChild(0).GetComponent<Slider>();
        GabionsCountText = GabionsCount.transform.GetChild(2).GetComponent<Text>();
        GabionsCountText.text = GabionsSlider.value.ToString();
        j++;

        SpikesButton = BuildingButtons.transform.GetChild(j).GetComponent<Button>();
        SpikesButtonImage = SpikesButton.targetGraphic as Image;
        SpikesPrice = new PriceInfo(SpikesButton.transform.GetChild(2));
        j++;

        SpikesCount = BuildingButtons.transform.GetChild(j).gameObject;
        SpikesSlider = SpikesCount.transform.GetChild(0).GetComponent<Slider>();
        SpikesCountText = SpikesCount.transform.GetChild(2).GetComponent<Text>();
        SpikesCountText.text = SpikesSlider.value.ToString();

        // The spikes panel alone has a second slider at child 3 with its label at child 5.
        SpikesInSpikeSlider = SpikesCount.transform.GetChild(3).GetComponent<Slider>();
        SpikesInSpikeCountText = SpikesCount.transform.GetChild(5).GetComponent<Text>();
        SpikesInSpikeCountText.text = SpikesInSpikeSlider.value.ToString();
        j++;

        TrapButton = BuildingButtons.transform.GetChild(j).GetComponent<Button>();
        TrapButtonImage = TrapButton.targetGraphic as Image;
        TrapPrice = new PriceInfo(TrapButton.transform.GetChild(2));
        j++;

        SandbagsButton = BuildingButtons.transform.GetChild(j).GetComponent<Button>();
        SandbagsButtonImage = SandbagsButton.targetGraphic as Image;
        SandbagsPrice = new PriceInfo(SandbagsButton.transform.GetChild(2));
        j++;

        SandbagsCount = BuildingButtons.transform.GetChild(j).gameObject;
        SandbagsSlider = SandbagsCount.transform.GetChild(0).GetComponent<Slider>();
        SandbagsCountText = SandbagsCount.transform.GetChild(2).GetComponent<Text>();
        SandbagsCountText.text = SandbagsSlider.value.ToString();
        j++;

        GarbageButton = BuildingButtons.transform.GetChild(j).GetComponent<Button>();
        GarbageButtonImage = GarbageButton.targetGraphic as Image;
        GarbagePrice = new PriceInfo(GarbageButton.transform.GetChild(2));
        j++;

        GarbageCount = BuildingButtons.transform.GetChild(j).gameObject;
        GarbageSlider = GarbageCount.transform.GetChild(0).GetComponent<Slider>();
        GarbageCountText = GarbageCount.transform.GetChild(2).GetComponent<Text>();
        GarbageCountText.text = GarbageSlider.value.ToString();
        j++;

        UnmineFieldButton = BuildingButtons.transform.GetChild(j).GetComponent<Button>();
        UnmineFieldButtonImage = UnmineFieldButton.targetGraphic as Image;
        UnmineFieldPrice = new PriceInfo(UnmineFieldButton.transform.GetChild(2));

        // Инфа для кнопок флагов
        flagButtonsImages = new Image[6];
        // Reuses i from the earlier child counter; FlagsButtons must have at least six children,
        // each with a Button whose target graphic is an Image.
        Transform flagButtonsTransform = FlagsButtons.transform;

        for (i = 0; i < flagButtonsImages.Length; i++)
        {
            flagButtonsImages[i] = flagButtonsTransform.GetChild(i).GetComponent<Button>().targetGraphic as Image;
        }

        TeamIcon = TeamButton.transform.GetChild(1).GetComponent<Image>();

        VillageOwnerText = VillageOwnerAnimator.transform.GetChild(0).GetComponent<Text>();

        Transform UltaTransform = UltaButtons.transform;
        // The ultimate group's children 0 to 6 map in this order to the seven ultimate types.
        ultraButtons = new System.Collections.Generic.Dictionary<UltraType, ReloadButtonInfo>()
        {
            { UltraType.MassiveArtillery, new ReloadButtonInfo(UltaTransform.GetChild(0)) },
            { UltraType.Smoke, new ReloadButtonInfo(UltaTransform.GetChild(1)) },
            { UltraType.Fire, new ReloadButtonInfo(UltaTransform.GetChild(2)) },
            { UltraType.ExplosiveBarrels, new ReloadButtonInfo(UltaTransform.GetChild(3)) },
            { UltraType.Spikes, new ReloadButtonInfo(UltaTransform.GetChild(4)) },
            { UltraType.Mines, new ReloadButtonInfo(UltaTransform.GetChild(5)) },
            { UltraType.Unmine, new ReloadButtonInfo(UltaTransform.GetChild(6)) },
        };

        // Officer, flagman and fleitman buttons start hidden.
        officerButton.SetActive(false);
        flagmanButton.SetActive(false);
        fleitmanButton.SetActive(false);

        // выключить менюшки

        MainMenu.SetActive(false);
        ExitZone.SetActive(false);

        BuildingButtons.SetActive(false);
        SoldiersButtons.SetActive(true);

        GabionsCount.SetActive(false);
        SpikesCount.SetActive(false);
        SandbagsCount.SetActive(false);
        GarbageCount.SetActive(false);


        // highlighted and normal get the light red and pressed the dark red; other states keep the
        // button's original colours.
        redBlock = ClickZoneButton.colors;
        redBlock.highlightedColor = redAlpha;
        redBlock.normalColor = redAlpha;
        redBlock.pressedColor = darkRedAlpha;
        // Copied untouched, so hiding the click zone returns the button to exactly its inspector
        // colours.
        alphaBlock = ClickZoneButton.colors;

        // Places the cannon button at a fixed anchored position on the canvas.
        canonButton.SetRectPosition(new Vector2(-325, -65));

        // Click zone tinting starts allowed; SetShowClikcZone can turn it off later.
        canShowClickZone = true;
    }

    /// <summary>
    /// Runs after Awake and reads other singletons (MoveCamera, LevelSettings, AudioManager,
    /// ChatUI, SquadInformationUI), which must already exist by then.
    /// </summary>
    private void Start()
    {
        if (CaptureFlag.instance == null)
        {
            civilsButton.SetActive(false);
        }
        // Subscribed here and removed in OnDestroy; the direct call with 8.8 sizes the click zone
        // once before any zoom event arrives.
        MoveCamera.instance.OrthographicSizeChanged += UpdateClickZoneSize;
        UpdateClickZoneSize(8.8f);

        BaseInfo.SetActive(false);

        audio = AudioManager.instance;
        // PlayerPrefs "ai" defaults to 1 when absent, so the team button stays hidden unless that
        // key was stored with another value and the level is not multiplayer.
        teamChangeActive = PlayerPrefs.GetInt("ai", 1) != 1 && !LevelSettings.instance.IsMultiplayerLevel;
        TeamButton.gameObject.SetActive(teamChangeActive);
        openChatButton.gameObject.SetActive(LevelSettings.instance.IsMultiplayerLevel);
        if (LevelSettings.instance.IsMultiplayerLevel)
        {
            // The listener is added only once, since Start runs once per component.
            openChatButton.onClick.AddListener(() =>
            {
                ChatUI.Instance.Open();
            });
        }

        CurrentMenu = MenuType.Soldiers;
        ActivateButtonsAndIcons();

        SquadInformationUI.Instance.Set(null);
    }

    /// <summary> Вызывается кнопками при переключении меню </summary> 
    public void ActivateMenu(int menuId)
    {
        // делаем нужные действия при закрытии предыдущего меню
        audio.PlayMenuClick();
        // Any pending squad selection or spawn is cancelled before the menu changes.
        AllSquadsController.instance.DisableSquadAndSpawn();
        // Closing steps depend on the menu being left; only Building needs cleanup, which hands
        // queued covers to the engineer squad and undoes the frozen time, paused audio and
        // disabled camera set when it was opened.
        switch (CurrentMenu)
        {
            case MenuType.Building:
                BuildingManager.team1.ClosedBuildingMenu();
                SquadEngineer.team1.BuildCovers();
                MoveCamera.instance.enabled = true;
                BuildingManager.team1.enabled = false;
                GC.Collect();
                // Restores normal game speed; without this the game would stay frozen after
                // leaving the building menu.
                Time.timeScale = 1;
                AudioListener.pause = false;
                AllSquadsController.instance.inBuildingMode = false;
                break;
        }


        // переключить меню
        if (menuId < 0 || menuId > 4)
        {
            // Any id outside the enum range falls back to Soldiers, e.g. menuId 7 opens the
            // soldier menu.
            menuId = 0;
        }
        CurrentMenu = (MenuType)menuId;

        // делаем нужные действия при открытии нового меню
        switch (CurrentMenu)
        {
            // Opening Building freezes the game with timeScale 0 and pauses all audio, so anything
            // timed in this menu must use unscaled time, as WaitToHide does. Re-selecting Building
            // from Building runs the close steps first and then these open steps again.
            case MenuType.Building:
                GC.Collect();
                MoveCamera.instance.enabled = false;
                BuildingManager.team1.enabled = true;
                Time.timeScale = 0;
                AudioListener.pause = true;
                AllSquadsController.instance.inBuildingMode = true;
                AllSquadsController.instance.DisableSquadAndSpawn();
                break;
        }
        // Visibility is refreshed only after CurrentMenu has its new value, because
        // ActivateButtonsAndIcons reads it.
        ActivateButtonsAndIcons();

        buttonSelect.HideButtons();

        // заставляем основную менюшку выглядить правильно
        BuildingManager.team1.SetCurrentObject(-1);

        // Listeners receive the menu now active, after all visibility and mode changes are done.
        OnMenuChange.Invoke(CurrentMenu);
    }

    /// <summary>Активирует кнопки и иконки для кнопок, в том числе скрывая кнопки</summary>
    private void ActivateButtonsAndIcons()
    {
        // Everything is hidden first so that exactly one button group and one selector icon remain
        // visible for the chosen menu.
        SoldiersButtons.SetActive(false);
        BuildingButtons.SetActive(false);
        FlagsButtons.SetActive(false);
        UltaButtons.SetActive(false);

        OneButtonBuilding.SetActive(false);
        OneButtonRifle.SetActive(false);
        OneButtonFlag.SetActive(false);
        OneButtonUlta.SetActive(false);

        switch (CurrentMenu)
        {
            case MenuType.Soldiers:
                TeamButton.gameObject.SetActive(teamChangeActive);
                SoldiersButtons.SetActive(true);
                OneButtonRifle.SetActive(true);
                break;
            // Specialists shows no button group and no selector icon, so after this switch all
            // four menu buttons end up interactable.
            case MenuType.Specialists:
                TeamButton.gameObject.SetActive(teamChangeActive);
                break;
            case MenuType.Building:
                TeamButton.gameObject.SetActive(false);
                BuildingButtons.SetActive(true);
                OneButtonBuilding.SetActive(true);
                break;
            case MenuType.Flags:
                TeamButton.gameObject.SetActive(false);
                FlagsButtons.SetActive(true);
                OneButtonFlag.SetActive(true);
                break;
            case MenuType.Ulta:
                TeamButton.gameObject.SetActive(false);
                UltaButtons.SetActive(true);
                OneButtonUlta.SetActive(true);
                break;
        }
        // The selector button for the menu already open is made non-interactable, read from which
        // icon was just activated.
        activateSoldiers.interactable = !OneButtonRifle.activeSelf;
        activateBuilding.interactable = !OneButtonBuilding.activeSelf;
        activateFlags.interactable = !OneButtonFlag.activeSelf;
        activateUlta.interactable = !OneButtonUlta.activeSelf;
    }

    /// <summary> Активирует кнопки строительства (при запросе о строительстве стены, она окрасится в серый цвет). Очищает все кнопки и показывает нужные </summary> 
    public void ActivateBuildingButton(BuildingManager.BuildObjects buttonType)
    {
        // Очищаем все кнопки
        DisableAllBuildingButtons();
        // Показываем нужные
        switch (buttonType)
        {
            // Защитные структуры
            case BuildingManager.BuildObjects.GabionWall:
                // The chosen building button turns grey and, where the structure has a count, its
                // slider panel opens; each choice also shows the red click zone.
                GabionWallButtonImage.color = grey;
                GabionsCount.SetActive(true);
                ShowClickZone();
                break;

            case BuildingManager.BuildObjects.Spikes:
                SpikesButtonImage.color = grey;
                SpikesCount.SetActive(true);
                ShowClickZone();
                break;

            // Traps and unmine field have no count panel, so only the tint and click zone change.
            case BuildingManager.BuildObjects.Trap:
                TrapButtonImage.color = grey;
                ShowClickZone();
                break;

            case BuildingManager.BuildObjects.SandBags:
                SandbagsButtonImage.color = grey;
                SandbagsCount.SetActive(true);
                ShowClickZone();
                break;

            case BuildingManager.BuildObjects.Garbage:
                GarbageButtonImage.color = grey;
                GarbageCount.SetActive(true);
                ShowClickZone();
                break;

            case BuildingManager.BuildObjects.UnmineField:
                UnmineFieldButtonImage.color = grey;
                ShowClickZone();
                break;

            // Any other value, such as a cleared selection, hides the click zone after all buttons
            // were reset to white.
            default:
                HideClickZone();
                break;
        }
    }

    /// Deactivates building buttons
    private void DisableAllBuildingButtons()
    {
        // Защитные структуры
        GabionWallButtonImage.color = white;
        // Every building button goes back to white and every count panel closes;
        // ActivateBuildingButton calls this before highlighting one button.
        GabionsCount.SetActive(false);

        SpikesButtonImage.color = white;
        SpikesCount.SetActive(false);

        TrapButtonImage.color = white;

        SandbagsButtonImage.color = white;
        SandbagsCount.SetActive(false);

        GarbageButtonImage.color = white;
        GarbageCount.SetActive(false);

        UnmineFieldButtonImage.color = white;
    }

    /// <summary> Возвращает нижнюю точку верхней зоны пальца </summary> 
    public Vector2 GetTopLowestPoint()
    {
        // The team button's anchored position moved down by half its height; e.g. anchored y -50
        // with height 100 gives y -100.
        RectTransform TeamButtonRect = TeamButton.GetComponent<RectTransform>();

        Vector2 res = TeamButtonRect.anchoredPosition;
        res.y -= TeamButtonRect.sizeDelta.y / 2;
        return res;
    }

    /// <summary> Конвертирует верхнюю координату канваса в мировые координаты </summary> 
    public float GetWorldPointFromTopCanvasPoint(float topCanvasPoint)
    {
        float screenHeight = Screen.height;
        float canvasHeight = canvasRectTransform.rect.height;
        // Treats the value as canvas units down from the top, ignoring its sign, and scales it to
        // pixels: with a 1080-pixel screen and a 720-unit canvas, -100 becomes 150 pixels, screen
        // y 930, which the main camera then turns into a world y.
        Vector3 screenPoint = new Vector3(0, screenHeight - Mathf.Abs(topCanvasPoint * screenHeight) / canvasHeight, 0);
        return MoveCamera.MainCamera.ScreenToWorldPoint(screenPoint).y;
    }


    /// <summary> Переводит мировые координаты в канвасные, устанавливает высоту верхней зоны с помощью поинта</summary> 
    public void ResizeTopZone(RectTransform rectTransform, float worldHeight = 3)
    {
        // Sets the rect's height to the share of the canvas lying above the given world height,
        // keeping its width.
        float screenHeight = Screen.height;


        // переводим мировую в пиксельную
        float topWorldPixelPlace = Camera.main.WorldToScreenPoint(new Vector3(0, worldHeight, 0)).y;
        // переводим пиксельную в канвасную
        float screenWorldPixelHeight = (screenHeight - topWorldPixelPlace) / screenHeight;
        float canvasHeight = canvasRectTransform.rect.height;
        // Example: screen 1000 pixels, world height at pixel 800, so 200/1000 = 0.2 of the screen;
        // with a 720-unit canvas the height becomes 144.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, canvasHeight * screenWorldPixelHeight);

    }

    /// <summary> Переводит мировые координаты в канвасные, устанавливает высоту нижней зоны с помощью поинта</summary> 
    public void ResizeBottomZone(RectTransform rectTransform, float worldHeight = 3)
    {
        // Mirrors ResizeTopZone but measures from the bottom edge up to the given world height.
        float screenHeight = Screen.height;


        // переводим мировую в пиксельную
        float topWorldPixelPlace = Camera.main.WorldToScreenPoint(new Vector3(0, worldHeight, 0)).y;
        // переводим пиксельную в канвасную
        float screenWorldPixelHeight = topWorldPixelPlace / screenHeight;
        float canvasHeight = canvasRectTransform.rect.height;
        // Example: world height at pixel 300 on a 1000-pixel screen gives 0.3, which is 216 units
        // on a 720-unit canvas.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, canvasHeight * screenWorldPixelHeight);
    }

    /// <summary>
    /// Exposes the canvas scaler's width/height match weight, 0 for width and 1 for height.
    /// </summary>
    public float GetMatchWidthOrHeightScale()
    {
        return canvasScaler.matchWidthOrHeight;
    }

    /// <summary>
    /// Shows the localized new territory owner, refreshes the civilian spawn state and button, then
    /// fires the popup animation trigger "Show".
    /// </summary>
    public void ShowVillageOwner(CaptureFlag.VillageOwner newOwner)
    {
        VillageOwnerText.text = LocalizationManager.GetTerritoryOwner(newOwner);
        AllSquadsController.instance.DisableCivilsSpawn();
        AllSquadsController.instance.SetCivilsButton();
        VillageOwnerAnimator.SetTrigger("Show");
    }

    /// <summary> Отключает Canvas (вызывается когда тренировка по управлению заканчивается) </summary> 
    public void DisableCanvas()
    {
        // Deactivating the whole canvas object also stops its coroutines, including a pending
        // WaitToHide.
        gameObject.SetActive(false);
    }

    /// <summary>Красит и делает видимой область клика пальца (юзается для подсказок для строительства) </summary> 
    public void ShowClickZone()
    {
        // Tints only on the first call while hidden, and only when tinting is allowed; if it is
        // not allowed, clickZoneShowed stays false.
        if (!clickZoneShowed && canShowClickZone)
        {
            ClickZoneButton.colors = redBlock;
            ClickZoneImage.color = redAlpha;
            clickZoneShowed = true;
        }
        // The menu selector is hidden on every call, even when the zone was already shown.
        buttonSelect.HideButtons();
    }

    /// <summary> Делает невидимой и не красит область клика пальца (юзается для подсказок для строительства) </summary> 
    public void HideClickZone()
    {
        // Clears the tint only if it was applied; the selector is hidden regardless.
        if (clickZoneShowed)
        {
            ClickZoneButton.colors = alphaBlock;
            ClickZoneImage.color = alpha;
            clickZoneShowed = false;
        }
        buttonSelect.HideButtons();
    }

    /// <summary> Show text about waiting player in menu </summary> 
    public void ShowWaitingForOtherPlayer()
    {
        // Only toggles the object; both methods do nothing else.
        waitingForPlayer.SetActive(true);
    }
    /// <summary> Hide text about waiting player in menu </summary> 
    public void HideWaitingForOtherPlayer()
    {
        waitingForPlayer.SetActive(false);
    }

    /// <summary> Используется при завершении миссии, когда курсор не надо рисовать на всю карту </summary> 
    public void SetShowClikcZone(bool value)
    {
        // Stores the permission; re-enabling restores red only if the zone was logically shown,
        // otherwise it stays transparent.
        canShowClickZone = value;
        if (value)
        {
            if (clickZoneShowed)
            {
                ClickZoneButton.colors = redBlock;
                ClickZoneImage.color = redAlpha;
            }
            else
            {
                ClickZoneButton.colors = alphaBlock;
                ClickZoneImage.color = alpha;
            }
        }
        else
        {
            // Disabling hides the tint but leaves clickZoneShowed set, so a later enable brings
            // the red back.
            ClickZoneButton.colors = alphaBlock;
            ClickZoneImage.color = alpha;
        }
    }

    /// <summary> Устанавливает корректные цены на всех кнопках </summary> 
    public void SetPrices(bool team1)
    {
        // A null source shows a price of 0 and 0 instead of failing.
        void TrySetPrice(PriceInfo price, IDescriptable descriptable)
        {
            if (descriptable != null)
            {
                price.Set(descriptable.AllInfo);
            }
            else
            {
                price.Set(0, 0);
            }
        }

        // Unit and ultimate prices come from the list of the requested team.
        PriceList prices = LevelSettings.instance.team1Prices;
        if (!team1)
        {
            prices = LevelSettings.instance.team2Prices;
        }

        LevelData info = LevelData.Instance;
        // Инфа о солдатиках
        int buttonsCount = EnumHelper.GetItemsCount<InfantrySquadType>();
        // Each infantry type's price comes from that team's level data and goes to the button at
        // the same index in infantryButtons.
        for (int i = 0; i < buttonsCount; i++)
        {
            InfantrySquadType type = (InfantrySquadType)i;
            GeneralSquadInfo groupInfo = info.GetGeneralSquadInfoOfType(team1, type);
            DescriptionSO InfantryInfo = groupInfo.AllInfo;
            // infantryButtons holds five entries, so this indexing only works while the infantry
            // type count is at most five.
            infantryButtons[i].price.Set(InfantryInfo);
        }
        // officer
        officerButton.price.Set(prices.officerM, prices.officerW);
        // flagman
        flagmanButton.price.Set(prices.flagmanM, prices.flagmanW);
        //fleitman
        fleitmanButton.price.Set(prices.fleitmanM, prices.fleitmanW);
        // engineer
        TrySetPrice(engineerButton.price, info.GetEngineerInfoOfTeam(team1));
        // cannon
        TrySetPrice(canonSquadButton.price, info.GetFieldCanonInfoOfTeam(team1));
        // The long-range cannon button takes its price from the far-cannon data, while the cannon
        // squad button above uses the field-cannon data.
        TrySetPrice(canonButton.price, info.GetFarCanonInfoOfTeam(team1));
        // civils
        civilsButton.price.Set(prices.civilM, prices.civilW);

        // Инфа ульт
        foreach (UltraPrice ultraPrice in prices.ultraPrices)
        {
            // Each ultimate listed in the price list updates its button; a type missing from
            // ultraButtons would throw KeyNotFoundException.
            ultraButtons[ultraPrice.ultraType].price.Set(ultraPrice.priceM, ultraPrice.priceW);
        }


        // buildings
        BuildingPriceList buildings = LevelSettings.instance.team1BuildingsPrices;

        // Building prices are always read from the team1 building list, whatever value the team1
        // argument has.
        GarbagePrice.Set(buildings.garbageM, buildings.garbageW);
        GabionsPrice.Set(buildings.gabionM, buildings.gabionW);
        SandbagsPrice.Set(buildings.sandbagM, buildings.sandbagW);
        TrapPrice.Set(buildings.trapM, buildings.trapW);
        SpikesPrice.Set(buildings.spikeM, buildings.spikeW);
        UnmineFieldPrice.Set(buildings.unmineFieldM, buildings.unmineFieldW);
    }

    /// <summary>
    /// Holds the running WaitToHide so a repeated call can cancel and restart it.
    /// </summary>
    Coroutine showRoutine;
    ///<summary> 
    /// Вызывается при попытке сделать действие, на которое нехватает ресурсов.
    /// показывает пользователю, что нехватает ресурсов. 
    /// </summary> 
    public void ShowNotEnoughRecources()
    {
        // If the popup is already visible its hide timer is cancelled; if it was fading out, the
        // show flag is set again to bring it back.
        if (NotEnoughRec.activeSelf)
        {
            StopCoroutine(showRoutine);
            if (hiding)
            {
                hiding = false;
                NotEnoughRec.GetComponent<Animator>().SetBool("show", true);
            }
        }
        else
        {
            NotEnoughRec.SetActive(true);
            NotEnoughRec.GetComponent<Animator>().SetBool("show", true);
        }
        // A fresh timer runs after every call, so repeated calls keep the popup up until 1.5
        // seconds after the last one.
        showRoutine = StartCoroutine(WaitToHide());
    }
    /// <summary>
    /// True only during the short fade-out window inside WaitToHide.
    /// </summary>
    bool hiding;
    /// <summary>
    /// Uses real-time waits so the popup still hides while the building menu has timeScale at 0.
    /// </summary>
    private IEnumerator WaitToHide()
    {
        hiding = false;
        // After 1.5 seconds the animator is told to hide and the fade window begins.
        yield return new WaitForSecondsRealtime(1.5f);
        hiding = true;
        NotEnoughRec.GetComponent<Animator>().SetBool("show", false);
        // The 0.15 second wait covers the hide animation before the object is deactivated.
        yield return new WaitForSecondsRealtime(0.15f);
        hiding = false;
        NotEnoughRec.SetActive(false);
    }

    // Работа с постоянными кнопками и иконками на них
    private bool canShowClickZone = true;
    /// <summary> Открывает меню выбора кнопки </summary> 
    public void OpenButtonsMenu()
    {
        // Toggles the selector; opening it also cancels any pending squad selection or spawn,
        // closing it does not.
        audio.PlayMenuClick();
        if (!buttonSelect.Showed)
        {
            buttonSelect.ShowButtons();
            AllSquadsController.instance.DisableSquadAndSpawn();
        }
        else
        {
            buttonSelect.HideButtons();
        }
    }

    /// <summary> Устанавливает текст для режима пушки (делается для удобства локализации) </summary> 
    public void SetInCanonModeText(string text)
    {
        // Replaces the text of the first child of the cannon-mode panel.
        inCanonModeText.text = text;

    }

    /// <summary>
    /// Called by MoveCamera whenever its orthographic size changes and once from Start.
    /// </summary>
    private void UpdateClickZoneSize(float newOrthographicSize)
    {
        // InverseLerp clamps to 0..1, so zoom beyond the camera's limits still gives a top between
        // 3 and 4 world units.
        float sizeRatio = Mathf.InverseLerp(MoveCamera.instance.MinOrthographicSize, MoveCamera.instance.MaxOrthographicSize, newOrthographicSize);
        // Example: min 5, max 10, size 7.5 gives ratio 0.5 and a top of 3.5 world units.
        ClickZoneTopPosition = Mathf.Lerp(3, 4, sizeRatio);
        ResizeTopZone(ClickZone, ClickZoneTopPosition);
    }

    /// <summary>
    /// Removes the subscription added in Start so the camera no longer calls into the destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        MoveCamera.instance.OrthographicSizeChanged -= UpdateClickZoneSize;
    }

    /// <summary>
    /// World height last used for the click zone's top edge, between 3 and 4; set only by
    /// UpdateClickZoneSize.
    /// </summary>
    public float ClickZoneTopPosition { get; private set; }

    /// <summary>
    /// Raised at the end of ActivateMenu with the menu that is now active.
    /// </summary>
    public UnityMenuTypeEvent OnMenuChange = new UnityMenuTypeEvent();
}
