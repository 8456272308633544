/*
 * Scripts a training mission in which the player's artillery walks into a trap and must then be
 * rescued with the building menu and engineers. Start subscribes to the first set of traps and
 * launches StartTraining. From there, progress is driven by one-shot handlers, each removing
 * itself: start dialog end, trap activation, trap dialog end, building menu opened, and building
 * menu left. After the building menu is left, Update watches two cannons and the enemy base HP.
 * Either that check, the first squad being created, or reaching that point in the flow completes
 * the objective and starts an endless stream of enemy squads. The flags traped, needCheck and
 * createStarted make each stage run only once.
 */
using System.Collections;
using UnityEngine;
using AI;

public class Training_4 : MonoBehaviour
{
    [Header("Задания на миссию")]
    [SerializeField] ObjectivesSO missions;
    [Header("Диалог при старте")]
    [SerializeField] Dialog startDialog;
    [Header("Диалог при смерте артиллеристов")]
    [SerializeField] Dialog onTraped;
    [Header("Диалог при переходе в режим строительства")]
    [SerializeField] Dialog onBuildingMenuOpened;
    [Header("Диалог, если нет приказа разминировать")]
    [SerializeField] Dialog noUnmine;
    [Header("Диалог, если есть приказ разминировать")]
    [SerializeField] Dialog hasUnmine;

    private AllSquadsController allSquads;
    private DialogSystem dialog;

    [Header("Объекты канваса и другие для тренировки")]
    [SerializeField] GameObject topZone;
    [SerializeField] GameObject doubleTap;
    [SerializeField] RectTransform[] buttonsToHighlight;
    /// <summary>
    /// While this is true, UpdateHighlight re-applies the highlight on every frame. Setting it to
    /// false ends that loop.
    /// </summary>
    private bool showHighlight;
    [Space, SerializeField] Trap[] traps;
    [SerializeField] GameObject[] secondTraps;
    [Space, SerializeField] GameObject canon1, canon2;

    /// <summary>
    /// traped makes trap handling run once. needCheck turns on the cannon and base watch in Update.
    /// </summary>
    bool traped, needCheck;
    /// <summary>
    /// Set by CreateRussians, so the three places that can start it never launch it a second time.
    /// </summary>
    bool createStarted;

    private void Start()
    {
        topZone.SetActive(false);
        doubleTap.SetActive(false);

        dialog = DialogSystem.instance;
        StartCoroutine(StartTraining());

        // Empty slots in the traps array are skipped. Every trap shares one handler, and the
        // traped flag lets only the first activation count.
        for (int i = 0; i < traps.Length; i++)
        {
            if (traps[i] != null)
                traps[i].OnTrapActivated.AddListener(OnTrapActivated);
        }
    }
    private void OnDestroy()
    {
        if (AllSquadsController.instance != null)
            AllSquadsController.instance.engineersCreatedByPlayer -= OnEngineersCreated;
    }

