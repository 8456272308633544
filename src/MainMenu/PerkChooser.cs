/*
 * Drives the pre-level perk menu: a paged list of perks to pick from and a fixed list of perks
 * already picked, both built on pooled UI items and wrapped in private button classes. Each team
 * has an available array, a picked list and a list of perks it starts the level with. ChangeTeam
 * points the shared aviablePerks, selectedPerks and levelStartPerks fields at one team's data, so
 * every later add, remove, page change or redraw acts on the team being shown. Start must run
 * before OpenMenu, because it builds the team arrays and the button wrappers that every other
 * method indexes. Item clicks go through SetSelectedButton, which enables Add or Remove; the Add,
 * Remove and Clear actions then change the current list, raise events and redraw both lists, the
 * info panel and the price.
 */
using UnityEngine;
using UnityEngine.UI;
using Perks;
using System.Collections.Generic;
using System;
using UnityEngine.Events;

namespace MainMenu
{
    /// <summary>
    /// Outside multiplayer one copy registers itself in the static instance; multiplayer copies
    /// skip that registration in Awake.
    /// </summary>
    public class PerkChooser : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake only by non-multiplayer copies; a second non-multiplayer copy destroys its
        /// own GameObject instead of replacing this.
        /// </summary>
        public static PerkChooser instance;

        /// <summary>
        /// Lets SetSelectedButton, AddPerk and RemovePerk tell which list the selected button
        /// belongs to, and so whether Add or Remove applies.
        /// </summary>
        public enum PerkButtonType
        {
            SimplePerkList, SelectedPerkList
        }

        /// <summary>
        /// Wraps one item of the paged perk list and finds its parts by child position. The item
        /// must keep the Button and background Image on its root, the icon frame as child 0 (price
        /// Text under that frame's first child's first child, icon Image as its second child), the
        /// name Text as child 1 and the incompatibility marker as child 2.
        /// </summary>
        [System.Serializable]
        private class PerkButton : ISelectable
        {
            private Transform transform;
            private GameObject gameObject;
            private RectTransform rectTransform;
            private Button button;
            private Image background;
            private Image iconBackground;
            private Image icon;
            private Text name;
            private Text price;
            private GameObject notCompatible;
            private PerkScriptable perk;

            public PerkScriptable PerkInButton
            {
                get
                {
                    return perk;
                }
            }

            public bool Interactable
            {
                get
                {
                    return button.interactable;
                }

                set
                {
                    button.interactable = value;
                }
            }

            public PerkButtonType ButtonType
            {
                get
                {
                    return PerkButtonType.SimplePerkList;
                }
            }

            public PerkButton(PerkScriptable perk, GameObject perkGameObject)
            {
                this.perk = perk;
                gameObject = perkGameObject;
                rectTransform = perkGameObject.GetComponent<RectTransform>();
                transform = gameObject.transform;
                button = transform.GetComponent<Button>();
                background = gameObject.GetComponent<Image>();
                iconBackground = transform.GetChild(0).GetComponent<Image>();
                price = iconBackground.transform.GetChild(0).GetChild(0).GetComponent<Text>();
                icon = iconBackground.transform.GetChild(1).GetComponent<Image>();
                name = transform.GetChild(1).GetComponent<Text>();
                notCompatible = transform.GetChild(2).gameObject;
                // The marker starts hidden; SetSelectionInAllPerks turns it on when a picked perk
                // conflicts.
                notCompatible.SetActive(false);
                SetPerkInformation(perk);
            }

            public void SetNotCompabilityActive(bool value)
            {
                notCompatible.SetActive(value);
            }

            public void SetSelection(bool value)
            {
                // Uses the static colours copied in Awake, because this nested class holds no
                // reference to the component.
                background.color = value ? SelectedColor : NonSelectedColor;
            }

            /// <summary>
            /// Null hides the whole item, which is how empty slots past the end of the last page
            /// disappear; the texts keep their old values while hidden.
            /// </summary>
            public void SetPerkInformation(PerkScriptable newPerk)
            {
                perk = newPerk;
                gameObject.SetActive(perk != null);
                if (perk != null)
                {
                    name.text = perk.Name;
                    price.text = CachedStrings.IntToString(perk.PriceBeforeLevel);
                    icon.sprite = newPerk.Icon;
                }
            }

