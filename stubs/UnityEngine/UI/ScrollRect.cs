// Stand-in for Unity's UI ScrollRect: only the vertical scroll position the game sets.
namespace UnityEngine.UI
{
    public partial class ScrollRect : MonoBehaviour
    {
        [SerializeField] private float verticalNormalizedPositionValue = 1f;

        public float verticalNormalizedPosition
        {
            get => verticalNormalizedPositionValue;
            set => verticalNormalizedPositionValue = Mathf.Clamp01(value);
        }
    }
}