    /// <summary>
    /// The one-frame wait lets other scene objects finish their own Start before the AI, camera
    /// limit and UI are changed here.
    /// </summary>
    IEnumerator StartTraining()
    {
        yield return null; // wait 1 frame

        if (AI.AiManager.team2)
            AI.AiManager.team2.AIEnabled = false;

        // This keeps the camera near the left of the map until OnSecondMenuChange widens the limit
        // to 100.
        MoveCamera.instance.CameraEndMoveRight = 10;

        if (AllSquadsController.instance)
            allSquads = AllSquadsController.instance;

        // The top zone is resized here but stays hidden until the start dialog ends.
        CanvasManager.instance.ResizeTopZone(topZone.GetComponent<RectTransform>(), 2.8f);

        CanvasManager.instance.TeamButton.gameObject.SetActive(false);
        AviableSoldiers.instance.ShowMoneyAndWoodCount(false);
        MoneyManager.instance.PlayCoinsSound = false;

        yield return new WaitForSeconds(1);

        dialog.StartDialog(startDialog);
        dialog.OnDialogEnd.AddListener(OnStartDialogEnd);

        Objective.instance.Set(missions.Get("get_field_art"));
    }
    private void OnStartDialogEnd()
    {
        dialog.OnDialogEnd.RemoveListener(OnStartDialogEnd);

        topZone.SetActive(true);
        doubleTap.SetActive(true);
    }
    /// <summary>
    /// The first activation detaches every listener from every trap, not just this handler. The
    /// trap UI is then hidden, the camera is locked, and the get_field_art objective is completed.
    /// </summary>
    private void OnTrapActivated()
    {
        if (!traped)
        {
            traped = true;
            for (int i = 0; i < traps.Length; i++)
            {
                if (traps[i] != null) 
                    traps[i].OnTrapActivated.RemoveAllListeners();
            }

            doubleTap.SetActive(false);
            topZone.SetActive(false);
            MoveCamera.instance.CameraEnabled = false;
            StartCoroutine(OnTrapedRoutine());
            Objective.instance.Complete();
        }
    }
    IEnumerator OnTrapedRoutine()
    {
        yield return new WaitForSeconds(1);

        dialog.StartDialog(onTraped);
        Objective.instance.Set(missions.Get("unmine_field"));
        dialog.OnDialogEnd.AddListener(OnTrapedDialogEnd);
    }
    private void OnTrapedDialogEnd()
    {
        dialog.OnDialogEnd.RemoveListener(OnTrapedDialogEnd);

        showHighlight = true;
        StartCoroutine(UpdateHighlight());

        AviableSoldiers.instance.SetButtonsActive(true, AviableSoldiers.ButtonType.ChangeButton);
        CanvasManager.instance.OnMenuChange.AddListener(OnMenuChange);
    }
    /// <summary>
    /// The elements are highlighted once straight away, then again every frame, so the highlight
    /// keeps following the buttons as the UI changes. After the loop ends the highlight is switched
    /// off.
    /// </summary>
    IEnumerator UpdateHighlight()
    {
        ElementHighlighter.GetOrCreateInstance.HighlightElements(buttonsToHighlight);

        while(showHighlight)
        {
            yield return null;

            ElementHighlighter.Instance.HighlightElements(buttonsToHighlight);
        }

        ElementHighlighter.Instance.DisableHighliht();
    }
    /// <summary>
    /// Only opening the Building menu counts. Any other menu change is ignored and the listener
    /// stays attached.
    /// </summary>
    private void OnMenuChange(CanvasManager.MenuType menuType)
    {
        if(menuType == CanvasManager.MenuType.Building)
        {
            CanvasManager.instance.OnMenuChange.RemoveListener(OnMenuChange);
            showHighlight = false;
            StartCoroutine(OnBuildingMenuOpenedRoutine());
            // From here on, leaving the Building menu for any other menu is the next step in the
            // flow.
            CanvasManager.instance.OnMenuChange.AddListener(OnSecondMenuChange);

            MoveCamera.instance.CameraEnabled = true;
        }
    }
    IEnumerator OnBuildingMenuOpenedRoutine()
    {
        yield return null;

        dialog.StartDialog(onBuildingMenuOpened);

        AviableSoldiers.instance.ShowMoneyAndWoodCount(true);
        MoneyManager.instance.PlayCoinsSound = true;

        // A realtime wait is used, so the one-second delay still passes even if the building menu
        // pauses or slows game time.
        yield return new WaitForSecondsRealtime(1);

        AviableSoldiers.instance.SetButtonsActive(true, AviableSoldiers.ButtonType.LineInf, AviableSoldiers.ButtonType.CanonArtillery, AviableSoldiers.ButtonType.Engineers);
    }

