/*
 * Forwards every click, whatever its state, to the parent's MapTent to open the map.
 */
using MainMenu;
using UnityEngine;

internal class OpenMap : MonoBehaviour, IClickable
{
    public int ClickPriority { get; } = 0;
    public Vector2 Position => transform.position;

    void IClickable.OnClick(ClickState clickState)
    {
        transform.parent.GetComponent<MapTent>().OpenMap();
    }
}
