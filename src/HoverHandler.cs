/*
 * Forwards pointer enter and exit events to whatever actions are assigned; unassigned actions are
 * skipped.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class HoverHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Action onEnter, onExit;

    public void OnPointerEnter(PointerEventData eventData)
    {
        onEnter?.Invoke();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        onExit?.Invoke();
    }
}
