using System;
using UnityEngine;

/// <summary>
/// Pooled sprite that fades from a start colour to an end colour, then is baked into the ground
/// in its end colour or just hidden. Driven by Pool.Update; reports its end through the action set
/// with SetActionOnEnd.
/// </summary>
public class ColorChangingDecal : IUpdateEndable
{
    public enum ToDoOnEnd
    {
        Bake,
        Hide
    }

    private readonly GameObject gameObject;
    private readonly Transform transform;
    private readonly SpriteRenderer spriteRenderer;

    private Action<IUpdateEndable> onEnd;

    private Vector2 position;
    private Color startColor;
    private Color endColor;
    private float timeToLerp;
    private float passedTime;
    private ToDoOnEnd toDoOnEnd;

    public ColorChangingDecal(GameObject gameObject, Transform parent)
    {
        this.gameObject = gameObject;
        transform = gameObject.GetComponent<Transform>();
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        transform.SetParent(parent);
        gameObject.SetActive(false);
    }

    public void ActivateColorChanging(Sprite sprite, Vector2 position, bool flipX, Color startColor, Color endColor, float timeToLerp, ToDoOnEnd onEnd, int sortingOrder)
    {
        this.position = position;
        this.startColor = startColor;
        this.endColor = endColor;
        this.timeToLerp = timeToLerp;
        toDoOnEnd = onEnd;
        passedTime = 0f;

        transform.position = position;
        spriteRenderer.sprite = sprite;
        spriteRenderer.flipX = flipX;
        spriteRenderer.color = startColor;
        spriteRenderer.sortingOrder = sortingOrder;
        gameObject.SetActive(true);
    }

    public void Update(float deltaTime)
    {
        passedTime += deltaTime;
        if (passedTime < timeToLerp)
        {
            spriteRenderer.color = Color.Lerp(startColor, endColor, passedTime / timeToLerp);
            return;
        }

        spriteRenderer.color = endColor;
        // The baker shows its own copy of the sprite until the bake lands, so this one can go now.
        if (toDoOnEnd == ToDoOnEnd.Bake)
        {
            Pool.instance.AddDecal(spriteRenderer.sprite, position, spriteRenderer.flipX, endColor);
        }
        gameObject.SetActive(false);
        onEnd?.Invoke(this);
    }

    public void SetActionOnEnd(Action<IUpdateEndable> onEnd)
    {
        this.onEnd = onEnd;
    }

    public void ClearOnEndAction()
    {
        onEnd = null;
    }
}
