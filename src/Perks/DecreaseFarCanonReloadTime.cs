/*
 * Subtracts a constructor-given number of seconds from the far canon reload time of the perk's
 * team in ExplosiveManager at initialization, and LevelEnded does not restore it.
 */
namespace Perks
{
    public class DecreaseFarCanonReloadTime : Perk
    {
        private int decreaseSeconds = 5;

        public DecreaseFarCanonReloadTime(int decreaseTime)
        {
            decreaseSeconds = decreaseTime;
        }
            
        protected override void OnInitialize()
        {
            ExplosiveManager instance = ExplosiveManager.instance;
            // The subtraction is cumulative: if the reload time is 20, applying a perk of 5 twice
            // leaves 10.
            if (inTeam1)
            {
                instance.Team1FarCanonReloadTime -= decreaseSeconds;
            }
            else
            {
                instance.Team2FarCanonReloadTime -= decreaseSeconds;
            }
        }

        public override void LevelEnded()
        {
        }
    }
}
