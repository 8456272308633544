/*
 * For the team currently in control, enables the squads controller's CanonShootBetweenPoints mode
 * and updates the canvas canon-mode text. For the other team it does nothing.
 */
namespace Perks
{
    public class ArtilleryShootBetweenPoints : Perk
    {
        public override void LevelEnded()
        {
        }

        protected override void OnInitialize()
        {
            AllSquadsController instance = AllSquadsController.instance;
            if (inTeam1 != instance.CurrentTeamIs1)
            {
                return;
            }

            instance.CanonShootBetweenPoints = true;
            CanvasManager.instance.SetInCanonModeText(LocalizationManager.GetInCanonModeText(true));

        }
    }
}
