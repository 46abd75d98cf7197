/*
 * Forwards pointer clicks from any mouse button to the assignable onClick action, ignoring them
 * when none is set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ClickHandler : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
  public Action onClick;

  public void OnPointerClick(PointerEventData eventData)
  {
    if (this.onClick == null)
      return;
    this.onClick();
  }
}
