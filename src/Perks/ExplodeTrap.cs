/*
 * While a level runs, listens to the static Trap.OnTrapActivatedBool event and, for traps of the
 * perk's own team, triggers a canon-hit explosion at the trap's position. LevelEnded unsubscribes
 * so the handler does not outlive the level.
 */
using UnityEngine;

namespace Perks
{
    public class ExplodeTrap : Perk
    {
        protected override void OnInitialize()
        {
            Trap.OnTrapActivatedBool.AddListener(OnTrapActivated);
        }

        public override void LevelEnded()
        {
            Trap.OnTrapActivatedBool.RemoveListener(OnTrapActivated);
        }

        private void OnTrapActivated(bool team1Trap, Vector2 position)
        {
            // Traps belonging to the other team are ignored.
            if (team1Trap == inTeam1)
            {
                ExplosiveManager.instance.ExplodeCanonHitExplosion(position, team1Trap, true, true, true, true);
            }
        }
    }
}
