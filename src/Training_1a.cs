/*
 * Runs a scripted tutorial mission in which the player hires two line-infantry squads before enemy
 * squads start spawning. Start and the StartTraining coroutine switch off team 2's AI, lock the
 * camera's right limit and cache the squad, dialog and objective singletons that every later
 * handler uses. Each stage is a one-shot handler: it removes itself from DialogSystem.OnDialogEnd
 * or from an AllSquadsController delegate, then subscribes the next stage. As a result the stages
 * run once and in a fixed order. CreateRussians ends the chain and keeps spawning enemies until
 * LevelSettings reports the game ended.
 */
using AI;
using NaughtyAttributes;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;


public class Training_1a : MonoBehaviour
{
    [Header("Цели на этой миссии")]
    [SerializeField] private ObjectivesSO objectives;

    [Header("Диапазон спауна врагов")]
    [MinMaxSlider(30, 120)] [SerializeField] private Vector2 enemySpawnDiapasone = new Vector2(45, 70);
    [Space]
    
    
    [Header("Выражение, если отряд слишком мал")]
    [SerializeField] private Dialog SquadIsVerySmall;
    [SerializeField] private Dialog SquadIsVerySmall2;
    [Header("Выражение, если размер отряда достаточен")]
    [SerializeField] private Dialog SpawnNormalSquad;
    [SerializeField] private Dialog SpawnNormalSquad2;
    [Header("Отряд создан")]
    [SerializeField] private Dialog OnSquadInstantiate;
    [Header("Создан второй отряд")] [SerializeField] private Dialog OnSecondSquadInstantiated;
    [Header("Фраза при поражении")] [SerializeField] private Dialog OnLose;

    [Header("Событие спауна русских")]
    [SerializeField] private UnityEvent russiansSpawned = new UnityEvent();

    [Space]

    [Header("Объекты канваса для тренировки")]
    [SerializeField] private GameObject topZone;
    
    private AllSquadsController allSquads;
    private DialogSystem dialog;
    private Objective objective;

    /// <summary>
    /// OnStartDialogDialogEnd reads objective and allSquads, which StartTraining assigns only after
    /// its first two frames, so the first dialog end must come later than that.
    /// </summary>
    private void Start()
    {
        topZone.SetActive(false);
        StartCoroutine(StartTraining());
        dialog = DialogSystem.instance;
        dialog.OnDialogEnd.AddListener(OnStartDialogDialogEnd);
        MoveCamera.instance.CameraEndMoveRight = 0f;
    }

