// Stand-in for Unity's Animator and RuntimeAnimatorController: holds the controller, speed, culling mode, parameter values, layer weights and
// the state last passed to Play; there is no state machine and nothing is animated.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public partial class RuntimeAnimatorController : Object
    {
    }

    public partial struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int shortNameHash, int fullPathHash)
        {
            this.shortNameHash = shortNameHash;
            this.fullPathHash = fullPathHash;
        }

        public int shortNameHash { get; }
        public int fullPathHash { get; }

        // Matches either the short state name or the full "Layer.State" path.
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == shortNameHash || hash == fullPathHash;
        }
    }

    public partial class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private AnimatorCullingMode m_CullingMode = AnimatorCullingMode.AlwaysAnimate;
        // The layers a controller would bring; a prefab sets m_LayerCount (1 = base layer only).
        [SerializeField] private int m_LayerCount = 1;
        private float speedValue = 1f;

        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        private readonly HashSet<int> triggers = new HashSet<int>();
        private readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();
        private readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();

        // Assigning a different controller starts it afresh: parameters and states are cleared.
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                if (ReferenceEquals(m_Controller, value))
                    return;
                m_Controller = value;
                bools.Clear();
                ints.Clear();
                triggers.Clear();
                states.Clear();
            }
        }

        public float speed
        {
            get => speedValue;
            set => speedValue = value;
        }

        public AnimatorCullingMode cullingMode
        {
            get => m_CullingMode;
            set => m_CullingMode = value;
        }

        // CRC-32 of the UTF-8 name: stable across runs and the same for equal names.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out bool v) ? v : triggers.Contains(id);

        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => ints[id] = value;

        // With no transitions to consume them, triggers stay set (GetBool reads them).
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id) => triggers.Add(id);

        // Layer -1 means the base layer.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (layer < 0)
                layer = 0;
            string shortName = stateName ?? string.Empty;
            int dot = shortName.LastIndexOf('.');
            string fullPath = stateName;
            if (dot >= 0)
                shortName = shortName.Substring(dot + 1);
            else
                fullPath = (layer == 0 ? "Base Layer" : "Layer " + layer) + "." + shortName;
            states[layer] = new AnimatorStateInfo(StringToHash(shortName), StringToHash(fullPath));
        }

        // The state last started with Play on that layer; before any Play it matches no name.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
            => states.TryGetValue(layerIndex, out AnimatorStateInfo info) ? info : default;

        public int layerCount => m_LayerCount;

        public void SetLayerWeight(int layerIndex, float weight)
        {
            if (layerIndex > 0)
                layerWeights[layerIndex] = weight;
        }

        // The base layer is always 1; the others hold what SetLayerWeight set (0 until then).
        public float GetLayerWeight(int layerIndex)
            => layerIndex == 0 ? 1f : layerWeights.TryGetValue(layerIndex, out float w) ? w : 0f;
    }
}