            public void AddListener(UnityAction call)
            {
                button.onClick.AddListener(call);
            }
        }

        /// <summary>
        /// Wraps one slot of the picked-perk list; only the root Button and Image and the name Text
        /// at child 0 are used. Because it reports SelectedPerkList, selecting it enables Remove
        /// instead of Add.
        /// </summary>
        [System.Serializable]
        private class SelectedPerkButton : ISelectable
        {
            private GameObject gameObject;
            private Button button;
            private Image background;
            private Text name;
            private PerkScriptable perk;

            public PerkScriptable PerkInButton
            {
                get
                {
                    return perk;
                }
            }

            public bool Interactable
            {
                get
                {
                    return button.interactable;
                }

                set
                {
                    button.interactable = value;
                }
            }

            public PerkButtonType ButtonType
            {
                get
                {
                    return PerkButtonType.SelectedPerkList;
                }
            }

            public SelectedPerkButton(PerkScriptable perk, GameObject gameObject)
            {
                this.perk = perk;
                this.gameObject = gameObject;
                button = gameObject.GetComponent<Button>();
                background = gameObject.GetComponent<Image>();
                name = gameObject.transform.GetChild(0).GetComponent<Text>();
                SetPerkInformation(perk);
            }

            public void SetSelection(bool value)
            {
                background.color = value ? SelectedColor : NonSelectedColor;
            }

            public void SetPerkInformation(PerkScriptable newPerk)
            {
                perk = newPerk;
                // A null perk hides the slot, so slots past the picked count vanish.
                gameObject.SetActive(perk != null);
                if (perk != null)
                {
                    name.text = perk.Name;
                }
            }

            public void AddListener(UnityAction call)
            {
                button.onClick.AddListener(call);
            }
        }

        /// <summary>
        /// When true, Awake skips the static instance, the team buttons stay hidden, and Add,
        /// Remove and Clear can only be enabled for the local player.
        /// </summary>
        [SerializeField]
        private bool isMultiplayer;

        [Header("UI Settings")]
        [SerializeField]
        private StaticListUI staticPerkItemsList;
        [SerializeField]
        private StaticListUI staticSelectedPerkItemsList;
        [Space]
        [SerializeField]
        private Button addPerkButton;
        [SerializeField]
        private Button removePerkButton;
        [SerializeField]
        private Button clearAllPerksButton;
        [Space]
        [SerializeField]
        private Button nextPage;
        [SerializeField]
        private Text page;
        [SerializeField]
        private Button previousPage;
        [Space]
        [SerializeField]
        private Sprite noPerkIcon;
        [SerializeField]
        private Text infoPerkName;
        [SerializeField]
        private Text infoPerkDescription;
        [SerializeField]
        private Image infoPerkIconBackground;
        [SerializeField]
        private Image infoPerkIcon;
        [SerializeField]
        private GameObject infoPerkPriceBackground;
        [SerializeField]
        private Text infoPerkPrice;
        [Space]
        [SerializeField]
        private Text levelName;
        [SerializeField]
        private Text totalPriceText;
        [Space]
        [SerializeField]
        private RectTransform franceButton;
        [SerializeField]
        private RectTransform russianButton;

        private Image franceImage;
        private Image russianImage;

        /// <summary>
        /// Which team the shared list fields currently point at.
        /// </summary>
        private bool showingTeam1 = true;
        [Space]
        [SerializeField]
        private float normalButtonPositionX = 485;
        [SerializeField]
        private float pressedButtonPositionX = 460;

        [Space]
        [SerializeField]
        private Color nonSelectedColor;
        [SerializeField]
        private Color selectedColor;

        /// <summary>
        /// Static copies so the nested button classes can read the colours; every PerkChooser
        /// writes them in Awake, so the last one to wake wins.
        /// </summary>
        private static Color nonSelectedColorStatic;
        private static Color selectedColorStatic;

        public static Color NonSelectedColor
        {
            get
            {
                return nonSelectedColorStatic;
            }
        }
        public static Color SelectedColor
        {
            get
            {
                return selectedColorStatic;
            }
        }

        /// <summary>
        /// Cost of the perks added in this menu; see UpdatePrice.
        /// </summary>
        private int totalPrice;

