// Stand-in for Unity's Bounds: only the members the game calls.
namespace UnityEngine
{
    // An axis-aligned box given by its center and full size.
    [System.Serializable]
    public partial struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }

        public override string ToString() => "Center: " + m_Center + ", Extents: " + m_Extents;
    }
}
