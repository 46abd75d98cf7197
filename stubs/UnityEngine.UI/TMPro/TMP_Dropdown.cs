// Stand-in for TextMesh Pro's TMP_Dropdown: a list of options (text and sprite) and the index of
// the chosen one, shown in the caption; choosing a different index raises onValueChanged. The
// option list is never drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text { get; set; }

            public Sprite image { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int chosen;

        private List<OptionData> optionList = new List<OptionData>();

        public List<OptionData> options => optionList;

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>The label showing the chosen option's text.</summary>
        public TMP_Text captionText { get; set; }

        /// <summary>The image showing the chosen option's sprite.</summary>
        public Image captionImage { get; set; }

        /// <summary>The image each option row of the list uses for its sprite.</summary>
        public Image itemImage { get; set; }

        /// <summary>
        /// Index of the chosen option, clamped to the options; a different index refreshes the
        /// caption and raises onValueChanged. Ignored while there are no options.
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

        /// <summary>Shows the chosen option (or nothing, without options) in the caption.</summary>
        public void RefreshShownValue()
        {
            OptionData data = chosen < options.Count ? options[chosen] : null;
            if (captionText != null)
                captionText.text = data != null ? data.text ?? "" : "";
            if (captionImage != null)
                captionImage.sprite = data?.image;
        }
    }
}
