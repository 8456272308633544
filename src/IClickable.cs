using UnityEngine;

/// <summary>
/// Something a tap can reach. Among all targets under a tap the highest ClickPriority wins and ties
/// go to the nearest Position; a negative winner makes the tap do nothing.
/// </summary>
public interface IClickable
{
    int ClickPriority { get; }
    Vector2 Position { get; }
    void OnClick(ClickState clickState);
}
