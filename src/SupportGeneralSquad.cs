/*
 * Runs an escort objective for the general's squad, which is reskinned when it is created. When
 * the officer comes within distanceToEnter on x of the target, the squad is sent to it. Each
 * member who arrives is removed and counted, and the officer's arrival completes the objective and
 * starts an ambush. After a wait, a squad the size of the counted soldiers appears with a new
 * objective. When the officer passes left of positionToReturn, the camera's right bound eases to 5
 * and team 2 is hit; a lost officer hits team 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SupportGeneralSquad : MonoBehaviour
{
    [SerializeField] private ObjectivesSO objectives;
    [Space]
    [SerializeField] private RuntimeAnimatorController generalController;
    [SerializeField] private SpriteAnimatorController soldierController;
    [Space]
    [SerializeField] private CreateSquadInField createGeneralsSquad;
    [SerializeField] private CreateSquadInField exitedGeneralsSquad;

    [Space]
    [SerializeField] private Vector2 squadTargetPosition;
    [SerializeField] private float distanceToEnter = 5f;

    [Space]
    [SerializeField] private float waitInsideBuilding = 25f;

    [Space]
    [SerializeField] private float positionToReturn = 15f;
    [Space]
    [SerializeField] private GameObject[] ambushSquads = new GameObject[0];

    [Space]
    [SerializeField] private Dialog generalDiedDialog;
    [SerializeField] private Dialog ambushStartedDialog;
    [SerializeField] private Dialog generalExitedBuildingDialog;

    private SquadScript generalsSquad;
    private RepeatingAction repeatingAction;
    private RepeatingAction squadAliveCheck;
    private bool generalDied;
    private bool generalEnteredBuilding;
    private int enteredSoldiers;

    private void Start()
    {
        squadAliveCheck = new RepeatingAction(2f, CheckGeneralAlive);
        repeatingAction = new RepeatingAction(1f, CheckSquadPosition);
        createGeneralsSquad.OnSquadCreated.AddListener(OnGeneralSquadCreated);
    }

    private void Update()
    {
        // The staged check can be cleared to null, while the alive check runs every 2 seconds the
        // whole time.
        repeatingAction?.Update(Time.deltaTime);
        squadAliveCheck.Update(Time.deltaTime);
    }

    private void CheckSquadPosition()
    {
        float generalPos = generalsSquad.officer.PositionX;
        if(Mathf.Abs(squadTargetPosition.x - generalPos) < distanceToEnter)
        {
            List<PvtSoldier> soldiers = generalsSquad.Soldiers;
            int squadCount = soldiers.Count;
            for (int i = 0; i < squadCount; i++)
            {
                soldiers[i].TargetToMove = squadTargetPosition;
            }
            if (generalsSquad.HasOfficer)
            {
                generalsSquad.officer.TargetToMove = squadTargetPosition;
            }
            // Replacing the action moves the script to its next stage, which checks for arrival
            // every 0.2 seconds.
            repeatingAction = new RepeatingAction(0.2f, CheckSoldiersReachedEnterTarget);
        }
    }

    private void CheckSoldiersReachedEnterTarget()
    {
        if(generalsSquad == null)
        {
            repeatingAction = null;
            return;
        }
        if (generalsSquad.HasOfficer)
        {
            generalsSquad.officer.TargetToMove = squadTargetPosition;
            // Arrival uses Vector2 equality, which holds only when the officer is within about
            // 0.00001 units of the target.
            if (!generalEnteredBuilding && generalsSquad.officer.Position == squadTargetPosition)
            {
                // The alive check is turned off because the officer is removed on entering, and
                // his absence would otherwise count as death.
                checkGeneralAlive = false;
                generalEnteredBuilding = true;
                generalsSquad.officer.Shooted(true);
                Objective.instance.Complete();
                StartCoroutine(SpawnAmbushSquads());
            }
        }
        List< PvtSoldier> soldiers = generalsSquad.Soldiers;
        // Iterating from the end keeps the remaining indices valid should an entry be removed
        // during the loop.
        for (int i = soldiers.Count - 1; i >= 0; i--)
        {
            PvtSoldier soldier = soldiers[i];
            if (soldier.IsAlive)
            {
                soldier.TargetToMove = squadTargetPosition;
                if (soldier.Position == squadTargetPosition)
                {
                    soldier.Shooted(true);
                    // Only regular soldiers are counted, so the officer is not part of the exited
                    // squad's size.
                    enteredSoldiers++;
                }
            }
        }
    }

    private void CheckGeneralGetBack()
    {
        if (generalsSquad == null || !generalsSquad.HasOfficer)
        {
            return;
        }
        // The return counts only once the officer's x drops below positionToReturn; the alive
        // check then stops, so later losses no longer end the game.
        if(generalsSquad.officer.PositionX < positionToReturn)
        {
            repeatingAction = null;
            checkGeneralAlive = false;
            StartCoroutine(SmoothChangeCameraEndPosition(5f, 1f));
        }
    }

    private bool checkGeneralAlive = true;
    private void CheckGeneralAlive()
    {
        if (!checkGeneralAlive)
        {
            return;
        }
        if (!generalDied && (generalsSquad == null || !generalsSquad.HasOfficer))
        {
            generalDied = true;
            DialogSystem.instance.StartDialog(generalDiedDialog);
            SoldiersBase.team1.Hited(1000f, false);
        }
    }

    private IEnumerator SpawnAmbushSquads()
    {
        // The ambush begins 2 seconds after the officer enters, and its squads activate half a
        // second apart.
        yield return CachedWaitTime.TwoSeconds;
        DialogSystem.instance.StartDialog(ambushStartedDialog);
        StartCoroutine(WaitForGeneralExitBuilding());

        for (int i = 0; i < ambushSquads.Length; i++)
        {
            ambushSquads[i].SetActive(true);
            yield return CachedWaitTime.HalfSecond;
        }
    }
    private IEnumerator WaitForGeneralExitBuilding()
    {
        yield return CachedWaitTime.PointOneSeconds;
        ElementHighlighter.GetOrCreateInstance.StartTimer(waitInsideBuilding);
        yield return CachedWaitTime.GetWaitTime(waitInsideBuilding);
        // The exited squad reuses the created handler, so generalsSquad switches to the new squad
        // and it gets the same skins.
        exitedGeneralsSquad.SquadSize = enteredSoldiers;
        exitedGeneralsSquad.OnSquadCreated.AddListener(OnGeneralSquadCreated);
        // The staged check is cleared before activation so no old stage runs against the new
        // squad.
        repeatingAction = null;
        exitedGeneralsSquad.gameObject.SetActive(true);
        yield return CachedWaitTime.OneSecond;
        DialogSystem.instance.StartDialog(generalExitedBuildingDialog);
        Objective.instance.Set(objectives.Get(1));
        repeatingAction = new RepeatingAction(1f, CheckGeneralGetBack);
        // The death check resumes once the general is outside again.
        checkGeneralAlive = true;
    }

    private void OnGeneralSquadCreated(SquadScript squad)
    {
        // The squad is initialised before its officer and soldiers are read.
        squad.DefaultInitialize();
        generalsSquad = squad;
        squad.officer.GetComponent<Animator>().runtimeAnimatorController = generalController;
        List<PvtSoldier> soldiers = squad.Soldiers;
        int squadCount = soldiers.Count;
        for (int i = 0; i < squadCount; i++)
        {
            soldiers[i].GetComponent<SpriteAnimator>().Controller = soldierController;
        }
    }

    private IEnumerator SmoothChangeCameraEndPosition(float targetPos, float time)
    {
        float t = 0f;
        MoveCamera cameraMove = MoveCamera.instance;
        float startPos = cameraMove.CameraEndMoveRight;

        while (t < 1f)
        {
            cameraMove.CameraEndMoveRight = Mathf.Lerp(startPos, targetPos, t);
            yield return null;

            t += Time.deltaTime / time;
        }
        yield return CachedWaitTime.TwoSeconds;
        SoldiersBase.team2.Hited(1000f, false);
    }
}
