// Stand-in for Unity's RectTransform: only the members the game uses (sizes and anchored position, no layout).
namespace UnityEngine
{
    public partial class RectTransform : Transform
    {
        [SerializeField] private Vector2 anchoredPositionValue;
        [SerializeField] private Vector2 sizeDeltaValue = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get => anchoredPositionValue;
            set => anchoredPositionValue = value;
        }

        public Vector2 sizeDelta
        {
            get => sizeDeltaValue;
            set => sizeDeltaValue = value;
        }

        // Centred pivot and no anchor stretching: the rect is sizeDelta around the origin.
        public Rect rect => new Rect(-sizeDeltaValue.x * 0.5f, -sizeDeltaValue.y * 0.5f, sizeDeltaValue.x, sizeDeltaValue.y);

        /// <summary>Bottom-left, top-left, top-right, bottom-right of the rect in world space.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
