/*
 * Each landing plays a hit sound, shows dirt, places a trap tagged with the firing team and shakes
 * the camera; every addDirtEveryNTrap-th trap also digs a pit matching the ground type there.
 */
using UnityEngine;

public class MineTerritoryUltra : UltraBase
{
	[Space]
	[SerializeField]
	protected int addDirtEveryNTrap = 10;

	private int currentHitedTrap;

	public override UltraType Type => UltraType.Mines;

	protected override void OnArtilleryHitedGround(Vector2 position, bool byTeam1)
	{
		TryPlayHitSound(position.x);
		ShootsManager.instance.CreateVisualDirtExplosion(position);
		Pool.instance.CreateTrap((Vector3)position, CachedStrings.GetTeamTagByBoolValue(byTeam1));
		currentHitedTrap++;
		// The counter is never reset here, so it keeps counting across runs; with 10, traps 10,
		// 20, 30 and so on get a pit.
		if (currentHitedTrap % addDirtEveryNTrap == 0)
		{
			GroundType typeAtPoint = LevelGroundInfo.Instance.GetTypeAtPoint(position);
			Pool.instance.CreatePit(position, isGiant: false, typeAtPoint);
		}
		ShakeCamera(position.x);
	}
}
