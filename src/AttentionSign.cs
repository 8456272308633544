/*
 * Wraps one pooled sprite object rather than being a component, so the pool owns the object and
 * calls these methods directly. The constructor sets the sprite and hides the object. Each reuse
 * goes through ChangeParentAndPosition, which moves the sign above its new owner and clears the
 * tint, and SetSpriteMorale then tints it or not.
 */
using UnityEngine;

/// <summary>
/// Pooled "!" over a group; a morale sign (a scared group) is tinted.
/// </summary>
public class AttentionSign
{
    /// <summary>
    /// Local offset, so the sign rides 1.8 units above whatever parent it is given.
    /// </summary>
    private static readonly Vector3 offset = new Vector3(0, 1.8f, 0);
    private static readonly Color moraleColor = new Color(1f, 0.8f, 0.2f);

    private readonly GameObject gameObject;
    private readonly Transform transform;
    private readonly SpriteRenderer spriteRenderer;

    public AttentionSign(GameObject gameObject, Sprite sprite)
    {
        this.gameObject = gameObject;
        transform = gameObject.transform;
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        gameObject.SetActive(false);
    }

    public void ChangeParentAndPosition(Transform parent)
    {
        transform.SetParent(parent);
        transform.localPosition = offset;
        // Resets the tint so a sign that last served as a morale sign comes back untinted.
        spriteRenderer.color = Color.white;
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    public void SetSprite(Sprite sprite)
    {
        spriteRenderer.sprite = sprite;
    }

    public void SetSpriteMorale(bool value)
    {
        spriteRenderer.color = value ? moraleColor : Color.white;
    }
}