        private bool inMenu;
        public bool InMenu
        {
            get
            {
                return inMenu;
            }
        }

        /// <summary>
        /// Makes StartLevel act once; nothing here resets it.
        /// </summary>
        private bool levelStarted;
        /// <summary>
        /// The level the team lists were built for. OpenMenu compares against it to keep earlier
        /// picks when the same level is reopened.
        /// </summary>
        private LevelInfo levelInfo;

        //Event desenvolvido para o multiplayer
        public event Action<PerkScriptable> PerkChoosed;
        /// <summary>
        /// Both events, like PerksCleared, fire for whichever team is currently shown.
        /// </summary>
        public event Action<PerkScriptable> PerkRemoved;
        public event Action PerksCleared;

        /// <summary>
        /// Read only in multiplayer mode, to decide whether Add, Remove and Clear may be enabled.
        /// </summary>
        public bool IsLocalPlayer { get; set; }

        /// <summary>
        /// Hands both teams' picked lists, which still contain their start perks, to ChangeLevel
        /// and loads the level stored by OpenMenu.
        /// </summary>
        public void StartLevel()
        {
            if (!levelStarted)
            {
                levelStarted = true;
                AudioManager.instance.PlayMenuClick();
                ChangeLevel.instance.SaveNextLevelOnFinish(levelInfo.LevelIndex);
                ChangeLevel.instance.AddLevelPerks(team1SelectedPerks, team2SelectedPerks);
                ChangeLevel.instance.LoadLevel(levelInfo, 1f);
            }
        }

        /// <summary>
        /// Pressing the team already shown only plays the "none" click. Otherwise it switches,
        /// which also resets to page 0.
        /// </summary>
        public void ChangeTeam(bool toTeam1)
        {
            if (toTeam1 != showingTeam1)
            {
                ChangeTeam(toTeam1, true);
            }
            else
            {
                AudioManager.instance.PlayNoneClick();
            }
        }

        /// <summary>
        /// The lists are rebuilt only when a different LevelInfo arrives, so reopening for the same
        /// level keeps the earlier picks. Start perks are copied twice: once as the initial picks,
        /// and once as the floor that ClearAll restores and that Remove refuses to drop below.
        /// </summary>
        public void OpenMenu(LevelInfo nextLevelInfo, PerkScriptable[] team1StartPerks, PerkScriptable[] team2StartPerks)
        {
            inMenu = true;
            gameObject.SetActive(true);
            // The casts make this a plain reference comparison that skips any user-defined == on
            // LevelInfo.
            if ((object)levelInfo != (object)nextLevelInfo)
            {
                // selectedPerks still points at the old team list here, so the clear and
                // PerksCleared act on it before the team lists are replaced.
                selectedPerks.Clear();
                PerksCleared?.Invoke();
                team1SelectedPerks = new List<PerkScriptable>(team1StartPerks);
                team2SelectedPerks = new List<PerkScriptable>(team2StartPerks);
                team1LevelStartPerks = new List<PerkScriptable>(team1StartPerks);
                team2LevelStartPerks = new List<PerkScriptable>(team2StartPerks);
            }
            levelInfo = nextLevelInfo;
            levelName.text = nextLevelInfo.LevelMenuName;
            // Always lands on team 1, page 0, with nothing selected.
            ChangeTeam(true, true);
        }

        /// <summary>
        /// Leaves the team lists untouched and sets levelInfo to null, so the next OpenMenu call
        /// counts as a new level and rebuilds them.
        /// </summary>
        public void OpenMenuForMultiplayer()
        {
            inMenu = true;
            gameObject.SetActive(true);
            levelInfo = null;
            levelName.text = string.Empty;
            ChangeTeam(true, true);
        }

        public void CloseMenu()
        {
            inMenu = false;
            gameObject.SetActive(false);
            AudioManager.instance.PlayMenuClick();
        }

        /// <summary>
        /// The index is the item's slot on the current page, bound in SetButtonEvent, not an index
        /// into aviablePerks.
        /// </summary>
        public void SelectPerk(int index)
        {
            PerkButton button = perkButtons[index];
            SetSelectedButton(button);
            AudioManager.instance.PlayGameClick();
        }
        public void SelectSelectedPerk(int index)
        {
            SelectedPerkButton button = selectedPerkButtons[index];
            SetSelectedButton(button);
            AudioManager.instance.PlayGameClick();
        }

