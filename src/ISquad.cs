using UnityEngine;

/// <summary>
/// A selectable squad (infantry, canon or civilians) as SelectedSquads drives it.
/// </summary>
public interface ISquad
{
    SquadActiveState IsActive { get; set; }
    Vector2 Position { get; }
    SquadInfo SquadInfo { get; }
    void MoveTo(Vector2 position);
    void SetSelected(bool value);
}
