/*
 * Kills soldiers at random until the level reports that it is complete. After each random wait
 * within randomDelayToShoot, it rolls Random.Range(0, 100). A roll below chanceToKillSomeOne kills
 * one random soldier from a random squad. With the default 20, rolls 0 to 19 pass, so the chance
 * is 20%.
 */
using NaughtyAttributes;
using UnityEngine;

public class RandomSoldierDeaths : MonoBehaviour
{
    [Space]
    [SerializeField]
    private SquadLined[] squads;

    [MinMaxSlider(1, 50f)]
    [SerializeField]
    private Vector2 randomDelayToShoot = new Vector2(5f, 20f);

    [Range(0, 100)]
    [SerializeField]
    private int chanceToKillSomeOne = 20;

    [SerializeField]
    private OfficerDefenceLevel level;

    private void Start()
    {
        StartCoroutine(RandomKills());
    }

    private global::System.Collections.IEnumerator RandomKills()
    {
        while (!level.LevelCompleted)
        {
            // The wait comes before the roll, so the first kill can come only after one random
            // delay.
            yield return CachedWaitTime.GetRandomWaitTimeInRange(randomDelayToShoot);

            if (Random.Range(0, 100) < chanceToKillSomeOne)
            {
                // The squads array must hold at least one squad, or the random index has no valid
                // range.
                squads[Random.Range(0, squads.Length)].KillRandomSoldier();
            }
        }
    }

}
