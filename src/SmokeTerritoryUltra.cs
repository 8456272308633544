/*
 * Lays a curtain of side smoke in front of the target, then fills the area with tall smoke.
 * OnStart builds a grid of smoke points around x 0, and each run shuffles it, shifts it onto the
 * target by team, and drops one shell per point before artilleryCount scattered shells. Landings
 * draw colour and speed from a generator seeded per run. The first grid-count landings make side
 * smoke and the rest make tall smoke scaled by depth. After the last launch a looping smoke sound
 * fades in, holds and fades out.
 */
using System;
using System.Collections;
using NaughtyAttributes;
using UnityEngine;

public class SmokeTerritoryUltra : UltraBase
{
	[Space]
	[SerializeField]
	private int sideSmokeRows = 5;

	[SerializeField]
	private int sideSmokeLines = 5;

	[SerializeField]
	private float distanceBetweenLines = 4f;

	[SerializeField]
	private float teamOffset = 8f;

	[SerializeField]
	private float randomOffsetRadius = 1f;

	[MinMaxSlider(0.1f, 3f)]
	[SerializeField]
	private Vector2 sideSmokeSpeed = new Vector2(0.7f, 1.3f);

	[SerializeField]
	private float sideSmokeAdditionalSize = 16f;

	[SerializeField]
	private float sideSmokeScale = 2f;

	[SerializeField]
	private Vector2 sideSmokeOffset = new Vector2(0f, -1f);

	[Space]
	[Header("Side Smoke")]
	[SerializeField]
	private SpriteAnimatorController smokeSide;

	[MinMaxSlider(0.1f, 3f)]
	[SerializeField]
	private Vector2 tallSmokeSpeed = new Vector2(0.7f, 1.3f);

	[SerializeField]
	private float tallSmokeAdditionalSize = 10f;

	[SerializeField]
	private Vector2 tallSmokeMinMaxScale = new Vector2(1f, 2.2f);

	[Header("Tall Smoke")]
	[SerializeField]
	private SpriteAnimatorController tallSmoke;

	[Space]
	[SerializeField]
	private float fadeInOut = 2f;

	[SerializeField]
	private float showTime = 30f;

	[SerializeField]
	private float tallSmokeShowTime = 20f;

	[Space]
	[SerializeField]
	private Color randomColor1 = Color.white;

	[SerializeField]
	private Color randomColor2 = Color.white;

	[SerializeField]
	private float alphaIfCurrentTeam = 0.2f;

	[Space]
	[SerializeField]
	private SpriteAnimatorController hitSmoke;

	[SerializeField]
	private AudioClip smokeSoundClip;

	[Header("Звуки дыма")]
	[SerializeField]
	private float smokeVolume = 1f;

	[SerializeField]
	private float distanceToFullRolloff = 25f;

	private DynamicSource dynamicSmokeSource;

	/// <summary>
	/// Grid offsets around x 0, built in OnStart and shuffled each run; the array's length is the
	/// number of side-smoke shells.
	/// </summary>
	private Vector2[] sideSmokesPositions;

	private int currentArtilleryHit;

	/// <summary>
	/// Seeded per run; shared by the grid shuffle and each hit's colour and speed, so landing order
	/// affects the values drawn.
	/// </summary>
	private System.Random hitedRandomGenerator;

	public override UltraType Type => UltraType.Smoke;

	protected override void ExecuteUltra(Vector2 position, bool startByTeam1, int seed)
	{
		currentArtilleryHit = 0;
		hitedRandomGenerator = new System.Random(seed);
		sideSmokesPositions.Shuffle(hitedRandomGenerator);
		StartCoroutine(LaunchAllArtillery(position, startByTeam1, seed));
	}

