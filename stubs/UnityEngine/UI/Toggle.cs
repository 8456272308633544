// Stand-in for Unity's UI Toggle: isOn raises onValueChanged on change; Click() flips it like a user click.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public partial class Toggle : Selectable
    {
        [Serializable]
        public partial class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool isOnValue;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => isOnValue;
            set => Set(value, true);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        public void Click()
        {
            if (IsClickable())
                isOn = !isOn;
        }

        /// <summary>
        /// No toggle group is consulted and no checkmark is faded, unlike Unity's Set.
        /// </summary>
        private void Set(bool value, bool notify)
        {
            if (isOnValue == value)
                return;
            isOnValue = value;
            if (notify)
                onValueChanged.Invoke(value);
        }
    }
}
