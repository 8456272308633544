using UnityEngine;

/// <summary>
/// Joins artillery squads with the empty canons on the field: sends a team's nearest free crew to
/// a canon and finds the canon a squad's move target is next to.
/// </summary>
public class SquadArtilleryCanonsUpdater
{
    private readonly SoldiersSquadInfo team1Artillery;
    private readonly SoldiersSquadInfo team2Artillery;
    private readonly AllSquadsController allSquads;

    public SquadArtilleryCanonsUpdater(SoldiersSquadInfo team1Artillery, SoldiersSquadInfo team2Artillery, AllSquadsController allSquads)
    {
        this.team1Artillery = team1Artillery;
        this.team2Artillery = team2Artillery;
        this.allSquads = allSquads;
    }

    /// <summary>
    /// The living crew of the team nearest to the canon walks to it. Crews already standing by
    /// another empty canon are left there. Nothing happens if the team has no such crew.
    /// </summary>
    public void SendSquadTo(bool team1, EmptyCanon canon)
    {
        SoldiersSquadInfo squads = team1 ? team1Artillery : team2Artillery;
        Vector2 canonPosition = canon.Position;
        SquadScriptArtillery closest = null;
        float closestSqrDistance = float.MaxValue;
        for (int i = 0; i < squads.Count; i++)
        {
            SquadScriptArtillery squad = squads[i] as SquadScriptArtillery;
            if (squad == null || !squad.Alive || (squad.HasClosestCanon && squad.ClosestCanon != canon))
            {
                continue;
            }
            float sqrDistance = VectorExtentions.SqrDistance2D(squad.ActualCenterOfSquad(), canonPosition);
            if (sqrDistance < closestSqrDistance)
            {
                closestSqrDistance = sqrDistance;
                closest = squad;
            }
        }
        if (closest != null)
        {
            closest.MoveTo(canonPosition);
        }
    }

    /// <summary>
    /// The empty canon nearest to position within maxDistance, or null.
    /// </summary>
    public EmptyCanon TryGetClosestCanonTo(Vector2 position, float maxDistance)
    {
        EmptyCanon closest = null;
        float closestSqrDistance = maxDistance * maxDistance;
        var emptyCanons = allSquads.emptyCanons;
        for (int i = 0; i < emptyCanons.Count; i++)
        {
            float sqrDistance = VectorExtentions.SqrDistance2D(emptyCanons[i].Position, position);
            if (sqrDistance <= closestSqrDistance)
            {
                closestSqrDistance = sqrDistance;
                closest = emptyCanons[i];
            }
        }
        return closest;
    }
}
