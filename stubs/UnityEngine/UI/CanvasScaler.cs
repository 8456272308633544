// Stand-in for Unity's UI CanvasScaler: only the width/height match the game reads.
namespace UnityEngine.UI
{
    public partial class CanvasScaler : MonoBehaviour
    {
        [SerializeField] private float matchWidthOrHeightValue;

        public float matchWidthOrHeight
        {
            get => matchWidthOrHeightValue;
            set => matchWidthOrHeightValue = value;
        }
    }
}
