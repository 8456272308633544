/*
 * Runs a timed defence scenario through two coroutines that Start launches together. The main one
 * hides the civilian flag pole and pauses team two's AI. After a delay it re-enables the AI,
 * spawns a line-infantry squad and waits out the survival time. The second one switches on the
 * left-side squad spawners one by one at randomized intervals, and each squad they create gets a
 * random target between two bound transforms. When survival time ends, left spawning stops; if the
 * game has not ended, an end dialog plays and team two's base then takes a 10000-point hit.
 */
using System.Collections;
using UnityEngine;

public class DefenceInCenterOfLevel : MonoBehaviour
{
    [Header("Инициализация")]
    [SerializeField] Transform civilsFlagPole;
    [SerializeField] SurroundedFlag surroundedFlag;

    [Space]
    [Range(20f, 60f)]
    [SerializeField] float timeBeforeInvasionStart = 20f;

    [SerializeField] Dialog invasionEnd;
    [SerializeField] Dialog invasionStart;
    [Range(80f, 300f)]
    [SerializeField] float totalTimeToSurvive = 120f;
    [Space]

    [Range(30f, 60f)]
    [SerializeField] float timeBeforeLeftInvasionStart = 40f;
    [SerializeField] Dialog leftInvasionStart;
    [Range(2f, 30f)]
    [SerializeField] float avarageTimeBetweenNewSquads = 20f;
    [SerializeField] CreateSquadInField[] leftSideSquads = new CreateSquadInField[0];
    [Space]
    [SerializeField] Transform positionBound1;
    [SerializeField] Transform positionBound2;

    float minPositionX, maxPositionX;

    Coroutine leftInvasion;

    CreateSquadInField currentNewSquad;

    private void Awake()
    {
        // Spawners start inactive, so none creates a squad before LeftInvasion switches it on.
        for (int i = 0; i < leftSideSquads.Length; i++)
        {
            leftSideSquads[i].gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        StartCoroutine(MainInvasion());
        leftInvasion = StartCoroutine(LeftInvasion());
        // Sorts the two bound x-values so Random.Range gets min before max; bounds at x = 8 and x
        // = -3 give min -3 and max 8.
        if (positionBound1.position.x > positionBound2.position.x)
        {
            minPositionX = positionBound2.position.x;
            maxPositionX = positionBound1.position.x;
        }
        else
        {
            minPositionX = positionBound1.position.x;
            maxPositionX = positionBound2.position.x;
        }

    }

    IEnumerator MainInvasion()
    {
        // Defers the flag pole and AI changes to the next frame, after the scene's Start calls
        // have run.
        yield return null;
        civilsFlagPole.gameObject.SetActive(false);
        // The AI changes and the initial squad spawn are skipped entirely if team two has no AI
        // manager.
        if (AI.AiManager.team2)
        {
            AI.AiManager.team2.AIEnabled = false;
        }

        yield return new WaitForSeconds(timeBeforeInvasionStart);
        if (invasionStart)
        {
            DialogSystem.instance.StartDialog(invasionStart);
        }

        if (AI.AiManager.team2)
        {
            AI.AiManager.team2.AIEnabled = true;
            AllSquadsController.instance.AiInstantiateSquad(InfantrySquadType.LineInfantry, 10, false, false, false, false, 80f);
        }
        yield return new WaitForSeconds(totalTimeToSurvive);
        //Окончание
        if (leftInvasion != null)
        {
            // Stops activating further left-side spawners; spawners already switched on are not
            // deactivated here.
            StopCoroutine(leftInvasion);
        }
        surroundedFlag.HideFlag();
        // The end dialog and the final hit on team two's base happen only if the game has not
        // already ended during the survival time.
        if (!LevelSettings.instance.GameEnded)
        {
            if (invasionEnd)
            {
                DialogSystem.instance.StartDialog(invasionEnd);
            }

            yield return new WaitForSeconds(5f);
            SoldiersBase.team2.Hited(10000);
        }
    }

    IEnumerator LeftInvasion()
    {
        yield return new WaitForSeconds(timeBeforeLeftInvasionStart);
        if (leftInvasionStart)
        {
            DialogSystem.instance.StartDialog(leftInvasionStart);
        }

        for (int i = 0; i < leftSideSquads.Length; i++)
        {
            currentNewSquad = leftSideSquads[i];
            currentNewSquad.gameObject.SetActive(true);
            currentNewSquad.OnSquadCreated.AddListener(OnLeftSideSquadCreated);
            // The gap is uniform within one second either side of the average; with 20 it falls
            // between 19 and 21 seconds.
            yield return new WaitForSeconds(Random.Range(avarageTimeBetweenNewSquads - 1, avarageTimeBetweenNewSquads + 1));
        }

    }
    private void OnLeftSideSquadCreated(SquadScript squad)
    {
        // Unsubscribes from currentNewSquad, which always holds the spawner activated most
        // recently by LeftInvasion.
        currentNewSquad.OnSquadCreated.RemoveListener(OnLeftSideSquadCreated);
        StartCoroutine(InitilaizeNewLeftSquad(squad));
    }
    IEnumerator InitilaizeNewLeftSquad(SquadScript suqad)
    {
        yield return null;
        yield return null;
        yield return null;
        suqad.SquadTargetToMove = GetPositionBetweemBounds();
        suqad.CalculatePosOfSoldier(false);
    }
    private Vector2 GetPositionBetweemBounds()
    {
        // x lies between the sorted bounds and y between -5 and 2; bounds -3 and 8 can give a
        // point such as (4.1, -1.7).
        return new Vector2(Random.Range(minPositionX, maxPositionX), Random.Range(-5f, 2));
    }
}
