/*
 * Shared base for artillery-style special attacks. Start wires the hit callback and runs the
 * subclass setup. The unseeded StartUltra draws a seed, reports it to AllSquadsController and
 * calls the seeded overload. That overload refuses while a run is active, plays the start sound,
 * resets the sound counters and calls ExecuteUltra. The default coroutine drops seeded shells,
 * each landing calling OnArtilleryHitedGround through FallingArtillery, then clears isExecuting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class UltraBase : MonoBehaviour
{
	/// <summary>
	/// One set of hit clips with a volume; a clip plays on every PlayEveryN-th hit.
	/// </summary>
	[Serializable]
	private class HitSounds
	{
		public int PlayEveryN = 1;

		public float Volume = 1f;

		public AudioClip[] Sounds = Array.Empty<AudioClip>();
	}

	[SerializeField]
	protected float timeToReload = 60f;

	[SerializeField]
	protected float delayBeforeStart = 2f;

	[Space]
	[SerializeField]
	protected float artillerySpreadRadius = 20f;

	[SerializeField]
	protected int artilleryCount = 40;

	[SerializeField]
	protected Vector2 timeBetweenShots = new Vector2(0.3f, 1f);

	[SerializeField]
	protected float maxY = 2f;

	[SerializeField]
	protected float minY = -6f;

	[Space]
	[SerializeField]
	protected float cameraShakeInView = 0.2f;

	[SerializeField]
	protected float cameraShakeOutsideView = 0.075f;

	[SerializeField]
	protected float shakeDurationInView = 0.1f;

	[SerializeField]
	protected float shakeDurationOutsideView = 0.05f;

	[Space]
	[SerializeField]
	protected float offsetFromTeamBase = 10f;

	[SerializeField]
	protected float offsetFromEnemyBase = 10f;

	[Space]
	[SerializeField]
	private int playFallSoundEveryN = 1;

	[Space]
	[SerializeField]
	protected Sprite[] fallingArtillerySprites;

	[SerializeField]
	private HitSounds inCameraHitSounds = new HitSounds();

	[SerializeField]
	private HitSounds offCameraHitSounds = new HitSounds();

	/// <summary>
	/// Built once in Start and handed to every shell, so all landings call the same handler.
	/// </summary>
	protected Action<Vector2, bool> artilleryHitedGround;

	/// <summary>
	/// Set in StartUltra; the default coroutine clears it, and subclasses that replace the launch
	/// clear it on their last landing.
	/// </summary>
	protected bool isExecuting;

	private int hitSoundCount;

	private int fallSoundCount;

	/// <summary>
	/// Base x positions used only to place the start sound relative to the camera.
	/// </summary>
	private const float TEAM1BASE = -100f;

	private const float TEAM2BASE = 1000f;

	public abstract UltraType Type { get; }

	public float TimeToReload => timeToReload;

	public float StartDelay => delayBeforeStart;

	public virtual float DangerousRadius => artillerySpreadRadius;

	/// <summary>
	/// Estimate: with defaults 2 + 40 × 0.65 = 28 seconds; it leaves out flight time and any shells
	/// a subclass adds.
	/// </summary>
	public virtual float WorkingTime => delayBeforeStart + (float)artilleryCount * (timeBetweenShots.x + timeBetweenShots.y) / 2f;

	public float OffsetFromTeamBase => offsetFromTeamBase;

	public float OffsetFromEnemyBase => offsetFromEnemyBase;

	protected Sprite RandomLaunchSprite => fallingArtillerySprites.RandomItem();

	protected void Start()
	{
		artilleryHitedGround = new Action<Vector2, bool>(OnArtilleryHitedGround);
		OnStart();
	}

	public bool StartUltra(Vector2 position, bool startByTeam1)
	{
		// The same seed is reported and used for this run, so a run started through the seeded
		// overload with it repeats the System.Random positions and gaps.
		int ultraSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
		AllSquadsController.instance.UltraStarted(startByTeam1, position, Type, ultraSeed);
		return StartUltra(position, startByTeam1, ultraSeed);
	}

	public bool StartUltra(Vector2 position, bool startByTeam1, int ultraSeed)
	{
		// A second start during a run does nothing and returns false.
		if (isExecuting)
		{
			return false;
		}
		isExecuting = true;
		float signedDistanceToCamera = CachedMath.GetSignedDistanceToCamera(startByTeam1 ? TEAM1BASE : TEAM2BASE);
		AudioManager.instance.PlayUltraStart(signedDistanceToCamera);
		hitSoundCount = 0;
		fallSoundCount = 0;
		ExecuteUltra(position, startByTeam1, ultraSeed);
		return true;
	}

	protected virtual void ExecuteUltra(Vector2 position, bool startByTeam1, int seed)
	{
		StartCoroutine(LaunchAllArtillery(position, startByTeam1, seed));
	}

	protected abstract void OnArtilleryHitedGround(Vector2 position, bool byTeam1);

	protected virtual IEnumerator LaunchAllArtillery(Vector2 position, bool startByTeam1, int seed)
	{
		yield return CachedWaitTime.GetWaitTime(delayBeforeStart);
		Vector2 shellPosition = position;
		System.Random random = new System.Random(seed);
		for (int i = 0; i < artilleryCount; i++)
		{
			// Height is drawn between minY and maxY and mapped along the line, then x is jittered
			// by up to artillerySpreadRadius.
			shellPosition = CachedMath.PositionInNonStraightLoineToOrigin(position, random.NextFloat(minY, maxY));
			shellPosition.x += random.NextFloat(0f - artillerySpreadRadius, artillerySpreadRadius);
			bool playSound = ShouldPlayFallSound(shellPosition.x);
			ShootsManager.instance.LaunchFallingArtillery(shellPosition, startByTeam1, playSound, artilleryHitedGround, RandomLaunchSprite);
			float time = random.NextFloat(timeBetweenShots.x, timeBetweenShots.y);
			yield return CachedWaitTime.GetWaitTime(time);
		}
		AudioManager.instance.PlayRandomFallUltraSound(0f);
		isExecuting = false;
	}

	protected virtual void OnStart()
	{
	}

	protected void ShakeCamera(float positionX)
	{
		if (CachedMath.InCameraViewBig(positionX))
		{
			MoveCamera.instance.AddToShakeCamera(cameraShakeInView, shakeDurationInView);
		}
		else
		{
			MoveCamera.instance.AddToShakeCamera(cameraShakeOutsideView, shakeDurationOutsideView);
		}
	}

	protected void TryPlayHitSound(float positionX, int priority = AudioManager.STANDART_PRIORITY)
	{
		hitSoundCount++;
		HitSounds hitSounds = (CachedMath.InCameraViewBig(positionX) ? inCameraHitSounds : offCameraHitSounds);
		// One counter serves both sound sets; with PlayEveryN 3, hits 3, 6, 9 play. An empty set
		// stays silent.
		if (hitSounds.Sounds.Length != 0 && hitSoundCount % hitSounds.PlayEveryN == 0)
		{
			AudioClip clip = hitSounds.Sounds.RandomItem();
			float signedDistanceToCamera = CachedMath.GetSignedDistanceToCamera(positionX);
			AudioManager.instance.PlaySound2D(clip, hitSounds.Volume, signedDistanceToCamera, priority);
		}
	}

	protected bool ShouldPlayFallSound(float positionX)
	{
		// The first launch and every playFallSoundEveryN-th one after it play; with 2, launches 1,
		// 3 and 5 play.
		if (fallSoundCount % playFallSoundEveryN == 0)
		{
			fallSoundCount++;
			return true;
		}
		fallSoundCount++;
		return false;
	}
}
