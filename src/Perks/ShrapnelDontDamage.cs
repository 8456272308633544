/*
 * Tells ExplosiveManager on initialization that shrapnel does not kill the perk's own team;
 * LevelEnded does nothing.
 */
namespace Perks
{
    public class ShrapnelDontDamage : Perk
    {
        protected override void OnInitialize()
        {
            ExplosiveManager.instance.SetDontKillByShrapnel(inTeam1, true);
        }

        public override void LevelEnded()
        {
        }
    }
}
