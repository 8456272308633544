// Stand-in for Unity's Material and Shader: named assets that renderers hold; nothing is shaded.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        private Shader(string name) { this.name = name; }

        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out Shader shader))
                found[name] = shader = new Shader(name);
            return shader;
        }
    }

    public partial class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? string.Empty : shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
        }

        public Shader shader { get; set; }
    }
}
