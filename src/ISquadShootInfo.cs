using UnityEngine;

/// <summary>
/// What listeners of a squad change need to show its range of fire.
/// </summary>
public interface ISquadShootInfo
{
    float ShootRange { get; }
    Transform ShootRangeTransform { get; }
    Vector2 Position { get; }
    float PositionX { get; }
}
