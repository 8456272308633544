using UnityEngine;

/// <summary>
/// Something the player's engineer walks to and works on: a ghost to build, wood to cut or pick up,
/// a trap to disarm.
/// </summary>
public interface IEngineerTarget
{
    Vector2 Position { get; }
    ClickTrigger ClickZone { get; }
    bool Finished { get; }

    void Finish();
}
