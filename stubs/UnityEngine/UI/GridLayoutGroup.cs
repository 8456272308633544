// Stand-in for Unity's UI GridLayoutGroup: cell size and column count are held, no layout is done.
namespace UnityEngine.UI
{
    public partial class GridLayoutGroup : MonoBehaviour
    {
        [SerializeField] private Vector2 cellSizeValue = new Vector2(100f, 100f);
        [SerializeField] private int constraintCountValue = 2;

        public Vector2 cellSize
        {
            get => cellSizeValue;
            set => cellSizeValue = value;
        }

        public int constraintCount
        {
            get => constraintCountValue;
            set => constraintCountValue = Mathf.Max(1, value);
        }
    }
}
