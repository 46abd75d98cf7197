// Stand-in for the engine's UnityEngine.EventSystems.EventSystem: the current selection and the
// pointer-over-UI state. Nothing is raycast here; the host tells whether the pointer is over UI.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        /// <summary>The active event system; an enabled EventSystem makes itself current.</summary>
        public static EventSystem current { get; set; }

        private GameObject selected;

        /// <summary>
        /// Whether the pointer is over a UI object. Without rendering nothing can find that out,
        /// so it is false until the host sets it.
        /// </summary>
        public bool pointerOverGameObject { get; set; }

        public GameObject currentSelectedGameObject => selected;

        protected virtual void OnEnable()
        {
            current = this;
        }

        protected virtual void OnDisable()
        {
            if (current == this)
                current = null;
        }

        /// <summary>
        /// Makes selectedObject the selection; the Selectable on the old selection is told it lost
        /// it and the one on the new selection that it got it.
        /// </summary>
        public void SetSelectedGameObject(GameObject selectedObject)
        {
            if (selected == selectedObject)
                return;

            GameObject previous = selected;
            selected = selectedObject;
            Selectable deselected = previous != null ? previous.GetComponent<Selectable>() : null;
            if (deselected != null)
                deselected.OnDeselected();
            Selectable newlySelected = selectedObject != null ? selectedObject.GetComponent<Selectable>() : null;
            if (newlySelected != null)
                newlySelected.OnSelected();
        }

        public bool IsPointerOverGameObject()
        {
            return pointerOverGameObject;
        }

        /// <summary>Clears raycastResults; there are no graphics here for the ray to hit.</summary>
        public void RaycastAll(PointerEventData eventDataPosition, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
        }
    }
}
