/*
 * Sets the controller-wide rifle shoot coefficient to 1000 and the reload coefficient to 0.3,
 * without checking the perk's team.
 */
namespace Perks
{
    public class GodRifles : Perk
    {
        public override void LevelEnded()
        {
        }

        protected override void OnInitialize()
        {
            AllSquadsController.instance.rifleShootCoefficient = 1000;
            AllSquadsController.instance.rifleReloadCoefficient = 0.3f;
        }
    }
}
