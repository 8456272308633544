/*
 * Holds one sign object and its renderer: the constructor sets the sprite and hides it, after
 * which callers move it under a new parent, show or hide it, and set its draw order.
 */
using UnityEngine;

/// <summary>
/// Pooled mark under the feet of the soldiers of a selected squad.
/// </summary>
public class SquadIsActiveSign
{
    private readonly GameObject gameObject;
    private readonly Transform transform;
    private readonly SpriteRenderer spriteRenderer;

    public SquadIsActiveSign(GameObject gameObject, Sprite sprite)
    {
        this.gameObject = gameObject;
        transform = gameObject.transform;
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        gameObject.SetActive(false);
    }

    public void ChangeParentAndPosition(Transform parent)
    {
        // SetParent keeps the world position by default, so the local position is zeroed next to
        // put the sign on the parent's origin.
        transform.SetParent(parent);
        transform.localPosition = Vector3.zero;
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    public void SetSortingOrder(int order)
    {
        spriteRenderer.sortingOrder = order;
    }
}
