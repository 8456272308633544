/*
 * Sets the perk team's field canon speed in ExplosiveManager to a fixed 2.5, replacing the current
 * value rather than scaling it.
 */
namespace Perks
{
    public class IncreaseFieldCanonSpeed : Perk
    {
        public override void LevelEnded()
        {
        }

        protected override void OnInitialize()
        {
            if (inTeam1)
                ExplosiveManager.instance.Team1FieldCanonSpeed = 2.5f;
            else
                ExplosiveManager.instance.Team2FieldCanonSpeed = 2.5f;
        }
    }
}
