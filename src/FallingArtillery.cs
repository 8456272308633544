/*
 * Moves one pooled shell from a random point above and to the side of its target down to the
 * target, then fades its trail. FallTo sets the start point, rotation, sprite, sorting and an
 * optional fall sound, then activates the object. Update eases the shell along fallSpeedCurve over
 * timeToHit seconds. On landing it invokes the hit callback once, hides the sprite and switches to
 * fading the trail over trailFadeTime. When the fade ends it deactivates itself and hands itself
 * back to ShootsManager.
 */
using System;
using NaughtyAttributes;
using UnityEngine;

public class FallingArtillery : MonoBehaviour
{
	private enum State
	{
		Falling,
		FadingTrail
	}

	[Space]
	[SerializeField]
	[CurveRange(0f, 0f, 1f, 1f, EColor.Clear)]
	private AnimationCurve fallSpeedCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

	[Space]
	[SerializeField]
	private Vector2 startOffset = new Vector2(-12f, 20f);

	[SerializeField]
	private float randomRadiusOffset = 2f;

	[SerializeField]
	private float timeToHit = 1f;

	[SerializeField]
	private SpriteRenderer trail;

	[Space]
	[SerializeField]
	private float trailFadeTime = 4f;

	[Space]
	[SerializeField]
	private float fallSoundVolume = 1f;

	[SerializeField]
	private float offCameraFallSoundVolume = 0.3f;

	/// <summary>
	/// Overwritten on every FallTo that plays a sound.
	/// </summary>
	[SerializeField]
	private float volume;

	private bool launchedByTeam1;

	/// <summary>
	/// Fall progress, 0 at launch and 1 at landing; the Falling state ends once it reaches 1.
	/// </summary>
	private float movingT;

	private float trailFadeT;

	private Vector2 startPosition;

	private Vector2 targetPosition;

	/// <summary>
	/// Cleared right after it runs, so a shell fires its hit at most once per fall.
	/// </summary>
	private Action<Vector2, bool> doOnHit;

	private bool initialized;

	private State currentState;

	private Transform thisTransform;

	private SpriteRenderer spriteRenderer;

	private AudioSource fallSoundSource;

	private AudioClip fallSound;

	private Color startColor;

	private Color fadedColor = Color.clear;

	public Sprite ProjectileSprite => GetComponent<SpriteRenderer>().sprite;

	private void Awake()
	{
		Initialize();
	}

	public void Initialize()
	{
		// The guard lets both Awake and outside callers run this without redoing setup; the shell
		// starts inactive until FallTo.
		if (!initialized)
		{
			initialized = true;
			thisTransform = GetComponent<Transform>();
			spriteRenderer = GetComponent<SpriteRenderer>();
			startColor = trail.color;
			gameObject.SetActive(false);
		}
	}

	public void FallTo(Vector2 position, bool fromTeam1, Action<Vector2, bool> onHit, Sprite projectileSprite, bool playSound)
	{
		launchedByTeam1 = fromTeam1;
		doOnHit = onHit;
		targetPosition = position;
		// Example: startOffset (-12, 20) with radius 2 starts the shell 10 to 14 units left of and
		// 18 to 22 above the target; for team 2 the x is mirrored, so it comes from the right.
		Vector2 offset = startOffset + UnityEngine.Random.insideUnitCircle * randomRadiusOffset;
		if (!fromTeam1)
		{
			offset.x = 0f - offset.x;
		}
		// Points the sprite along the offset direction, converting the angle from radians to
		// degrees.
		thisTransform.localRotation = Quaternion.Euler(0f, 0f, Mathfs.DirToAng(offset) * Mathf.Rad2Deg);
		startPosition = position + offset;
		thisTransform.position = (Vector3)startPosition;
		movingT = 0f;
		trailFadeT = 0f;
		trail.color = startColor;
		spriteRenderer.sprite = projectileSprite;
		spriteRenderer.enabled = true;
		// Sorting follows the target's y, so the shell layers like objects on its landing row; the
		// trail draws 100 orders above it.
		int sortingOrderByPosition = CachedMath.GetSortingOrderByPosition(targetPosition.y);
		spriteRenderer.sortingOrder = sortingOrderByPosition;
		trail.sortingOrder = sortingOrderByPosition + 100;
		currentState = State.Falling;
		// Activated only after all state is reset, so Update never runs on values left from the
		// previous fall.
		gameObject.SetActive(true);
		if (playSound)
		{
			float signedDistanceToCamera = CachedMath.GetSignedDistanceToCamera(position.x);
			// Full volume if the landing x is within the wide camera view, otherwise the quieter
			// off-camera volume.
			volume = (CachedMath.InCameraViewBig(position.x) ? fallSoundVolume : offCameraFallSoundVolume);
			fallSound = AudioManager.instance.GetRandomFallingUltraSound();
			fallSoundSource = AudioManager.instance.PlaySound2D(fallSound, volume, signedDistanceToCamera, AudioManager.instance.CanonExplodePriority);
		}
	}

	private void Update()
	{
		if (currentState == State.Falling)
		{
			// Time is scaled by timeToHit, so with timeToHit 1 the fall takes about one second
			// whatever the frame rate.
			movingT += Time.deltaTime / timeToHit;
			float fallProgress = fallSpeedCurve.Evaluate(movingT);
			thisTransform.position = (Vector3)Vector2.Lerp(startPosition, targetPosition, fallProgress);
			if (movingT >= 1f)
			{
				OnHitedGround();
			}
		}
		else
		{
			trailFadeT += Time.deltaTime / trailFadeTime;
			trail.color = Color.Lerp(startColor, fadedColor, trailFadeT);
			if (trailFadeT >= 1f)
			{
				OnTrailFaded();
			}
		}
	}

	private void OnHitedGround()
	{
		// Taken into a local before the null check and call.
		Action<Vector2, bool> action = doOnHit;
		if (action != null)
		{
			action(targetPosition, launchedByTeam1);
		}
		doOnHit = null;
		spriteRenderer.enabled = false;
		currentState = State.FadingTrail;
		// Stops the source only while it still holds this shell's clip, leaving it alone if it now
		// plays something else.
		if (fallSoundSource != null && fallSoundSource.clip == fallSound)
		{
			fallSoundSource.Stop();
			fallSoundSource = null;
		}
	}

	private void OnTrailFaded()
	{
		gameObject.SetActive(false);
		// Deactivated first so the pooled shell sits idle until its next FallTo.
		ShootsManager.instance.ReturnFallingArtillery(this);
	}

	private void OnDestroy()
	{
		if (doOnHit != null)
		{
			doOnHit = null;
		}
	}
}
