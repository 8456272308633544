/*
 * Runs a spikes special attack. After a delay it drops one shell per slot of an evenly spaced
 * vertical line at the target, in a seeded shuffled order, then scatters extra shells across the
 * spread radius. Each landing comes back through OnArtilleryHitedGround, which adds dirt, smoke,
 * camera shake and a spikes object. The first spikesInLine landings get five spikes and later ones
 * get one to three. A hit counter reset in ExecuteUltra clears isExecuting once spikesInLine plus
 * artilleryCount shells have landed.
 */
using System;
using System.Collections;
using UnityEngine;

public class CreateSpikesUltra : UltraBase
{
	[Space]
	[SerializeField]
	private int spikesInLine = 5;

	[SerializeField]
	private float randomOffsetRadius = 0.3f;

	[SerializeField]
	private Vector2 dirtHitPositionOffset = new Vector2(0f, 0.1f);

	[Space]
	[SerializeField]
	private SpriteAnimatorController hitSmoke;

	/// <summary>
	/// Landings since the last ExecuteUltra; it sets each landing's spike count and decides when
	/// the attack ends.
	/// </summary>
	private int currentHitedSpike;

	/// <summary>
	/// Permutation of 0..spikesInLine-1, filled once in OnStart and reshuffled every run; entry i
	/// picks which line slot the i-th line shell targets.
	/// </summary>
	private int[] randomIndexes;

	/// <summary>
	/// Seeded from the same seed as the launch coroutine; the shuffle and the later spike counts
	/// draw from it in turn, so the shuffle also fixes those counts.
	/// </summary>
	private System.Random spikesCountRandomGenerator;

	public override UltraType Type => UltraType.Spikes;

	protected override void OnStart()
	{
		// OnStart runs from the base Start, so the array is sized once; changing spikesInLine
		// after Start leaves it at the old length.
		randomIndexes = new int[spikesInLine];
		for (int i = 0; i < spikesInLine; i++)
		{
			randomIndexes[i] = i;
		}
	}

	protected override void ExecuteUltra(Vector2 position, bool startByTeam1, int seed)
	{
		// ExecuteUltra replaces the base version here, so isExecuting is cleared by the hit
		// handler once the count is reached, not by the coroutine.
		currentHitedSpike = 0;
		spikesCountRandomGenerator = new System.Random(seed);
		randomIndexes.Shuffle(spikesCountRandomGenerator);
		StartCoroutine(LaunchAllArtillery(position, startByTeam1, seed));
	}

	protected override IEnumerator LaunchAllArtillery(Vector2 position, bool startByTeam1, int seed)
	{
		yield return CachedWaitTime.GetWaitTime(delayBeforeStart);
		Vector2 currentPosition = position;
		float distanceBetweenSpikes = 0f;
		if (spikesInLine > 1)
		{
			// Example: maxY 2, minY -6 and 5 spikes give spacing 2 and slots at y 2, 0, -2, -4,
			// -6; with a single spike the spacing stays 0 instead of dividing by zero.
			distanceBetweenSpikes = Mathf.Abs(minY - maxY) / (float)(spikesInLine - 1);
		}
		System.Random random = new System.Random(seed);
		for (int i = 0; i < spikesInLine; i++)
		{
			// The shuffled slot sets the height, and the target is mapped along the non-straight
			// line to that height.
			currentPosition = CachedMath.GetPositionInNonstarightLine(position, maxY - distanceBetweenSpikes * (float)randomIndexes[i]);
			// Horizontal jitter of up to randomOffsetRadius either way, taken from the coroutine's
			// own seeded generator.
			currentPosition.x += random.NextFloat(0f - randomOffsetRadius, randomOffsetRadius);
			bool playSound = ShouldPlayFallSound(currentPosition.x);
			ShootsManager.instance.LaunchFallingArtillery(currentPosition, startByTeam1, playSound, artilleryHitedGround, RandomLaunchSprite);
			float t = random.NextFloat(timeBetweenShots.x, timeBetweenShots.y);
			yield return CachedWaitTime.GetWaitTime(t);
		}
		// Second phase: artilleryCount shells spread uniformly over target x plus or minus
		// artillerySpreadRadius, with y between minY and maxY.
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
	}

	protected override void OnArtilleryHitedGround(Vector2 position, bool byTeam1)
	{
		ShootsManager.instance.CreateVisualDirtExplosion(position + dirtHitPositionOffset);
		ShootsManager.instance.PlaySimpleAnimation(position, hitSmoke, 1f, false);
		ShakeCamera(position.x);
		TryPlayHitSound(position.x);
		// Counted by order of landing: with spikesInLine 5, hits 0 to 4 make five spikes and later
		// hits make 1 to 3, because Next excludes its upper bound.
		if (currentHitedSpike < spikesInLine)
		{
			CreateSpikes(position, byTeam1, 5);
		}
		else
		{
			CreateSpikes(position, byTeam1, spikesCountRandomGenerator.Next(1, 4));
		}
		currentHitedSpike++;
		// With 5 line shells and 40 scatter shells, the attack ends on the 45th landing.
		if (currentHitedSpike >= spikesInLine + artilleryCount)
		{
			isExecuting = false;
		}
	}

	private void CreateSpikes(Vector2 position, bool team1Spikes, int spikesCount)
	{
		// Spawns the spikes prefab from EnviormentManager under Pool's transform; the count and
		// team tag are set before Initialize.
		Spikes component = UnityEngine.Object.Instantiate<GameObject>(EnviormentManager.instance.GetSpikes(), (Vector3)position, Quaternion.identity, Pool.instance.transform).GetComponent<Spikes>();
		component.spikesCount = spikesCount;
		component.tag = CachedStrings.GetTeamTagByBoolValue(team1Spikes);
		component.Initialize();
		component.InitializeMultiplayerId(team1Spikes);
	}
}
