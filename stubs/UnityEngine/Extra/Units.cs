// Stands in for the Animator layer members (layerCount, SetLayerWeight) and Mathf.Sin the unit classes call.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator
    {
        // The layers a controller would bring; a prefab sets m_LayerCount (1 = base layer only).
        [SerializeField] private int m_LayerCount = 1;
        private readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();

        public int layerCount => m_LayerCount;

        public void SetLayerWeight(int layerIndex, float weight)
        {
            if (layerIndex > 0)
                layerWeights[layerIndex] = weight;
        }

        // The weight last set on a layer (base layer 1, others 0 until set).
        internal float StoredLayerWeight(int layerIndex)
            => layerIndex == 0 ? 1f : layerWeights.TryGetValue(layerIndex, out float w) ? w : 0f;
    }

    public static partial class Mathf
    {
        public static float Sin(float f) => (float)System.Math.Sin(f);
    }
}
