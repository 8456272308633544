/*
 * Grenade hit reaction: when throwAwaySoldiers is set, first reports an explosion death from the
 * last hit position, then always calls ExplodedByGrenade.
 */
using UnityEngine;

[System.Serializable]
public class GrenadeKillZone : KillZone
{
    [SerializeField]
    private bool throwAwaySoldiers = true;

    protected override void TargetHited(Killable target, bool canKill, int damage)
    {
        if (throwAwaySoldiers)
        {
            target.DiedByExplosion(lastHitPosition, 0.5f, Killable.DiedBy.Grenade, true);
        }

        target.ExplodedByGrenade(canKill);
    }
}
