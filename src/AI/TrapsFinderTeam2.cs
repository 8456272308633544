using System.Collections.Generic;
using UnityEngine;

namespace AI
{
    /// <summary>
    /// Team 2's AI knowledge of team 1's traps and spikes (they register themselves through
    /// AddTrap). AiManager aims artillery at them and, through FindTraps, hands those its own front
    /// line has come near to team 2's engineers to disarm.
    /// </summary>
    public class TrapsFinderTeam2 : MonoBehaviour
    {
        public static TrapsFinderTeam2 instance;

        [SerializeField] private float findDistance = 10f;
        public List<Transform> spikes = new List<Transform>();

        private void Awake()
        {
            instance = this;
        }

        public void AddTrap(Transform trap)
        {
            spikes.Add(trap);
        }

        /// <summary>
        /// Team 2 advances toward smaller x, so a trap counts once its x is above the front line
        /// minus findDistance.
        /// </summary>
        public void FindTraps(float teamMaxPosition)
        {
            for (int i = spikes.Count - 1; i >= 0; i--)
            {
                if (spikes[i] == null)
                    spikes.RemoveAt(i);
                else if (spikes[i].position.x > teamMaxPosition - findDistance)
                    SquadEngineer.team2.AddTrapToDisable(spikes[i], null);
            }
        }
    }
}
