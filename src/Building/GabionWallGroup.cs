/*
 * Supplies BuildGroup with gabion pieces. Ghosts are spawned at startPos under this group, and
 * BuildGroup then spreads them by Step. Each piece costs team 1's gabion prices, so a group's
 * refund or charge is the piece count times those prices.
 */
using UnityEngine;

namespace Building
{
    /// <summary>
    /// A wall of gabions laid along the field's diagonal; built gabions go under the level's build
    /// objects.
    /// </summary>
    public class GabionWallGroup : BuildGroup
    {
        /// <summary>
        /// For 3 gabions placed at (x, y), halfLength is 1, so the first piece sits at (x - 0.23, y
        /// + 0.4) and the last at (x + 0.23, y - 0.4).
        /// </summary>
        protected override Vector2 Step => new Vector2(0.23f, -0.4f);
        protected override int PieceMoneyPrice => LevelSettings.instance.team1BuildingsPrices.gabionM;
        protected override int PieceWoodPrice => LevelSettings.instance.team1BuildingsPrices.gabionW;

        /// <summary>
        /// Must run before Start, which creates exactly gabionsCount ghosts.
        /// </summary>
        public void SetGabionCount(int gabionsCount, Vector3 pos, int index)
        {
            SetProperties(gabionsCount, pos, index);
        }

        protected override GameObject CreatePiece()
        {
            return Instantiate(EnviormentManager.instance.GetUncreatedGabionPrefab(), startPos, Quaternion.identity, transform);
        }

        protected override void CreateBuilt(Vector3 position, string engineerTag)
        {
            // Parented to the level's build objects, so the cover remains after the group destroys
            // itself.
            Instantiate(EnviormentManager.instance.GetGabionCoverPrefab(), position, Quaternion.identity, LevelSettings.instance.buildObjects);
        }
    }
}
