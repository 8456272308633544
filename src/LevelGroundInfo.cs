/*
 * Scene-wide lookup of the ground type at a point. One instance becomes the static Instance
 * through Initialize, GroundInfo zones register themselves, and GetTypeAtPoint returns the type of
 * the highest-priority zone that contains the point, or the default type.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelGroundInfo : MonoBehaviour
{
    private static LevelGroundInfo instance;
    private GroundType defaultGroundType;

    public static LevelGroundInfo Instance => instance;

    public void Initialize(GroundType defaultGroundType)
    {
        // First caller wins; later ones log an error.
        if (instance == null)
        {
            this.defaultGroundType = defaultGroundType;
            instance = this;
        }
        else
        {
            Debug.LogError("Level Already Contains LevelGroundInfo! Deleted New One", gameObject);
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
        }
    }

    private List<GroundInfo> grounds = new List<GroundInfo>(32);

    public GroundType DefaultGroundType => defaultGroundType;

    public GroundType GetTypeAtPoint(Vector2 point)
    {
        // Points to the left of the first zone's left edge skip the loop.
        if (grounds.Count == 0 || point.x < grounds[0].MinX)
        {
            return defaultGroundType;
        }

        GroundType groundType = defaultGroundType;
        // Starting at int.MinValue lets any zone priority win the first comparison.
        int maxPriority = int.MinValue;

        for (int i = 0, max = grounds.Count; i < max; i++)
        {
            GroundInfo zone = grounds[i];
            // Once a zone starts right of the point, the break assumes every later zone does too,
            // so the list must stay ordered by MinX.
            if (zone.MinX > point.x)
            {
                break;
            }
            else
            {

                int priority = zone.Priority;

                // The strict greater-than keeps the earlier zone when two containing zones have
                // equal priority.
                if (zone.PointInZoneIgnoreMinX(point) && priority > maxPriority)
                {
                    maxPriority = priority;
                    groundType = zone.GroundType;
                }
            }
        }

        return groundType;
    }

    public void AddNewGroundInfo(GroundInfo groundInfo)
    {
        // The list relies on GroundInfo.CompareTo, which orders zones by MinX.
        grounds.AddSorted(groundInfo);
    }
}
