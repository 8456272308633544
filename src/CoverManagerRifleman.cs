/*
 * Rifleman variant of the cover handler; it points the soldier's final and current targets at its
 * assigned cover slot.
 */
using UnityEngine;

public class CoverManagerRifleman : CoverManagerSoldier
{
    protected override void SetSoldierTargetToMove()
    {
        GeneralSoldierScript.FinalPosition = cover.GetWorldPositionToCover(coverIndex, teamIndex);
        GeneralSoldierScript.TargetToMove = GeneralSoldierScript.FinalPosition;
    }
}
