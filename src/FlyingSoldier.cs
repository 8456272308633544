/*
 * Plays the death flight of one soldier thrown by an explosion. FlyOnExplosion works out a landing
 * point from the blast offset and power, samples a quadratic Bézier arc into ten points and shows
 * the soldier sprite. Each Update moves the sprite from point to point at a fixed speed, turning
 * it toward the next point, then switches to the dead-body sprite and slides it along x with a
 * linearly falling speed. When the slide stops it places a dead body through Pool, hides itself
 * and returns true. GetEndPosition repeats the landing formula without animating.
 */
using UnityEngine;

public class FlyingSoldier
{
    /// <summary>
    /// Scaled by the explosion power, so a power of 2 allows flights of up to 6 units.
    /// </summary>
    public const float MaxFlyDistance = 3f;

    private GameObject gameObject;
    private Transform transform;
    private SpriteRenderer spriteRenderer;

    private Sprite deadBodySprite;
    private bool deadBodyFlipX;

    private float speed;

    private float slidingSpeed;
    private float startSlidingSpeed;
    private float slidingDirection;

    private int currentPoint;
    /// <summary>
    /// Sampled arc; its length also sets the step count in the progress maths below.
    /// </summary>
    private Vector2[] curvedPositions = new Vector2[10];

    /// <summary>
    /// Halves the vertical part of the blast offset, so soldiers are thrown mostly sideways.
    /// </summary>
    private const float yDirectionScaler = 0.5f;
    public const float SqrMaxDistanceToStartFly = 4 * 4;
    /// <summary>
    /// Upper limit for landing and body y; a point higher than this is pulled down to it.
    /// </summary>
    private const float TopYBorder = 2.75f;

    private bool isSliding;

    public FlyingSoldier(GameObject gameObject, Transform parent)
    {
        this.gameObject = gameObject;
        transform = gameObject.transform;
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        transform.SetParent(parent);
        gameObject.SetActive(false);
    }

    public Sprite CurrentSprite { get { return spriteRenderer.sprite; } }
    public Sprite DeadBodySprite { get { return deadBodySprite; } }
    public bool IsSliding { get { return isSliding; } }

    public Vector2 CurrentPositionProjectedOnGround
    {
        get
        {
            var firstPoint = curvedPositions[0];
            var lastPoint = curvedPositions[curvedPositions.Length - 1];
            // The progress fraction is points passed out of 10, so midway through the flight, at
            // point 5, the result is halfway along the straight line from the first sample to the
            // last.
            var progress = (float)currentPoint / curvedPositions.Length;
            return Vector2.Lerp(firstPoint, lastPoint, progress);
        }
    }

    private float FirstPositionY { get { return curvedPositions[0].y; } }
    private float LastPositionY { get { return curvedPositions[curvedPositions.Length - 1].y; } }

