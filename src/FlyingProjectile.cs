/*
 * Animates one lobbed projectile as an updatable task. Start sets a straight ground path and
 * resets progress. Each Update moves a 0-to-1 parameter forward, places the sprite on the ground
 * line raised by flyingCurve scaled by maxHeight, and sorts it by ground y. At 1 the sprite hides,
 * the callback gets the landing point and Completed becomes true.
 */
using UnityEngine;
using System;

public class FlyingProjectile : IUpdateCompletable
{
	private readonly AnimationCurve flyingCurve;
    private Vector2 startPosition;
	private Vector2 endPosition;
	private float t;
	private GroundType projectileType;
	private Action<Vector2, GroundType> hitedGround;

	private float timeToFly = 1f;
	private float maxHeight = 8f;

	private Transform transform;
	private GameObject gameObject;
	private SpriteRenderer spriteRenderer;

    public float TimeToFly { get { return timeToFly; } set { timeToFly = value; } }
    public float MaxHeight { get { return maxHeight; } set { maxHeight = value; } }

	public bool Completed { get; private set; }

    public bool Executing { get; set; }

	public FlyingProjectile(AnimationCurve flyingCurve, GameObject gameObject)
	{
		this.gameObject = gameObject;
		this.flyingCurve = flyingCurve;
		transform = gameObject.GetComponent<Transform>();
		spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
	}

	public void Update(float deltaTime)
	{
		// With timeToFly 0.5 at 60 frames a second, t grows by about 0.033 per frame, so the
		// flight takes about 30 frames.
		t += deltaTime / timeToFly;
		var resultPosition = Vector2.Lerp(startPosition, endPosition, t);
		var curveValue = flyingCurve.Evaluate(t);
		var endJumpPosition = resultPosition;
		endJumpPosition.y += curveValue * maxHeight;
		// Draw order follows the ground-line y, not the raised y, so height above the ground does
		// not change sorting.
		spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(resultPosition.y);
		transform.localPosition = endJumpPosition;

		if (t >= 1f)
		{
			spriteRenderer.enabled = false;
			// Vector2.Lerp clamps t, so the reported point is exactly endPosition even when t
			// overshoots 1.
			hitedGround?.Invoke(resultPosition, projectileType);
			Completed = true;
		}
	}

    public enum Type
    {
        Ground
    }

	public void Start(Vector2 startPosition, Vector2 endPosition, Action<Vector2, GroundType> onHitedGround, GroundType groundType)
	{
        // If a previous flight is still running, its callback fires at its own end point before
        // the new flight replaces it, so that hit is not lost.
        if (Executing)
        {
            if (!Completed)
                this.hitedGround?.Invoke(this.endPosition, this.projectileType);
        }

        t = 0f;
		this.hitedGround = onHitedGround;
		this.projectileType = groundType;
		this.startPosition = startPosition;
		this.endPosition = endPosition;
		spriteRenderer.sortingOrder = CachedMath.GetSortingOrderByPosition(startPosition.y);
		transform.localPosition = startPosition;
		Executing = true;
		Completed = false;
		spriteRenderer.enabled = true;
	}

	public void SetSprite(Sprite sprite)
	{
		spriteRenderer.sprite = sprite;
	}
}
