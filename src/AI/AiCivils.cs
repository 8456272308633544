using UnityEngine;

namespace AI
{
    /// <summary>
    /// The AI's view of its team's civils squad (one per team, on levels with a capture flag).
    /// They rush like the squads; fleeing when scared is the civils squad's own business.
    /// </summary>
    public class AiCivils : AiAbstract
    {
        private SquadCivils squadCivils;

        public int CivilsCount => squadCivils.civilians.Count;
        public override float CurrentPositionX => squadCivils.PositionX;

        protected override void Awake()
        {
            squadCivils = GetComponent<SquadCivils>();
            base.Awake();
        }

        public override void AiUpdate()
        {
            if (CivilsCount != 0)
                UpdateRush(false);
        }

        protected override void MoveTo(Vector2 target)
        {
            squadCivils.SetTargetToMove(target);
        }
    }
}
