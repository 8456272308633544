using UnityEngine;

namespace AI
{
    /// <summary>
    /// The AI's view of one unit of its team (infantry squad, field cannon or civils). AiManager
    /// calls AiUpdate once a second: a unit that reached its target and has no enemy near waits
    /// there, then asks AiManager for the next rush position toward the enemy.
    /// </summary>
    public abstract class AiAbstract : MonoBehaviour
    {
        // Zones whose danger is above this block the unit. Zones are added with no danger, so -1
        // makes every zone count (enemy base, flag, fire, artillery and any spikes).
        [SerializeField] private int dangerPassingPower = -1;
        [SerializeField] private int maxOffsetFromDeadlyZone = 12;
        [SerializeField] private Vector2 waitTimeRange = new Vector2(5f, 15f);
        [SerializeField] private float arriveDistance = 2f;

        protected AiManager manager;
        protected bool team1;
        private Vector2 targetToMove;
        private bool defendBase;
        private float waitTime;

        public int DangerPassingPower => dangerPassingPower;
        public int MaxOffsetFromDeadlyZone => maxOffsetFromDeadlyZone;
        public bool DefendBase { get => defendBase; set => defendBase = value; }
        public abstract float CurrentPositionX { get; }

        public Vector2 TargetToMove
        {
            get => targetToMove;
            set
            {
                targetToMove = value;
                MoveTo(value);
            }
        }

        protected virtual void Awake()
        {
            team1 = CompareTag("Team1");
            manager = AiManager.GetAiManager(team1);
            ResetWaitTime();
        }

        public abstract void AiUpdate();

        protected abstract void MoveTo(Vector2 target);

        /// <summary>
        /// A new target is taken only when it does not lie past the current one toward the enemy:
        /// a new danger zone shortens a rush or sends the unit out of the zone, but never makes it
        /// skip its wait or turns a retreat around.
        /// </summary>
        public bool NewTargetToMoveIsRushing(float newTargetX)
        {
            return team1 ? newTargetX <= targetToMove.x : newTargetX >= targetToMove.x;
        }

        public void SetTargetToMoveAndResetWaitTime(Vector2 target)
        {
            TargetToMove = target;
            ResetWaitTime();
        }

        protected void ResetWaitTime()
        {
            waitTime = Random.Range(waitTimeRange.x, waitTimeRange.y) * manager.WaitTimeCoefficient;
        }

        protected bool Arrived => Mathf.Abs(CurrentPositionX - targetToMove.x) <= arriveDistance;

        /// <summary>
        /// One second of the wait at the target. Defenders hold their post; a unit on the way or
        /// fighting does not count down.
        /// </summary>
        protected void UpdateRush(bool hasEnemies)
        {
            if (defendBase || hasEnemies || !Arrived)
                return;
            waitTime -= 1f;
            if (waitTime <= 0)
            {
                SetTargetToMoveAndResetWaitTime(NextRushPosition());
            }
        }

        protected virtual Vector2 NextRushPosition()
        {
            return manager.GetRushPosition(this, CurrentPositionX);
        }
    }
}
