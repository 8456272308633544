/*
 * Multiplies the bag capacity of the perk team's engineer squad by a constructor-given coefficient
 * at initialization. When that team has no engineer squad, it logs an error and leaves the
 * capacity unchanged.
 */
using UnityEngine;

namespace Perks
{
    public class IncreaseWoodInEngineerHand : Perk
    {
        private SquadEngineer squad;
        private float increaseCoefficient = 2f;

        public IncreaseWoodInEngineerHand(float increaseCoefficient)
        {
            this.increaseCoefficient = increaseCoefficient;
        }

        protected override void OnInitialize()
        {
            squad = inTeam1 ? SquadEngineer.team1 : SquadEngineer.team2;
            if (squad != null)
            {
                int maxBag = squad.MaxRecourceInBag;
                // The cast truncates toward zero, so a bag of 5 with a coefficient of 1.5 becomes
                // 7, not 7.5.
                maxBag = (int)(maxBag * increaseCoefficient);
                squad.MaxRecourceInBag = maxBag;
            }
            else
                Debug.LogError("Нет объекта отряда инженеров. Перк не активирован!");

        }

        public override void LevelEnded()
        {
        }
    }
}
