/*
 * Turns on AllSquadsController.SoldiersInstantExploding on initialization; the flag takes no team.
 */
namespace Perks
{
    public class SoldiersExplode : Perk
    {
        public override void LevelEnded()
        {
        }

        protected override void OnInitialize()
        {
            AllSquadsController.instance.SoldiersInstantExploding = true;
        }
    }
}
