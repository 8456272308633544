using UnityEngine;

/// <summary>
/// One figure of a charging crowd. It runs along its direction while its updater moves it.
/// </summary>
public class RunningSoldier : MonoBehaviour
{
    [SerializeField] private float speed = 4f;
    [SerializeField] private Vector2 direction = Vector2.right;

    private SpriteAnimator spriteAnimator;
    private SpriteRenderer spriteRenderer;

    public SpriteAnimatorController AnimatorController => spriteAnimator.Controller;

    private void Awake()
    {
        spriteAnimator = GetComponent<SpriteAnimator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.flipX = direction.x < 0;
    }

    public void SetNewPosition(Vector3 position)
    {
        transform.position = position;
        spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(position.y);
    }

    public void Move(float deltaTime)
    {
        transform.position += (Vector3)(direction * (speed * deltaTime));
    }

    /// <summary>
    /// Turns the figure round and dresses it with another controller.
    /// </summary>
    public void ChangeVisualAndDirection(SpriteAnimatorController controller)
    {
        direction = -direction;
        spriteRenderer.flipX = direction.x < 0;
        spriteAnimator.Controller = controller;
    }
}
