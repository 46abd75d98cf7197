// Stand-in for Modern UI Pack's switch (namespace Michsky.UI.ModernUIPack): an on/off switch that
// holds its state and reports changes through toggleEvent.
using System;
using UnityEngine;

namespace Michsky.UI.ModernUIPack
{
    public class SwitchManager : MonoBehaviour
    {
        /// <summary>Called with the new state whenever Toggle is assigned.</summary>
        public Action<bool> toggleEvent;

        private bool isOn;

        /// <summary>Whether the player can flip the switch; the state itself can always be set from code.</summary>
        public bool Interactable { get; set; } = true;

        /// <summary>The switch state. Assigning it raises toggleEvent, even when the value is unchanged.</summary>
        public bool Toggle
        {
            get { return isOn; }
            set
            {
                isOn = value;
                toggleEvent?.Invoke(value);
            }
        }

        /// <summary>Sets the state without raising toggleEvent.</summary>
        public bool ToggleNoInvoke
        {
            set { isOn = value; }
        }

        /// <summary>Sets the state with the switch animation and without raising toggleEvent (no animation here).</summary>
        public bool AnimateToggleNoInvoke
        {
            set { isOn = value; }
        }
    }
}
