/*
 * Sets the pool's ExplosionActivatesTrap flag at initialization, without checking the perk's team,
 * and LevelEnded leaves it set.
 */
namespace Perks
{
    public class ActivateTrapOnExplode : Perk
    {
        public override void LevelEnded()
        {
        }

        protected override void OnInitialize()
        {
            Pool.instance.ExplosionActivatesTrap = true;
        }
    }
}
