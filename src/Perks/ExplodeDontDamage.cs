/*
 * At initialization, sets ExplosiveManager's don't-kill-by-explosion setting to true for the
 * perk's team.
 */
namespace Perks
{
    public class ExplodeDontDamage : Perk
    {
        protected override void OnInitialize()
        {
            ExplosiveManager.instance.SetDontKillByExplosionTeam(inTeam1, true);
        }

        public override void LevelEnded()
        {
            
        }
    }
}
