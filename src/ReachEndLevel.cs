/*
 * Decides a battle by polling the squads. Team 2's base is destroyed once team 2 has no squads and
 * a team 1 infantry squad has passed unitsToReach on x. When losing is allowed, team 1's base is
 * destroyed once team 1 has no squads. Before polling, it shows or hides each base, sets the
 * objective and can switch off team 2's AI.
 */
using AI;
using System.Collections;
using UnityEngine;

public class ReachEndLevel : MonoBehaviour
{
    [SerializeField] private bool showTeam1Base = true;
    [SerializeField] private bool showTeam2Base;

    [Space]
    [SerializeField] private float unitsToReach = 85;
    [Space]
    [SerializeField] private ObjectivesSO reachObjective;
    [SerializeField] private bool canLoseIfLostAllSquads = true;

    [SerializeField] private bool disableAiOnStart;

    [Space]
    [SerializeField] private Dialog team1SquadsDestroyedDialog;
    [SerializeField] private Dialog team2SquadsDestroyedDialog;

    private AllSquadsController allSquads;

    private void Start()
    {
        StartCoroutine(CheckSquadPositions());
    }

    private IEnumerator CheckSquadPositions()
    {
        yield return null;

        SoldiersBase.team1.gameObject.SetActive(showTeam1Base);
        SoldiersBase.team2.gameObject.SetActive(showTeam2Base);

        // Squads are read one second after the bases are set, and the checks then run every two
        // seconds.
        yield return new WaitForSeconds(1f);

        allSquads = AllSquadsController.instance;

        if (reachObjective != null)
        {
            Objective.instance.Set(reachObjective.Get(0));
        }

        if (disableAiOnStart && AiManager.team2 != null)
        {
            AiManager.team2.AIEnabled = false;
        }
        
        while (true)
        {
            yield return new WaitForSeconds(2f);

            if (allSquads.HasTeam2Squads == false)
            {
                if (team2SquadsDestroyedDialog != null)
                {
                    DialogSystem.instance.StartDialog(team2SquadsDestroyedDialog);
                    // Clearing the field makes the dialog play only once, although this branch is
                    // reached on every later poll.
                    team2SquadsDestroyedDialog = null;
                }

                if (SquadReachedLevelEnd(allSquads.GetTeamInfantrySquads(true)))
                {
                    // 1000 damage is the winning blow; the loop ends here, so no loss check runs
                    // afterwards.
                    SoldiersBase.team2.Hited(1000);
                    break;
                }
            }

            if (canLoseIfLostAllSquads)
            {
                if (allSquads.HasTeam1Squads == false)
                {
                    yield return new WaitForSeconds(3f);

                    if (team1SquadsDestroyedDialog != null)
                    {
                        DialogSystem.instance.StartDialog(team1SquadsDestroyedDialog);
                        team1SquadsDestroyedDialog = null;
                    }

                    yield return new WaitForSeconds(1f);
                    SoldiersBase.team1.Hited(1000);
                }
            }
        }
    }

    /// <summary>
    /// Returns true as soon as any element of any squad has its centre at or past unitsToReach (85
    /// by default); an empty array gives false.
    /// </summary>
    private bool SquadReachedLevelEnd(SoldiersSquadInfo[] allSquads)
    {
        for (int i = 0; i < allSquads.Length; i++)
        {
            var squad = allSquads[i];

            for (int j = squad.Count - 1; j >= 0; j--)
            {
                if (squad[j].ActualCenterOfSquadX() >= unitsToReach)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
