/*
 * Registers each spawn point into a static per-side list on Start and returns the enabled
 * positions for one side.
 */
using System.Collections.Generic;
using UnityEngine;

public class CivilsSpawnPoint : MonoBehaviour
{
    /// <summary>
    /// Static: entries persist across all instances and are not removed here, so queries skip null
    /// ones.
    /// </summary>
    private static List<CivilsSpawnPoint> team1Points = new List<CivilsSpawnPoint>();
    private static List<CivilsSpawnPoint> team2Points = new List<CivilsSpawnPoint>();

    public Vector3 position;

    void Start()
    {
        position = transform.position;
        // Points left of half of CameraEndPose go to team 1; with CameraEndPose 100, x = 49 goes
        // to team 1 and x = 50 to team 2.
        if (position.x < LevelSettings.instance.CameraEndPose / 2f)
        {
            team1Points.Add(this);
        }
        else
        {
            team2Points.Add(this);
        }
    }

    public static List<Vector3> GetCivilsSpawnPoints(bool inTeam1)
    {
        List<Vector3> points = new List<Vector3>();
        if (inTeam1)
        {
            for (int i = 0; i < team1Points.Count; i++)
            {
                // Disabled components are skipped; the position returned is the one cached at
                // Start.
                if (team1Points[i] != null && team1Points[i].enabled)
                {
                    points.Add(team1Points[i].position);
                }
            }
        }
        else
        {
            for (int i = 0; i < team2Points.Count; i++)
            {
                if (team2Points[i] != null && team2Points[i].enabled)
                {
                    points.Add(team2Points[i].position);
                }
            }
        }
        return points;
    }
}
