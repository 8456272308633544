using UnityEngine;

namespace Building
{
    /// <summary>
    /// One trap to set: its ghost is the group's first child, and the built trap comes from the
    /// pool with the engineer's team.
    /// </summary>
    public class TrapGroup : BuildGroup
    {
        protected override Vector2 Step => Vector2.zero;
        protected override int PieceMoneyPrice => LevelSettings.instance.team1BuildingsPrices.trapM;
        protected override int PieceWoodPrice => LevelSettings.instance.team1BuildingsPrices.trapW;

        public void SetProperties(Vector3 pos, int index)
        {
            SetProperties(1, pos, index);
        }

        protected override GameObject CreatePiece()
        {
            return transform.GetChild(0).gameObject;
        }

        protected override void CreateBuilt(Vector3 position, string engineerTag)
        {
            Pool.instance.CreateTrap(position, engineerTag);
        }
    }
}
