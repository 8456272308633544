/*
 * Translates engineer resource-gathering state to and from compact network values. An outgoing
 * resource becomes its RecourceDestroy multiplayer id plus the engineer's distance to it. Incoming
 * updates unpack one byte into a carried count and a team, look up the engineer in that team's
 * squad and apply the target or base trip and the speed. If the engineer or resource cannot be
 * found, the update is dropped without effect.
 */
using UnityEngine;

public class MultiplayerEngineerSynchronizer
{
    private readonly SquadEngineer team1Squad;
    private readonly SquadEngineer team2Squad;

    public MultiplayerEngineerSynchronizer(SquadEngineer team1Squad, SquadEngineer team2Squad)
    {
        this.team1Squad = team1Squad;
        this.team2Squad = team2Squad;
    }

    public void ConvertRecourceToMultiplayerInfo(Engineer engineer, Recource recource, out ushort recourceId, out float distanceToRecource)
    {
        distanceToRecource = Vector2.Distance(engineer.Position, recource.Position);
        recourceId = recource.GetComponent<RecourceDestroy>().MultiplayerId;
    }

    public void UpdateEngineerRecource(byte recourceCountAndTeam, ushort enineerId, ushort recourceId, float distanceToRecource)
    {
		BitCompressor.DecompressRecourceInBagAndTeam(recourceCountAndTeam, out int recourceCount, out bool isTeam1);
        // The team bit chooses the squad, so ids must match the squad the sender used for that
        // team.
        Engineer engineer = (isTeam1 ? team1Squad : team2Squad).GetEngineerByMultiplayerId(enineerId);
        if (engineer == null)
            return;

		RecourceDestroy newRecource = MultiplayerObjectManager.Instance.GetObjectsHandler<RecourceDestroy>().GetObjectByIdOfType(recourceId);
        if (newRecource == null)
            return;

		Recource recource = newRecource.GetComponent<Recource>();

		engineer.OverrideTarget(recource, recourceCount);
        // The speed is adjusted from the sent distance only after the new target is in place.
        engineer.UpdateSpeedFromMultiplayer(distanceToRecource);
    }

    public void UpdateEngineerGoingToBase(byte recourceCountAndTeam, ushort enineerId, Vector2 basePosition, float distanceToBase)
    {
		BitCompressor.DecompressRecourceInBagAndTeam(recourceCountAndTeam, out int recourceCount, out bool isTeam1);
		Engineer engineer = (isTeam1 ? team1Squad : team2Squad).GetEngineerByMultiplayerId(enineerId);
        if (engineer == null)
            return;

		// The same unpack and lookup as above, with a base position in place of a resource id.
		engineer.GoToBaseFromMultiplayer(basePosition, recourceCount);
        engineer.UpdateSpeedFromMultiplayer(distanceToBase);
    }
}
