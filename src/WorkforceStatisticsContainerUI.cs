using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents a visual representation of a WorkforceStatistics object. Made to be dynamically instantiated and customized through code.
/// </summary>
public class WorkforceStatisticsContainerUI : MonoBehaviour
{
    #region MEMBERS
    /// <summary>
    /// Read only once, during initialization. Changing it later has no effect on a container that
    /// is already initialized.
    /// </summary>
    public bool displayBackground = true;

    private Image containerBackground;
    private Image iconImage;
    private TextMeshProUGUI workforceTypeText;
    private TextMeshProUGUI workforceAvailableText;
    private TextMeshProUGUI nbrOfClaimedJobsText;
    private TextMeshProUGUI nbrOfUnclaimedJobsText;
    private TextMeshProUGUI jobLoadText;
    private bool isInitialized;
    #endregion

    /// <summary>
    /// Called on first use instead of in Awake, so SetContainerValues works even when called before
    /// this object has run its own setup.
    /// </summary>
    private void InitializeContainer()
    {
        containerBackground = transform.GetComponent<Image>();
        containerBackground.enabled = displayBackground;
        iconImage = transform.Find("Icon").GetComponent<Image>();
        workforceTypeText = transform.Find("WorkforceTypeText").GetComponent<TextMeshProUGUI>();
        workforceAvailableText = transform.Find("WorkforceAvailableText").GetComponent<TextMeshProUGUI>();
        nbrOfClaimedJobsText = transform.Find("NbrOfClaimedJobsText").GetComponent<TextMeshProUGUI>();
        nbrOfUnclaimedJobsText = transform.Find("NbrOfUnclaimedJobsText").GetComponent<TextMeshProUGUI>();
        jobLoadText = transform.Find("JobLoadText").GetComponent<TextMeshProUGUI>();

        isInitialized = true;
    }

    /// <summary>
    /// Updates the UI elements of the workforce statistics container with the provided values.
    /// </summary>
    /// <param name="containerBackgroundColor">Background color of the container.</param>
    /// <param name="icon">Icon representing the task/workforce in its view.</param>
    /// <param name="workforceType">Labelling for the type of the workforce.</param>
    /// <param name="nbrOfWorkforceAvailable">Number representing the workforce available to accomplish a task.</param>
    /// <param name="nbrOfClaimedJobs">Number of tasks claimable by an available workforce instance.</param>
    /// <param name="nbrOfUnclaimedJobs">Number of tasks waiting to be claimed by an available workforce instance.</param>
    /// <param name="jobLoad">Ratio object comparing #ofTasks to #ofWorkforce.</param>
    public void SetContainerValues(Color containerBackgroundColor, Sprite icon, string workforceType, int nbrOfWorkforceAvailable,
        int nbrOfClaimedJobs, int nbrOfUnclaimedJobs, string jobLoad)
    {
        // Resets the scale, which can be altered when the container is parented under a layout.
        transform.localScale = Vector3.one;

        if (!isInitialized)
        {
            InitializeContainer();
        }

        containerBackground.color = containerBackgroundColor;
        iconImage.sprite = icon;
        // Resets any tint so the icon shows in its own colors.
        iconImage.color = Color.white;
        workforceTypeText.text = workforceType;
        workforceAvailableText.text = nbrOfWorkforceAvailable.ToString();
        nbrOfClaimedJobsText.text = nbrOfClaimedJobs.ToString();
        nbrOfUnclaimedJobsText.text = nbrOfUnclaimedJobs.ToString();
        jobLoadText.text = jobLoad;
    }
}
