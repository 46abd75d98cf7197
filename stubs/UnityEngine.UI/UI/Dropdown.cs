// Stand-in for the engine's UnityEngine.UI.Dropdown: a list of text options and the index of the
// chosen one; choosing a different index raises onValueChanged. The option list is never drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int chosen;

        private List<OptionData> optionList = new List<OptionData>();

        public List<OptionData> options => optionList;

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>
        /// Index of the chosen option, clamped to the options; a different index raises
        /// onValueChanged. Ignored while there are no options.
        /// </summary>
        public int value
        {
            get => chosen;
            set
            {
                if (options.Count == 0)
                    return;
                int index = value < 0 ? 0 : (value > options.Count - 1 ? options.Count - 1 : value);
                if (index == chosen)
                    return;
                chosen = index;
                RefreshShownValue();
                onValueChanged.Invoke(chosen);
            }
        }

        public void AddOptions(List<string> optionTexts)
        {
            foreach (string option in optionTexts)
                options.Add(new OptionData { text = option });
            RefreshShownValue();
        }

        /// <summary>Removes every option and resets value to 0 without raising onValueChanged.</summary>
        public void ClearOptions()
        {
            options.Clear();
            chosen = 0;
            RefreshShownValue();
        }

        /// <summary>Updates the caption to the chosen option; this stand-in draws no caption.</summary>
        public void RefreshShownValue()
        {
        }

        /// <summary>Closes the option list; the list is never open here.</summary>
        public void Hide()
        {
        }
    }
}
