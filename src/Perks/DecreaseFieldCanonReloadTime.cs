/*
 * Lowers the field canon reload time of the perk's team in ExplosiveManager by the constructor's
 * value, once per initialization, and nothing restores it when the level ends.
 */
namespace Perks
{
    public class DecreaseFieldCanonReloadTime : Perk
    {
        private int decreaseTime = 5;

        public DecreaseFieldCanonReloadTime(int decreaseTime)
        {
            this.decreaseTime = decreaseTime;
        }

        protected override void OnInitialize()
        {
            if (inTeam1)
                ExplosiveManager.instance.Team1FieldCanonReloadTime -= decreaseTime;
            else
                ExplosiveManager.instance.Team2FieldCanonReloadTime -= decreaseTime;
        }

        public override void LevelEnded()
        {
        }
    }
}
