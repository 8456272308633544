using UnityEngine;

namespace AI
{
    /// <summary>
    /// The AI's view of one infantry squad, added to the squad's object by AllSquadsController. A
    /// squad heavily outnumbered while rushing falls back to its base and tells AiManager, which
    /// then hires snipers for a while.
    /// </summary>
    public class AiSquad : AiAbstract
    {
        private SquadScript squadScript;
        private InfantrySquadType type;
        private bool goingBack;

        public SquadScript SquadScript => squadScript;
        public int SoldiersCount => squadScript.Soldiers.Count;
        public override float CurrentPositionX => squadScript.ActualCenterOfSquadX();

        protected override void Awake()
        {
            squadScript = GetComponent<SquadScript>();
            type = squadScript.squadSpawnType;
            base.Awake();
        }

        public override void AiUpdate()
        {
            if (goingBack)
            {
                goingBack = !Arrived;
            }
            else if (manager.SquadCanGoBack && !DefendBase && squadScript.ApproximatelyEnemiesCount > SoldiersCount * 2)
            {
                goingBack = true;
                SetTargetToMoveAndResetWaitTime(manager.RandomPositionNearBase);
                manager.SquadGoBack(this);
                return;
            }
            UpdateRush(squadScript.HasEnemies);
        }

        protected override void MoveTo(Vector2 target)
        {
            squadScript.MoveTo(target);
        }

        private void OnDestroy()
        {
            manager.DestroySquad(this, type);
        }
    }
}
