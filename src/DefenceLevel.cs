/*
 * Runs a timed defence scenario as one coroutine started in Start. It limits the camera's right
 * edge, switches off the second team's AI and base, and sets the first objective. After a wait it
 * announces the invasion and re-enables the AI a second later. After the invasion duration it
 * stops the AI, completes the objective and fires the end event. If winOnInvasionEnd is set, the
 * enemy base is then hit for 1000.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class DefenceLevel : MonoBehaviour
{
    [SerializeField] private ObjectivesSO objective;

    [Space]
    [SerializeField] private Dialog invasionStartDialog;
    [SerializeField] private Dialog invasionEndDialog;

    [Space]
    [Range(0, 30)]
    [SerializeField] private float minusCameraMaxPosition = 20f;

    [Space]
    [Range(0.1f, 60)]
    [SerializeField] private float timeBeforeInvasion = 20f;
    [Range(1f, 600f)]
    [SerializeField] private float invasionDuration = 180f;

    [Range(0.1f, 10f)]
    [SerializeField] private float lastDialogWaitTime = 5f;

    [SerializeField] private UnityEvent onInvasionStart = new UnityEvent();
    [SerializeField] private UnityEvent invasionEnd = new UnityEvent();

    [SerializeField] private bool winOnInvasionEnd = true;

    public UnityEvent OnInvasionStart => onInvasionStart;

    private void Start()
    {
        StartCoroutine(StartInvasion());
    }

    private IEnumerator StartInvasion()
    {
        // Waiting one frame defers the setup below until after the first frame has run.
        yield return null;

        MoveCamera.instance.CameraEndMoveRight = LevelSettings.instance.CameraEndPose -  minusCameraMaxPosition;

        if (AI.AiManager.team2 != null)
        {
            AI.AiManager.team2.AIEnabled = false;
        }
        // The base object is hidden without a null check, unlike the AI manager, so
        // SoldiersBase.team2 must exist here.
        SoldiersBase.team2.gameObject.SetActive(false);

        if (objective != null)
        {
            Objective.instance.Set(objective.Get(0));
        }

        yield return new WaitForSeconds(timeBeforeInvasion);

        onInvasionStart?.Invoke();
        if (invasionStartDialog != null) DialogSystem.instance.StartDialog(invasionStartDialog);

        yield return CachedWaitTime.OneSecond;
        if (AI.AiManager.team2 != null)
        {
            AI.AiManager.team2.AIEnabled = true;
        }

        yield return new WaitForSeconds(invasionDuration);
        if (AI.AiManager.team2 != null)
        {
            AI.AiManager.team2.AIEnabled = false;
        }
        if (invasionEndDialog != null) DialogSystem.instance.StartDialog(invasionEndDialog);
        if (objective != null)
        {
            Objective.instance.Complete();
        }
        invasionEnd?.Invoke();
        yield return new WaitForSeconds(lastDialogWaitTime);
        if (winOnInvasionEnd) SoldiersBase.team2.Hited(1000f, false);
    }
}
