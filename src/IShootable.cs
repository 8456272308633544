using UnityEngine;

/// <summary>
/// A prop or figure the player's rifle can hit (lamps, windows, scripted riflemen).
/// </summary>
public interface IShootable
{
    void Shooted(Vector3 globalShootPosition);
}
