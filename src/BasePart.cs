/*
 * A hittable piece of a base. In Start it copies the layer of the SoldiersBase on its parent, and
 * it forwards bullet hits, grenade hits and cannon shrapnel to that base as 1 point of damage.
 * Explosions have no effect.
 */
using UnityEngine;

public class BasePart : Killable {
    SoldiersBase soldiersBase;

    void Start() {
        soldiersBase = transform.parent.GetComponent<SoldiersBase>();
        gameObject.layer = soldiersBase.gameObject.layer;
    }

    public override void Shooted(bool canBeKilled) {
        if (!canBeKilled)
            return;
        soldiersBase.Hited(1);
    }

    public override void Exploded(int damage, bool canBeKilled) {
        
    }

    public override void ExplodedByGrenade(bool canBeKilled) {
        if (!canBeKilled)
            return;
        Shooted(canBeKilled);
    }

    /// <summary>
    /// Shrapnel counts only when it comes from a cannon, and then as one shot.
    /// </summary>
    public override void ShrapnelHit(bool byCanon, bool canBeKilled) {
        if (!canBeKilled)
            return;
        if (byCanon) {
            Shooted(canBeKilled);
        }
    }

    public override int CalculateExtraChanceToLive() {
        return -100;
    }
}
