/*
 * Shrapnel hit reaction: cannon shrapnel may, on a random bool, also report a shrapnel explosion
 * death; ShrapnelHit always runs.
 */
using UnityEngine;

[System.Serializable]
public class ShrapnelKillZone : KillZone
{
    public bool ByCanon { get; set; }

    protected override void TargetHited(Killable target, bool canKill, int damage)
    {
        if(ByCanon)
        {
            if (CachedMath.RandomBool) target.DiedByExplosion(lastHitPosition, 0.25f, Killable.DiedBy.Shrapnel, false);

        }

        target.ShrapnelHit(ByCanon, canKill);
    }
}
