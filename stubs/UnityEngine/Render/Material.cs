// Stand-in for Unity's Material and Shader: named assets that renderers hold; nothing is shaded.
namespace UnityEngine
{
    public partial class Shader : Object
    {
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
