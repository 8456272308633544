/*
 * Supplies BuildGroup with spike fields whose size is spikesInSpikes. It sets the ghost prefab and
 * the per-piece price from that size. When a field is built, it becomes a Spikes object tagged
 * with the engineer's team.
 */
using UnityEngine;

namespace Building
{
    /// <summary>
    /// A row of spike fields, each of spikesInSpikes spikes; a built field belongs to the team of
    /// the engineer who built it.
    /// </summary>
    public class SpikesGroup : BuildGroup
    {
        /// <summary>
        /// Stays at 3 unless SetSpikesCount gives another size.
        /// </summary>
        private int spikesInSpikes = 3;

        protected override Vector2 Step => new Vector2(0.46f, -0.8f);
        /// <summary>
        /// With spikesInSpikes 3 and a spike money price of 10, a piece costs 30, and a two-piece
        /// group costs 60.
        /// </summary>
        protected override int PieceMoneyPrice => spikesInSpikes * LevelSettings.instance.team1BuildingsPrices.spikeM;
        protected override int PieceWoodPrice => spikesInSpikes * LevelSettings.instance.team1BuildingsPrices.spikeW;

        public void SetSpikesCount(int spikesCount, int spikesInSpikes, Vector3 pos, int index)
        {
            this.spikesInSpikes = spikesInSpikes;
            SetProperties(spikesCount, pos, index);
        }

        protected override GameObject CreatePiece()
        {
            // The ghost prefab is chosen by the field's spike count.
            return Instantiate(EnviormentManager.instance.GetUncreatedSpikes(spikesInSpikes), startPos, Quaternion.identity, transform);
        }

        protected override void CreateBuilt(Vector3 position, string engineerTag)
        {
            Spikes spikes = Instantiate(EnviormentManager.instance.GetSpikes(), position, Quaternion.identity, build.transform).GetComponent<Spikes>();
            // The count and the team tag are set before Initialize, and the multiplayer id is
            // given whether the builder is team 1.
            spikes.spikesCount = spikesInSpikes;
            spikes.tag = engineerTag;
            spikes.Initialize();
            spikes.InitializeMultiplayerId(engineerTag == "Team1");
        }
    }
}
