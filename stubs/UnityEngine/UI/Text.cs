// Stand-in for Unity's UI Text: holds the string; null is stored as empty, as in Unity.
namespace UnityEngine.UI
{
    public partial class Text : Graphic
    {
        [SerializeField] private string textValue = string.Empty;

        public virtual string text
        {
            get => textValue;
            set => textValue = value ?? string.Empty;
        }
    }
}