    public bool Update(float deltaTime)
    {
        var position = (Vector2)transform.position;
        if (!isSliding)
        {
            var currentPoint = curvedPositions[this.currentPoint];
            var newPosition = Vector2.MoveTowards(position, curvedPositions[this.currentPoint], speed * deltaTime);
            transform.position = newPosition;

            // MoveTowards lands exactly on the target when the step is long enough, so the
            // equality check detects arrival.
            if (newPosition == currentPoint)
            {
                this.currentPoint++;
                // Sorting follows the straight line between the first and last y, not the arc,
                // matching the ground the soldier is over.
                float progress = ((float)this.currentPoint / curvedPositions.Length);
                float soldierYPosition = Mathf.Lerp(FirstPositionY, LastPositionY, progress);
                spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(soldierYPosition);
                // Past the last point the dead-body sprite takes over and sliding begins; the
                // index is then never used to read the array.
                if (this.currentPoint == curvedPositions.Length)
                {
                    spriteRenderer.sprite = deadBodySprite;
                    transform.localRotation = Quaternion.identity;
                    spriteRenderer.flipY = false;
                    spriteRenderer.flipX = deadBodyFlipX;
                    isSliding = true;
                }
                else
                {
                    // The new heading is measured from the position before this frame's move.
                    currentPoint = curvedPositions[this.currentPoint];
                    var direction = currentPoint - position;
                    float angleInDegrees = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                    transform.localRotation = Quaternion.AngleAxis(angleInDegrees, Vector3.forward);
                }
            }
        }
        else
        {
            position.x += slidingDirection * slidingSpeed * deltaTime;
            transform.position = position;
            // Speed drops by twice its start value per second, so the slide lasts half a second
            // and covers about a quarter of the start speed in distance; a start speed of 2 slides
            // about 0.5 units.
            slidingSpeed -= 2 * startSlidingSpeed * deltaTime;
            if (slidingSpeed <= 0)
            {
                Pool.instance.CreateDeadBody(position, deadBodySprite, deadBodyFlipX);
                gameObject.SetActive(false);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Used when the soldier's slot is reused mid-flight: the body drops where the sprite is now,
    /// clamped to TopYBorder.
    /// </summary>
    public void AddDeadBodyInCurrentPosition()
    {
        var stepPosition = (Vector2)transform.position;
        if (stepPosition.y > TopYBorder)
        {
            stepPosition.y = TopYBorder;
        }
        Pool.instance.CreateDeadBody(stepPosition, deadBodySprite, deadBodyFlipX);
    }

    /// <summary>
    /// Example with no random offset: explosion at (0,0), power 1, soldier at (0.5,0) gives
    /// direction (1,0) after the minimum-one rule, speed 3 and an end of (3.5,0); a soldier at
    /// (6,0) gives speed 0.5 and an end of (6.5,0).
    /// </summary>
    public Vector2 GetEndPosition(Vector2 explosionPosition, Vector2 soldierPosition, float explosionPower, bool addRandomToDirection)
    {
        float maxFlyDistance = MaxFlyDistance * explosionPower;
        if (addRandomToDirection)
        {
            explosionPosition.x += Random.Range(-0.5f, 0.5f);
            explosionPosition.y += Random.Range(-0.3f, 0.3f);
        }

        var direction = Vector2.zero;
        direction.x = (soldierPosition.x - explosionPosition.x) / explosionPower;
        direction.y = (soldierPosition.y - explosionPosition.y) * yDirectionScaler / explosionPower;
        direction.y = Mathf.Clamp(direction.y, -1f, 1f);

        // Enforces a horizontal push of at least 1 each way, so soldiers close to the blast still
        // fly away from it.
        if (direction.x > 0f && direction.x < 1f)
        {
            direction.x = 1f;
        }
        else if (direction.x < 0f && direction.x > -1f)
        {
            direction.x = -1f;
        }

        var distanceToSoldier = direction.magnitude;
        // Distances under 1 count as 1, so the fly distance never rises above maxFlyDistance.
        var moveSpeedRatio = Mathf.Clamp(distanceToSoldier, 1f, float.MaxValue);

        float actualSpeed = maxFlyDistance / moveSpeedRatio;

        // Rescales the direction to length actualSpeed; the vertical change is then limited to one
        // unit either way.
        var moveDirection = direction * (actualSpeed / distanceToSoldier);
        moveDirection.y = Mathf.Clamp(moveDirection.y, -1f, 1f);

        var endPosition = new Vector2();
        endPosition.x = soldierPosition.x + moveDirection.x;
        endPosition.y = soldierPosition.y + moveDirection.y;
        if (endPosition.y > TopYBorder)
        {
            endPosition.y = TopYBorder;
        }

        return endPosition;
    }

    /// <summary>
    /// Uses the same landing formula as GetEndPosition. Each call draws its own random offset,
    /// though, so the two can return different points when addRandomToDirection is set.
    /// </summary>
    public void FlyOnExplosion(Vector2 explosionPosition, Vector2 soldierPosition, Sprite soldierSprite, Sprite endSprite, float explosionPower, bool addRandomToDirection)
    {
        float maxFlyDistance = MaxFlyDistance * explosionPower;
        if (addRandomToDirection)
        {
            explosionPosition.x += Random.Range(-0.5f, 0.5f);
            explosionPosition.y += Random.Range(-0.3f, 0.3f);
        }

        var direction = Vector2.zero;
        direction.x = (soldierPosition.x - explosionPosition.x) / explosionPower;
        direction.y = (soldierPosition.y - explosionPosition.y) * yDirectionScaler / explosionPower;
        direction.y = Mathf.Clamp(direction.y, -1f, 1f);

        if (direction.x > 0f && direction.x < 1f)
        {
            direction.x = 1f;
        }
        else if (direction.x < 0f && direction.x > -1f)
        {
            direction.x = -1f;
        }

        var distanceToSoldier = direction.magnitude;
        var moveSpeedRatio = Mathf.Clamp(distanceToSoldier, 1f, float.MaxValue);

        float actualSpeed = maxFlyDistance / moveSpeedRatio;

        var moveDirection = direction * (actualSpeed / distanceToSoldier);
        moveDirection.y = Mathf.Clamp(moveDirection.y, -1f, 1f);

        var endPosition = new Vector2();
        endPosition.x = soldierPosition.x + moveDirection.x;
        endPosition.y = soldierPosition.y + moveDirection.y;
        if (endPosition.y > TopYBorder)
        {
            endPosition.y = TopYBorder;
        }
        var middlePosition = new Vector2();
        middlePosition.x = (endPosition.x + soldierPosition.x) / 2;
        middlePosition.y = (endPosition.y + soldierPosition.y) / 2;
        // The control point is raised by actualSpeed divided by maxFlyDistance: 1 unit for a
        // soldier thrown the full distance, about 0.17 for one thrown 0.5 of 3.
        middlePosition.y += actualSpeed * (1f / maxFlyDistance);

        // Travel speed is three times actualSpeed, but never below 3 units a second, so short hops
        // do not crawl.
        speed = actualSpeed * 3;
        if (speed < 3f)
        {
            speed = 3f;
        }

        spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(soldierPosition.y);

        // The arc starts half a unit above the given position, and the sprite is placed there as
        // well.
        soldierPosition.y += 0.5f;
        for (int i = 0; i < curvedPositions.Length; i++)
        {

            float x = 1f / (curvedPositions.Length - 1);
            float pointT = i * x;
            Vector2 p = Vector2.zero;
            // Quadratic Bézier from the raised start through the middle control point to the
            // landing point, sampled at t = 0, 1/9, ... 1.
            p.x = (1f - pointT) * (1f - pointT) * soldierPosition.x + 2f * (1f - pointT) * pointT * middlePosition.x + pointT * pointT * endPosition.x;
            p.y = (1f - pointT) * (1f - pointT) * soldierPosition.y + 2f * (1f - pointT) * pointT * middlePosition.y + pointT * pointT * endPosition.y;
            curvedPositions[i] = p;
        }

        currentPoint = 0;

        deadBodySprite = endSprite;
        // The body faces back toward the blast: it is mirrored when the soldier lands to the left
        // of where it started.
        deadBodyFlipX = endPosition.x < soldierPosition.x;
        transform.position = soldierPosition;
        spriteRenderer.sprite = soldierSprite;
        spriteRenderer.flipX = deadBodyFlipX;
        spriteRenderer.flipY = false;

        var newDirection = curvedPositions[0] - soldierPosition;
        float newAngleInDegrees = Mathf.Atan2(newDirection.y, newDirection.x) * Mathf.Rad2Deg;
        transform.localRotation = Quaternion.AngleAxis(newAngleInDegrees, Vector3.forward);

        isSliding = false;

        // The slide keeps the flight's horizontal direction, and its start speed equals the
        // horizontal distance flown.
        slidingSpeed = endPosition.x - soldierPosition.x;
        slidingDirection = Mathf.Sign(slidingSpeed);
        slidingSpeed = Mathf.Abs(slidingSpeed);
        startSlidingSpeed = slidingSpeed;

        // While flying left the sprite is flipped on both axes, so the rotated sprite stays
        // upright.
        if (slidingDirection < 0f)
        {
            spriteRenderer.flipY = true;
            spriteRenderer.flipX = !deadBodyFlipX;
        }

        gameObject.SetActive(true);
    }
}
