// Stand-in for Unity's Camera: orthographic projection between screen pixels and world units; renders nothing.
namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        private float? aspectValue;

        [field: SerializeField] public bool orthographic { get; set; } = true;
        [field: SerializeField] public float orthographicSize { get; set; } = 5f;

        public float aspect
        {
            get => aspectValue ?? (float)Screen.width / Screen.height;
            set => aspectValue = value;
        }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.SceneObjects())
                    if (go.CompareTag("MainCamera") && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled)
                            return c;
                    }
                return null;
            }
        }

        /// <summary>
        /// Unlike Unity, this projection and its inverse below ignore the orthographic flag, the
        /// camera's rotation and its viewport rect, and always map the full screen
        /// orthographically.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            return new Vector3(
                p.x + (position.x / Screen.width * 2f - 1f) * halfWidth,
                p.y + (position.y / Screen.height * 2f - 1f) * halfHeight,
                p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            return new Vector3(
                ((position.x - p.x) / halfWidth + 1f) * 0.5f * Screen.width,
                ((position.y - p.y) / halfHeight + 1f) * 0.5f * Screen.height,
                position.z - p.z);
        }
    }
}