    /// <summary>
    /// When the player leaves the Building menu, the second traps are activated, the camera range
    /// opens up, and the Update watch and squad-created hook are turned on.
    /// </summary>
    private void OnSecondMenuChange(CanvasManager.MenuType menuType)
    {
        if (menuType != CanvasManager.MenuType.Building)
        {
            CanvasManager.instance.OnMenuChange.RemoveListener(OnSecondMenuChange);
            MoveCamera.instance.CameraEndMoveRight = 100;

            for (int i = 0; i < secondTraps.Length; i++)
            {
                secondTraps[i].SetActive(true);
            }

            needCheck = true;

            allSquads.squadCreated += OnSquadCreated;

            StartCoroutine(OnSecondMenuChangeRoutine());
        }
    }
    /// <summary>
    /// After one second, SquadEngineer.team1.trapsToDisableCount decides which dialog plays. A
    /// count of 0 means no demining order was given. Only the other case sets the spawn_engineers
    /// objective and waits for engineers.
    /// </summary>
    IEnumerator OnSecondMenuChangeRoutine()
    {
        yield return new WaitForSeconds(1);

        if (SquadEngineer.team1.trapsToDisableCount == 0)
        {
            dialog.StartDialog(noUnmine);
        }
        else
        {
            dialog.StartDialog(hasUnmine);

            Objective.instance.Set(missions.Get("spawn_engineers"));

            allSquads.engineersCreatedByPlayer += OnEngineersCreated;
        }
    }
    /// <summary>
    /// Engineer events for the other team are ignored, and the handler stays attached until team 1
    /// creates engineers.
    /// </summary>
    private void OnEngineersCreated(bool team1, int count)
    {
        if (!team1)
            return;

        allSquads.engineersCreatedByPlayer -= OnEngineersCreated;

        Objective.instance.Complete();
    }
    /// <summary>
    /// Every argument is ignored and the team is not checked. The first squad created by anyone
    /// detaches this handler and, unless the attack has already started, ends the mission stage.
    /// </summary>
    private void OnSquadCreated(int squadType, int count, bool officer, bool flagman, bool fleitman, Vector2 targetToMove, bool team1Squad, byte squadId, ushort soldierStartId)
    {
        allSquads.squadCreated -= OnSquadCreated;

        if(!createStarted)
        {
            needCheck = false;
            Objective.instance.Complete();
            StartCoroutine(CreateRussians());
        }
    }

    private void Update()
    {
        if (needCheck)
        {
            // A destroyed Unity object compares equal to null, so destroying either cannon sets
            // off this branch. So does any damage to the enemy base.
            if (canon1 == null || canon2 == null || SoldiersBase.team2.HP < SoldiersBase.team2.StartHP)
            {
                // Если 2 пушки уничтожены или русские получили урон, нужно закончить миссию
                needCheck = false;
                // The fields are cleared so this check does not run again.
                canon1 = null;
                canon2 = null;

                if (!createStarted)
                {
                    Objective.instance.Complete();
                    StartCoroutine(CreateRussians());
                }
            }
        }
    }

    /// <summary>
    /// The three frame waits space the first spawn away from the frame that triggered it. After
    /// that, a 25-soldier squad is followed by squads of 10 to 25 soldiers every 20 to 35 seconds
    /// until the game ends, because Random.Range with integers excludes the upper bound.
    /// </summary>
    IEnumerator CreateRussians()
    {
        needCheck = false;
        createStarted = true;

        yield return null;
        yield return null;
        yield return null;

        if (AiManager.team2)
        {
            AiManager.team2.InstantiatePvtSquad(25, true, RandBool, RandBool);

            while (!LevelSettings.instance.GameEnded)
            {
                yield return new WaitForSeconds(Random.Range(20f, 35f));

                AiManager.team2.InstantiatePvtSquad(Random.Range(10, 26), true, RandBool, RandBool);
            }
        }
    }

    /// <summary>
    /// Random.Range(0, 2) returns 0 or 1, so this is an even coin flip.
    /// </summary>
    bool RandBool => Random.Range(0, 2) == 1;
}
