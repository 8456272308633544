// Stand-in for Unity's UI Image: only the members the game calls (sprite, fillAmount).
namespace UnityEngine.UI
{
    public partial class Image : Graphic
    {
        [SerializeField] private Sprite spriteValue;
        [SerializeField] private float fillAmountValue = 1f;

        public Sprite sprite
        {
            get => spriteValue;
            set => spriteValue = value;
        }

        public float fillAmount
        {
            get => fillAmountValue;
            set => fillAmountValue = Mathf.Clamp01(value);
        }
    }
}
