/*
 * Flies one cannonball from a start to a target point over a set time, scales it along a curve,
 * then explodes. Shoot resets the flight state and enables the component, and Update advances a
 * normalized progress t each frame. Once t passes 1, it raises Exploded, hides the ball, hits
 * ICanonHitable colliders under the landing point and knocks out Destroyable or IShootable
 * colliders in damageRadius. The component stays disabled until Shoot is called, unless
 * shootOnStart is set. Callers can therefore reuse the same instance for later volleys.
 */
using System;
using UnityEngine;
using NaughtyAttributes;
using System.Collections.Generic;

public class CanonExplode : MonoBehaviour
{
	private enum FlyType
	{
		StrightLine,
		ForceAffected,
	}
	
	[Space]
	[SerializeField] private FlyType flyingType;
	[SerializeField] private Vector2 startPosition;
	[SerializeField] private Vector2 targetPosition;
	[SerializeField] private Vector2 forcePerSecond;
	[Space]
	[SerializeField] private float timeToReachTarget;
	[SerializeField] private float maxScale;
	[SerializeField] private float minScale;
	[SerializeField, CurveRange(0, 0, 1, 1, EColor.Clear)] private AnimationCurve scaleChangeCurve = AnimationCurve.Linear(0, 1, 1, 0);
	[Space]
	[SerializeField] private float damageRadius = 2;
	[Space]
	[SerializeField] private bool shootOnStart;
	[Space]
	[SerializeField] private LayerMask canonHitableLayer;
	[SerializeField] private LayerMask destroyableLayer;
	
	public event Action<Vector2> Exploded;

	private float t;
	private Transform thisTransform;
	private List<ICanonHitable> hitedTargets = new List<ICanonHitable>(32);
	private List<RaycastHit2D> raycastHits = new List<RaycastHit2D>(16);
	private List<Collider2D> circleHits = new List<Collider2D>(64);
	private ContactFilter2D raycastFilter;
	private ContactFilter2D circleHitFilter;
	private Vector3 velocity;
	
	
	private void Awake()
    {
		thisTransform = transform;
		raycastFilter = new ContactFilter2D { useLayerMask = true, layerMask = canonHitableLayer };
		circleHitFilter = new ContactFilter2D { useLayerMask = true, layerMask = destroyableLayer };
		// Update does not run until Shoot turns the component on, so a pooled ball sits still.
		enabled = shootOnStart;
    }

    public void Shoot(Vector2 start, Vector2 end)
	{
		Shoot(start, end, timeToReachTarget, maxScale);
	}

	public void Shoot(Vector2 start, Vector2 end, float time, float scale)
	{
		t = 0;
		startPosition = start;
		targetPosition = end;
		timeToReachTarget = time;
		thisTransform.position = start;
		maxScale = scale;
		// With the default curve running 1 to 0, this starts the ball at the full passed scale.
		float scaleValue = scaleChangeCurve.Evaluate(0) * scale;
		thisTransform.localScale = scaleValue.Vector3FromSingleNumber();
		velocity = Vector3.zero;
		enabled = true;
		gameObject.SetActive(true);
	}

    private void Update()
    {
		float deltaTime = Time.deltaTime;
        // t is the fraction of timeToReachTarget elapsed: with a time of 2 and 0.02 s frames, t
        // rises by 0.01 per frame.
        t += deltaTime / timeToReachTarget;
        HandleMoving(deltaTime);
        float curveValue = scaleChangeCurve.Evaluate(t);
        float scaleValue = Mathf.Lerp(minScale, maxScale, curveValue);
        thisTransform.localScale = scaleValue.Vector3FromSingleNumber();
        // The explosion fires on the first frame past t = 1, so the landing can lag the target
        // time by up to one frame.
        if (t > 1)
		{
			// Listeners receive targetPosition, while the damage checks below use the ball's
			// actual position; in ForceAffected mode the two can differ.
			Exploded?.Invoke(targetPosition);
			enabled = false;
			gameObject.SetActive(false);
			Vector2 currentPosition = thisTransform.position;
			HitTargetAt(currentPosition);
			CircleHitAt(currentPosition, damageRadius);
			float delta = currentPosition.x - CachedMath.CameraPositionX;
			AudioManager.instance.PlayFarExplosionSound(delta);
		}
    }

	private void HandleMoving(float deltaTime)
	{
		switch (flyingType)
		{
			case FlyType.StrightLine:
				// Vector2.Lerp clamps t to 1, so on the explosion frame the ball sits exactly on
				// targetPosition.
				thisTransform.position = Vector2.Lerp(startPosition, targetPosition, t);
				break;
			case FlyType.ForceAffected:
				// t * timeToReachTarget is elapsed seconds, so velocity grows linearly with time,
				// giving a constant-acceleration path that ignores targetPosition.
				velocity = forcePerSecond * t * timeToReachTarget;
				thisTransform.position += velocity * deltaTime;
				break;
		}
	}

	private void CircleHitAt(Vector2 point, float radius)
	{
		circleHits.Clear();
		int hitCount = Physics2D.OverlapCircle(point, radius, circleHitFilter, circleHits);
		for (int i = 0; i < hitCount; i++)
		{
			Collider2D hit = circleHits[i];
			Destroyable destroyable = hit.GetComponent<Destroyable>();
			// An object that has both a Destroyable and an IShootable only gets Eliminate.
			if (destroyable != null)
			{
				destroyable.Eliminate(default, true);
			}
			else
			{
				IShootable shootable = hit.GetComponent<IShootable>();
				shootable?.Shooted(point);
			}
		}
	}

	private void HitTargetAt(Vector2 target)
	{
		raycastHits.Clear();
		hitedTargets.Clear();
		
		// A zero direction turns the raycast into a point test, returning colliders on the mask
		// that contain the landing point.
		int hitCount = Physics2D.Raycast(target, Vector2.zero, raycastFilter, raycastHits, 20f);
		for (int i = 0; i < hitCount; i++)
		{
			ICanonHitable newHited = raycastHits[i].transform.GetComponent<ICanonHitable>();
			if (newHited != null)
			{
				hitedTargets.Add(newHited);
			}
		}
		if (hitedTargets.Count == 0)
		{
			return;
		}
		ICanonHitable priorityTarget = hitedTargets[0];
		int priority = priorityTarget.Priority;
		for (int i = 1; i < hitedTargets.Count; i++)
		{
			ICanonHitable newHited = hitedTargets[i];
			int newPriority = newHited.Priority;
			// Strict comparison keeps the earliest hit on a tie: priorities 2, 5, 5 select the
			// first 5.
			if (newPriority > priority)
			{
				priorityTarget = newHited;
				priority = newPriority;
			}
		}
		// Only the chosen target gets firstPriority true; every other hit gets false, and any
		// target listed twice by non-priority colliders is hit twice.
		priorityTarget.Hited(target, true);
		for (int i = 0; i < hitedTargets.Count; i++)
		{
			ICanonHitable newHited = hitedTargets[i];
			if (newHited != priorityTarget)
			{
				newHited.Hited(target, false);
			}
		}
	}

	private void OnDestroy()
	{
		// Clearing the event drops subscriber references when the ball is destroyed.
		Exploded = null;
	}
}