	protected override IEnumerator LaunchAllArtillery(Vector2 position, bool startByTeam1, int seed)
	{
		yield return CachedWaitTime.GetWaitTime(delayBeforeStart);
		// The target projected to y 0 along the non-straight line; grid offsets are added to its
		// x.
		Vector2 positionAtY0 = CachedMath.PositionInNonStraightLoineToOrigin(position, 0f);
		float offset = teamOffset;
		// Team 1 shifts the grid by -teamOffset and team 2 by +teamOffset, for example -8 or +8
		// with the default.
		if (startByTeam1)
		{
			offset = 0f - offset;
		}
		Vector2 currentPosition = position;
		System.Random random = new System.Random(seed);
		for (int i = 0; i < sideSmokesPositions.Length; i++)
		{
			currentPosition = sideSmokesPositions[i];
			currentPosition.x += positionAtY0.x + offset;
			currentPosition += random.RandomInsideCircle(randomOffsetRadius);
			// Jitter can push a point above maxY, so only the top edge is clamped.
			if (currentPosition.y > maxY)
			{
				currentPosition.y = maxY;
			}
			bool playSound = ShouldPlayFallSound(currentPosition.x);
			ShootsManager.instance.LaunchFallingArtillery(currentPosition, startByTeam1, playSound, artilleryHitedGround, RandomLaunchSprite);
			float t = random.NextFloat(timeBetweenShots.x, timeBetweenShots.y);
			yield return CachedWaitTime.GetWaitTime(t);
		}
		float minWorldPosition = position.x - artillerySpreadRadius;
		float maxWorldPosition = position.x + artillerySpreadRadius;
		for (int j = 0; j < artilleryCount; j++)
		{
			currentPosition.x = random.NextFloat(minWorldPosition, maxWorldPosition);
			currentPosition.y = random.NextFloat(minY, maxY);
			bool playSound2 = ShouldPlayFallSound(currentPosition.x);
			ShootsManager.instance.LaunchFallingArtillery(currentPosition, startByTeam1, playSound2, artilleryHitedGround, RandomLaunchSprite);
			float t2 = random.NextFloat(timeBetweenShots.x, timeBetweenShots.y);
			yield return CachedWaitTime.GetWaitTime(t2);
		}
		AudioManager.instance.PlayRandomFallUltraSound(0f);
		// Starts after the last launch, not the last landing.
		dynamicSmokeSource = DynamicSoundUpdater.Instance.GetDynamicSource(distanceToFullRolloff);
		dynamicSmokeSource.Loop = true;
		dynamicSmokeSource.Volume = 0f;
		dynamicSmokeSource.Priority = AudioManager.HIGH_PRIORITY;
		dynamicSmokeSource.SetConstantPosition(position);
		dynamicSmokeSource.Play(smokeSoundClip);
		float t3 = 0f;
		// Volume ramps up over fadeInOut seconds, two by default.
		while (t3 <= 1f)
		{
			t3 += Time.deltaTime / fadeInOut;
			dynamicSmokeSource.Volume = t3;
			yield return null;
		}
		// With defaults the sound lasts about 2 + 30 + 2 = 34 seconds, well after isExecuting may
		// be cleared.
		yield return CachedWaitTime.GetWaitTime(showTime);
		float t4 = 1f;
		while (t4 >= 0f)
		{
			t4 -= Time.deltaTime / fadeInOut;
			dynamicSmokeSource.Volume = t4;
			yield return null;
		}
		DynamicSoundUpdater.Instance.ReturnDynamicSource(dynamicSmokeSource);
		dynamicSmokeSource = null;
	}

	protected override void OnArtilleryHitedGround(Vector2 position, bool byTeam1)
	{
		Color smokeColor = Color.Lerp(randomColor1, randomColor2, hitedRandomGenerator.NextFloat());
		TryPlayHitSound(position.x);
		ShakeCamera(position.x);
		// Smoke from the current player's team keeps the blended colour but takes
		// alphaIfCurrentTeam as its alpha.
		if (AllSquadsController.instance.CurrentTeamIs1 == byTeam1)
		{
			smokeColor.a = alphaIfCurrentTeam;
		}
		ShootsManager.instance.PlaySimpleAnimation(position, hitSmoke, 1f, false);
		float randomLaunchSpeed;
		// The first grid-count landings use side smoke, mirrored by team and offset by
		// sideSmokeOffset times sideSmokeScale.
		if (currentArtilleryHit < sideSmokesPositions.Length)
		{
			randomLaunchSpeed = hitedRandomGenerator.NextFloat(sideSmokeSpeed.x, sideSmokeSpeed.y);
			ShootsManager.instance.ShowFadeInOutAnimation(position + sideSmokeOffset * sideSmokeScale, smokeSide, randomLaunchSpeed, !byTeam1, sideSmokeAdditionalSize, 0f, fadeInOut, showTime, smokeColor, sideSmokeScale);
		}
		else
		{
			randomLaunchSpeed = hitedRandomGenerator.NextFloat(tallSmokeSpeed.x, tallSmokeSpeed.y);
			// Lowness is 0 at maxY and 1 at minY; with defaults, y -2 gives 0.5 and a scale of 1.6
			// between 1 and 2.2.
			float lowness = Mathf.InverseLerp(maxY, minY, position.y);
			float tallScale = Mathf.Lerp(tallSmokeMinMaxScale.x, tallSmokeMinMaxScale.y, lowness);
			ShootsManager.instance.ShowFadeInOutAnimation(position, tallSmoke, randomLaunchSpeed, !byTeam1, tallSmokeAdditionalSize, 0f, fadeInOut, tallSmokeShowTime, smokeColor, tallScale);
		}
		currentArtilleryHit++;
		// This class overrides both launch methods, so the end of the attack is marked here on the
		// final landing.
		if (currentArtilleryHit >= sideSmokesPositions.Length + artilleryCount)
		{
			isExecuting = false;
		}
	}

	protected override void OnStart()
	{
		sideSmokesPositions = new Vector2[sideSmokeRows * sideSmokeLines];
		Vector2 gridStart = Vector2.zero;
		// Example: 5 columns 4 apart start at x -10, giving columns at -10, -6, -2, 2 and 6.
		gridStart.x -= distanceBetweenLines * (float)sideSmokeLines / 2f;
		float positionOffset = 0f;
		if (sideSmokeRows > 1)
		{
			// Row spacing as in the spikes line: with defaults 5 rows give spacing 2 from maxY
			// down to minY.
			positionOffset = Mathf.Abs(maxY - minY) / (float)(sideSmokeRows - 1);
		}
		int index = 0;
		for (int i = 0; i < sideSmokeLines; i++)
		{
			Vector2 columnStart = gridStart;
			columnStart.x += distanceBetweenLines * (float)i;
			for (int j = 0; j < sideSmokeRows; j++)
			{
				Vector2 positionInNonstarightLine = CachedMath.GetPositionInNonstarightLine(columnStart, maxY - positionOffset * (float)j);
				// Filled column by column, so index equals column times sideSmokeRows plus row.
				sideSmokesPositions[index] = positionInNonstarightLine;
				index++;
			}
		}
	}
}
