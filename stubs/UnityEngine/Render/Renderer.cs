// Stand-in for Unity's Renderer and SpriteRenderer: hold the values the game sets (sprite, colour, flips, order, size...) and work out bounds; draw nothing.
namespace UnityEngine
{
    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public partial class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private Material m_Material;
        private bool materialInstanced;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        // Stored as a 16-bit value, so it is clamped to -32768..32767.
        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = Mathf.Clamp(value, short.MinValue, short.MaxValue);
        }

        public Material sharedMaterial
        {
            get => m_Material;
            set
            {
                m_Material = value;
                materialInstanced = false;
            }
        }

        // Reading gives this renderer its own copy of the shared material, made on first read.
        public Material material
        {
            get
            {
                if (!materialInstanced && m_Material != null)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    materialInstanced = true;
                }
                return m_Material;
            }
            set => sharedMaterial = value;
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public partial class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_FlipX;
        [SerializeField] private bool m_FlipY;
        [SerializeField] private SpriteDrawMode m_DrawMode = SpriteDrawMode.Simple;
        [SerializeField] private Vector2 m_Size = new Vector2(1f, 1f);
        [SerializeField] private SpriteMaskInteraction m_MaskInteraction = SpriteMaskInteraction.None;

        // In Simple mode, assigning a sprite also sets size to the sprite's size in units.
        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                m_Sprite = value;
                if (m_DrawMode == SpriteDrawMode.Simple && value != null)
                    m_Size = value.bounds.size;
            }
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public bool flipX
        {
            get => m_FlipX;
            set => m_FlipX = value;
        }

        public bool flipY
        {
            get => m_FlipY;
            set => m_FlipY = value;
        }

        public SpriteDrawMode drawMode
        {
            get => m_DrawMode;
            set => m_DrawMode = value;
        }

        // The size drawn in Sliced and Tiled modes, in local units.
        public Vector2 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        public SpriteMaskInteraction maskInteraction
        {
            get => m_MaskInteraction;
            set => m_MaskInteraction = value;
        }

        // World-space box around the sprite (or the tiled size) after flips and the transform.
        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null)
                    return base.bounds;
                Vector2 localSize;
                Vector2 localCenter;
                if (m_DrawMode == SpriteDrawMode.Simple)
                {
                    Bounds b = m_Sprite.bounds;
                    localSize = b.size;
                    localCenter = b.center;
                }
                else
                {
                    Rect r = m_Sprite.rect;
                    Vector2 pivot01 = new Vector2(r.width > 0f ? m_Sprite.pivot.x / r.width : 0.5f, r.height > 0f ? m_Sprite.pivot.y / r.height : 0.5f);
                    localSize = m_Size;
                    localCenter = new Vector2((0.5f - pivot01.x) * m_Size.x, (0.5f - pivot01.y) * m_Size.y);
                }
                if (m_FlipX)
                    localCenter.x = -localCenter.x;
                if (m_FlipY)
                    localCenter.y = -localCenter.y;

                Transform t = transform;
                float minX = float.MaxValue, minY = float.MaxValue, minZ = float.MaxValue;
                float maxX = float.MinValue, maxY = float.MinValue, maxZ = float.MinValue;
                for (int i = 0; i < 4; i++)
                {
                    float x = localCenter.x + ((i & 1) == 0 ? -0.5f : 0.5f) * localSize.x;
                    float y = localCenter.y + ((i & 2) == 0 ? -0.5f : 0.5f) * localSize.y;
                    Vector3 p = t.TransformPoint(new Vector3(x, y, 0f));
                    minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
                    minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
                    minZ = Mathf.Min(minZ, p.z); maxZ = Mathf.Max(maxZ, p.z);
                }
                Vector3 min = new Vector3(minX, minY, minZ);
                Vector3 max = new Vector3(maxX, maxY, maxZ);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }
}
