/*
 * Shows a rating as a coloured icon, a percentage label and an arrow for the change since the
 * previous value. Every public method first runs Initialize once. Initialize looks up the
 * children, falls back to the object's own Image when there is no Icon child, and hides the arrow.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RatingContainerUI : MonoBehaviour
{
    public Image Icon { get; set; }
    TextMeshProUGUI percentage;
    Image valueChangeDirectionArrow;

    bool isInitialized;

    void Initialize()
    {
        Icon = transform.Find("Icon")?.GetComponent<Image>();
        if (Icon == null)
        {
            Icon = transform.GetComponent<Image>();
        }
        percentage = transform.Find("Text")?.GetComponent<TextMeshProUGUI>();
        valueChangeDirectionArrow = transform.Find("Arrow")?.GetComponent<Image>();
        if(valueChangeDirectionArrow != null)
        {
            valueChangeDirectionArrow.enabled = false;
        }
        isInitialized = true;
    }

    /// <summary>
    /// values[0] is the current rating and values[1] the previous one, and the colour comes from
    /// the current value. Approximately equal values hide the arrow; a rise shows the up arrow in
    /// lightGreen and a fall shows the down arrow in lightRed, so 0.6 after 0.5 gives a green up
    /// arrow.
    /// </summary>
    public void SetContainerValues(float[] values)
    {
        if (!isInitialized) Initialize();
        float value = values[0];
        float previousValue = values[1];
        Color color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetLightColorBasedOnRatingValue(value);
        Icon.color = color;
        percentage.color = color;
        percentage.text = value.ToString("P0");
        if (Mathf.Approximately(value, previousValue))
        {
            valueChangeDirectionArrow.enabled = false;
            return;
        }

        valueChangeDirectionArrow.enabled = true;
        bool isUp = value > previousValue;
        valueChangeDirectionArrow.sprite = isUp ? SingletonNonDestroy<DataPlaceholderUI>.Instance.ratingUpArrow : SingletonNonDestroy<DataPlaceholderUI>.Instance.ratingDownArrow;
        valueChangeDirectionArrow.color = isUp ? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
    }

    public void SetContainerIconColor(float value)
    {
        if (!isInitialized) Initialize();
        Icon.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetLightColorBasedOnRatingValue(value);
    }

    /// <summary>
    /// Greys the icon and label at half opacity and shows "N/A"; the text and arrow steps are
    /// skipped when those children are absent.
    /// </summary>
    public void DisableContainer()
    {
        if (!isInitialized) Initialize();
        Color color = Utils.Opacity(SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGray, 0.5f);
        Icon.color = color;
        if (percentage != null)
        {
            percentage.color = color;
            percentage.text = "N/A";
        }
        if(valueChangeDirectionArrow != null)
        {
            valueChangeDirectionArrow.enabled = false;
        }
    }
}
