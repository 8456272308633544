// Stand-in for Unity's UI Text: holds the string (null is stored as empty, as in Unity) and the alignment;
// with TextAnchor and TextAlignment.
namespace UnityEngine
{
    public enum TextAlignment { Left, Center, Right }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine.UI
{
    public partial class Text : Graphic
    {
        [SerializeField] private string textValue = string.Empty;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public virtual string text
        {
            get => textValue;
            set => textValue = value ?? string.Empty;
        }

        public TextAnchor alignment
        {
            get => m_Alignment;
            set => m_Alignment = value;
        }
    }
}
