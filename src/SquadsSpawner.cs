/*
 * Spawns random infantry squads for one team at random intervals while the level has not ended.
 * Team 1 spawns around x = 0 and the other team around the camera end position, each within 5
 * units on x and between -6 and 2 on y.
 */
using System.Collections;
using UnityEngine;

public class SquadsSpawner : MonoBehaviour
{
    [SerializeField] private bool team1Spawner = true;
    [Space]
    [Range(6f,60f)] [SerializeField] private float waitTime = 15f;
    [Range(0f, 10f)] [SerializeField] private float waitRange = 3f;
    [Space]
    [Range(3,25)] [SerializeField] private int squadMinSize = 6;

    private Vector2 basePosition;

    private void Start()
    {
        // Halving turns the range into a plus-or-minus half-width: a wait of 15 with a range of 3
        // gives delays from 13.5 to 16.5 seconds.
        waitRange /= 2f;
        if(team1Spawner)
        {
            basePosition = new Vector2(0f, 0f);
        }
        else
        {
            basePosition = new Vector2(LevelSettings.instance.CameraEndPose, 0f);
        }

        StartCoroutine(SpawnSquads());
    }

    private IEnumerator SpawnSquads()
    {
        // The end-of-game condition is tested before each wait, so the spawn that follows a wait
        // runs without testing it again.
        while(!LevelSettings.instance.GameEnded)
        {
            yield return new WaitForSeconds(waitTime + Random.Range(-waitRange, waitRange));

            // The integer Random.Range excludes its upper bound, so the type is 0 to 3 and the
            // size runs from squadMinSize to 25.
            InfantrySquadType type = (InfantrySquadType)Random.Range(0, 4);
            int squadSize = Random.Range(squadMinSize, 26);
            // Snipers are never placed in quarters; every other type is placed in quarters half
            // the time.
            bool createInQuarter = type != InfantrySquadType.Snipers && CachedMath.RandomBool;

            Vector2 pos = new Vector2(basePosition.x + Random.Range(-5f, 5f), Random.Range(-6f, 2f));

            AllSquadsController.instance.InstantiateSquad(type, team1Spawner, squadSize, CachedMath.RandomBool, createInQuarter, CachedMath.RandomBool, pos,false,false,false);
        }
    }
}
