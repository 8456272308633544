/*
 * Shows one item in the selection menu: a description text, or the localized DESC_EMPY phrase when
 * nothing is chosen, and an action button whose label, enabled state and click listener the caller
 * sets. It also has a slots-left counter with a colour swatch that can be hidden as a whole. It
 * holds no state beyond its UI references, and every setter writes straight to a Text, Image,
 * Button or GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ArmySelector
{
    public class Description : MonoBehaviour
    {
        [SerializeField] private Text mainDescription;
        [Space]
        [SerializeField] private Button button;
        [SerializeField] private Text buttonText;
        [Space]
        [SerializeField] private GameObject slotsInfoParent;
        [SerializeField] private Image slotColor;
        [SerializeField] private Text leftCountText;

        public void AddButtonClickEvent(UnityAction action)
        {
            button.onClick.AddListener(action);
        }

        public void SetButtonText(string text)
        {
            buttonText.text = text;
        }

        public void SetButtonInteractable(bool value)
        {
            button.interactable = value;
        }

        public void SetNoneDescription()
        {
            mainDescription.text = Localization.Instance.GetPhrase("DESC_EMPY");
        }

        public void SetDescription(string text)
        {
            mainDescription.text = text;
        }

        public void SetSlotsLeftActive(bool value)
        {
            slotsInfoParent.SetActive(value);
        }

        public void SetSlotColor(Color color)
        {
            slotColor.color = color;
        }

        public void SetSlotLeftCount(int leftCount)
        {
            leftCountText.text = CachedStrings.IntToString(leftCount);
        }
    }
}
