/*
 * Forwards every click to the IClickable found on its parent at Start, so this object acts as a
 * click area for the parent.
 */
using UnityEngine;

public class ShowMessage : MonoBehaviour, IClickable
{
    IClickable clicked;

    public int ClickPriority { get; } = 0;
    public Vector2 Position => transform.position;

    private void Start()
    {
        clicked = transform.parent.GetComponent<IClickable>();
    }

    void IClickable.OnClick(ClickState clickState)
    {
        clicked.OnClick(clickState);
    }
}
