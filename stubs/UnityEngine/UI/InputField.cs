// Stand-in for Unity's legacy UI InputField: only the text the game reads and writes.
namespace UnityEngine.UI
{
    public partial class InputField : Selectable
    {
        [SerializeField] private string textValue = string.Empty;

        public string text
        {
            get => textValue;
            set => textValue = value ?? string.Empty;
        }
    }
}
