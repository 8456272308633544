/*
 * Drives the level editor's canvas: it finds its UI pieces by child index at startup, then exposes
 * small public methods that other scripts call to switch settings panels, update labels and icons,
 * and show save/load slots. Awake publishes the component through a static instance before Start
 * runs. Start collects the main buttons and every settings panel, hides all panels and disables
 * both settings buttons. Several methods share state. SetNewMainIconImage records the last pressed
 * icon, and the tree, gabion and fence menu image methods reuse that record. The save/load methods
 * read slot data from SaveLoadLevel.instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class LECanvasManager : MonoBehaviour
{
    [SerializeField] Sprite PressedButton; 
    [SerializeField] Sprite UnPressedButton; 
    [SerializeField] Sprite Team1Icon; 
    [SerializeField] Sprite Team2Icon; 
    [SerializeField] Sprite RussianTeamSprite; 
    [SerializeField] Sprite FranceTeamSprite;

    /// <summary>
    /// Set in Awake. If several of these components exist, the last one to wake is the one other
    /// scripts reach.
    /// </summary>
    public static LECanvasManager instance;
    [SerializeField] GameObject SettingsPanel;
    [SerializeField] GameObject ExitMenuZone;

    /// <summary>
    /// Built in Start. The order of entries matches the SettingsPanels enum, so an enum value cast
    /// to int picks its panel.
    /// </summary>
    GameObject[] AllPanels;

    GameObject PrefabMenu, SquadSettings, TreeSettings, FenceSettings, GabionSettings, InfoPanel, SaveLoadPanel, ChangeLevel;

    GameObject MainButtons, ItemsMenu;

    Image ItemsMenuIcon;
    RectTransform ItemsMenuIconRectTransform;
    /// <summary>
    /// The four Start* fields hold the items-menu icon's state as it is at startup.
    /// SetStartMainIconImage uses them to put the icon back.
    /// </summary>
    Vector2 StartIconPosition;
    Vector2 StartIconSize;
    Sprite StartIconSprite;
    Color StartIconColor;

    Button MainSettingsButton, SecondSettingsButton;

    GameObject SelectedObject;
    Image SelectedObjectImage;
    RectTransform SelectedObjectRectTransform;
    /// <summary>
    /// The selected-object image's sprite as it is at startup. SetStartMainIconImage restores it
    /// when nothing is selected.
    /// </summary>
    Sprite SelectedObjectNullSprite;
    Text CurrentObjectName;

    Text SoldiersCount;

    Text GabionType;
    GameObject GabionBoxProperties;
    Text xGabionCount, yGabionCount;

    Text xFenceCount, yFenceCount;

    Text TreeType;

    Image TreeMenuImage, GabionMenuImage, FenceMenuImage, SquadMenuImage, SquadTeamIcon;

    Slider SoldiersCountSlider;

    GameObject SaveLoadTabExitZone, SaveLoadTab, SaveGame, LoadGame;
    GameObject AttentionSaveLoadExitZone, AttSaveLevel, AttLoadLevel;
    InputField SaveLevelName;
    Text LoadLevelName;

    /// <summary>
    /// The pair below stays null until SetNewMainIconImage runs. The Change*MenuImage methods read
    /// them, so those methods need at least one SetNewMainIconImage call first.
    /// </summary>
    Image NewMainIconImage;
    RectTransform NewIconRectTransform;

    private void Awake()
    {
        instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        // Both lookups must run before AllPanels is built, because the panel fields are null until
        // GetPanelsGO assigns them.
        GetMainButtons(); 
        GetPanelsGO(); 

        AllPanels = new GameObject[] { PrefabMenu, SquadSettings, TreeSettings, FenceSettings, GabionSettings, InfoPanel, SaveLoadPanel, ChangeLevel };
        
        DeactivateAllPanels();
        CloseSettingsPanel();
        // Both settings buttons start disabled until some other script calls
        // SetSettingsInteractable(true).
        SetSettingsInteractable(false);
    }

    /// <summary>
    /// Each value is the panel's index in AllPanels. Panel n is child n+1 of SettingsPanel, because
    /// child 0 is the selected-object box.
    /// </summary>
    public enum SettingsPanels
    {
        PrefabMenu = 0,
        SquadSettings = 1,
        TreeSettings = 2,
        FenceSettings = 3,
        GabionSettings = 4,
        InfoPanel = 5,
        SaveLoadPanel = 6,
        /// <summary>
        /// Selects the ChangeLevel panel, the last entry in AllPanels.
        /// </summary>
        ChangeLavel = 7
    }

    public void ActivateSettingsPanel(SettingsPanels panelType)
    {
        // Turns off the MoveCamera component before any panel is shown.
        MoveCamera.instance.enabled = false;

        OpenSettingsPanel();
        // Hiding every panel first means only the requested one stays visible, even when another
        // was already open.
        DeactivateAllPanels();
        AllPanels[(int)panelType].SetActive(true);
    }
    void DeactivateAllPanels()
    {
        for (int i = 0; i < AllPanels.Length; i++)
        {
            AllPanels[i].SetActive(false);
        }
    }

    void CloseSettingsPanel() { SettingsPanel.SetActive(false); ExitMenuZone.SetActive(false); }
    void OpenSettingsPanel() 
    {
        // The two objects are reactivated unless both are already active in the hierarchy.
        // activeInHierarchy is also false when a parent is inactive.
        if (!(ExitMenuZone.activeInHierarchy && SettingsPanel.activeInHierarchy))
        {
            SettingsPanel.SetActive(true); ExitMenuZone.SetActive(true);
        }
    }

    public void ClosePanel()
    {
        DeactivateAllPanels();
        CloseSettingsPanel();
    }

    /// <summary>
    /// Walks SettingsPanel's children in a fixed order using the counter k: selected object at 0,
    /// then PrefabMenu at 1 through ChangeLevel at 8. Reordering those children in the scene
    /// hierarchy assigns the wrong objects here.
    /// </summary>
    void GetPanelsGO()
    {
        //Выбранный объект панели
        int k = 0; 
        SelectedObject = SettingsPanel.transform.GetChild(k).gameObject; k++;
        SelectedObjectImage = SelectedObject.transform.GetChild(0).GetComponent<Image>();
        SelectedObjectRectTransform = SelectedObjectImage.GetComponent<RectTransform>();
        // Captured before any icon is applied, so this is the startup sprite.
        SelectedObjectNullSprite = SelectedObjectImage.sprite; //the spite of null image
        CurrentObjectName = SelectedObject.transform.GetChild(1).transform.GetChild(0).GetComponent<Text>();

        //Меню предметов
        PrefabMenu = SettingsPanel.transform.GetChild(k).gameObject; k++;
        // The prefab menu's first child is the second settings button. SetSettingsInteractable
        // toggles it together with MainSettingsButton.
        SecondSettingsButton = PrefabMenu.transform.GetChild(0).GetComponent<Button>();
        TreeMenuImage = PrefabMenu.transform.GetChild(2).transform.GetChild(0).GetComponent<Image>();
        FenceMenuImage = PrefabMenu.transform.GetChild(4).transform.GetChild(0).GetComponent<Image>();
        SquadMenuImage = PrefabMenu.transform.GetChild(5).transform.GetChild(0).GetComponent<Image>();
        GabionMenuImage = PrefabMenu.transform.GetChild(6).transform.GetChild(0).GetComponent<Image>();

        //Настройки отряда
        SquadSettings = SettingsPanel.transform.GetChild(k).gameObject; k++;
        SoldiersCount = SquadSettings.transform.GetChild(0).GetComponent<Text>();
        SquadTeamIcon = SquadSettings.transform.GetChild(5).GetChild(0).GetComponent<Image>();
        SoldiersCountSlider = SquadSettings.transform.GetChild(1).GetComponent<Slider>();

        //Настройки дерева
        TreeSettings = SettingsPanel.transform.GetChild(k).gameObject; k++;
        TreeType = TreeSettings.transform.GetChild(1).GetComponent<Text>();

        //Настройки заборов
        FenceSettings = SettingsPanel.transform.GetChild(k).gameObject; k++;
        xFenceCount = FenceSettings.transform.GetChild(1).GetComponent<Text>();
        yFenceCount = FenceSettings.transform.GetChild(3).GetComponent<Text>();

        //Настройки габионов
        GabionSettings = SettingsPanel.transform.GetChild(k).gameObject; k++;
        GabionType = GabionSettings.transform.GetChild(1).GetComponent<Text>();
        GabionBoxProperties = GabionSettings.transform.GetChild(5).gameObject;
        xGabionCount = GabionBoxProperties.transform.GetChild(1).GetComponent<Text>();
        // The box-gabion size controls start hidden. SetBoxGabionSettingsAndGabionType shows them.
        yGabionCount = GabionBoxProperties.transform.GetChild(3).GetComponent<Text>(); GabionBoxProperties.SetActive(false);

        //Информация о юните (об авторе)
        InfoPanel = SettingsPanel.transform.GetChild(k).gameObject; k++;

        //Сохранение загрузка
        SaveLoadPanel = SettingsPanel.transform.GetChild(k).gameObject; k++;

        SaveLoadTabExitZone = SaveLoadPanel.transform.GetChild(2).gameObject;
        SaveLoadTab = SaveLoadPanel.transform.GetChild(3).gameObject;

        // Inside SaveLoadTab, child 0 is the load list and child 1 the save list. Children 2 to 4
        // are the confirmation overlay and its two dialogs.
        LoadGame = SaveLoadTab.transform.GetChild(0).gameObject;  
        SaveGame = SaveLoadTab.transform.GetChild(1).gameObject;

        AttentionSaveLoadExitZone = SaveLoadTab.transform.GetChild(2).gameObject;
        AttLoadLevel = SaveLoadTab.transform.GetChild(3).gameObject;
        AttSaveLevel = SaveLoadTab.transform.GetChild(4).gameObject;


        SaveLevelName = AttSaveLevel.transform.GetChild(1).GetComponent<InputField>();
        LoadLevelName = AttLoadLevel.transform.GetChild(1).GetComponent<Text>();

        ChangeLevel = SettingsPanel.transform.GetChild(k).gameObject; k++;
    }
    /// <summary>
    /// Reads the canvas's own child 1 as the row of main buttons. It also snapshots the items-menu
    /// icon before anything changes it.
    /// </summary>
    void GetMainButtons() 
    {
        //Кнопки вызывающие меню

        MainButtons = transform.GetChild(1).gameObject;

        //Item
        ItemsMenu = MainButtons.transform.GetChild(0).gameObject;
        ItemsMenuIcon = ItemsMenu.transform.GetChild(0).GetComponent<Image>();
        ItemsMenuIconRectTransform = ItemsMenuIcon.GetComponent<RectTransform>();
        StartIconPosition = ItemsMenuIconRectTransform.anchoredPosition;
        StartIconSize = ItemsMenuIconRectTransform.sizeDelta;
        StartIconSprite = ItemsMenuIcon.sprite;
        StartIconColor = ItemsMenuIcon.color;

        MainSettingsButton = MainButtons.transform.GetChild(1).GetComponent<Button>();
    }

    void OpenSaveLoadTab()
    {
        SaveLoadTabExitZone.SetActive(true);
        SaveLoadTab.SetActive(true);
    }
    /// <summary>
    /// Both lists are hidden here, so the next OpenLoadLevelsTab or OpenSaveLevelsTab shows only
    /// one of them.
    /// </summary>
    public void CloseSaveLoadTab() 
    {
        LoadGame.SetActive(false);
        SaveGame.SetActive(false);
        SaveLoadTab.SetActive(false);
        SaveLoadTabExitZone.SetActive(false);
    }
    public void OpenLoadLevelsTab()
    {
        OpenSaveLoadTab();
        LoadGame.SetActive(true);
    }
    public void OpenSaveLevelsTab() 
    {
        OpenSaveLoadTab();
        SaveGame.SetActive(true);
    }
    /// <summary>
    /// Opens the save confirmation with the input field prefilled, for example with the slot's
    /// current name. The user can still edit it before saving.
    /// </summary>
    public void OpenSaveLevel(string levelName)
    {
        AttSaveLevel.SetActive(true);
        AttentionSaveLoadExitZone.SetActive(true);
        SaveLevelName.text = levelName;
    }
    public void OpenLoadLevel(string levelName)
    {
        AttLoadLevel.SetActive(true);
        AttentionSaveLoadExitZone.SetActive(true);
        LoadLevelName.text = levelName;
    }
    public void CloseSaveLoadLevel()
    {
        AttSaveLevel.SetActive(false);
        AttLoadLevel.SetActive(false);
        AttentionSaveLoadExitZone.SetActive(false);
    }
    public void SetSaveLevelName(string name)
    {
        SaveLevelName.text = name;
    }
    /// <summary>
    /// Copies the icon under the pressed button's first child. On the items-menu button it is
    /// scaled to 0.75: a 80×80 icon at (20,0) becomes 60×60 at (15,0). The selected-object box gets
    /// the full size. The icon's transform and image are kept for the Change*MenuImage methods.
    /// </summary>
    public void SetNewMainIconImage(Transform pressedButton)
    {
        //MAIN BUTTONS
        NewIconRectTransform = pressedButton.GetChild(0).GetComponent<RectTransform>();
        NewMainIconImage = NewIconRectTransform.GetComponent<Image>();

        ItemsMenuIconRectTransform.anchoredPosition = NewIconRectTransform.anchoredPosition * 0.75f; 
        ItemsMenuIconRectTransform.sizeDelta = NewIconRectTransform.sizeDelta * 0.75f; 
        ItemsMenuIcon.sprite = NewMainIconImage.sprite; ItemsMenuIcon.color = NewMainIconImage.color;
        SelectedObjectImage.sprite = NewMainIconImage.sprite;

        SelectedObjectRectTransform.anchoredPosition = NewIconRectTransform.anchoredPosition; SelectedObjectRectTransform.sizeDelta = NewIconRectTransform.sizeDelta;
    }
    /// <summary>
    /// Restores only what the startup snapshot covers. The selected-object image gets its initial
    /// sprite back.
    /// </summary>
    public void SetStartMainIconImage()
    {            
        //MAIN BUTTONS
        ItemsMenuIconRectTransform.anchoredPosition = StartIconPosition;
        ItemsMenuIconRectTransform.sizeDelta = StartIconSize;
        ItemsMenuIcon.sprite = StartIconSprite;
        ItemsMenuIcon.color = StartIconColor;

        SelectedObjectImage.sprite = SelectedObjectNullSprite;
    }

    public void SetSettingsInteractable(bool value) 
    {  
        MainSettingsButton.interactable = value; SecondSettingsButton.interactable = value; 
    }
    public void SetCurrentObjectName(string name) 
    {  
        CurrentObjectName.text = name; 
    }
    public void SetCurrentObjectPanel(bool value) 
    { 
        SelectedObject.SetActive(value); 
    }

    /// <summary>
    /// SQAUD SETTINGS
    /// </summary>
    /// <param name="soldiersCount"> количество солдат </param>
    public void SetSoldiersCountText(int soldiersCount) 
    {
        // Shows the number after a fixed label. The prefix string is kept as written.
        SoldiersCount.text = "Количество солдат: " + soldiersCount.ToString();
    }
    public void SetSoldiersCountSliderValue(float value) 
    {
        SoldiersCountSlider.value = value;
    }

    /// <summary>
    /// GABION SETTINGS
    /// </summary>
    /// <param name="count"> количество габионов по какой либо оси </param>
    public void SetXGabionCount(float count)
    {
        // Uses float.ToString, so the number follows the current culture's format. The fence and Y
        // variants below do the same.
        xGabionCount.text = "По оси X: " + count.ToString();
    }
    public void SetYGabionCount(float count)
    {
        yGabionCount.text = "По оси Y: " + count.ToString();
    }

    /// <summary>
    /// FENCE SETTINGS
    /// </summary>
    /// <param name="count"> количество заборов по какой либо оси </param>
    public void SetXFenceCount(float count)
    {
        xFenceCount.text = "По оси X: " + count.ToString();
    }
    public void SetYFenceCount(float count)
    {
        yFenceCount.text = "По оси Y: " + count.ToString();
    }

    /// <summary>
    /// Writes the team sprite to the squad menu, the items-menu icon and the selected-object box in
    /// one step. true pairs the France sprite with Team1Icon, and false pairs the Russian sprite
    /// with Team2Icon.
    /// </summary>
    public void ChangeSquadMenuImage(bool franceTeam)
    {
        if (franceTeam)
        {
            SquadMenuImage.sprite = FranceTeamSprite;
            SquadTeamIcon.sprite = Team1Icon;
            ItemsMenuIcon.sprite = FranceTeamSprite;
            SelectedObjectImage.sprite = FranceTeamSprite;
        }
        else
        {
            SquadMenuImage.sprite = RussianTeamSprite;
            SquadTeamIcon.sprite = Team2Icon;
            ItemsMenuIcon.sprite = RussianTeamSprite;
            SelectedObjectImage.sprite = RussianTeamSprite;
        }
    }
    public void ChangeTreeMenuImage()
    {
        // Multiplying by 1.1111112 undoes a 0.9 scale: a 90×90 size becomes 100×100. Both values
        // come from the icon stored by the last SetNewMainIconImage call.
        TreeMenuImage.rectTransform.anchoredPosition = NewIconRectTransform.anchoredPosition * 1.1111112f; TreeMenuImage.rectTransform.sizeDelta = NewIconRectTransform.sizeDelta * 1.1111112f;
        TreeMenuImage.sprite = NewMainIconImage.sprite;
    }
    public void ChangeGabionMenuImage()
    {
        GabionMenuImage.rectTransform.anchoredPosition = NewIconRectTransform.anchoredPosition * 1.1111112f; GabionMenuImage.rectTransform.sizeDelta = NewIconRectTransform.sizeDelta * 1.1111112f;
        GabionMenuImage.sprite = NewMainIconImage.sprite;
    }
    public void ChangeFenceMenuImage()
    {
        // Only the sprite is copied here. The fence icon's position and size stay as they are.
        FenceMenuImage.sprite = NewMainIconImage.sprite;
    }

    public void SetTreeName(string treeName)
    {
        TreeType.text = treeName;
    }
    /// <summary>
    /// value shows or hides the box-gabion size controls. The type label is updated either way.
    /// </summary>
    public void SetBoxGabionSettingsAndGabionType(bool value, string gabionType)
    {
        GabionBoxProperties.SetActive(value);
        GabionType.text = gabionType;
    }

    /// <summary>
    /// The button's own Image takes the pressed or unpressed sprite. The Image on its first child
    /// is tinted gray when pressed and white otherwise, so both components must exist.
    /// </summary>
    public void SetButtonPressed(bool buttonPressed,GameObject button)
    {
        if (buttonPressed)
        {
            button.GetComponent<Image>().sprite = PressedButton;
            button.transform.GetChild(0).GetComponent<Image>().color = Color.gray;
        }
        else
        {
            button.GetComponent<Image>().sprite = UnPressedButton;
            button.transform.GetChild(0).GetComponent<Image>().color = Color.white;
        }
    }

    /// <summary>
    /// Fills slots 1 to 3 of both lists from levelData[0..2]. Each chained assignment writes the
    /// same name, then the same date, to the save and load entries.
    /// </summary>
    public void SetLevelsNamesAndDates()
    {
        for (int i = 1; i < 4; i++)
        {
            SaveGame.transform.GetChild(i).GetChild(0).GetComponent<Text>().text = LoadGame.transform.GetChild(i).GetChild(0).GetComponent<Text>().text = SaveLoadLevel.instance.levelData[i - 1].Name;
            SaveGame.transform.GetChild(i).GetChild(1).GetComponent<Text>().text = LoadGame.transform.GetChild(i).GetChild(1).GetComponent<Text>().text = SaveLoadLevel.instance.levelData[i - 1].Date;

            // A slot with a null or empty date cannot be chosen for loading. Its save entry stays
            // usable.
            if (string.IsNullOrEmpty(SaveLoadLevel.instance.levelData[i - 1].Date))
            {
                LoadGame.transform.GetChild(i).GetComponent<Button>().interactable = false;
            }
            else
            {
                LoadGame.transform.GetChild(i).GetComponent<Button>().interactable = true;
            }
        }

        // Child 4 exists only in the load list. It shows levelData[3]'s date without a name, so
        // levelData needs at least four entries.
        LoadGame.transform.GetChild(4).GetChild(1).GetComponent<Text>().text = SaveLoadLevel.instance.levelData[3].Date;
        if (string.IsNullOrEmpty(SaveLoadLevel.instance.levelData[3].Date))
        {
            LoadGame.transform.GetChild(4).GetComponent<Button>().interactable = false;
        }
        else
        {
            LoadGame.transform.GetChild(4).GetComponent<Button>().interactable = true;
        }
    }
}
