/*
 * Scripts a timed base-defence training level. StartTraining hides parts of the player's base and
 * the enemy base, and disables the team 2 AI and its defence and engineer behaviour. After the
 * start dialog, a timer runs for russianInvasionTime, and then one CreateRussians coroutine drives
 * the rest of the level. That coroutine covers three infantry squads, a sniper squad, a period of
 * full AI activity, and a final squad. It ends with heavy damage to the enemy base.
 */
using AI;
using System.Collections;
using UnityEngine;

public class Training_5 : MonoBehaviour
{
    [Header("Задания на уровень")]
    [SerializeField] ObjectivesSO missions;
    [Header("Диалог при старте игры")]
    [SerializeField] Dialog startDialog;
    [Header("Русские атакуют")]
    [SerializeField] Dialog russianInvasionStart;
    [Header("Диалог после первой атаки")]
    [SerializeField] Dialog firstInvasionEnd;
    [Header("Начало второй атаки")]
    [SerializeField] Dialog secondInvasionStart;
    [Header("Наступление закончено")]
    [SerializeField] Dialog invasionEnd;
    [Space, SerializeField] float russianInvasionTime = 60;
    [SerializeField] float secondInvasionTime = 30;
    [SerializeField] float lastInvasionDuration = 90;
    [SerializeField] float onLastDialogWaitTime = 10;
    [Header("Отряд, который появляется после окончания игры")]
    [SerializeField] GameObject lastSquad;

    private AllSquadsController allSquads;
    private DialogSystem dialog;

    private void Start()
    {
        dialog = DialogSystem.instance;
        StartCoroutine(StartTraining());
    }
    IEnumerator StartTraining()
    {
        yield return null;

        SoldiersBase.team1.BaseDestoy.HideObjects(BaseDestroying.DestroyablePart.TentFront, BaseDestroying.DestroyablePart.TentSide);
        SoldiersBase.team2.gameObject.SetActive(false);
        // Only the first team's cannon hills are turned on here. The second team's hills are
        // turned on when CreateRussians begins.
        CreateBackCanons.instance.SetCanonTeamsHillsActive(true, false);

        if (AiManager.team2)
        {
            AiManager.team2.AIEnabled = false;
            AiManager.team2.CanDefendBase = false;
            AiManager.team2.CanCreateEngineers = false;
        }

        if (AllSquadsController.instance)
            allSquads = AllSquadsController.instance;

        CanvasManager.instance.TeamButton.gameObject.SetActive(false);

        yield return new WaitForSeconds(1);

        dialog.StartDialog(startDialog);
        dialog.OnDialogEnd.AddListener(OnStartDialogEnd);

        Objective.instance.Set(missions.Get("prepare_defend_base"));
    }
    private void OnStartDialogEnd()
    {
        dialog.OnDialogEnd.RemoveListener(OnStartDialogEnd);

        StartCoroutine(WaitForRussianInvasion());
    }
    /// <summary>
    /// The on-screen timer and the wait use the same duration, so the invasion dialog appears as
    /// the displayed timer runs out.
    /// </summary>
    IEnumerator WaitForRussianInvasion()
    {
        ElementHighlighter.GetOrCreateInstance.StartTimer(russianInvasionTime);

        yield return CachedWaitTime.GetWaitTime(russianInvasionTime);

        dialog.StartDialog(russianInvasionStart);
        StartCoroutine(CreateRussians());
    }
    IEnumerator CreateRussians()
    {
        var russianSquads = 3;

        CreateBackCanons.instance.SetCanonTeamsHillsActive(true, true);

        yield return null;

        Objective.instance.Set(missions.Get("defend_base"));

        if (AiManager.team2)
        {
            AiManager.team2.InstantiatePvtSquad(25, true, RandBool, RandBool);

            // With pre-decrement, the count goes 3 to 2 and 1, and the loop stops at 0. That gives
            // two more squads after the first, three in total, with 20 to 30 s between them.
            while (--russianSquads > 0)
            {
                yield return CachedWaitTime.GetRandomWaitTimeInRange(20f, 30f);
                AiManager.team2.InstantiatePvtSquad(Random.Range(10, 26), true, RandBool, RandBool);
            }
        }

        // This 30 s pause and the dialog after it happen even when there is no team 2 AI. In that
        // case no squads were spawned.
        yield return CachedWaitTime.GetWaitTime(30);
        dialog.StartDialog(firstInvasionEnd);

        yield return CachedWaitTime.GetWaitTime(secondInvasionTime);
        dialog.StartDialog(secondInvasionStart);
        yield return CachedWaitTime.OneSecond;

        if (AiManager.team2)
        {
            AiManager.team2.InstantiateSniperSquad(18, true, true);
            
            yield return new WaitForSeconds(10);
            // The AI is switched on only for lastInvasionDuration (90 s by default). A 40 s wait
            // after it lets the remaining fighting settle before the end dialog.
            AiManager.team2.AIEnabled = true;
            yield return new WaitForSeconds(lastInvasionDuration); // конец наступления
            AiManager.team2.AIEnabled = false;

            yield return new WaitForSeconds(40);
        }

        dialog.StartDialog(invasionEnd);
        yield return new WaitForSeconds(0.1f);

        lastSquad.SetActive(true);
        Objective.instance.Complete();

        yield return new WaitForSeconds(onLastDialogWaitTime);

        // The level ends by dealing 1000 damage to the enemy base, onLastDialogWaitTime seconds
        // after the final squad appears.
        SoldiersBase.team2.Hited(1000, false);
    }

    bool RandBool => Random.Range(0, 2) == 1;
}
