/*
 * Supplies BuildGroup with garbage heaps. Ghosts are spawned under this group at startPos, and
 * each built heap is placed under the building manager. Per-piece prices come from team 1's
 * garbage prices.
 */
using UnityEngine;

namespace Building
{
    /// <summary>
    /// A barricade of garbage heaps in a diagonal row.
    /// </summary>
    public class GarbageGroup : BuildGroup
    {
        /// <summary>
        /// Heaps are 0.28 apart in x and 0.5 down in y, wider than the gabion step.
        /// </summary>
        protected override Vector2 Step => new Vector2(0.28f, -0.5f);
        protected override int PieceMoneyPrice => LevelSettings.instance.team1BuildingsPrices.garbageM;
        protected override int PieceWoodPrice => LevelSettings.instance.team1BuildingsPrices.garbageW;

        /// <summary>
        /// Hides the protected base method to make it public; call it before Start creates the
        /// pieces.
        /// </summary>
        public new void SetProperties(int garbageCount, Vector3 pos, int index)
        {
            base.SetProperties(garbageCount, pos, index);
        }

        protected override GameObject CreatePiece()
        {
            return Instantiate(EnviormentManager.instance.GetUncreatedGarbage(), startPos, Quaternion.identity, transform);
        }

        protected override void CreateBuilt(Vector3 position, string engineerTag)
        {
            // Parented to the building manager, not this group, so the heap outlives the group.
            Instantiate(EnviormentManager.instance.GetGarbagePrefab(), position, Quaternion.identity, build.transform);
        }
    }
}
