// Stand-in for Unity's TextAlignment, TextAnchor, Text.alignment and RectTransform.GetWorldCorners (the shared helpers and chat pop-ups call them).
namespace UnityEngine
{
    public enum TextAlignment { Left, Center, Right }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public partial class RectTransform
    {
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

namespace UnityEngine.UI
{
    public partial class Text
    {
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public TextAnchor alignment
        {
            get => m_Alignment;
            set => m_Alignment = value;
        }
    }
}
