// Stand-in for Unity's AudioMixer and AudioMixerGroup: a mixer holds the exposed float values set on it; nothing is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public partial class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        // False (and 0) for a name never set.
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public partial class AudioMixerGroup : Object
    {
    }
}
