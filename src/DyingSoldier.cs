/*
 * Shows a one-off dying animation on a GameObject that CreateNew builds with a SpriteRenderer and
 * a SpriteAnimator. Show sets the position, sprite, flip, color, sorting order and material, plays
 * the chosen animation from its first frame and activates the object. When the animator raises
 * AnimationEnd, the object hides itself and hands itself, the position given to Show and its
 * renderer to the callback passed to Show. That callback fires only once per Show.
 */
using System;
using UnityEngine;

/// <summary>
/// Wraps a GameObject with a SpriteRenderer and a
/// SpriteAnimator to control the Dying Soldier.
/// </summary>
public class DyingSoldier
{
    private readonly GameObject gameObject;
    private readonly Transform transform;
    private readonly SpriteRenderer spriteRenderer;
    private readonly SpriteAnimator animator;
    private Vector2 position;
    private Action<DyingSoldier, Vector2, SpriteRenderer> animationEnded;

    public DyingSoldier(GameObject gameObject, Transform parent)
    {
        this.gameObject = gameObject;
        transform = gameObject.GetComponent<Transform>();
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        animator = gameObject.GetComponent<SpriteAnimator>();
        // Set in the constructor so the setting stays in place for every later Show call.
        animator.CullMode = SpriteAnimator.CullingMode.AlwaysAnimate;

        transform.SetParent(parent);

        // Subscribed once for the object's lifetime, so each Show reuses this handler rather than
        // adding another.
        animator.AnimationEnd += OnAnimationEnded;
    }

    public void Show(Vector2 position, SpriteAnimatorController animatorController, int animationHash,
        bool flipX, Color color, int sortingOrder, Action<DyingSoldier, Vector2, SpriteRenderer> onAnimationEnd,
        Material material)
    {
        SpriteAnimation animation = animatorController.GetAnimation(animationHash);

        // Kept separately because the callback receives the position passed to Show, not the
        // transform's current position.
        this.position = position;

        transform.position = position;

        // The first frame is assigned before activation, so the object never appears with a sprite
        // left over from an earlier use.
        spriteRenderer.sprite = animation.FirstFrame;
        spriteRenderer.flipX = flipX;
        spriteRenderer.color = color;
        spriteRenderer.sortingOrder = sortingOrder;
        spriteRenderer.material = material;

        animator.Controller = animatorController;
        animator.PlayAnimation(animation);

        animationEnded = onAnimationEnd;

        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    private void OnAnimationEnded()
    {
        gameObject.SetActive(false);

        animationEnded?.Invoke(this, position, spriteRenderer);

        // Cleared so that a later AnimationEnd with no new Show does not repeat the previous
        // caller's callback.
        animationEnded = null;
    }

    public static DyingSoldier CreateNew(Transform parent)
    {
        return new DyingSoldier(new GameObject("Dying Soldier", typeof(SpriteRenderer), typeof(SpriteAnimator)), parent);
    }
}
