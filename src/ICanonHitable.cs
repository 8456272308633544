using UnityEngine;

/// <summary>
/// Scenery a cannon shell marks where it lands. Of all targets under one hit, the one with the
/// highest Priority gets firstPriority true.
/// </summary>
public interface ICanonHitable
{
    int Priority { get; }
    void Hited(Vector2 worldPosition, bool firstPriority);
}
