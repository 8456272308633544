/*
 * Forwards a click to a serialized UnityEvent only when the click state matches the configured
 * one, which is EndSingle by default.
 */
using UnityEngine;
using UnityEngine.Events;

public class ClickZone : MonoBehaviour, IClickable
{
    [SerializeField] private ClickState activatesOnClick = ClickState.EndSingle;
    [Space]
    [SerializeField] private UnityEvent clicked = new UnityEvent();

    public int ClickPriority => 0;
    public Vector2 Position => transform.position;

    public void OnClick(ClickState clickState)
    {
        if (clickState == activatesOnClick)
        {
            clicked?.Invoke();
        }
    }
}
