/*
 * Moves a cut-scene figure. Awake caches its components and sets the target to where it stands, so
 * it stays put until TargetToMove is assigned; assigning starts Update moving it at speed each
 * frame, sorting it by height, and on arrival it stops and falls back to the base layer through
 * ActivateLayer.
 */
using UnityEngine;

/// <summary>
/// Scripted figure of a cut-scene: walks to TargetToMove and shows one animator layer at a time
/// (0 idle, 1 moving; the scenes pick others).
/// </summary>
public class SimpleNPC : MonoBehaviour
{
    [SerializeField] private float speed = 2f;

    private Vector2 targetToMove;
    private bool isMoving;

    public Animator Animator { get; private set; }
    public SpriteRenderer SpriteRenderer { get; private set; }

    public Vector2 TargetToMove
    {
        get => targetToMove;
        set
        {
            targetToMove = value;
            isMoving = true;
            // The flip is decided once, from the x at the moment of assignment.
            SpriteRenderer.flipX = value.x < transform.position.x;
        }
    }

    private void Awake()
    {
        Animator = GetComponent<Animator>();
        SpriteRenderer = GetComponent<SpriteRenderer>();
        targetToMove = transform.position;
    }

    private void Update()
    {
        if (!isMoving)
            return;

        Vector2 position = Vector2.MoveTowards(transform.position, targetToMove, speed * Time.deltaTime);
        transform.position = position;
        SpriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(position.y);
        // MoveTowards returns the target itself once the remaining distance is within one step, so
        // this exact comparison is reached.
        if (position == targetToMove)
        {
            isMoving = false;
            ActivateLayer(0);
        }
    }

    public void ActivateLayer(int layer)
    {
        // Starts at 1 so the base layer is never weighted; ActivateLayer(0) sets every other layer
        // to 0 and leaves the base layer alone.
        for (int i = 1; i < Animator.layerCount; i++)
            Animator.SetLayerWeight(i, i == layer ? 1f : 0f);
    }
}