        /// <summary>
        /// Ids are positions in aviablePerks, which ChangeTeam swaps between the full team 1 array
        /// and the filtered team 2 array. The same id can therefore name different perks depending
        /// on the team shown. A perk that is not in the array gives -1.
        /// </summary>
        public int IdOfPerk(PerkScriptable perk)
        {
            return Array.IndexOf(aviablePerks, perk);
        }

        /// <summary>
        /// An id out of range throws IndexOutOfRangeException.
        /// </summary>
        public PerkScriptable IdToPerk(int perkId)
        {
            return aviablePerks[perkId];
        }

        /// <summary>
        /// The pooled items are reused, so a page change rewrites their perks and then refreshes
        /// the paging buttons and highlight state.
        /// </summary>
        public void NextPage()
        {
            bool wasLastPage = currentPage == lastPage;
            if (!wasLastPage)
            {
                currentPage++;
                SetPerksInRange();
                SetBottomButtons();
                SetSelectionInAllPerks();
                AudioManager.instance.PlayMenuClick();
            }
        }
        public void PreviousPage()
        {
            bool wasFirstPage = currentPage <= 0;
            if (!wasFirstPage)
            {
                currentPage--;
                SetPerksInRange();
                SetBottomButtons();
                SetSelectionInAllPerks();
                AudioManager.instance.PlayMenuClick();
            }
        }

        /// <summary>
        /// Tied to the Add button, which SetSelectedButton enables only while a perk-list button is
        /// selected.
        /// </summary>
        public void AddPerk()
        {
            if (selectedButton.ButtonType == PerkButtonType.SimplePerkList)
            {
                AddNewSelectedPerk(selectedPerk, true);
                AudioManager.instance.PlayMenuClick();
            }
        }
        /// <summary>
        /// Tied to the Remove button, which is enabled only for a picked slot that is not a start
        /// perk.
        /// </summary>
        public void RemovePerk()
        {
            if (selectedButton.ButtonType == PerkButtonType.SelectedPerkList)
            {
                RemoveSelectedPerk(selectedPerk);
                AudioManager.instance.PlayMenuClick();
            }
        }
        public void ClearAll()
        {
            ClearAllWithoutSound();
            AudioManager.instance.PlayMenuClick();
        }

        /// <summary>
        /// Resets both teams, not only the one shown, to their start perks. ChangeTeam with
        /// updatePage false keeps the current page. It also points selectedPerks and
        /// levelStartPerks at the newly created list objects, which the shared fields would
        /// otherwise not see.
        /// </summary>
        public void ClearAllWithoutSound()
        {
            clearAllPerksButton.interactable = false;
            team1SelectedPerks = new List<PerkScriptable>(team1LevelStartPerks);
            team2SelectedPerks = new List<PerkScriptable>(team2LevelStartPerks);
            PerksCleared?.Invoke();
            SetSelectedButton(null);
            UpdateSelectedPerks();
            UpdatePrice();
            SetSelectionInAllPerks();
            ChangeTeam(showingTeam1, false, false);
        }

        // -------------- SIMPLE PERK BUTTON LIST --------------

        [Header("Debug")]
        [SerializeField]
        private PerkButton[] perkButtons;

        // -------------- SELECTED PERK BUTTON LIST --------------

        [SerializeField]
        private SelectedPerkButton[] selectedPerkButtons;
        /// <summary>
        /// Filled in the Inspector with every perk. After Start it holds whichever team array
        /// ChangeTeam chose.
        /// </summary>
        [Space]

        [SerializeField]
        private PerkScriptable[] aviablePerks;
        /// <summary>
        /// Points at team1SelectedPerks or team2SelectedPerks, so adding or removing through it
        /// edits that team's own list.
        /// </summary>
        [SerializeField]
        private List<PerkScriptable> selectedPerks = new List<PerkScriptable>();

        /// <summary>
        /// Team 1 gets the whole Inspector array; team 2 gets only the perks with AviableForTeam2.
        /// </summary>
        private PerkScriptable[] team1AviablePerks;
        private PerkScriptable[] team2AviablePerks;

