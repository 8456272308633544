/*
 * Checks every frame whether the first cannon squad of team 1 has moved left past targetPosition.
 * When it has, it completes the objective and eases the camera's right move limit to 0 over 1.5 s.
 * Then it gives the player soldier control, and two seconds later it deals 1000 damage to the team
 * 2 base. Separately, the first frame with any cannon squad fires squadReachedCanon and the
 * optional dialog once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class GetCanonFromLevelEnd : MonoBehaviour
{
    [SerializeField]
    private float targetPosition = 20f;

    [SerializeField]
    private UnityEvent squadReachedCanon = new UnityEvent();

    [Space]
    [SerializeField]
    private Dialog squadReachedCanonDialog;

    private CanonSquadsInfo canonSquads;
    private bool canonReachedRoutineStarted = false;
    private bool squadReachedCanonEventInvoked = false;

    private void Start()
    {
        canonSquads = AllSquadsController.instance.team1Canons;
    }

    private void Update()
    {
        if (canonSquads.Count > 0)
        {
            // The flag makes the cannon check start the camera coroutine only once, even though it
            // is tested every frame.
            if (canonSquads[0].GetCanonPosition().x < targetPosition && !canonReachedRoutineStarted)
            {
                canonReachedRoutineStarted = true;
                Objective.instance.Complete();
                StartCoroutine(SmoothChangeCameraEndPosition(0f, 1.5f));
            }

            // Not nested in the position check. It fires once, on the first frame any squad
            // exists, whatever the cannon's position.
            if (!squadReachedCanonEventInvoked)
            {
                squadReachedCanonEventInvoked = true;
                squadReachedCanon.Invoke();

                if (squadReachedCanonDialog != null)
                    DialogSystem.instance.StartDialog(squadReachedCanonDialog);
            }
        }
    }

    private IEnumerator SmoothChangeCameraEndPosition(float targetPos, float time)
    {
        float t = 0f;
        MoveCamera cameraMove = MoveCamera.instance;

        var startPos = cameraMove.CameraEndMoveRight;

        while (t < 1f)
        {
            cameraMove.CameraEndMoveRight = Mathf.Lerp(startPos, targetPos, t);
            yield return null;
            // t advances after each frame, so the first frame writes the start value. With time
            // 1.5 at 60 fps, the loop runs about 90 frames.
            t += Time.deltaTime / time;
        }

        cameraMove.CanControlSoldiers = true;

        canonReachedRoutineStarted = true;

        yield return CachedWaitTime.TwoSeconds;
        SoldiersBase.team2.Hited(1000f, true);
    }


}
