// Stand-in for Unity's Rect: only the members the game calls.
namespace UnityEngine
{
    // x and y are the minimum corner; width and height may be negative.
    [System.Serializable]
    public partial struct Rect
    {
        private float m_XMin;
        private float m_YMin;
        private float m_Width;
        private float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        public float x { get => m_XMin; set => m_XMin = value; }
        public float y { get => m_YMin; set => m_YMin = value; }
        public float width { get => m_Width; set => m_Width = value; }
        public float height { get => m_Height; set => m_Height = value; }

        public Vector2 size => new Vector2(m_Width, m_Height);

        /// <summary>
        /// Unlike Unity, where setting xMin, xMax, yMin or yMax moves that edge and keeps the
        /// opposite one, these four are read-only in this stub.
        /// </summary>
        public float xMin => System.Math.Min(m_XMin, m_XMin + m_Width);
        public float xMax => System.Math.Max(m_XMin, m_XMin + m_Width);
        public float yMin => System.Math.Min(m_YMin, m_YMin + m_Height);
        public float yMax => System.Math.Max(m_YMin, m_YMin + m_Height);

        public override string ToString() =>
            string.Format(System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
    }
}
