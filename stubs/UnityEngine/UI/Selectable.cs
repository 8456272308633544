// Stand-in for Unity's UI Selectable: interactable flag, target graphic and colour block.
namespace UnityEngine.UI
{
    public partial class Selectable : MonoBehaviour
    {
        [SerializeField] private bool interactableValue = true;
        [SerializeField] private Graphic targetGraphicValue;
        [SerializeField] private ColorBlock colorsValue = ColorBlock.Default;

        public bool interactable
        {
            get => interactableValue;
            set => interactableValue = value;
        }

        // Unset, it falls back to a Graphic on the same object, as the editor assigns on adding the control.
        public Graphic targetGraphic
        {
            get
            {
                if (targetGraphicValue == null)
                    targetGraphicValue = GetComponent<Graphic>();
                return targetGraphicValue;
            }
            set => targetGraphicValue = value;
        }

        public ColorBlock colors
        {
            get => colorsValue;
            set => colorsValue = value;
        }

        protected bool IsClickable() => interactableValue && isActiveAndEnabled;

        protected virtual void Awake()
        {
        }
    }
}
