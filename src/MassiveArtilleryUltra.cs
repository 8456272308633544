/*
 * Fires the base barrage of artilleryCount scattered shells and turns each landing into a cannon
 * explosion. Whether a hit also leaves fire or a pit is rolled from two curves read at the
 * attack's progress, so those chances can change over the barrage.
 */
using UnityEngine;

public class MassiveArtilleryUltra : UltraBase
{
	[Space]
	[SerializeField]
	private AnimationCurve chanceToFireAfterExplode;

	[SerializeField]
	private AnimationCurve chanceToSpawnPit;

	private int currentHit;

	public override UltraType Type => UltraType.MassiveArtillery;

	protected override void ExecuteUltra(Vector2 position, bool startByTeam1, int seed)
	{
		// The base starts the coroutine, whose first step is a wait, so the counter is reset
		// before any shell lands.
		base.ExecuteUltra(position, startByTeam1, seed);
		currentHit = 0;
	}

	protected override void OnArtilleryHitedGround(Vector2 position, bool byTeam1)
	{
		bool makePit = ShouldDoSomethingByCurve(chanceToSpawnPit);
		bool withFire = ShouldDoSomethingByCurve(chanceToFireAfterExplode);
		TryPlayHitSound(position.x, AudioManager.instance.CanonExplodePriority);
		if (withFire)
		{
			ExplosiveManager.instance.ExplodeCanonHitExplosionWithFire(position, byTeam1, showDirt: false, playSound: true, makePit: makePit);
		}
		else
		{
			ExplosiveManager.instance.ExplodeCanonHitExplosion(position, byTeam1, showDirt: false, playSound: true, makePit: makePit);
		}
		currentHit++;
	}

	private bool ShouldDoSomethingByCurve(AnimationCurve curve)
	{
		// Example: hit 10 of 40 reads the curve at 0.25; a value of 0.4 there gives a 40% chance.
		float progress = (float)currentHit / (float)artilleryCount;
		float chance = curve.Evaluate(progress);
		return Random.Range(0f, 1f) < chance;
	}
}
