// Stand-in for Unity's UI LayoutElement (preferred size only, no layout pass) and Debug.LogWarning with a context object (the battle HUD calls them).
namespace UnityEngine
{
    public static partial class Debug
    {
        public static void LogWarning(object message, Object context) => LogWarning(message);
    }
}

namespace UnityEngine.UI
{
    public class LayoutElement : MonoBehaviour
    {
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }
}
