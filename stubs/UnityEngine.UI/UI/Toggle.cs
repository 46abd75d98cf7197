// Stand-in for the engine's UnityEngine.UI.Toggle: an on/off Selectable that raises onValueChanged
// whenever isOn changes.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        private bool on;

        /// <summary>Setting a different value raises onValueChanged with it.</summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value)
                    return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }

        /// <summary>Sets isOn without raising onValueChanged.</summary>
        public void SetIsOnWithoutNotify(bool value)
        {
            on = value;
        }

        /// <summary>A left click on an active, interactable toggle flips isOn.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            if (!CanReceiveClick())
                return;
            isOn = !isOn;
        }
    }
}
