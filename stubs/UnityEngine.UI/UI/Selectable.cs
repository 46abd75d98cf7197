// Stand-in for the engine's UnityEngine.UI.Selectable: the base of the interactive widgets, holding
// whether they take input, their state tints, navigation and the graphic they tint.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;

        public Navigation navigation { get; set; }

        public Graphic targetGraphic { get; set; }

        /// <summary>The target graphic when it is an Image.</summary>
        public Image image
        {
            get => targetGraphic as Image;
            set => targetGraphic = value;
        }

        /// <summary>Whether the widget takes input.</summary>
        public bool IsInteractable()
        {
            return interactable;
        }

        /// <summary>Makes this object the current EventSystem's selection; nothing happens without one.</summary>
        public void Select()
        {
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>Told by the EventSystem that this object became the selection.</summary>
        internal virtual void OnSelected()
        {
        }

        /// <summary>Told by the EventSystem that this object stopped being the selection.</summary>
        internal virtual void OnDeselected()
        {
        }

        /// <summary>Active in the hierarchy, enabled, and interactable.</summary>
        internal bool CanReceiveClick()
        {
            return isActiveAndEnabled && IsInteractable();
        }
    }
}
