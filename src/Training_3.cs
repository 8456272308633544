/*
 * Runs a base-repair tutorial. Team 2's AI is switched off and Hited is applied to team 1's base
 * before the player hires engineers, opens the base info panel, repairs the base and unites two
 * squads. After that, enemy squads spawn until the game ends. Each step is a one-shot listener on
 * a dialog end or on an AllSquadsController, Menu, SoldiersBase or CreateSquadInField event, and
 * it removes itself before arming the next. The merge has no event of its own: once squadCreated
 * is set, Update polls squad1 and squad2 and completes the unite objective as soon as either
 * reference becomes null.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;


public class Training_3 : MonoBehaviour
{
    [Header("Задания на миссию")]
    [SerializeField] private ObjectivesSO missions;

    [Header("Стартовый диалог")]
    [SerializeField] private Dialog startDialog;
    [Header("Диалог при создании инженеров")]
    [SerializeField] private Dialog EngineersCreated;
    [Header("Диалог перед починкой базы")]
    [SerializeField] private Dialog BaseInfoOpenedDialog;
    [Header("Диалог о прибытии солдат")]
    [SerializeField] private Dialog soldiersCameBack;
    [Header("Диалог о наступлении, после объеденения")]
    [SerializeField] private Dialog squadAdded;

    [Space]

    [SerializeField] private RectTransform recourceInfo;
    [SerializeField] private RectTransform engineersButton;
    [SerializeField] private CreateSquadInField unspawnedSquad1;
    [SerializeField] private CreateSquadInField unspawnedSquad2;
    [SerializeField] private CreateSquadInField russiansBaseSquad;

    [Header("Объекты канваса для тренировки")]
    [SerializeField] private GameObject topZone;
    [SerializeField] private GameObject activateSquad;
    [SerializeField] private GameObject doubleClick;

    private AllSquadsController allSquads;
    private DialogSystem dialog;
    /// <summary>
    /// Filled in creation order by OnSquadCreated and watched by Update.
    /// </summary>
    private SquadScript squad1;
    private SquadScript squad2;
    /// <summary>
    /// Arms the polling in Update; it is cleared there, so the merge completes only once.
    /// </summary>
    private bool squadCreated;

    private void Start()
    {
        topZone.SetActive(false);
        activateSquad.SetActive(false);
        doubleClick.SetActive(false);

        dialog = DialogSystem.instance;
        StartCoroutine(StartTraining());
    }

    /// <summary>
    /// The engineer delegate is the only subscription kept until a later step, so it is dropped
    /// here if the object goes away first; the null check covers the controller being destroyed
    /// before it.
    /// </summary>
    private void OnDestroy()
    {
        if (AllSquadsController.instance != null)
        {
            AllSquadsController.instance.engineersCreatedByPlayer -= OnEngineersCreated;
        }
    }

    IEnumerator StartTraining()
    {
        yield return null;
        if (AI.AiManager.team2)
        {
            AI.AiManager.team2.AIEnabled = false;
        }

        if (AllSquadsController.instance)
        {
            allSquads = AllSquadsController.instance;
        }

        // Both base-info controls are made non-interactable at the start of the mission.
        BaseInfo.Instance.SetFindFarRecourcesInteractable(false);
        BaseInfo.Instance.SetAutoConnectInteractable(false);
        yield return null;

        if (AviableSoldiers.instance)
        {
            AviableSoldiers.instance.ShowMoneyAndWoodCount(false);
            MoneyManager.instance.PlayCoinsSound = false;
        }

        if (allSquads == null)
        {
            allSquads = AllSquadsController.instance;
        }

        MoveCamera.instance.CameraEndMoveRight = 4f;
        CanvasManager.instance.TeamButton.gameObject.SetActive(false);
        CanvasManager.instance.ResizeTopZone(topZone.GetComponent<RectTransform>(), 2.8f);
        // The damage is applied before the dialog, so the later fix_base step has a base to
        // repair; that step waits for SoldiersBase.team1.BaseFixed.
        SoldiersBase.team1.Hited(13f, false);

        yield return new WaitForSeconds(1f);

        dialog.StartDialog(startDialog);
        dialog.OnDialogEnd.AddListener(OnStartDialogEnd);

        // Objective and engineer listener are set while the opening dialog is still running, so
        // engineers hired during it still complete the step.
        Objective.instance.Set(missions.Get("spawn_engineers"));
        allSquads.engineersCreatedByPlayer += OnEngineersCreated;
    }

    void OnStartDialogEnd()
    {
        dialog.OnDialogEnd.RemoveListener(OnStartDialogEnd);
        // GetOrCreateInstance is used for the first highlight; later calls rely on
        // ElementHighlighter.Instance already existing.
        ElementHighlighter.GetOrCreateInstance.Highlight(engineersButton);
    }

    /// <summary>
    /// Engineers created for team 2 are ignored and leave the listener in place.
    /// </summary>
    void OnEngineersCreated(bool team1, int count)
    {
        if (team1)
        {
            ElementHighlighter.Instance.DisableHighliht();
            Objective.instance.Complete();
            allSquads.engineersCreatedByPlayer -= OnEngineersCreated;
            StartCoroutine(EngineersCretaedRoutine());
        }
    }

    IEnumerator EngineersCretaedRoutine()
    {
        yield return new WaitForSeconds(4f);
        dialog.StartDialog(EngineersCreated);

        dialog.OnDialogEnd.AddListener(OnEngineersDialogEnd);
        Objective.instance.Set(missions.Get("buy_or_cut_wood"));
    }

    void OnEngineersDialogEnd()
    {
        dialog.OnDialogEnd.RemoveListener(OnEngineersDialogEnd);
        AviableSoldiers.instance.ShowMoneyAndWoodCount(true);
        MoneyManager.instance.PlayCoinsSound = true;
        Menu.OnBaseInfoOpen.AddListener(OnBaseInfoOpened);
        ElementHighlighter.Instance.Highlight(recourceInfo);
    }

    void OnBaseInfoOpened()
    {
        // The fix_base objective is set as soon as the panel opens, and the explanatory dialog
        // follows 1 second later.
        Objective.instance.Set(missions.Get("fix_base"));

        Menu.OnBaseInfoOpen.RemoveListener(OnBaseInfoOpened);
        ElementHighlighter.Instance.DisableHighliht();
        SoldiersBase.team1.BaseFixed.AddListener(OnBaseFixed);
        StartCoroutine(BaseInfoOpenedDialogRoutine());
    }

    IEnumerator BaseInfoOpenedDialogRoutine()
    {
        yield return new WaitForSeconds(1f);
        dialog.StartDialog(BaseInfoOpenedDialog);
    }

    void OnBaseFixed()
    {
        Objective.instance.Complete();
        SoldiersBase.team1.BaseFixed.RemoveListener(OnBaseFixed);
        // After the repair, the next step waits for the base info panel to close rather than
        // starting at once.
        Menu.OnBaseInfoClose.AddListener(OnBaseInfoClosed);
    }

    void OnBaseInfoClosed()
    {
        Menu.OnBaseInfoClose.RemoveListener(OnBaseInfoClosed);
        StartCoroutine(SquadReturnedRoutine());
    }

    IEnumerator SquadReturnedRoutine()
    {
        yield return new WaitForSeconds(2f);
        dialog.StartDialog(soldiersCameBack);

        dialog.OnDialogEnd.AddListener(ActivateTrainingUI);
        Objective.instance.Set(missions.Get("unite_squads"));
        // Both spawners report to the same handler, which tells the squads apart by call order.
        unspawnedSquad1.OnSquadCreated.AddListener(OnSquadCreated);
        unspawnedSquad2.OnSquadCreated.AddListener(OnSquadCreated);
        unspawnedSquad1.enabled = true;
        unspawnedSquad2.enabled = true;
    }

    void OnSquadCreated(SquadScript newSquad)
    {
        // The first call stores squad1, the second stores squad2. Clearing the spawner fields and
        // listeners then makes later creations impossible to reach this code.
        if (squad1 == null)
        {
            squad1 = newSquad;
        }
        else
        {
            squad2 = newSquad;
            squadCreated = true;

            unspawnedSquad1.OnSquadCreated.RemoveListener(OnSquadCreated);
            unspawnedSquad2.OnSquadCreated.RemoveListener(OnSquadCreated);
            unspawnedSquad1 = null;
            unspawnedSquad2 = null;

            StartCoroutine(SquadCreatedRoutine());
        }
    }

    IEnumerator SquadCreatedRoutine()
    {
        // Waits one frame so the new squads finish their setup before targets are assigned; squad1
        // goes to (-4, 1) and squad2 to (-8, -5).
        yield return null;

        squad1.SquadTargetToMove = new Vector2(-4, 1f);
        squad1.CalculatePosOfSoldier(false);

        squad2.SquadTargetToMove = new Vector2(-8, -5f);
        squad2.CalculatePosOfSoldier(false);
    }

    void ActivateTrainingUI()
    {
        dialog.OnDialogEnd.RemoveListener(ActivateTrainingUI);
        topZone.SetActive(true);
        activateSquad.SetActive(true);
        // The argument of OnActiveSquadChanged is ignored: the first change of selection replaces
        // the activate hint with the double-click hint.
        allSquads.SelectedSquads.OnActiveSquadChanged.AddListener(OnSquadActivated);
    }

    void OnSquadActivated(bool hasSquad)
    {
        allSquads.SelectedSquads.OnActiveSquadChanged.RemoveListener(OnSquadActivated);
        topZone.SetActive(true);
        activateSquad.SetActive(false);
        doubleClick.SetActive(true);
    }

    private void Update()
    {
        if(squadCreated)
        {
            // Unity's null check also turns true when the squad object is destroyed, so one squad
            // absorbing the other ends the step.
            if(squad1 == null || squad2 == null)
            {
                squadCreated = false;
                topZone.SetActive(false);
                StartCoroutine(OnSquadsAdded());
                Objective.instance.Complete();
            }
        }
    }

    IEnumerator OnSquadsAdded()
    {
        // After 3 seconds the squadAdded dialog plays; in the same frame the camera limit widens
        // to 100 and both infantry and cannon buttons unlock.
        yield return new WaitForSeconds(3f);
        dialog.StartDialog(squadAdded);

        MoveCamera.instance.CameraEndMoveRight = 100f;
        russiansBaseSquad.enabled = true;
        AviableSoldiers.instance.SetButtonsActive(true, AviableSoldiers.ButtonType.LineInf, AviableSoldiers.ButtonType.CanonArtillery);
        StartCoroutine(CreateRussians());
    }

    IEnumerator CreateRussians()
    {
        yield return null;

        if (AI.AiManager.team2)
        {
            // The first enemy squad comes 10 seconds after this starts, then squads of 10–25
            // soldiers follow every 20–35 seconds.
            yield return new WaitForSeconds(10f);
            AI.AiManager.team2.InstantiatePvtSquad(Random.Range(10, 26), true, RandBool, RandBool);

            while (!LevelSettings.instance.GameEnded)
            {
                yield return new WaitForSeconds(Random.Range(20f, 35f));
                AI.AiManager.team2.InstantiatePvtSquad(Random.Range(10, 26), true, RandBool, RandBool);
            }
        }
    }

    /// <summary>
    /// Random.Range(0, 2) returns 0 or 1, so this is true about half the time.
    /// </summary>
    bool RandBool => Random.Range(0, 2) == 1;
}