        private List<PerkScriptable> team1SelectedPerks = new List<PerkScriptable>();
        private List<PerkScriptable> team2SelectedPerks = new List<PerkScriptable>();
        /// <summary>
        /// Points at the shown team's start-perk list, as set by ChangeTeam.
        /// </summary>
        private List<PerkScriptable> levelStartPerks = new List<PerkScriptable>();
        private List<PerkScriptable> team1LevelStartPerks = new List<PerkScriptable>();
        private List<PerkScriptable> team2LevelStartPerks = new List<PerkScriptable>();

        /// <summary>
        /// Lets SetSelectedButton handle a button from either list the same way, using ButtonType
        /// to choose between Add and Remove.
        /// </summary>
        private interface ISelectable
        {
            void SetSelection(bool value);
            PerkButtonType ButtonType { get; }
            PerkScriptable PerkInButton { get; }
        }

        /// <summary>
        /// Zero-based page indices over aviablePerks; lastPage is recomputed only when ChangeTeam
        /// runs with updatePage.
        /// </summary>
        private int currentPage;
        private int lastPage;

        private PerkScriptable selectedPerk;
        private ISelectable selectedButton;

        /// <summary>
        /// The colours are copied before the multiplayer return, so every copy updates the static
        /// colours.
        /// </summary>
        private void Awake()
        {
            nonSelectedColorStatic = nonSelectedColor;
            selectedColorStatic = selectedColor;
            if (isMultiplayer)
            {
                return;
            }
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
            }
            else
            {
                instance = this;
            }
        }

        // Start is called before the first frame update
        void Start()
        {
            // Must run before InitializeUI, whose ChangeTeam call reads the team arrays.
            SetAviablePerks();
            InitializeUI();
        }

        private void SetAviablePerks()
        {
            team1AviablePerks = aviablePerks;
            List<PerkScriptable> perks = new List<PerkScriptable>();
            for (int i = 0; i < aviablePerks.Length; i++)
            {
                if (aviablePerks[i].AviableForTeam2)
                {
                    perks.Add(aviablePerks[i]);
                }
            }
            team2AviablePerks = perks.ToArray();
        }

        private void InitializeUI()
        {

            // If the list wasn't already created, we create it
            if (!staticPerkItemsList.UiCreated)
            {
                staticPerkItemsList.CreateUI();
            }

            // If the list wasn't already created, we create it
            if (!staticSelectedPerkItemsList.UiCreated)
            {
                staticSelectedPerkItemsList.CreateUI();
            }

            // The team buttons are shown only when the DevMode preference is non-zero and the menu
            // is not multiplayer.
            if (PlayerPrefs.GetInt("DevMode", 0) == 0 || isMultiplayer)
            {
                franceButton.gameObject.SetActive(false);
                russianButton.gameObject.SetActive(false);
            }
            else
            {
                franceButton.gameObject.SetActive(true);
                russianButton.gameObject.SetActive(true);
            }

            franceImage = franceButton.GetComponent<Image>();
            russianImage = russianButton.GetComponent<Image>();

            // Simple perk list
            perkButtons = new PerkButton[staticPerkItemsList.ItemsInList];
            addPerkButton.interactable = false;
            removePerkButton.interactable = false;
            clearAllPerksButton.interactable = false;
            for (int i = 0; i < staticPerkItemsList.ItemsInList; i++)
            {
                perkButtons[i] = new PerkButton(null, staticPerkItemsList.Items[i]);
                // Binding through a separate method gives each delegate its own index parameter
                // instead of sharing the loop variable.
                SetButtonEvent(perkButtons[i], i);
            }

            // Selected perk list
            selectedPerkButtons = new SelectedPerkButton[staticSelectedPerkItemsList.ItemsInList];
            for (int i = 0; i < staticSelectedPerkItemsList.ItemsInList; i++)
            {
                selectedPerkButtons[i] = new SelectedPerkButton(null, staticSelectedPerkItemsList.Items[i]);
                SetSelectedButtonEvent(selectedPerkButtons[i], i);
            }

            // Fills the lists once for team 1, then hides the menu until OpenMenu is called;
            // CloseMenu also plays a click here.
            ChangeTeam(true, false);

            CloseMenu();
        }

        /// <summary>
        /// Points the three shared fields at the chosen team and updates the toggle look. When
        /// updatePage is true it also returns to page 0 and recomputes lastPage. It then clears the
        /// selection and redraws both lists and the price, so highlights compare against no
        /// selection.
        /// </summary>
        private void ChangeTeam(bool toTeam1, bool playSound, bool updatePage = true)
        {
            showingTeam1 = toTeam1;
            if (playSound)
            {
                AudioManager.instance.PlayMenuClick();
            }
            if (toTeam1)
            {
                aviablePerks = team1AviablePerks;
                selectedPerks = team1SelectedPerks;
                levelStartPerks = team1LevelStartPerks;
                franceImage.color = Color.gray;
                russianImage.color = Color.white;
                franceButton.anchoredPosition = new Vector2(pressedButtonPositionX, franceButton.anchoredPosition.y);
                russianButton.anchoredPosition = new Vector2(normalButtonPositionX, russianButton.anchoredPosition.y);
            }
            else
            {
                aviablePerks = team2AviablePerks;
                selectedPerks = team2SelectedPerks;
                levelStartPerks = team2LevelStartPerks;
                franceImage.color = Color.white;
                russianImage.color = Color.gray;
                franceButton.anchoredPosition = new Vector2(normalButtonPositionX, franceButton.anchoredPosition.y);
                russianButton.anchoredPosition = new Vector2(pressedButtonPositionX, russianButton.anchoredPosition.y);
            }

            if (updatePage)
            {
                currentPage = 0;
                lastPage = GetLastPageIndex();
            }

            SetSelectedButton(null);
            SetPerksInRange();
            SetBottomButtons();
            SetSelectionInAllPerks();
            UpdateSelectedPerks();
            UpdatePrice();
        }

        // -------------- SIMPLE PERK LIST --------------

        private void SetSelectedButton(ISelectable value)
        {
            // The old button is un-highlighted first. A perk-list button enables Add only while a
            // slot is free and no picked perk is in its NotCompatiblePerks; for example, with 4
            // slots and 4 perks picked, Add stays off. A picked-list button enables Remove only if
            // it is not one of the team's start perks.
            if (selectedButton != null)
            {
                selectedButton.SetSelection(false);
            }

            selectedButton = value;

            // If was null, then no button was selected
            if (selectedButton != null)
            {
                selectedPerk = selectedButton.PerkInButton;
                selectedButton.SetSelection(true);

                if (selectedButton.ButtonType == PerkButtonType.SimplePerkList)
                {
                    removePerkButton.interactable = false;
                    bool canAdd = selectedPerks.Count < selectedPerkButtons.Length && !NonCompabilePerkChoosed(selectedPerk);
                    addPerkButton.interactable = GetInteractableDueToMultiplayer(canAdd);
                }
                else
                {
                    bool canRemove = selectedPerks.Count > 0 && !SelectedPerkIsLevelStart(selectedPerk);
                    removePerkButton.interactable = GetInteractableDueToMultiplayer(canRemove);
                    addPerkButton.interactable = false;
                }
                ShowPerkInformation(selectedPerk);
            }
            else
            {
                // With no selection, both action buttons are off and the info panel shows the
                // placeholder.
                selectedPerk = null;
                addPerkButton.interactable = false;
                removePerkButton.interactable = false;
                ShowPerkInformation(null);
            }
        }

        private void SetBottomButtons()
        {
            // Page text is one-based: index 0 shows "1".
            previousPage.interactable = (currentPage != 0);
            nextPage.interactable = !(currentPage == lastPage);
            page.text = CachedStrings.IntToString(currentPage + 1);
        }

        private void SetButtonEvent(PerkButton perkButton, int index)
        {
            perkButton.AddListener(delegate { SelectPerk(index); });
        }

        /// <summary>
        /// Only the free-slot check is made here; the incompatibility check is done by
        /// SetSelectedButton through the Add button. The slot is taken before the Add because the
        /// new perk lands at the old count: with 2 perks picked it goes into slot 2.
        /// </summary>
        public bool AddNewSelectedPerk(PerkScriptable perk, bool selectThisPerk)
        {
            bool canAdd = selectedPerks.Count < selectedPerkButtons.Length;
            if (canAdd)
            {
                clearAllPerksButton.interactable = GetInteractableDueToMultiplayer(true);
                SelectedPerkButton button = selectedPerkButtons[selectedPerks.Count];
                selectedPerks.Add(perk);
                Debug.Log("Added Perk: " + perk.Name);
                PerkChoosed?.Invoke(perk);
                UpdateSelectedPerks();
                UpdatePrice();
                if (selectThisPerk)
                {
                    SetSelectedButton(button);
                }
                SetSelectionInAllPerks();
                return true;
            }
            return false;
        }

        /// <summary>
        /// List.Remove drops only the first matching entry. The method still returns true and
        /// raises PerkRemoved whenever the list was non-empty. Later picks shift down a slot when
        /// UpdateSelectedPerks refills the slots in list order.
        /// </summary>
        public bool RemoveSelectedPerk(PerkScriptable perk)
        {
            if (selectedPerks.Count > 0)
            {
                selectedPerks.Remove(perk);
                Debug.Log("Removed Perk: " + perk.Name);
                PerkRemoved?.Invoke(perk);
                SetSelectedButton(null);
                UpdateSelectedPerks();
                UpdatePrice();
                SetSelectionInAllPerks();
                // Clear stays enabled while any pick remains.
                clearAllPerksButton.interactable = GetInteractableDueToMultiplayer(selectedPerks.Count > 0);
                return true;
            }
            else
            {
                clearAllPerksButton.interactable = false;
            }
            return false;
        }

        /// <summary>
        /// Slots past the picked count get null and hide themselves.
        /// </summary>
        private void UpdateSelectedPerks()
        {
            int perksSelected = selectedPerks.Count;
            for (int i = 0; i < staticSelectedPerkItemsList.ItemsInList; i++)
            {
                PerkScriptable perk = null;
                if (i < perksSelected)
                {
                    perk = selectedPerks[i];
                }
                selectedPerkButtons[i].SetPerkInformation(perk);
            }
            SetSelectionInSelectedPerks();
        }

        /// <summary>
        /// Sums PriceBeforeLevel over team 1's picks and subtracts team 1's start perks, so only
        /// perks added here count. Team 2's lists are not read. Example: a start perk costing 3
        /// plus a new pick costing 5 gives 8 - 3 = 5.
        /// </summary>
        private void UpdatePrice()
        {
            int perksSelected = team1SelectedPerks.Count;
            totalPrice = 0;
            for (int i = 0; i < perksSelected; i++)
            {
                totalPrice += team1SelectedPerks[i].PriceBeforeLevel;
            }

            perksSelected = team1LevelStartPerks.Count;
            for (int i = 0; i < perksSelected; i++)
            {
                totalPrice -= team1LevelStartPerks[i].PriceBeforeLevel;
            }

            totalPriceText.text = CachedStrings.IntToString(totalPrice);
        }

        /// <summary>
        /// Only filled slots are touched; each stays clickable, and only the one holding
        /// selectedPerk is highlighted.
        /// </summary>
        private void SetSelectionInSelectedPerks()
        {
            for (int i = 0; i < staticSelectedPerkItemsList.ItemsInList; i++)
            {
                SelectedPerkButton button = selectedPerkButtons[i];
                if (button.PerkInButton != null)
                {
                    if (button.PerkInButton == selectedPerk)
                    {
                        button.SetSelection(true);
                        button.Interactable = true;
                    }
                    else
                    {
                        button.SetSelection(false);
                        button.Interactable = true;
                    }
                }
            }
        }

        // -------------- SELECTED PERK LIST --------------

        private void SetSelectedButtonEvent(SelectedPerkButton selectedPerkButton, int index)
        {
            selectedPerkButton.AddListener(delegate { SelectSelectedPerk(index); });
        }
        /// <summary>
        /// Page p starts at aviablePerks index p times the page size. With 6 items per page and 14
        /// perks, page 2 shows ids 12 and 13 and hides the other four items.
        /// </summary>
        private void SetPerksInRange()
        {
            int perkIndex = currentPage * staticPerkItemsList.ItemsInList;
            for (int i = 0; i < perkButtons.Length; i++)
            {
                int perkId = perkIndex + i;
                PerkScriptable perk = null;
                if (perkId < aviablePerks.Length)
                {
                    perk = aviablePerks[perkId];
                }
                perkButtons[i].SetPerkInformation(perk);
            }
        }

        /// <summary>
        /// Rounds the page count up and makes it zero-based. With 6 per page, 14 perks gives 14 / 6
        /// = 2 with a remainder, so the last page is 2; 12 perks divides evenly, giving 12 / 6 - 1
        /// = 1.
        /// </summary>
        private int GetLastPageIndex()
        {
            int arrayLength = aviablePerks.Length;
            int lastPage;
            if (arrayLength % perkButtons.Length == 0)
            {
                lastPage = (arrayLength / perkButtons.Length) - 1;
            }
            else
            {
                lastPage = arrayLength / perkButtons.Length;
            }
            return lastPage;
        }

        /// <summary>
        /// Null shows the localized placeholder texts and noPerkIcon, and hides the price
        /// background.
        /// </summary>
        private void ShowPerkInformation(PerkScriptable perk)
        {
            if (perk != null)
            {
                infoPerkPriceBackground.SetActive(true);
                infoPerkName.text = perk.Name;
                infoPerkDescription.text = perk.Description;
                infoPerkIcon.sprite = perk.Icon;
                infoPerkPrice.text = CachedStrings.IntToString(perk.PriceBeforeLevel);
            }
            else
            {
                infoPerkPriceBackground.SetActive(false);
                infoPerkName.text = LocalizationManager.NoPerkChoosedName;
                infoPerkDescription.text = LocalizationManager.NoPerkChoosedDescription;
                infoPerkIcon.sprite = noPerkIcon;
            }
        }

        /// <summary>
        /// For each visible item, the marker shows when a picked perk conflicts. Perks already
        /// picked are disabled and unhighlighted, so the same perk cannot be added twice. Among the
        /// rest only the one equal to selectedPerk is highlighted.
        /// </summary>
        private void SetSelectionInAllPerks()
        {
            for (int i = 0; i < staticPerkItemsList.ItemsInList; i++)
            {
                PerkButton button = perkButtons[i];
                if (button.PerkInButton != null)
                {
                    if (NonCompabilePerkChoosed(button.PerkInButton))
                    {
                        button.SetNotCompabilityActive(true);
                    }
                    else
                    {
                        button.SetNotCompabilityActive(false);
                    }

                    if (PerkSelected(button.PerkInButton))
                    {
                        button.SetSelection(false);
                        button.Interactable = false;
                    }
                    else
                    {
                        if (button.PerkInButton == selectedPerk)
                        {
                            button.SetSelection(true);
                            button.Interactable = true;
                        }
                        else
                        {
                            button.SetSelection(false);
                            button.Interactable = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A false input always stays false; a true survives outside multiplayer, or in multiplayer
        /// only for the local player.
        /// </summary>
        private bool GetInteractableDueToMultiplayer(bool newValue)
        {
            if (!newValue)
            {
                return false;
            }
            if (isMultiplayer)
            {
                if (IsLocalPlayer)
                {
                    return newValue;
                }
                return false;
            }
            return newValue;
        }

        /// <summary>
        /// Compares references against the shown team's start perks.
        /// </summary>
        private bool SelectedPerkIsLevelStart(PerkScriptable perk)
        {
            int perksSelected = levelStartPerks.Count;
            for (int i = 0; i < perksSelected; i++)
            {
                if (perk == levelStartPerks[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any picked perk appears in the given perk's NotCompatiblePerks. Only the given
        /// perk's list is checked, so a picked perk whose own list names the given perk does not
        /// count.
        /// </summary>
        private bool NonCompabilePerkChoosed(PerkScriptable perk)
        {
            int perksSelected = selectedPerks.Count;
            for (int i = 0; i < perksSelected; i++)
            {
                PerkScriptable[] perksNotCompatible = perk.NotCompatiblePerks;
                for (int j = 0; j < perksNotCompatible.Length; j++)
                {
                    if (selectedPerks[i] == perksNotCompatible[j])
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Compares by reference against the shown team's picks.
        /// </summary>
        private bool PerkSelected(PerkScriptable perk)
        {
            int perksSelected = selectedPerks.Count;
            for (int i = 0; i < perksSelected; i++)
            {
                if (perk == selectedPerks[i])
                {
                    return true;
                }
            }
            return false;
        }
    }
}
