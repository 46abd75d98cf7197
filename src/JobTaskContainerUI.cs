/*
 * Renders one job task as a list row: its type, operator, location, status, start, length and end
 * times, and a type icon, with a hover highlight that reveals a button for centering the camera on
 * the task. InitializeContainer must run first, because it caches the child components by
 * hierarchy path and records the resting background color. SetContainerValues then stores the task
 * and fills every field from it. UpdateContainerValues re-renders from that stored task. The
 * pointer handlers switch between the highlight color with the visible locate button and the
 * recorded resting color with the button hidden.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class JobTaskContainerUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    /// <summary>
    /// Set by SetContainerValues and read by the locate button's listener when it is clicked, so
    /// the button targets whichever task was rendered last.
    /// </summary>
    public JobTaskModel currentJobTask;
    public Image containerBackground;
    private Image jobTaskIconImage;
    private Text jobTaskTypeText;
    private Text operatorIdentifierValueText;
    private Text locationValueText;
    private Text statusValueText;
    private Text startTimeValueText;
    private Text lengthTimeValueText;
    private Text endTimeValueText;
    private Button locateJobTaskButton;
    
    /// <summary>
    /// Resting color that HideOptions restores after a hover highlight; captured in
    /// InitializeContainer and refreshed by UpdateSetContainerBackgroundColor.
    /// </summary>
    private Color containerBackgroundColor;
    public Color containerHighlightColor;
    public RectTransform rectTransform;

    /// <summary>
    /// Overwritten on every render with the object found for the task's first reference ID; it may
    /// be null when no object matches.
    /// </summary>
    private PlaceableObject tempLocationObject;

    /// <summary>
    /// Each child is found by a fixed name path, so a renamed or missing child makes Find return
    /// null and the chained GetComponent throw here. Each call also registers one more click
    /// listener on the locate button.
    /// </summary>
    public void InitializeContainer() {
        containerBackground = GetComponent<Image>();
        rectTransform = GetComponent<RectTransform>();
        containerBackgroundColor = containerBackground.color;

        jobTaskIconImage = transform.Find("JobTaskIcon").Find("IconImage").GetComponent<Image>();
        jobTaskTypeText = transform.Find("TypeText").GetComponent<Text>();
        operatorIdentifierValueText = transform.Find("OperatorIdentifierValueText").GetComponent<Text>();
        locationValueText = transform.Find("LocationValueText").GetComponent<Text>();
        statusValueText = transform.Find("StatusValueText").GetComponent<Text>();
        startTimeValueText = transform.Find("JobTaskTimeData").Find("StartTimeValueText").GetComponent<Text>();
        lengthTimeValueText = transform.Find("JobTaskTimeData").Find("LengthTimeValueText").GetComponent<Text>();
        endTimeValueText = transform.Find("JobTaskTimeData").Find("EndTimeValueText").GetComponent<Text>();
        locateJobTaskButton = transform.Find("LocateJobTaskButton").GetComponent<Button>();
        // The lambda reads currentJobTask when clicked, not when registered, so it needs no
        // re-registration when the row shows another task.
        locateJobTaskButton.onClick.AddListener(() => CameraController.Instance.CenterCameraOnObject(currentJobTask.jobTaskLocationData.jobTaskStartLocation));
        // Starts hidden; DisplayOptions shows it only while the pointer is over the row.
        locateJobTaskButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// The field is assigned first because DetermineStatusText and SetJobTaskIcon read
    /// currentJobTask rather than the parameter.
    /// </summary>
    public void SetContainerValues(JobTaskModel jobTask) {
        currentJobTask = jobTask;

        jobTaskTypeText.text = Singleton<JobTaskController>.Instance.GetJobTaskTypeText(currentJobTask);

        // Unassigned tasks show a localized placeholder instead of an operator identifier.
        if (jobTask.isAssigned) {
            operatorIdentifierValueText.text = currentJobTask.jobTaskOperatorIdentifier;
        } else {
            operatorIdentifierValueText.text = LocalizationManager.GetLocalizedValue("JobTaskContainerUI.cs.key.14");
        }
        
        // Only the first reference ID names the location, so an empty ID list throws here. If no
        // object matches, a localized fallback is shown instead of a name.
        tempLocationObject = BuildingController.Instance.GetObjectByReferenceID<PlaceableObject>(currentJobTask.jobTaskLocationData.jobTaskObjectReferenceIDs[0]);
        locationValueText.text = tempLocationObject != null ? tempLocationObject.ObjectName : LocalizationManager.GetLocalizedValue("JobTaskContainerUI.cs.key.15");

        DetermineStatusText();

        startTimeValueText.text = Utils.GetTimeBasedOnUnitSystem(currentJobTask.startTime, GameSettingManager.AmPM);
        // Only the Hours and Minutes parts are passed to the localized template, so no separate
        // day count is shown.
        lengthTimeValueText.text = LocalizationManager.GetLocalizedValueVariables("JobTaskContainerUI.cs.key.16", new string[]{ currentJobTask.jobTaskTimeLength.Hours.ToString(), currentJobTask.jobTaskTimeLength.Minutes.ToString() });
        endTimeValueText.text = Utils.GetTimeBasedOnUnitSystem(currentJobTask.completionTime, GameSettingManager.AmPM);

        SetJobTaskIcon();
    }

    /// <summary>
    /// Re-renders from the stored task, for example after its status changes; SetContainerValues
    /// must have been called once before, or currentJobTask is unset.
    /// </summary>
    public void UpdateContainerValues() {
        SetContainerValues(currentJobTask);
    }

    /// <summary>
    /// Call after recoloring the background from outside; otherwise the next HideOptions would put
    /// back the color recorded earlier.
    /// </summary>
    public void UpdateSetContainerBackgroundColor() {
        containerBackgroundColor = containerBackground.color;
    }

    private void SetJobTaskAsPrioritized() {
        currentJobTask.isPrioritized = true;
    }

    private void SetJobTaskIcon() {
        // Employee tasks use sprite 0 and every other task type uses sprite 1.
        jobTaskIconImage.sprite = currentJobTask.jobTaskType == Enums.JobTaskType.Employee ? SingletonNonDestroy<DataPlaceholder>.Instance.jobTaskTypeSprites[0] : SingletonNonDestroy<DataPlaceholder>.Instance.jobTaskTypeSprites[1];
    }
    public void DisplayOptions() {
        containerBackground.color = containerHighlightColor;
        locateJobTaskButton.gameObject.SetActive(true);
    }

    public void HideOptions() {
        containerBackground.color = containerBackgroundColor;
        locateJobTaskButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each known status sets both the text and its color. A status matching none of these branches
    /// leaves the text and color from the previous render unchanged.
    /// </summary>
    private void DetermineStatusText() {

        if (currentJobTask.statusType == Enums.JobTaskStatusType.Cancelled) {

            statusValueText.text = LocalizationManager.GetLocalizedValue("JobTaskContainerUI.cs.key.18");
            statusValueText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.darkRed;

        } else if (currentJobTask.statusType == Enums.JobTaskStatusType.Blocked) {

            statusValueText.text = LocalizationManager.GetLocalizedValue("JobTaskContainerUI.cs.key.19");
            statusValueText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack;

        } else if (currentJobTask.statusType == Enums.JobTaskStatusType.OnTime) {

            statusValueText.text = LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.43");
            statusValueText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGreen;

        } else if (currentJobTask.statusType == Enums.JobTaskStatusType.Initiated) {

            statusValueText.text = LocalizationManager.GetLocalizedValue("JobTaskContainerUI.cs.key.21");
            statusValueText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGreen;

        } else if (currentJobTask.statusType == Enums.JobTaskStatusType.Delayed) { 

            statusValueText.text = LocalizationManager.GetLocalizedValue("AirTrafficController.cs.key.44");
            statusValueText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;

        } else if (currentJobTask.statusType == Enums.JobTaskStatusType.Completed) {

            statusValueText.text = LocalizationManager.GetLocalizedValue("JobTaskContainerUI.cs.key.23");
            statusValueText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGreen;

        }
    }

    /// <summary>
    /// Called by the EventSystem when the pointer enters or leaves the row, which needs a
    /// raycast-receiving graphic on this object.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData) {
        DisplayOptions();
    }

    public void OnPointerExit(PointerEventData eventData) {
        HideOptions();
    }
}
