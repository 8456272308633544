/*
 * Runs the base panel. From it the player trades wood for coins, coins for wood, or wood for base
 * repair, and toggles squad auto-connect and how far engineers look for resources. The first call
 * to Open does the setup: it reads exchange prices from the level settings or the game defaults,
 * and it hooks the team switch. OnTeamChanged then points the resource, base and engineer
 * references at the chosen team and moves the event subscriptions from the old objects to the new
 * ones. The HP, wood and money handlers keep each button's interactable state in line with the
 * current counts.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BaseInfo : MonoBehaviour
{
    /// <summary>
    /// Singleton backing field. Awake keeps the first instance, and any later copy destroys its own
    /// game object.
    /// </summary>
    private static BaseInfo instance;
    public static BaseInfo Instance => instance;

    /// <summary>
    /// Size for the repair button. It uses the wider size when there is no capture village, because
    /// the village status is hidden then, and the narrower size to leave room for that status.
    /// </summary>
    private readonly Vector2 fixBaseSizeNoVillage = new Vector2(900f, 140f);
    private readonly Vector2 fixBaseSizeWithVillage = new Vector2(600f, 140f);

    [SerializeField] private Text BasePercent;

    #region Основные кнопки
    [SerializeField] private Button WoodToCoinsButton;
    [SerializeField] private Button CoinsToWoodButton;
    [SerializeField] private Button FixBase;
    [Space]
    [SerializeField] private Button findFarRecourcesButton;
    [SerializeField] private GameObject notAllowedToFindFarRecourcesSign;
    [Space]
    [SerializeField] private Button autoConnectSquadsButton;
    [SerializeField] private GameObject notAllowedToAutoConnectSquadsSign;
    #endregion

    #region Значения обмена ресурсов
    /// <summary>
    /// Defaults used until FirstOpenInitialize loads prices. For example, 50 wood gives 10 coins,
    /// 20 coins give 50 wood, and 500 wood repairs 10%. FixFromWood is never loaded from prices, so
    /// it stays 10.
    /// </summary>
    private int WoodToCoins = 50;
    private int CoinsFromWood = 10;
    private int CoinsToWood = 20;
    private int WoodFromCoins = 50;
    private int WoodToFix = 500;
    private int FixFromWood = 10;
    #endregion

    #region Тексты обмена ресурсов
    [Space]
    [SerializeField] private Text WoodCountToCoins;
    [SerializeField] private Text CoinsFromWoodText;
    [Space]
    [SerializeField] private Text CoinsToWoodText;
    [SerializeField] private Text WoodFromCoinsText;
    [Space]
    [SerializeField] private Image FlagIcon;
    [SerializeField] private Text WoodCountToFixBase;
    [SerializeField] private Text FixFromWoodText;
    #endregion

    #region Флаг захваченного села
    [Space]
    [SerializeField] private GameObject villageStatus;
    [SerializeField] private Image villageFlagIcon;
    #endregion

    public event Action Opened;
    public event Action Closed;
    public event Action<bool> AutoConnectSquadsChanged;

    /// <summary>
    /// References for the current team. They stay null until the first Open, and OnTeamChanged
    /// replaces them on every team switch.
    /// </summary>
    private AllSquadsController allSquads;
    private RecourceOfTeam recourceOfTeam;
    private SoldiersBase soldiersBase;
    private SquadEngineer squadEngineer;

    public bool IsOpened => gameObject.activeSelf;
    /// <summary>
    /// Only the zero value matters: it makes FirstOpenInitialize run on the first Open and not on
    /// later ones.
    /// </summary>
    private int openCount = 0;

    private void Awake()
    {
        if (instance == null || instance == this)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
    }

    /// <summary>
    /// The team references are assigned only when OnTeamChanged runs at the end of this method.
    /// That is why Open has to call this before UpdateAllValues reads them.
    /// </summary>
    private void FirstOpenInitialize()
    {
        var fixBaseRect = FixBase.GetComponent<RectTransform>();

        // When no capture village exists, the village status is hidden and the repair button takes
        // the wide size. Otherwise the panel listens for village owner changes.
        if (CaptureFlag.instance == null)
        {
            villageStatus.SetActive(false);
            fixBaseRect.sizeDelta = fixBaseSizeNoVillage;
        }
        else
        {
            CaptureFlag.instance.OnFlagOwnerChanged.AddListener(OnVillageOwnerChanged);
            fixBaseRect.sizeDelta = fixBaseSizeWithVillage;
        }

        allSquads = AllSquadsController.instance;
        allSquads.teamChanged += OnTeamChanged;

        // Prices set for the level take priority. When the level has none, the game's standard
        // prices are used.
        var prices = LevelSettings.instance.basePrices;
        if(prices == null)
        {
            prices = GameManager.instance.GetStandartBasePrices();
        }

        WoodToCoins = prices.woodCountToMoney;
        CoinsFromWood = prices.moneyCountFromWood;
        CoinsToWood = prices.moneyCountToWood;
        WoodFromCoins = prices.woodCountFromMoney;
        WoodToFix = prices.BaseRepairPriceWood;
        // Each label shows the amount with a prefix, so a wood price of 50 reads "x50" and the
        // repair amount reads "+10%".
        WoodCountToCoins.text = $"x{WoodToCoins}";
        CoinsFromWoodText.text = $"x{CoinsFromWood}";
        CoinsToWoodText.text = $"x{CoinsToWood}";
        WoodFromCoinsText.text = $"x{WoodFromCoins}";
        WoodCountToFixBase.text = $"x{WoodToFix}";
        FixFromWoodText.text = $"+{FixFromWood}%";

        // Calling the handler directly binds the current team's objects, subscribes to them and
        // refreshes the UI, just as a real team switch would.
        OnTeamChanged(allSquads.CurrentTeamIs1);
    }

    /// <summary>
    /// Detaches from the team switch and from the resource and base events, so they stop calling
    /// into this destroyed panel. Then clears this panel's own listeners.
    /// </summary>
    private void OnDestroy()
    {
        if (allSquads != null)
        {
            allSquads.teamChanged -= OnTeamChanged;
        }

        UnsubscribeAllEvents();

        Opened = null;
        Closed = null;
        AutoConnectSquadsChanged = null;
    }

    public void Open()
    {
        if (openCount == 0)
        {
            FirstOpenInitialize();
        }
        openCount++;

        // Every readout is refreshed from live state before the panel is shown, which includes
        // toggles that may have been changed somewhere else.
        UpdateAllValues();
        gameObject.SetActive(true);

        Opened?.Invoke();
    }

    public void Close()
    {
        gameObject.SetActive(false);
        Closed?.Invoke();
    }

    /// <summary>
    /// Calls each change handler with its current value as if the event had fired.
    /// ChangeAutoConnectSquadsTo writes IsOn back and raises AutoConnectSquadsChanged on every
    /// refresh.
    /// </summary>
    private void UpdateAllValues()
    {
        OnBaseHpChanged(soldiersBase.HP);

        OnWoodCountChanged(recourceOfTeam.WoodCount);
        OnMoneyCountChanged(recourceOfTeam.MoneyCount);

        ChangeAutoConnectSquadsTo(AutoSquadsConnector.Instance.IsOn);
        ChangeEngineersRecourceZoneTo(squadEngineer.RecourcesNearBase);

        if(CaptureFlag.instance != null)
            OnVillageOwnerChanged(CaptureFlag.instance.villageOwner);
    }

    public void ConvertWoodToCoins()
    {
        AudioManager.instance.PlayMenuClick();

        // Coins are added only when TryMinusWood reports success. A failed attempt changes nothing
        // except playing the click.
        if (recourceOfTeam.TryMinusWood(WoodToCoins))
        {
            recourceOfTeam.ChangeMoneyCount(CoinsFromWood);
            AudioManager.instance.PlayCoinsSound();
        }
    }

    public void ConvertCoinsToWood()
    {
        AudioManager.instance.PlayMenuClick();

        if (recourceOfTeam.TryMinusMoney(CoinsToWood))
        {
            recourceOfTeam.ChangeWoodCount(WoodFromCoins);
            AudioManager.instance.PlayWoodLogsSound();
        }
    }

    public void ConvertWoodToFixBase()
    {
        AudioManager.instance.PlayMenuClick();

        // When the wood is spent, the base is repaired by FixFromWood (10 by default) and a
        // tooltip shows for 3 seconds.
        if(recourceOfTeam.TryMinusWood(WoodToFix))
        {
            soldiersBase.FixBase(FixFromWood, true);
            AudioManager.instance.PlayWoodLogsSound();
            ElementHighlighter.GetOrCreateInstance.ShowToolTip(LocalizationManager.GetFixBaseToolTip(), 3f);
        }
    }

    public void ChangeAutoConnectSquads()
    {
        AudioManager.instance.PlayMenuClick();

        // Works out the new state first, so the tooltip describes the value that is about to be
        // applied.
        bool toValue = !AutoSquadsConnector.Instance.IsOn;
        ElementHighlighter.GetOrCreateInstance.ShowToolTip(LocalizationManager.GetAutoConnectSquadsToolTip(toValue), 3f);
        ChangeAutoConnectSquadsTo(toValue);
    }

    private void ChangeAutoConnectSquadsTo(bool value)
    {
        AutoSquadsConnector.Instance.IsOn = value;
        // The "not allowed" sign is visible while auto-connect is off.
        notAllowedToAutoConnectSquadsSign.SetActive(!value);

        AutoConnectSquadsChanged?.Invoke(value);
    }

    public void ChangeEngineersRecourceZone()
    {
        AudioManager.instance.PlayMenuClick();
        
        // Flips the engineers' near-base flag and shows the tooltip for the new value before
        // applying it.
        bool toValue = !squadEngineer.RecourcesNearBase;
        ElementHighlighter.GetOrCreateInstance.ShowToolTip(LocalizationManager.GetEngineersFindRecourceToolTip(toValue), 3f);
        ChangeEngineersRecourceZoneTo(toValue);
    }

    private void ChangeEngineersRecourceZoneTo(bool value)
    {
        squadEngineer.SetRecourcesNearBase(value);
        // This sign is shown when value is true, which is the opposite of how the auto-connect
        // sign works.
        notAllowedToFindFarRecourcesSign.SetActive(value);
    }

    private void OnTeamChanged(bool newTeamIs1)
    {
        // Detaches from the previous team's objects before swapping, so old events stop reaching
        // this panel. On the first call the fields are null, and the null checks skip the
        // detaching.
        UnsubscribeAllEvents();

        if (newTeamIs1)
        {
            recourceOfTeam = RecourceOfTeam.team1;
            soldiersBase = SoldiersBase.team1;
            squadEngineer = SquadEngineer.team1;
        }
        else
        {
            recourceOfTeam = RecourceOfTeam.team2;
            soldiersBase = SoldiersBase.team2;
            squadEngineer = SquadEngineer.team2;
        }

        // The flag next to the repair cost follows the selected team.
        FlagIcon.sprite = EnviormentManager.instance.GetFlagSprite(newTeamIs1);

        // The panel subscribes before refreshing, so changes that happen after the refresh still
        // reach the UI.
        SubscribeToAllEvents();
        UpdateAllValues();
    }

    public void SetAutoConnectInteractable(bool value)
    {
        autoConnectSquadsButton.interactable = value;
    }

    public void SetFindFarRecourcesInteractable(bool value)
    {
        findFarRecourcesButton.interactable = value;
    }

    private void OnBaseHpChanged(float newHp)
    {
        // The percentage is cut down to an integer. For example, 37.5 HP out of a StartHP of 50
        // gives 75%, and 49.9 out of 100 gives 49%.
        int newPercent = (int)(newHp / soldiersBase.StartHP * 100);

        // Repair is possible only when there is enough wood and NeedFix is true.
        FixBase.interactable = recourceOfTeam.HasEnoughWood(WoodToFix) && soldiersBase.NeedFix;

        BasePercent.text = $"{newPercent}%";
    }

    private void OnWoodCountChanged(int count)
    {
        // Each exchange button depends on both counts, so this handler and the money handler each
        // recompute both buttons. For example, 60 wood against a price of 50 still disables
        // wood-to-coins if money is already at its maximum.
        WoodToCoinsButton.interactable = count >= WoodToCoins && recourceOfTeam.MoneyCount < recourceOfTeam.MaxMoneyCount;
        FixBase.interactable = count >= WoodToFix && soldiersBase.NeedFix;
        CoinsToWoodButton.interactable = recourceOfTeam.MoneyCount >= CoinsToWood && recourceOfTeam.WoodCount < recourceOfTeam.MaxWoodCount;
    }

    private void OnMoneyCountChanged(int count)
    {
        CoinsToWoodButton.interactable = count >= CoinsToWood && recourceOfTeam.WoodCount < recourceOfTeam.MaxWoodCount;
        WoodToCoinsButton.interactable = recourceOfTeam.WoodCount >= WoodToCoins && recourceOfTeam.MoneyCount < recourceOfTeam.MaxMoneyCount;
    }

    private void OnVillageOwnerChanged(CaptureFlag.VillageOwner owner)
    {
        // The bool passed to GetFlagSprite says whether France owns the village. When the owner is
        // None, the icon is hidden.
        bool isFranceVillage = owner == CaptureFlag.VillageOwner.France;
        if (owner != CaptureFlag.VillageOwner.None)
        {
            villageFlagIcon.sprite = EnviormentManager.instance.GetFlagSprite(isFranceVillage);
            villageFlagIcon.gameObject.SetActive(true);
        }
        else
        {
            villageFlagIcon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The null checks let this run before any team has been bound, both from the first
    /// OnTeamChanged and from OnDestroy.
    /// </summary>
    private void UnsubscribeAllEvents()
    {
        if(recourceOfTeam != null)
        {
            recourceOfTeam.WoodCountChanged -= OnWoodCountChanged;
            recourceOfTeam.MoneyCountChanged -= OnMoneyCountChanged;
        }

        if(soldiersBase != null)
        {
            soldiersBase.BaseHpChanged -= OnBaseHpChanged;
        }
    }

    /// <summary>
    /// Expects all three team references to be assigned already. OnTeamChanged calls this only
    /// after it assigns them.
    /// </summary>
    private void SubscribeToAllEvents()
    {
        recourceOfTeam.WoodCountChanged += OnWoodCountChanged;
        recourceOfTeam.MoneyCountChanged += OnMoneyCountChanged;

        soldiersBase.BaseHpChanged += OnBaseHpChanged;
    }
}
