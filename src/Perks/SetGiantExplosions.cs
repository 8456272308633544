/*
 * Switches ExplosiveManager to giant explosions for the perk's team on initialization; LevelEnded
 * does nothing.
 */
namespace Perks
{
    public class SetGiantExplosions : Perk
    {
        public override void LevelEnded()
        {

        }

        protected override void OnInitialize()
        {
            ExplosiveManager.instance.SetGiantExplosion(inTeam1, true);
        }
    }
}
