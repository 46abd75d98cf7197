/*
 * Drives one icon button in a secondary tab bar. InitializeContainer caches the Button, the
 * background Image, the "Icon" and "SelectionImage" children and the HoverToolTip, and hides the
 * selection marker. SetButton fills these from a SecondTabButtonData, adds a click listener that
 * reports the data's panel pair and shows the marker, then activates the object. ResetButton
 * clears the same fields, removes all listeners and deactivates it, so a button can be set, reset
 * and set again without stacking click handlers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SecondTabButtonContainerUI : MonoBehaviour
{
    private Button button;
    private Image containerBackground;
    private Image icon;
    private Image selectionImage;
    private HoverToolTip hoverToolTip;

    public void InitializeContainer()
    {
        button = transform.GetComponent<Button>();
        containerBackground = transform.GetComponent<Image>();
        icon = transform.Find("Icon").GetComponent<Image>();
        selectionImage = transform.Find("SelectionImage").GetComponent<Image>();
        selectionImage.enabled = false;
        hoverToolTip = transform.GetComponent<HoverToolTip>();
    }

    public void SetButton(SecondTabButtonData buttonData, Action<Enums.ManagementPanelType, Enums.ManagementSpecificPanelType> clickAction, bool isSelected)
    {
        containerBackground.color = buttonData.containerBackgroundColor;
        icon.sprite = buttonData.iconSprite;
        icon.color = buttonData.iconColor;
        hoverToolTip.headerToDisplay = buttonData.hoverToolTipHeader;
        hoverToolTip.textToDisplay = buttonData.hoverToolTipText;

        button.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(buttonData.backgroundColor, true);
        containerBackground.color = Color.white;
        // The selection marker uses the normal color of the block just applied, so it matches the
        // button's resting tint.
        selectionImage.color = button.colors.normalColor;
        selectionImage.enabled = isSelected;

        // The click only turns this button's marker on. Turning it off on other buttons is left to
        // whoever handles clickAction or calls SetButton again.
        button.onClick.AddListener(() => {
            clickAction(buttonData.managementPanelTypeToDisplay, buttonData.specificManagmentPanelTypeToDisplay);
            selectionImage.enabled = true;
        });
        gameObject.SetActive(true);
    }

    public void ResetButton()
    {
        containerBackground.color = Color.white;
        icon.sprite = null;
        icon.color = Color.white;
        hoverToolTip.headerToDisplay = "";
        hoverToolTip.textToDisplay = "";
        // Removing every listener here keeps the next SetButton call from leaving the old
        // clickAction attached.
        button.onClick.RemoveAllListeners();
        selectionImage.enabled = false;
        gameObject.SetActive(false);
    }
}

/// <summary>
/// Marked Serializable so Unity can store and edit these fields as part of another serialized
/// object.
/// </summary>
[Serializable]
public class SecondTabButtonData {
    public Enums.ManagementPanelType managementPanelTypeToDisplay;
    public Enums.ManagementSpecificPanelType specificManagmentPanelTypeToDisplay;
    public string hoverToolTipHeader;
    public string hoverToolTipText;
    public Color containerBackgroundColor;
    public Sprite iconSprite;
    public Color iconColor;
    public bool isDisabled;
    public Enums.Colors backgroundColor;

    /// <summary>
    /// With backgroundColor set to custom, containerBackgroundColor keeps its serialized value.
    /// </summary>
    public void SetColor()
    {
        // SetColor always resets the icon to white, whatever was serialized.
        iconColor = Color.white;
        if(backgroundColor != Enums.Colors.custom)
        {
            containerBackgroundColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBasedOnEnum(backgroundColor);
        }
    }
}
