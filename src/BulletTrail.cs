/*
 * Moves a sprite in a straight line from a start point to an end point at a fixed speed, then
 * hides it and sets Completed. Show must run before Update, because it sets the trip time that
 * Update divides by. The owner keeps calling Update until Completed turns true.
 */
using UnityEngine;

public class BulletTrail : IUpdateCompletable, IUpdate
{
    private readonly Transform transform;
    private readonly GameObject gameObject;
    private readonly SpriteRenderer spriteRenderer;

    private Vector2 startPosition;
    private Vector2 endPosition;
    
    private float timeToTravel;
    private float t;

    public bool Completed {
        get; private set;
    }

    public bool Executing {
        get; set;
    }

    public BulletTrail(GameObject gameObject)
    {
        this.gameObject = gameObject;
        transform = gameObject.GetComponent<Transform>();
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// World units per second, so a 150-unit shot gives timeToTravel = 150 / 300 = 0.5 s.
    /// </summary>
    private const float SPEED = 300;

    public void Show(Vector2 startPosition, Vector2 endPosition)
    {
        this.startPosition = startPosition;
        this.endPosition = endPosition;

        float distance = startPosition.Distance2D(endPosition);
        timeToTravel = distance / SPEED;

        spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(startPosition.y);

        Vector2 fromTo;
        fromTo.x = endPosition.x - startPosition.x;
        fromTo.y = endPosition.y - startPosition.y;

        // Resets all progress state so the same trail object can be reused for another shot.
        Completed = false;
        Executing = true;
        t = 0;
        sortingOrderTimer = 0;

        float angle = Mathfs.DirToAng(fromTo);
        transform.localRotation = Quaternion.Euler(0, 0, angle);
        
        transform.localPosition = startPosition;

        gameObject.SetActive(true);
    }

    private float sortingOrderTimer;
    private const float TimeToUpdateSortingOrder = 0.1f;

    public void Update(float deltaTime)
    {
        // t is the fraction of the trip done. With a 0.5 s trip and 0.05 s frames, it grows by 0.1
        // per frame, so the trail lands after ten frames; Lerp clamps any overshoot to the end
        // point.
        t += deltaTime / timeToTravel;
        var position = Vector2.Lerp(startPosition, endPosition, t);
        transform.localPosition = position;
        sortingOrderTimer += deltaTime;

        if (sortingOrderTimer > TimeToUpdateSortingOrder)
        {
            spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(position.y);
            // Subtracting the interval instead of zeroing keeps the leftover time, so the sorting
            // order is recomputed about every 0.1 s whatever the frame length.
            sortingOrderTimer -= TimeToUpdateSortingOrder;
        }

        if (t >= 1)
        {
            gameObject.SetActive(false);
            Completed = true;
        }
    }
}
