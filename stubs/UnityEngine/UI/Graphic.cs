// Stand-in for Unity's UI Graphic: colour and RectTransform access.
namespace UnityEngine.UI
{
    public abstract partial class Graphic : MonoBehaviour
    {
        [SerializeField] private Color colorValue = Color.white;

        public virtual Color color
        {
            get => colorValue;
            set => colorValue = value;
        }

        public RectTransform rectTransform => transform as RectTransform;
    }
}
