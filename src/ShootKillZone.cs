/*
 * Shot hit reaction: calls Shooted only, ignoring damage and the blast position.
 */
using UnityEngine;

[System.Serializable]
public class ShootKillZone : KillZone
{
    protected override void TargetHited(Killable target, bool canKill, int damage)
    {
        target.Shooted(canKill);
    }
}
