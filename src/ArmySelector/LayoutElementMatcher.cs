using UnityEngine;
using UnityEngine.UI;

namespace ArmySelector
{
    /// <summary>
    /// Gives this object's LayoutElement the size of a reference rect, so the layout group sizes it
    /// like that rect.
    /// </summary>
    public class LayoutElementMatcher : MonoBehaviour
    {
        [SerializeField] private RectTransform matchTo;

        public void MatchProperties()
        {
            LayoutElement element = GetComponent<LayoutElement>();
            Rect rect = matchTo.rect;

            element.preferredWidth = rect.width;
            element.preferredHeight = rect.height;
        }
    }
}
