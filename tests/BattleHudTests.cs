/*
 * Tests the battle HUD and economy on the World test base, which provides Make, Set, Get, Frames
 * and Errors. Each fact builds only what it needs, either with the small helpers below or with a
 * whole BattleScene. It then advances time with Frames(count, step) and checks wallet counts, HUD
 * texts, Time.timeScale and PlayerPrefs. Level and Wallet register static instances
 * (LevelSettings.instance, RecourceOfTeam.team1/team2) before the components created after them.
 * Several facts end by asserting that nothing was logged to Errors.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Money and the HUD counters, the capture flag, dialogs/questions/objectives, the pause menu and settings, each
/// followed by the rules it rests on; hiring from the HUD and the capture flag are tested with the battle scene.
/// Elsewhere the level itself (LevelSettings boot) is not run: a level-settings holder is set as the instance, and
/// team wallets are placed as LevelSettings would have made them.
/// </summary>
public class BattleHudTests : World
{
    /// <summary>
    /// Builds an AudioManager whose data asset hands out one 100-sample clip for every sound the
    /// HUD code asks for. The object is activated only after all fields are set, so whatever runs
    /// on activation finds them.
    /// </summary>
    private static AudioManager Audio()
    {
        GameObject go = Make("Audio", typeof(AudioSource), typeof(AudioManager));
        AudioManager audio = go.GetComponent<AudioManager>();
        // Only Awake's setup is used; Start needs the battle's dynamic sound sources.
        audio.enabled = false;
        AudioManagerSO so = ScriptableObject.CreateInstance<AudioManagerSO>();
        AudioClip clip = AudioClip.Create("clip", 100, 1, 44100, false);
        // A chained assignment, so every single-clip field shares the same clip instance.
        so.uiMenuClick = so.uiWoodLogs = so.FlagFrenchCapture = so.FlagRussiaCapture = so.FlagNeutral = clip;
        so.uiCoins = so.uiPrint = new[] { clip };
        Set(audio, "manager", so);
        Set(audio, "objectForAudioSources", new GameObject("Sources"));
        // AudioMixer has no public constructor, so Activator is called with nonPublic set to true;
        // both mixers are bare instances.
        Set(audio, "soundsMixer", System.Activator.CreateInstance(typeof(AudioMixer), true));
        Set(audio, "musicsMixer", System.Activator.CreateInstance(typeof(AudioMixer), true));
        go.SetActive(true);
        return audio;
    }

    /// <summary>
    /// Registers a bare LevelSettings as the static instance, with fresh price assets that a test
    /// can fill, as the economy test does.
    /// </summary>
    private static LevelSettings Level()
    {
        LevelSettings level = Make("Level").AddComponent<LevelSettings>();
        LevelSettings.instance = level;
        level.team1Prices = ScriptableObject.CreateInstance<PriceList>();
        level.team2Prices = ScriptableObject.CreateInstance<PriceList>();
        level.basePrices = ScriptableObject.CreateInstance<BaseInfoPrices>();
        return level;
    }

    /// <summary>
    /// Writes the private counts by reflection, so no change event fires and no cap or floor is
    /// applied. A later call for the same team replaces the static slot; the economy test relies on
    /// this at its second team 1 wallet.
    /// </summary>
    private static RecourceOfTeam Wallet(bool team1, int money, int wood)
    {
        RecourceOfTeam wallet = new GameObject(team1 ? "Team1" : "Team2").AddComponent<RecourceOfTeam>();
        Set(wallet, "moneyCount", money);
        Set(wallet, "woodCount", wood);
        if (team1) RecourceOfTeam.team1 = wallet; else RecourceOfTeam.team2 = wallet;
        return wallet;
    }

    /// <summary>
    /// Coin sounds are turned off; income chooses whether timed coins are added, so the economy
    /// test can count kill rewards alone.
    /// </summary>
    private static MoneyManager Money(bool income)
    {
        GameObject go = Make("Money", typeof(MoneyManager));
        MoneyManager money = go.GetComponent<MoneyManager>();
        money.PlayCoinsSound = false;
        money.AddNewCoins = income;
        go.SetActive(true);
        return money;
    }

    private static Text UiText(string name) => new GameObject(name).AddComponent<Text>();

    [Fact]
    public void IncomeEveryTenSeconds_SpendingAndWoodToCoins_ShownOnTheHud()
    {
        Audio();
        Level();
        RecourceOfTeam team1 = Wallet(true, 100, 500);
        RecourceOfTeam team2 = Wallet(false, 100, 500);
        Money(true);
        GameObject hudGo = Make("HUD", typeof(MoneyAndWoodUI));
        // The order fixes hud's indexes: 0 and 1 are team 1 money and wood, 2 is team 2 money, 3
        // and 4 are the price texts, 5 is team 2 wood.
        string[] fields = { "team1MoneyText", "team1WoodText", "team2MoneyText", "moneyPriceText", "woodPriceText", "team2WoodText" };
        Text[] hud = new Text[fields.Length];
        for (int i = 0; i < fields.Length; i++)
            Set(hudGo.GetComponent<MoneyAndWoodUI>(), fields[i], hud[i] = UiText(fields[i]));
        hudGo.SetActive(true);

        // 18 frames of 0.5 s make 9 s, just short of the first payment at ten seconds, so money
        // and its text are still 100.
        Frames(18, 0.5f);
        Assert.Equal((100, "100"), (team1.MoneyCount, hud[0].text));
        // Two more seconds pass the ten-second mark once; the range allows for the payment size
        // instead of fixing it.
        Frames(4, 0.5f);
        int income = team1.MoneyCount - 100;
        Assert.InRange(income, 75, 124);
        // Team 2 received the same income, and its HUD text matches.
        Assert.Equal((team1.MoneyCount, team1.MoneyCount.ToString()), (team2.MoneyCount, hud[2].text));

        // Asking for one coin more than the wallet holds fails and leaves the count unchanged.
        Assert.False(team1.TryMinusMoney(team1.MoneyCount + 1));
        Assert.Equal(100 + income, team1.MoneyCount);

        // The panel converts the wallet bound to it: 50 wood becomes 10 coins, so 500 wood gives
        // 450 and money becomes 110 + income. Both HUD texts follow.
        BaseInfo panel = Make("BaseInfo", typeof(BaseInfo)).GetComponent<BaseInfo>();
        Set(panel, "recourceOfTeam", team1);
        panel.ConvertWoodToCoins();
        Assert.Equal((450, 110 + income), (team1.WoodCount, team1.MoneyCount));
        Assert.Equal(("450", (110 + income).ToString()), (hud[1].text, hud[0].text));
        // A cost shows as "-", a refund as "+".
        MoneyAndWoodUI.Instance.SetCurrentPrice(50, -20);
        Assert.Equal(("-50", "+20"), (hud[3].text, hud[4].text));
        Assert.Empty(Errors);
    }

    [Fact]
    public void Economy_KillRewardsSplitByVictimPrices_WalletCapsFloorsAndSpendsBothOrNeither()
    {
        // Victim prices: team 1's field-gun squad is worth 240, team 2's engineer 80.
        LevelSettings level = Level();
        level.team1Prices.canonSquadM = 240;
        level.team2Prices.engineerM = 80;
        RecourceOfTeam team1 = Wallet(true, 0, 0);
        RecourceOfTeam team2 = Wallet(false, 0, 0);
        // Without timed income only the rewards change the wallets; the two frames let the manager
        // start before MoneyManager.instance is used.
        Money(false);
        Frames(2);

        // A 240 gun killed: team 2 gains 60 (a quarter) and team 1 gains 30 (an eighth). With the
        // second flag the same kill adds 40 and 30, giving 100 and 60.
        MoneyManager.instance.OnCanonKilled(true);
        Assert.Equal((60, 30), (team2.MoneyCount, team1.MoneyCount));
        MoneyManager.instance.OnCanonKilled(true, true);
        Assert.Equal((100, 60), (team2.MoneyCount, team1.MoneyCount));
        // An 80 engineer killed: team 1 gains 20 (80 → 80 in total) and team 2 gains 10 (100 →
        // 110).
        MoneyManager.instance.OnEngineerKilled(false);
        Assert.Equal((80, 110), (team1.MoneyCount, team2.MoneyCount));

        RecourceOfTeam wallet = Wallet(true, 3900, 100);
        int raised = 0;
        wallet.MoneyCountChanged += _ => raised++;
        // 3900 + 300 stops at 4000, and the event is raised once.
        wallet.ChangeMoneyCount(300);
        // 101 wood is more than the 100 held, so the call fails and neither money nor wood is
        // taken; the event count stays at 1.
        Assert.False(wallet.TryMinusMoneyAndWood(10, 101));
        Assert.Equal((4000, 100, 1), (wallet.MoneyCount, wallet.WoodCount, raised));
        // Spending exactly everything succeeds; taking 5 wood from 0 then stops at 0.
        Assert.True(wallet.TryMinusMoneyAndWood(4000, 100));
        wallet.ChangeWoodCount(-5);
        Assert.Equal((0, 0), (wallet.MoneyCount, wallet.WoodCount));
    }

    /// <summary>
    /// A bare trigger box on a team's layer at height -1. These are the same layer names the
    /// battle's kill zones mask on, which makes it count as that team's unit.
    /// </summary>
    private static GameObject Unit(bool team1, float x)
    {
        GameObject unit = new GameObject("Unit");
        unit.layer = LayerMask.NameToLayer(team1 ? "Team1AZ" : "Team2AZ");
        unit.transform.position = new Vector3(x, -1f, 0f);
        unit.AddComponent<BoxCollider2D>().isTrigger = true;
        return unit;
    }

    // After 30 counted seconds of the level a team 1 squad alone at the village flag takes it: team 1 is paid the
    // capture bonus (the timed income goes to both teams alike) and the HUD names the owner; a capture soon after pays nothing.
    [Fact]
    public void ATeamAloneAtTheFlagTakesIt_IsPaidAndShownOnTheHud_OncePerThirtySeconds()
    {
        // The flag stands at x = 20; 62 half-second frames make 31 s of level time before the
        // squad arrives.
        BattleScene battle = BattleScene.Build();
        CaptureFlag flag = battle.Village(20f);
        battle.Start();
        Frames(62, 0.5f);
        RecourceOfTeam team1 = RecourceOfTeam.team1, team2 = RecourceOfTeam.team2;
        (int money, int wood) = (team1.MoneyCount - team2.MoneyCount, team1.WoodCount - team2.WoodCount);
        // Three team 1 line infantry are placed at x = 22, beside the flag.
        battle.Squads.InstantiateSquad(InfantrySquadType.LineInfantry, true, 3, false, false, false,
            new Vector2(22f, -2f), false, true, true);
        Frames(12, 0.5f);
        PriceList prices = LevelSettings.instance.team1Prices;
        Assert.Equal(CaptureFlag.VillageOwner.France, flag.villageOwner);
        // Team 1 is now ahead by 25 privates' money and 25 civils' wood from its own price list.
        Assert.Equal((money + prices.pvtM * 25, wood + prices.civilW * 25), (team1.MoneyCount - team2.MoneyCount, team1.WoodCount - team2.WoodCount));
        Assert.Equal(LocalizationManager.GetTerritoryOwner(CaptureFlag.VillageOwner.France), battle.Canvas.VillageOwnerText.text);

        // A change of owner straight after the capture adds nothing to team 2.
        money = team2.MoneyCount;
        MoneyManager.instance.OwnerChanged(CaptureFlag.VillageOwner.Russia);
        Assert.Equal(money, team2.MoneyCount);
        Assert.Empty(Errors);
    }

    [Fact]
    public void CaptureFlag_BothTeamsOrNobodyHoldTheFlag_AndALeavingTeamRestartsTheCount()
    {
        BattleScene battle = BattleScene.Build();
        CaptureFlag flag = battle.Village(0f);
        battle.Start();
        // Team 1 stands at x = 2 and team 2 at -2 and 9. With both teams present for 10 s the flag
        // stays unowned.
        GameObject french = Unit(true, 2f);
        GameObject russian = Unit(false, -2f);
        Unit(false, 9f);
        Frames(20, 0.5f);
        Assert.Equal(CaptureFlag.VillageOwner.None, flag.villageOwner);

        // Team 1 stays alone for 3 s, then leaves; after 2 s empty, a new team 1 unit arrives.
        Object.Destroy(russian);
        Frames(6, 0.5f);
        Object.Destroy(french);
        Frames(4, 0.5f);
        Unit(true, 1f);
        Frames(6, 0.5f);
        // 3 s after the new arrival there is still no owner, because the earlier 3 s were not
        // kept. 3 s more makes it France.
        Assert.Equal(CaptureFlag.VillageOwner.None, flag.villageOwner);
        Frames(6, 0.5f);
        Assert.Equal(CaptureFlag.VillageOwner.France, flag.villageOwner);
        Assert.Empty(Errors);
    }

    private static RectTransform Rect(string name, Vector2 size, Transform parent = null)
    {
        RectTransform rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
        rect.sizeDelta = size;
        if (parent != null) rect.SetParent(parent);
        return rect;
    }

    [Fact]
    public void ElementHighlighter_FramesFollowTheElements_AndItRunsItsTimerAndToolTip()
    {
        GameObject go = Make("Highlighter", typeof(ElementHighlighter));
        ElementHighlighter highlighter = go.GetComponent<ElementHighlighter>();
        RectTransform line = Rect("Line", new Vector2(0, 10));
        Text seconds = UiText("Seconds");
        RectTransform tipBackground = Rect("TipBackground", new Vector2(200, 50));
        Text tipText = Rect("TipText", new Vector2(180, 40)).gameObject.AddComponent<Text>();
        // The frame template is a child of the highlighter; the frames list read below is taken
        // from the highlighter by reflection.
        Set(highlighter, "highlightFrame", Rect("Frame", Vector2.zero, go.transform));
        Set(highlighter, "timerLine", line);
        Set(highlighter, "timerSeconds", seconds);
        Set(highlighter, "toolTipBackground", tipBackground);
        Set(highlighter, "toolTipText", tipText);
        go.SetActive(true);
        RectTransform[] buttons = { Rect("A", new Vector2(100, 40)), Rect("B", new Vector2(120, 40)), Rect("C", new Vector2(80, 40)) };
        buttons[1].position = new Vector3(5, 6, 0);

        // One frame is shown per element; Highlight then keeps a single frame, which takes the
        // element's position (5, 6) and size (120 x 40).
        highlighter.HighlightElements(buttons);
        var frames = Get<System.Collections.Generic.List<RectTransform>>(highlighter, "frames");
        Assert.Equal(3, frames.FindAll(f => f.gameObject.activeSelf).Count);
        ElementHighlighter.Instance.Highlight(buttons[1]);
        Assert.Equal((1, new Vector3(5, 6, 0), new Vector2(120, 40)),
            (frames.FindAll(f => f.gameObject.activeSelf).Count, frames[0].position, frames[0].sizeDelta));
        ElementHighlighter.Instance.DisableHighliht();
        Assert.DoesNotContain(frames, f => f.gameObject.activeSelf);

        // The timer runs 10 s and the tooltip 1 s. After 0.5 s the tip is visible.
        highlighter.StartTimer(10f);
        highlighter.ShowToolTip("Base repaired", 1f);
        Frames(5, 0.1f);
        Assert.Equal(("Base repaired", true), (tipText.text, tipBackground.gameObject.activeSelf));
        // After 2.5 s in all, 7.5 s are left and shown as "7"; the timer line is 150 wide, and the
        // 1 s tooltip is hidden.
        Frames(20, 0.1f);
        Assert.Equal(("7", 150, false), (seconds.text, Mathf.RoundToInt(line.sizeDelta.x), tipBackground.gameObject.activeSelf));
    }

    /// <summary>
    /// Gives the dialog system its serialized UI parts, then calls Initialize once the object is
    /// active.
    /// </summary>
    private static DialogSystem Dialogs(out Text main)
    {
        GameObject go = Make("Dialog", typeof(DialogSystem));
        DialogSystem dialogs = go.GetComponent<DialogSystem>();
        main = UiText("Main");
        Set(dialogs, "skipButton", new GameObject("Skip"));
        Set(dialogs, "mainText", main);
        Set(dialogs, "speaker", UiText("Speaker"));
        Set(dialogs, "head", new GameObject("Head").AddComponent<Image>());
        Set(dialogs, "headRect", new GameObject("HeadRect").AddComponent<RectTransform>());
        go.SetActive(true);
        dialogs.Initialize();
        return dialogs;
    }

    [Fact]
    public void DialogTypesAndAdvancesOnClick_QuestionAnswer_ObjectiveSetAndDone()
    {
        Audio();
        DialogSystem dialogs = Dialogs(out Text main);
        // The second speech has an empty speaker name and its head on the right.
        Dialog dialog = new Dialog(new Speech("Officer", "Hold", false, null, Speech.HeadPosition.Left, false),
            new Speech("", "Go", false, null, Speech.HeadPosition.Right, true));
        int ended = 0;
        dialogs.OnDialogEnd.AddListener(() => ended++);

        // Starting a dialog stops game time; the 0.05 s frames still type the text, which is shown
        // with two leading spaces.
        dialogs.StartDialog(dialog);
        Assert.Equal(0f, Time.timeScale);
        Frames(10, 0.05f);
        Assert.Equal("  Hold", main.text);
        dialogs.OnClick();
        Frames(10, 0.05f);
        Assert.Equal("  Go", main.text);
        // A click on the last speech ends the dialog: the end event fires once, time runs again
        // and the object is hidden.
        dialogs.OnClick();
        Assert.Equal((1, 1f, false), (ended, Time.timeScale, dialogs.gameObject.activeSelf));

        GameObject qGo = Make("Question", typeof(QuestionSystem));
        QuestionSystem questions = qGo.GetComponent<QuestionSystem>();
        GameObject[] answers = new GameObject[3];
        // Three answer slots, each a button with a text label child, for a question that has only
        // two answers.
        for (int i = 0; i < answers.Length; i++)
        {
            answers[i] = new GameObject("Answer" + i, typeof(Image), typeof(Button));
            UiText("Label").transform.SetParent(answers[i].transform);
        }
        Set(questions, "answers", answers);
        Set(questions, "questionText", UiText("Q"));
        Set(questions, "backgroundRect", new GameObject("Bg").AddComponent<RectTransform>());
        qGo.SetActive(true);
        Question question = ScriptableObject.CreateInstance<Question>();
        Set(question, "ruQuestion", "Attack?");
        Set(question, "ruAnswers", new[] { "Yes", "No" });
        int picked = -1;
        questions.OnQuestionAnswered.AddListener(i => picked = i);

        // The question is shown through the dialog system, so InDialog reports true.
        questions.StartQuestrion(question);
        Assert.True(dialogs.InDialog);
        // A scene would wire this listener; here it is added by hand before the click.
        answers[1].GetComponent<Button>().onClick.AddListener(() => questions.Answered(1));
        answers[1].GetComponent<Button>().onClick.Invoke();
        Frames(25, 0.05f);
        // After 1.25 s the answer is recorded, the question is closed and time runs again; the
        // unused third slot stays hidden.
        Assert.Equal((1, 1, false, 1f), (picked, questions.LastAnsweIndex, questions.InQuestion, Time.timeScale));
        Assert.False(answers[2].activeSelf);

        // The banner listens to the squads controller and the canvas; their own boot is not part of this test.
        AllSquadsController.instance = Make("Squads").AddComponent<AllSquadsController>();
        CanvasManager.instance = Make("Canvas").AddComponent<CanvasManager>();
        GameObject banner = Make("Objective", typeof(RectTransform), typeof(Objective));
        Text objectiveText = UiText("ObjectiveText");
        Set(banner.GetComponent<Objective>(), "text", objectiveText);
        Set(banner.GetComponent<Objective>(), "moveCurve", AnimationCurve.Linear(0, 0, 1, 1));
        banner.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 80);
        banner.SetActive(true);
        Frames(1);

        // 2 s later the text is shown and the banner has settled at y = 0; 2 s after Complete the
        // banner is hidden.
        Objective.instance.Set("Take the village");
        Frames(40, 0.05f);
        Assert.Equal(("Take the village", 0f), (objectiveText.text, banner.GetComponent<RectTransform>().anchoredPosition.y));
        Objective.instance.Complete();
        Frames(40, 0.05f);
        Assert.False(banner.activeSelf);
    }

    [Fact]
    public void DialogSystem_QueuesRequestsDialogsBeforeSpeeches_AndAutoAdvances()
    {
        Audio();
        DialogSystem dialogs = Dialogs(out Text main);
        Dialog first = new Dialog(new Speech("A", "One two three", false, null, Speech.HeadPosition.Center, false));
        Dialog second = new Dialog(new Speech("B", "Two", false, null, Speech.HeadPosition.Center, false));
        Speech aside = new Speech("C", "Three", true, null, Speech.HeadPosition.Center, false);

        // The second Dialog and the empty Dialog are queued after the aside speech, but the second
        // Dialog plays before the aside.
        dialogs.StartDialog(first);
        dialogs.ShowSpeech(aside);
        dialogs.StartDialog(second);
        dialogs.StartDialog(new Dialog());
        Frames(2, 0.05f);
        // A click in the first 0.25 s of typing is ignored.
        dialogs.OnClick();
        Frames(10, 0.05f);
        Assert.Equal("  One two three", main.text);
        // Something is queued, so the last speech moves on by itself after 120 s of real time;
        // the queued dialog goes before the speech queued earlier.
        Frames(119, 1f);
        Assert.Equal("  One two three", main.text);
        Frames(2, 1f);
        Frames(5, 0.05f);
        Assert.Equal("  Two", main.text);
        // The aside comes after the queued dialog. The empty Dialog adds no speech, so the click
        // after "Three" closes the system.
        dialogs.OnClick();
        Frames(10, 0.2f);
        Assert.Equal("  Three", main.text);
        dialogs.OnClick();
        Assert.Equal((false, 1f), (dialogs.gameObject.activeSelf, Time.timeScale));
    }

    /// <summary>
    /// Builds a menu with four main buttons and music and sound sliders ranging from -80 to 20;
    /// private fields are set by reflection.
    /// </summary>
    private Menu PauseMenu(out Slider music, out Slider sound)
    {
        GameObject go = Make("Menu", typeof(Menu));
        Menu menu = go.GetComponent<Menu>();
        GameObject buttons = new GameObject("MainButtons");
        for (int i = 0; i < 4; i++)
            new GameObject("Button" + i, typeof(RectTransform)).transform.SetParent(buttons.transform);
        menu.MainButtons = buttons;
        menu.ExitZone = new GameObject("Exit");
        menu.MainMenu = new GameObject("Pause");
        menu.RestartButton = new GameObject("Restart").AddComponent<Button>();
        menu.settings = new GameObject("Settings").AddComponent<Settings>();
        music = new GameObject("Music").AddComponent<Slider>();
        sound = new GameObject("Sound").AddComponent<Slider>();
        music.minValue = sound.minValue = -80;
        music.maxValue = sound.maxValue = 20;
        Set(menu, "MusicSlider", music);
        Set(menu, "SoundSlider", sound);
        Set(menu, "CameraSlider", new GameObject("Camera").AddComponent<Slider>());
        Set(menu, "goToMainMenu", UiText("Leave"));
        go.SetActive(true);
        return menu;
    }

    [Fact]
    public void PauseFreezesTimeAndSettingsAreSavedAndReadBack()
    {
        Audio();
        Level();
        // Stored before the menu is built, so that opening the menu can read it into the music
        // slider.
        PlayerPrefs.SetFloat("music", -5f);
        Menu menu = PauseMenu(out Slider music, out Slider sound);

        // Pausing stops time and audio; the slider shows the stored -5.
        menu.OpenMainMenu();
        Assert.Equal((0f, true, -5f), (Time.timeScale, AudioListener.pause, music.value));
        sound.value = -7f;
        // Closing resumes time and audio, and stores the changed sound value -7.
        menu.CloseMainMenu();
        Assert.Equal((1f, false, false), (Time.timeScale, AudioListener.pause, menu.InMenu));
        Assert.Equal(-7f, PlayerPrefs.GetFloat("sound", 0));

        // The default of 1 passed to GetInt shows that 0 was written.
        menu.settings.ActivateAi(false);
        Assert.Equal(0, PlayerPrefs.GetInt("ai", 1));
    }
}
