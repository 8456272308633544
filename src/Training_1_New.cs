/*
 * Runs a newer first training mission: the player scrolls to the enemy base, a cannon barrage and
 * fleeing squads play out, then the player learns to select a squad, move it and deselect it
 * before the attack phase. Update polls the camera position and the selected squad's target, while
 * coroutines time the explosions, spawns, flag lowering and sliding of the camera limit. Squads
 * made by squadsToRun are gathered into squads through their OnSquadCreated events so
 * RunSoldiersAway can send them off. After the lesson, reinforcements keep arriving whenever team
 * line infantry falls below 20 soldiers.
 */
using NaughtyAttributes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Training_1_New : MonoBehaviour
{
    [Header("Цели на этой миссии")]
    [SerializeField]
    private ObjectivesSO objectives;
    /// <summary>
    /// Filled by OnSquadCreated and read by RunSoldiersAway; sized to squadsToRun.Length up front.
    /// </summary>
    private List<SquadScript> squads;

    [Header("Диалоги")]
    [SerializeField]
    private Dialog startDialog;

    [SerializeField]
    private Dialog startExplosion;

    [SerializeField]
    private Dialog explosionsEnd;

    [SerializeField]
    private Dialog startRush;

    [SerializeField]
    private Dialog spawnedNewSquads;


    [Space]
    [SerializeField]
    private Transform flagToRemove;

    [Header("Точки взрыва и отряды")]
    [SerializeField]
    private Transform[] explodePositions = Array.Empty<Transform>();

    [SerializeField]
    private CreateSquadInField[] squadsToRun = Array.Empty<CreateSquadInField>();

    [Space]
    [Header("Объекты канваса для тренировки")]
    [SerializeField]
    private GameObject topZone;

    [SerializeField]
    private GameObject tapOnSquadText;

    [SerializeField]
    private GameObject tapOnGroundText;

    [Space]
    [SerializeField]
    private GameObject bottomZone;


    /// <summary>
    /// Camera x that counts as finding the enemy base; 100 until StartTraining sets it, so
    /// CheckFindRuBase needs x above 100 before then.
    /// </summary>
    private float cameraTargetPosition = 100;
    private AllSquadsController allSquads;

    private DialogSystem dialog;

    private Objective objective;

    /// <summary>
    /// True between selecting a squad and ordering it to move; Update polls the target only then.
    /// </summary>
    private bool checkSquadTargetToMove = false;


    private SquadScript squad;
    /// <summary>
    /// The selected squad's target at selection, compared each frame to detect a move order.
    /// </summary>
    private Vector2 startTargetToMove;
    private Transform cameraTransform;
    /// <summary>
    /// Set once by CheckFindRuBase so StartExplosion runs a single time.
    /// </summary>
    private bool ruBaseFounded = false;

    private void Start()
    {
        topZone.SetActive(false);
        bottomZone.SetActive(false);
        tapOnSquadText.SetActive(false);
        tapOnGroundText.SetActive(false);


        // Each CreateSquadInField reports its squad through OnSquadCreated, which adds it here.
        squads = new List<SquadScript>(squadsToRun.Length);
        foreach (var i in squadsToRun)
        {
            i.OnSquadCreated.AddListener(OnSquadCreated);
        }

        cameraTransform = MoveCamera.instance.transform;

        //Запускаем коуртину
        StartCoroutine(StartTraining());

        // StartTraining yields first, so dialog is set before it is used.
        dialog = DialogSystem.instance;
    }

    private IEnumerator StartTraining()
    {
        yield return null;

        allSquads = AllSquadsController.instance;


        AviableSoldiers.instance.ShowMoneyAndWoodCount(false);


        // Assigned twice; the second read uses the instance after the same frame.
        allSquads = AllSquadsController.instance;

        //Изменяем верхнюю зону кликабельности
        if (CanvasManager.instance)
        {
            CanvasManager.instance.ResizeTopZone(topZone.GetComponent<RectTransform>(),
                                                 2.8f);

            CanvasManager.instance.ResizeBottomZone(bottomZone.GetComponent<RectTransform>(),
                                                 3.0f);
        }

        objective = Objective.instance;

        //Выключаем кнопку смены команды
        CanvasManager.instance.TeamButton.gameObject.SetActive(false);
      
        yield return CachedWaitTime.OneSecond;

        // Base counts as found 7 units before the camera's right limit: a limit of 60 gives 53.
        cameraTargetPosition = MoveCamera.instance.CameraEndMoveRight - 7;

        //Воспроизводим первый диалог
        dialog.StartDialog(startDialog);

        yield return CachedWaitTime.PointOneSeconds;

        // The 0.1 second wait puts the objective just after the dialog starts.
        objective.Set(objectives.Get("find_base"));
    }


    private void StartExplosion()
    {
        // Both coroutines share the 3 second delay, so squads start fleeing as the cannons start
        // firing.
        StartCoroutine(ExplodeAllTargets(3.0f));
        StartCoroutine(RunSoldiersAway(3.0f));
    }

    private IEnumerator ExplodeAllTargets(float initialWaitTime)
    {
        // Completes find_base as soon as the barrage sequence starts.
        objective.Complete();
        yield return CachedWaitTime.GetWaitTime(initialWaitTime / 2);

        dialog.StartDialog(startExplosion);

        yield return CachedWaitTime.GetWaitTime(initialWaitTime / 2);

        // One cached wait reused before every explosion, so n points take n times
        // TimeBetweenExplosion.
        var waitTime = CachedWaitTime.GetWaitTime(ExplosiveManager.instance.TimeBetweenExplosion);

        CreateBackCanons.instance.CanonShoot(true);

        foreach (var i in explodePositions)
        {
            yield return waitTime;
            ExplosiveManager.instance.ExplodeCanonHitExplosion(i.position, true, true, true, true, true);
        }

        yield return CachedWaitTime.HalfSecond;


        dialog.StartDialog(explosionsEnd);

        // Soldier control stays off until SmoothChangeCameraEndPosition finishes.
        MoveCamera.instance.CanControlSoldiers = false;

        StartCoroutine(SpawnSquads());
        // Slides the camera's right limit to 0 over 1.5 seconds while the new squad spawns.
        StartCoroutine(SmoothChangeCameraEndPosition(0, 1.5f));
    }

    private IEnumerator RunSoldiersAway(float initialWaitTime)
    {
        yield return CachedWaitTime.GetWaitTime(initialWaitTime);

        foreach (var i in squads)
        {
            // Staggers squads by a random 0.5 to 1.5 seconds each.
            yield return CachedWaitTime.GetRandomWaitTimeInRange(0.5f, 1.5f);

            // Null entries are skipped without breaking the loop.
            if (i == null)
                continue;

            var target = i.SquadTargetToMove;

            // Moves the target 23 units right on x: a target at (10, -3) becomes (33, -3).
            target.x += 23;
            i.SquadTargetToMove = target;

            i.CalculatePosOfSoldier(false);
        }
    }

    private IEnumerator SpawnSquads()
    {
        yield return CachedWaitTime.OneAndHalfSeconds;


        // A 25 soldier line infantry squad at (2, -5), 1.5 seconds after the barrage ends.
        allSquads.InstantiateSquad(InfantrySquadType.LineInfantry,
                                   true,
                                   25,
                                   true,
                                   true,
                                   true,
                                   new Vector2(2f, -5),
                                   false,
                                   false,
                                   false);


        StartCoroutine(RemoveFlag());
    }

    private IEnumerator SmoothChangeCameraEndPosition(float targetPos, float time)
    {
        float t = 0;
        var cameraMove = MoveCamera.instance;
        float startPos = cameraMove.CameraEndMoveRight;
        // t advances by deltaTime / time, so time 1.5 at 60 frames per second takes about 90
        // frames; a time of 0 makes t infinite and ends the loop after one frame.
        while (t < 1)
        {
            cameraMove.CameraEndMoveRight = Mathf.Lerp(startPos, targetPos, t);

            yield return null;
            t += Time.deltaTime / time;
        }

        cameraMove.CanControlSoldiers = true;
        // The select, move and deselect lesson starts only after the camera slide.
        allSquads.SelectedSquads.squadChanged += OnSquadActiveChanged;
        topZone.SetActive(true);
        tapOnSquadText.SetActive(true);
    }

    private void OnSquadActiveChanged(ISquadShootInfo squad)
    {
        if (squad != null)
        {
            // Stores the selection and its current target so CheckSquadTargetToMove can spot a
            // move order.
            this.squad = squad as SquadScript;
            startTargetToMove = this.squad.SquadTargetToMove;
            checkSquadTargetToMove = true;
            tapOnSquadText.SetActive(false);
            tapOnGroundText.SetActive(true);
        }
        else
        {
            // A null selection means the player deselected, which ends the lesson and starts the
            // attack phase.
            checkSquadTargetToMove = false;
            bottomZone.SetActive(false);
            allSquads.SelectedSquads.squadChanged -= OnSquadActiveChanged;

            // Opens the camera's right limit to 100 so the player can reach the enemy base.
            MoveCamera.instance.CameraEndMoveRight = 100f;
            objective.Set(objectives.Get("destroy_base"));
            StartCoroutine(SpawnAdditionalSquads(startRush));
            StartCoroutine(CheckSoldiersCountForNewSquads());
        }
    }

    private void Update()
    {
        if (checkSquadTargetToMove)
            CheckSquadTargetToMove();

        // Completes the objective each frame while the enemy base HP is below 2.
        if (SoldiersBase.team2 != null && SoldiersBase.team2.HP < 2f)
        {
            objective.Complete();

        }


        if (!ruBaseFounded)
            CheckFindRuBase();
    }

    private void CheckFindRuBase()
    {
        if (MoveCamera.instance.transform.position.x > cameraTargetPosition)
        {
            ruBaseFounded = true;
            StartExplosion();
        }
    }

    private void CheckSquadTargetToMove()
    {
        // Unity's Vector2 inequality ignores tiny differences, so only a real new target swaps the
        // top hint for the bottom zone.
        if (squad.SquadTargetToMove != startTargetToMove)
        {
            checkSquadTargetToMove = false;
            topZone.SetActive(false);
            bottomZone.SetActive(true);
        }

    }

    private IEnumerator SpawnAdditionalSquads(Dialog dialogOnSpawn)
    {
        // Each wave adds 25 soldiers at (-5, -5), then 15 at (0, -5) 1.5 seconds later, with the
        // dialog after the second.
        allSquads.InstantiateSquad(InfantrySquadType.LineInfantry,
                                   true,
                                   25,
                                   true,
                                   true,
                                   true,
                                   new Vector2(-5, -5),
                                   false,
                                   false,
                                   false);

        yield return CachedWaitTime.OneAndHalfSeconds;


        allSquads.InstantiateSquad(InfantrySquadType.LineInfantry,
                                   true,
                                   15,
                                   true,
                                   true,
                                   true,
                                   new Vector2(0, -5),
                                   false,
                                   false,
                                   false);

        dialog.StartDialog(dialogOnSpawn);
    }

    private IEnumerator CheckSoldiersCountForNewSquads()
    {
        // Fetched once; CurrentSoldiersCount is read from it on every check.
        var team1LineInfantry = allSquads.GetTeamInfantrySquadsOfType(true,
                                                                      InfantrySquadType.LineInfantry);

        while (!LevelSettings.instance.GameEnded)
        {
            yield return CachedWaitTime.OneSecond;

            // Checked each second: 19 soldiers starts a new wave, 20 does not.
            if (team1LineInfantry.CurrentSoldiersCount < 20)
            {
                StartCoroutine(SpawnAdditionalSquads(spawnedNewSquads));
            }
        }
    }

    private IEnumerator RemoveFlag()
    {
        float removeTime = 5;
        float t = 0;
        var startPosition = flagToRemove.localPosition;
        var endPosition = startPosition;
        // Only local y changes: a flag at y 3 sinks to 0.1 with x and z kept, then is hidden.
        endPosition.y = 0.1f;

        // The flag starts sinking 4 seconds after SpawnSquads' spawn and takes 5 seconds.
        yield return CachedWaitTime.GetWaitTime(4);
        while (t < 1)
        {
            flagToRemove.localPosition = Vector3.Lerp(startPosition, endPosition, t);
            yield return null;
            t += Time.deltaTime / removeTime;
        }

        flagToRemove.gameObject.SetActive(false);
    }

    private void OnSquadCreated(SquadScript newSquad)
    {
        // RunSoldiersAway reads this list after its 3 second wait.
        squads.Add(newSquad);
    }
}
