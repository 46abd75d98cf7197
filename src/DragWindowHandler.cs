/*
 * Lets this handle object drag its parent window by moving the parent with the mouse.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Purpose: Lets VERY simple drag and drop windows happen.

public class DragWindowHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private Vector2 offset;
    private GameObject containerBeingDragged;

    private void Awake()
    {
        RectTransform rt = GetComponent<RectTransform>();
        // Stores the handle's local position inside the parent, captured once. Example: a handle
        // at (0, 200) with the mouse at (500, 700) puts the parent at (500, 500).
        offset = new Vector2(rt.localPosition.x, rt.localPosition.y);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        containerBeingDragged = transform.parent.gameObject;
        // Raycasts are off during the drag so pointer events reach what lies beneath; the parent
        // needs a CanvasGroup.
        containerBeingDragged.GetComponent<CanvasGroup>().blocksRaycasts = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        containerBeingDragged.transform.position = new Vector2(Input.mousePosition.x - offset.x, Input.mousePosition.y - offset.y);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        containerBeingDragged.GetComponent<CanvasGroup>().blocksRaycasts = true;
        containerBeingDragged = null;
    }
}