    IEnumerator StartTraining()
    {
        // Skipping one frame lets other objects finish their own Start, so the singletons read
        // below are set up.
        yield return null;
        // Assigned again after the frame so this value is the last one written, whatever order the
        // Start methods ran in.
        MoveCamera.instance.CameraEndMoveRight = 0f;

        if (AiManager.team2)
        {
            AiManager.team2.AIEnabled = false;
        }

        if (AllSquadsController.instance)
        {
            allSquads = AllSquadsController.instance;
        }

        yield return null;

        // Second attempt after another frame, in case the controller singleton did not exist yet
        // on the first one.
        if (allSquads == null)
        {
            allSquads = AllSquadsController.instance;
        }

        if (CanvasManager.instance)
        {
            CanvasManager.instance.ResizeTopZone(topZone.GetComponent<RectTransform>(), 2.8f);
        }

        objective = Objective.instance;
        CanvasManager.instance.TeamButton.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.5f);
    }

    void OnStartDialogDialogEnd()
    {
        dialog.OnDialogEnd.RemoveListener(OnStartDialogDialogEnd);

        objective.Set(objectives.Get("hire_squad_1"));
        AviableSoldiers.instance.SetButtonsActive(true, AviableSoldiers.ButtonType.LineInf);

        // Both handlers stay subscribed until a large enough squad is accepted in
        // OnSoldiersTryToInstantiate.
        allSquads.squadTryToCreate += OnSoldiersTryToInstantiate;
        allSquads.soldiersToSquadAdded += OnSoldiersAdd;
    }

    /// <summary>
    /// Reacts only once the reported count reaches 12: for example 11 does nothing and 12 plays
    /// SpawnNormalSquad, whose end shows the top zone.
    /// </summary>
    void OnSoldiersAdd(InfantrySquadType squadType, int count)
    {
        if (count >= 12)
        {
            dialog.StartDialog(SpawnNormalSquad);
            dialog.OnDialogEnd.AddListener(OnNormalSquadDialogEnd);
        }
    }

    void OnNormalSquadDialogEnd()
    {
        dialog.OnDialogEnd.RemoveListener(OnNormalSquadDialogEnd);

        topZone.SetActive(true);
    }

    void OnSoldiersTryToInstantiate(InfantrySquadType squadType, int count, bool hasOfficer, bool hasFlagman, bool hasFleitman)
    {
        // A squad of 3 or fewer is refused: spawning is blocked and SquadIsVerySmall plays; 4
        // soldiers go to the accepting branch.
        if (count <= 3)
        {
            allSquads.DisableSpawn = true;
            dialog.StartDialog(SquadIsVerySmall);
        }
        else
        {
            topZone.SetActive(false);
            MoveCamera.instance.CameraEnabled = false;
            // Unsubscribing here keeps later squads from re-entering this first stage.
            allSquads.squadTryToCreate -= OnSoldiersTryToInstantiate;
            allSquads.soldiersToSquadAdded -= OnSoldiersAdd;

            StartCoroutine(OnSquadCreated());

            objective.Complete();
        }
    }

    IEnumerator OnSquadCreated()
    {
        // Waits one frame so the squad creation that raised this call finishes before
        // DisabelAllSquads runs.
        yield return null;

        allSquads.DisabelAllSquads();
        CanvasManager.instance.HideClickZone();
        AviableSoldiers.instance.SetButtonsActive(false, AviableSoldiers.ButtonType.LineInf);
        // For these 3 seconds the camera stays off, because OnSoldiersTryToInstantiate disabled
        // it.
        yield return new WaitForSeconds(3f);

        MoveCamera.instance.CameraEnabled = true;

        dialog.OnDialogEnd.AddListener(OnFirstSquadCreated);
        dialog.StartDialog(OnSquadInstantiate);
    }

    void OnFirstSquadCreated()
    {
        dialog.OnDialogEnd.RemoveListener(OnFirstSquadCreated);
        AviableSoldiers.instance.SetButtonsActive(true, AviableSoldiers.ButtonType.LineInf);
        objective.Set(objectives.Get("hire_squad_2"));

        allSquads.squadTryToCreate += OnSecondSquadInstantiate;
        allSquads.soldiersToSquadAdded += OnSecondSquadAdd;
    }

    void OnSecondSquadAdd(InfantrySquadType squadType, int count)
    {
        // The second-squad dialog plays only when the reported count is exactly 250.
        if (count == 250)
        {
            dialog.StartDialog(SpawnNormalSquad2);
        }
    }

    void OnSecondSquadInstantiate(InfantrySquadType squadType, int count, bool hasOfficer, bool hasFlagman, bool hasFleitman)
    {
        // The second squad needs at least 6 soldiers: 5 is refused with SquadIsVerySmall2, 6 is
        // accepted.
        if(count < 6)
        {
            allSquads.DisableSpawn = true;
            dialog.StartDialog(SquadIsVerySmall2);
        }
        else
        {
            allSquads.squadTryToCreate -= OnSecondSquadInstantiate;
            allSquads.soldiersToSquadAdded -= OnSecondSquadAdd;

            StartCoroutine(OnSecondSquadCreated());

            MoveCamera.instance.CameraEnabled = false;
            objective.Complete();
        }
    }

    IEnumerator OnSecondSquadCreated()
    {
        yield return new WaitForSeconds(3f);
        dialog.StartDialog(OnSecondSquadInstantiated);
        dialog.OnDialogEnd.AddListener(OnSecondSquadStartDialogEnd);
    }

    void OnSecondSquadStartDialogEnd()
    {
        dialog.OnDialogEnd.RemoveListener(OnSecondSquadStartDialogEnd);
        StartCoroutine(CreateRussians());
    }

    IEnumerator CreateRussians()
    {
        // Subscribed before any enemy spawns, so losing the base at any point after this plays the
        // OnLose dialog.
        SoldiersBase.team1.OnBaseDestroyed.AddListener(OnFrenchBaseDestroyed);
        MoveCamera.instance.CameraEnabled = true;
        MoveCamera.instance.CameraEndMoveRight = 100f;

        if (AiManager.team2)
        {
            // The first enemy squad always has 12 soldiers; later ones come from Random.Range(3,
            // 26), whose integer upper bound is exclusive, giving 3 to 25.
            AiManager.team2.InstantiatePvtSquad(12, true, false, false);
            yield return new WaitForSeconds(1f);
            objective.Set(objectives.Get("destroy_ru_base"));
            russiansSpawned.Invoke();

            while (!LevelSettings.instance.GameEnded)
            {
                // The loop checks GameEnded only after each wait, so one more squad can spawn
                // during the wait in which the game ends.
                yield return new WaitForSeconds(CachedMath.RandomValueFromVector2(enemySpawnDiapasone));
                AiManager.team2.InstantiatePvtSquad(Random.Range(3, 26), true, false, false);
            }
        }
    }

    void OnFrenchBaseDestroyed()
    {
        // Removing the listener first makes the lose dialog play once even if the event fires
        // again.
        SoldiersBase.team1.OnBaseDestroyed.RemoveListener(OnFrenchBaseDestroyed);
        StartCoroutine(OnBaseDestroyedDialogRoutine(OnLose));
    }

    IEnumerator OnBaseDestroyedDialogRoutine(Dialog destroyedDialog)
    {
        yield return new WaitForSeconds(2f);
        dialog.StartDialog(destroyedDialog);
    }
}
