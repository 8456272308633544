using UnityEngine;

namespace AI
{
    /// <summary>
    /// The AI's view of one field cannon, added to the cannon squad's object. Each cannon keeps
    /// its own lane (yPos). A cannon whose enemies came closer than it can fight falls back to its
    /// base and tells AiManager, which then hires cannons and snipers for a while.
    /// </summary>
    public class AiCanon : AiAbstract
    {
        [SerializeField] private float minDistanceToEnemy = 5f;

        public float yPos;
        private CanonSquad canonSquad;
        private bool goingBack;

        public int HP => canonSquad.CanonScript.Health;
        public override float CurrentPositionX => canonSquad.PositionX;

        protected override void Awake()
        {
            canonSquad = GetComponent<CanonSquad>();
            base.Awake();
        }

        public override void AiUpdate()
        {
            bool hasEnemies = canonSquad.NearEnemies.Count != 0;
            if (goingBack)
            {
                goingBack = !Arrived;
            }
            else if (manager.SquadCanGoBack && !DefendBase && hasEnemies && canonSquad.MinimalDistanceToEnemy < minDistanceToEnemy)
            {
                goingBack = true;
                SetTargetToMoveAndResetWaitTime(new Vector2(manager.RandomPositionNearBase.x, yPos));
                manager.CanonSquadGoBack(this);
                return;
            }
            UpdateRush(hasEnemies);
        }

        protected override Vector2 NextRushPosition()
        {
            return manager.GetRushPosition(this, CurrentPositionX, yPos + Random.Range(-1f, 1f));
        }

        protected override void MoveTo(Vector2 target)
        {
            canonSquad.SetTargetToMove(target);
        }

        private void OnDestroy()
        {
            manager.DestroyCanon(this);
        }
    }
}
