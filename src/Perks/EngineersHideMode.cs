/*
 * Puts the perk team's engineer squad into IsHiding mode at initialization, and does nothing when
 * that team has no engineer squad.
 */
namespace Perks
{
    public class EngineersHideMode : Perk
    {
        public override void LevelEnded()
        {
        }

        protected override void OnInitialize()
        {
            SquadEngineer engineers = inTeam1 ? SquadEngineer.team1 : SquadEngineer.team2;
            if (engineers != null)
                engineers.IsHiding = true;

        }
    }
}
