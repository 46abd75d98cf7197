/*
 * Base for management panels. LoadPanel and HidePanel keep the isDisplayed flag in step with the
 * GameObject's active state, and both are virtual so subclasses can extend them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class ManagementPanelUI : MonoBehaviour
{
    [Header("--- Management Panel UI ---")]
    public Enums.ManagementPanelType managementPanelType;
    public bool isDisplayed = false;
    public bool initialLoadPerformed = false;

    public virtual void LoadPanel()
    {
        isDisplayed = true;
        Utils.AttemptEnableDisableGameObject(gameObject, true);
    }

    public virtual void HidePanel()
    {
        isDisplayed = false;
        Utils.AttemptEnableDisableGameObject(gameObject, false);
    }
}
