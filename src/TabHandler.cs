/*
 * A side tab that opens its configured management panel and plays slide-out and slide-in
 * animations on hover.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TabHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Enums.ManagementPanelType managementPanelType;
    public Enums.ManagementSpecificPanelType managementSpecificPanelType;

    Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void OpenTab()
    {
        // The display call is passed as a callback, and ShowManagementPanel decides when to invoke
        // it.
        ManagementPanelController.Instance.ShowManagementPanel(InvokeDisplayManagementPanel);
    }

    public void InvokeDisplayManagementPanel(bool status)
    {
        ManagementPanelController.Instance
            .DisplayManagementPanel(managementPanelType, managementSpecificPanelType);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The animator is optional; without one, hovering does nothing.
        if (animator != null)
        {
            animator.Play("SideButtonOut");
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (animator != null)
        {
            animator.Play("SideButtonIn");
        }
    }
}
