using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Contains the functions to handle the data about each generic process in a flight process container.
/// </summary>
public class ProcessDataHandler : MonoBehaviour
{
    public bool setMainCointainerBackgroundColor;

    public bool setMainContainerNotification;
    public TextMeshProUGUI dataText;
    public Image dataImage;
    public GameObject criticalityNotification;

    public Button investigateButton;

    /// <summary>
    /// Sets the data for the status of this container.
    /// </summary>
    public void SetDataText(string value, Color imageColor, Action onButtonClickCallback = null, bool valueIsCritical = false)
    {
        dataText.text = value;
        dataImage.color = imageColor;

        if (setMainCointainerBackgroundColor)
        {
            // Tints the parent row background with the same colour, brightness adjusted by 0.75,
            // so the row reflects this process status.
            transform.parent.GetComponent<Image>().color = Utils.GetBrigthnessAdjustedColorByPercentage(imageColor, 0.75f);
        }

        if (setMainContainerNotification)
        {
            Utils.AttemptEnableDisableGameObject(criticalityNotification.gameObject, valueIsCritical);
        }

        if (investigateButton != null)
        {
            // Rows are reused on every redraw, so old listeners are cleared first. Otherwise the
            // callbacks would stack up.
            investigateButton.onClick.RemoveAllListeners();
            if (onButtonClickCallback != null)
            {
                investigateButton.interactable = true;
                investigateButton.onClick.AddListener(() => onButtonClickCallback());
            }
            else
            {
                // Without a callback, the button stays visible but cannot be clicked.
                investigateButton.interactable = false;
            }
        }
    }
}
