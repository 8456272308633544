/*
 * Applies one shotgun pellet at a point: it shows a bullet-hit effect, gathers colliders on
 * killLayer within killRadius into a reused list, and hands at most maxKillsPerHit of them to
 * KillTarget. Only colliders tagged ActiveZone are shot, through the Killable on their parent, yet
 * every collider found uses up one of the allowed slots.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ShotgunFraction
{
	[SerializeField] private float killRadius = 0.3f;
	[Space, SerializeField] LayerMask killLayer;
	[SerializeField] private int maxKillsPerHit = 3;

	private ContactFilter2D filter;

	private readonly List<Collider2D> hitedTargets = new List<Collider2D>(32);

	public void HitAt(Vector2 position)
	{
		// The mask is applied on every call, so edits to killLayer take effect on the next hit.
		filter.SetLayerMask(killLayer);
		ShootsManager.instance.ShowBulletHit(position, true);

		hitedTargets.Clear();
		Physics2D.OverlapCircle(position, killRadius, filter, hitedTargets);

		int maxKill = Mathf.Min (hitedTargets.Count, maxKillsPerHit);
		for (int i = 0; i < maxKill; i++) 
			KillTarget (hitedTargets[i]);		
	}

	private void KillTarget(Collider2D collider)
	{
		if (collider.CompareTag ("ActiveZone")) {
			collider.transform.parent.GetComponent<Killable> ().Shooted (LevelSettings.instance.IsMainPlayer);
		}
	}
}
