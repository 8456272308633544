/*
 * Describes one axis-aligned ground zone with a type and a priority. In Start it turns its offset
 * and size into min and max corners and registers with LevelGroundInfo, so
 * LevelGroundInfo.Initialize must have run before that.
 */
using System;
using UnityEngine;

public class GroundInfo : MonoBehaviour, IComparable<GroundInfo>
{
    [SerializeField] private GroundType groundType;
    [SerializeField] private int priority;
    [Space, SerializeField] private Vector2 size;
    [SerializeField] private Vector2 offset;

    private Vector2 min;
    private Vector2 max;

    public GroundType GroundType { get { return groundType; } }
    public int Priority { get { return priority; } }
    public float MinX { get { return min.x; } }
    public float MaxX { get { return max.x; } }
    public float MinY { get { return min.y; } }
    public float MaxY { get { return max.y; } }

    private void Start()
    {
        var position = (Vector2)transform.position + offset;
        min = position;
        min.x -= size.x / 2f;
        min.y -= size.y / 2f;
        // Example: position (10,0), zero offset and size (4,2) give min (8,-1) and max (12,1).
        max = min + size;
        LevelGroundInfo.Instance.AddNewGroundInfo(this);
    }

    public int CompareTo(GroundInfo other)
    {
        // Orders zones by their left edge.
        return min.x.CompareTo(other.MinX);
    }

    /// <summary>
    /// The left-edge check is left to the caller, which only tests zones whose MinX is not past the
    /// point. The edges themselves are outside the zone.
    /// </summary>
    public bool PointInZoneIgnoreMinX(Vector2 point)
    {
        return point.x < max.x && point.y > min.y && point.y < max.y;
    }
}
