/*
 * Drives one row of a turnaround progress panel. The constructor finds the indicator image and two
 * labels under the given transform by child name. SetValues colors and fills them from the
 * requested, completed and in-progress flags: completed wins over in-progress, which wins over
 * requested but not started. A row that is not requested is grayed out with empty progress text.
 * The prefix is upper-cased and inserted into each localized status string.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TurnaroundProgressData
{
    private readonly Image progressIndicatorImage;
    private readonly TextMeshProUGUI progressDataText;
    private readonly TextMeshProUGUI progressText;

    public TurnaroundProgressData(Transform trans)
    {
        progressIndicatorImage = trans.Find("IndicationLight").GetComponent<Image>();
        progressDataText = trans.Find("ProgressText").GetComponent<TextMeshProUGUI>();
        progressText = trans.Find("Text").GetComponent<TextMeshProUGUI>();
    }

    public void SetValues(bool completedValue, bool inProgressValue, bool requestedValue, string progressValue, string prefix)
    {
        // The label color is reset on every call because the not-requested branch turns it gray.
        progressText.color = Color.white;

        if (requestedValue)
        {
            if (completedValue)
            {
                // Within a requested row, the indicator and the progress text share one color:
                // green when done, orange in progress, red when not started.
                progressIndicatorImage.color = DataPlaceholderColors.Instance.lightGreen;
                progressText.text = LocalizationManager.GetLocalizedValueVariables("TurnaroundProgressData.cs.key.3", new string[] { prefix.ToUpper() });
                progressDataText.text = progressValue;
                progressDataText.color = DataPlaceholderColors.Instance.lightGreen;
            } else if (inProgressValue)
            {
                progressIndicatorImage.color = DataPlaceholderColors.Instance.orange;
                progressText.text = LocalizationManager.GetLocalizedValueVariables("TurnaroundProgressData.cs.key.4", new string[] { prefix.ToUpper() });
                progressDataText.text = progressValue;
                progressDataText.color = DataPlaceholderColors.Instance.orange;
            } else
            {
                progressIndicatorImage.color = DataPlaceholderColors.Instance.lightRed;
                progressText.text = LocalizationManager.GetLocalizedValueVariables("TurnaroundProgressData.cs.key.5", new string[] { prefix.ToUpper() });
                progressDataText.text = progressValue;
                progressDataText.color = DataPlaceholderColors.Instance.lightRed;
            }
        } else
        {
            progressIndicatorImage.color = DataPlaceholderColors.Instance.gray;
            progressText.text = LocalizationManager.GetLocalizedValueVariables("TurnaroundProgressData.cs.key.6", new string[] { prefix.ToUpper() });
            progressText.color = DataPlaceholderColors.Instance.gray;
            // Only the progress text is cleared; its color is left as it was.
            progressDataText.text = "";
        }
    }

    public void SetValuesAsNotRequested(string prefix)
    {
        // Same result as the not-requested branch of SetValues, without needing the other flags.
        progressIndicatorImage.color = DataPlaceholderColors.Instance.gray;
        progressText.text = LocalizationManager.GetLocalizedValueVariables("TurnaroundProgressData.cs.key.6", new string[] { prefix.ToUpper() });
        progressText.color = DataPlaceholderColors.Instance.gray;
        progressDataText.text = "";
    }
}
