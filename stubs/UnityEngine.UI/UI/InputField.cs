// Stand-in for the engine's UnityEngine.UI.InputField: an editable text field. Setting a different
// text raises onValueChanged; losing focus raises onEndEdit with the text.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string content = "";
        private bool focused;

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        /// <summary>The label that shows the text.</summary>
        public Text textComponent { get; set; }

        /// <summary>The field's text (null is kept as ""); a different value raises onValueChanged.</summary>
        public string text
        {
            get => content;
            set
            {
                string newText = value ?? "";
                if (content == newText)
                    return;
                content = newText;
                if (textComponent != null)
                    textComponent.text = content;
                onValueChanged.Invoke(content);
            }
        }

        /// <summary>Whether the field is taking typed input.</summary>
        public bool isFocused => focused;

        /// <summary>Starts editing an active, interactable field and makes it the EventSystem's selection.</summary>
        public void ActivateInputField()
        {
            if (!isActiveAndEnabled || !IsInteractable())
                return;
            focused = true;
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>Stops editing; if the field was being edited, raises onEndEdit with the text.</summary>
        public void DeactivateInputField()
        {
            if (!focused)
                return;
            focused = false;
            onEndEdit.Invoke(content);
        }

        internal override void OnSelected()
        {
            ActivateInputField();
        }

        internal override void OnDeselected()
        {
            DeactivateInputField();
        }
    }
}
