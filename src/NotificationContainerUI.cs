/*
 * Shows one notification as a pooled UI card: category icon and color, occurrence count, severity
 * badge, relative time, text, optional investigate and clear buttons, and optional Yes/No or OK
 * dialog buttons. Within the pool, Initialize caches children and hides the card, Launch shows it,
 * SetContainerValues fills it, and Reset clears it back to the captured defaults. DestroyContainer
 * removes the notification from NotificationController unless the card sits in the overlay and
 * removal is not forced, then asks the notifications panel to disable its overlay and calls the
 * owner's onDestroy callback. Overlay cards for deletable notifications close themselves after a
 * delay and a fade.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NotificationContainerUI : MonoBehaviour, IPoolableObject {

    /// <summary>
    /// Copied from the notification when it is a WorldNotification, otherwise null; cleared on
    /// Reset.
    /// </summary>
    public byte[] notificationObjectReference;
    public Notification currentNotification;

    private Image containerBackground;
    private Button containerButton;
    private CanvasGroup canvasGroup;

    // Notification content
    private Image notificationCategoryImage;
    private Image notificationCategoryContainerBackground;
    private Image severityIconBackgound;
    private Button investigateButton;
    private Button clearButton;
    private TextMeshProUGUI nbrOfNotificationOccurrencesValueText;
    private TextMeshProUGUI severityIconText;
    private TextMeshProUGUI timeIconText;
    private TextMeshProUGUI notificationText;
    private LayoutElement interactionRowLayoutElement;
    private LayoutElement notificationTextLayoutElement;

    // Notification buttons
    private Transform buttonRowTransform;
    private Button OKButton;
    private Button yesButton;
    private Button noButton;

    // Misc
    private bool isDisplayedInOverlay = false;
    /// <summary>
    /// Supplied by the owner in SetContainerValues and invoked by DestroyContainer with the
    /// notification and false; cleared on Reset so a reused card never calls a previous owner.
    /// </summary>
    public Action<Notification, bool> onDestroy;

    // Colors
    private Color originalContainerColor;
    private Color originalNotificationTextColor;

    public Enums.ObjectPoolType ObjectPoolType => Enums.ObjectPoolType.UI;
    /// <summary>
    /// Runs once per pooled instance; caches child references by name path and leaves the card
    /// hidden until Launch.
    /// </summary>
    public void Initialize() {
        //ContainerBackground component
        containerBackground = GetComponent<Image>();

        //InteractionRow component
        Transform interactionRow = transform.Find("InteractionRow").transform;

        containerBackground = transform.GetComponent<Image>();
        // The card ignores raycasts until SetOnClickListener enables them for notifications with a
        // click action.
        containerBackground.raycastTarget = false;
        containerBackground.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelLightColor.Opacity(0.5f);
        

        containerButton = transform.GetComponent<Button>();
        canvasGroup = transform.GetComponent<CanvasGroup>();
        

        notificationCategoryImage = interactionRow.Find("NotificationCategoryIcon/Icon").GetComponent<Image>();
        notificationCategoryContainerBackground = interactionRow.Find("NotificationCategoryIcon").GetComponent<Image>();

        nbrOfNotificationOccurrencesValueText = interactionRow.Find("OccurrenceCounter/ValueText").GetComponent<TextMeshProUGUI>();

        severityIconText = interactionRow.Find("SeverityIcon/Text").GetComponent<TextMeshProUGUI>();
        severityIconBackgound = interactionRow.Find("SeverityIcon").GetComponent<Image>();

        timeIconText = interactionRow.Find("TimeIcon/Text").GetComponent<TextMeshProUGUI>();
        interactionRow.Find("TimeIcon").GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelDarkGray;

        investigateButton = interactionRow.Find("InvestigateButton").GetComponent<Button>();
        clearButton = interactionRow.Find("CloseButton").GetComponent<Button>();

        investigateButton.onClick.AddListener(() => InvestigateNotification());
        clearButton.onClick.AddListener(() => DestroyContainer());

        notificationText = transform.Find("NotificationText").GetComponent<TextMeshProUGUI>();
        interactionRowLayoutElement = interactionRow.GetComponent<LayoutElement>();
        notificationTextLayoutElement = notificationText.GetComponent<LayoutElement>();
        
        

        buttonRowTransform = transform.Find("ButtonRow");
        OKButton = buttonRowTransform.Find("OKButton").GetComponent<Button>();
        yesButton = buttonRowTransform.Find("YesButton").GetComponent<Button>();
        noButton = buttonRowTransform.Find("NoButton").GetComponent<Button>();

        DisableAllButtons();
        Utils.AttemptEnableDisableGameObject(gameObject, false);

        // Captured after the half-opacity panel color was applied, so Reset restores that color
        // rather than the prefab's.
        originalContainerColor = containerBackground.color;
        originalNotificationTextColor = notificationText.color;
    }

    /// <summary>
    /// Alpha is reset because fading may have left the group at 0.5 or 0.
    /// </summary>
    public void Launch() {
        Utils.AttemptEnableDisableGameObject(gameObject, true);
        canvasGroup.alpha = 1f;
    }

    public void Reset() {        
        // Sets the notification to the front so newer ones always appear to the right
        transform.SetAsFirstSibling();

        Utils.AttemptEnableDisableGameObject(gameObject, false);
        containerBackground.color = originalContainerColor;
        notificationText.color = originalNotificationTextColor;
        notificationText.fontStyle = FontStyles.Normal;

        currentNotification = null;
        onDestroy = null;
        notificationObjectReference = null;

        notificationCategoryImage.sprite = null;
        notificationCategoryContainerBackground.color = Color.white;

        nbrOfNotificationOccurrencesValueText.text = "";
        // The occurrence badge stays hidden; SetContainerValues shows it only for counts above
        // zero.
        Utils.AttemptEnableDisableGameObject(nbrOfNotificationOccurrencesValueText.transform.parent.gameObject, false);

        severityIconText.text = "";
        severityIconBackgound.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelDarkGray;

        Utils.AttemptEnableDisableGameObject(investigateButton.gameObject, false);
        Utils.AttemptEnableDisableGameObject(clearButton.gameObject, false);

        timeIconText.text = "";
        notificationText.text = "";

        isDisplayedInOverlay = false;
        canvasGroup.alpha = 1f;
    }

    /// <summary>
    /// Parts set only under a condition, such as the occurrence badge and the emergency colors,
    /// depend on Reset having restored the defaults first.
    /// </summary>
    public void SetContainerValues(Notification notification, bool isDisplayedInOverlay, bool minimizeLayoutElementValues, Action<Notification, bool> onDestroy, bool disableInteractionButtons = false) {
        this.currentNotification = notification;
        this.onDestroy = onDestroy;
        this.notificationObjectReference = notification is WorldNotification ? ((WorldNotification)notification).objectReference : null;

        // Replaces any listener left from a previous notification on this pooled card.
        SetOnClickListener(notification.onClickAction);

        notificationCategoryImage.sprite = notification.categoryIcon;
        notificationCategoryContainerBackground.color = notification.categoryColor;

        if (notification.nbrOfOccurrences > 0) {
            nbrOfNotificationOccurrencesValueText.text = notification.nbrOfOccurrences.ToString();
            Utils.AttemptEnableDisableGameObject(nbrOfNotificationOccurrencesValueText.transform.parent.gameObject, true);
        }

        severityIconText.text = notification.severityText;
        severityIconBackgound.color = notification.severityColor;

        // Interaction buttons follow the notification's flags unless the caller disables both.
        if (!disableInteractionButtons) {
            Utils.AttemptEnableDisableGameObject(investigateButton.gameObject, currentNotification.IsInvestigatable);
            Utils.AttemptEnableDisableGameObject(clearButton.gameObject, notification.IsDeletable);
        } else {
            Utils.AttemptEnableDisableGameObject(investigateButton.gameObject, false);
            Utils.AttemptEnableDisableGameObject(clearButton.gameObject, false);
        }
        
        // Emergencies get a red background when critical and light green otherwise, with bold
        // white text; Reset undoes all three.
        if (notification.isEmergency) {
            containerBackground.color = notification.isCritical ? SingletonNonDestroy<DataPlaceholderColors>.Instance.red : SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
            notificationText.color = Color.white;
            notificationText.fontStyle = FontStyles.Bold;
        }

        System.DateTime now = Singleton<TimeController>.Instance.GetCurrentContinuousTime();

        // Today
        if (now.Date == notification.occuranceTime.Time.Date) {
            this.timeIconText.text = LocalizationManager.GetLocalizedValueVariables("NotificationContainerUI.cs.key.15", new string[] { Utils.GetTimeBasedOnUnitSystem(notification.occuranceTime.Time, GameSettingManager.AmPM) });
        } else if (now.AddDays(-1).Date == notification.occuranceTime.Time.Date) {  //Yesterday
            this.timeIconText.text = LocalizationManager.GetLocalizedValueVariables("NotificationContainerUI.cs.key.16", new string[] { Utils.GetTimeBasedOnUnitSystem(notification.occuranceTime.Time, GameSettingManager.AmPM) });
        } else { // Earlier
            this.timeIconText.text = LocalizationManager.GetLocalizedValueVariables("NotificationContainerUI.cs.key.17", new string[] { Utils.RoundToNearestGivenNumber((float)(now - notification.occuranceTime.Time).TotalDays, 1).ToString(), Utils.GetTimeBasedOnUnitSystem(notification.occuranceTime.Time, GameSettingManager.AmPM) });
        }

        this.notificationText.text = notification.Text;

        // In the overlay the clear button is hidden even when set above, and deletable
        // notifications start the timed close. Only cards shown outside the overlay mark the
        // notification as seen.
        this.isDisplayedInOverlay = isDisplayedInOverlay;
        if (isDisplayedInOverlay) {
            Utils.AttemptEnableDisableGameObject(clearButton.gameObject, false);
            if (notification.IsDeletable) {
                InvokeTimedDestroyContainer(5);
            }
        } else {
            currentNotification.hasBeenSeen = true;
        }

        // Both layout elements get a minimum width of 280 for the compact layout.
        if (minimizeLayoutElementValues) {
            interactionRowLayoutElement.minWidth = 280;
            notificationTextLayoutElement.minWidth = 280;
        }

        // isFading is stored on the notification, so a faded notification is faded again whenever
        // it is re-rendered.
        if (currentNotification.isFading) {
            FadeContainer();
        }

        // Notification is dialog. Populate its buttons.
        if (notification.IsDialog) {
            Utils.AttemptEnableDisableGameObject(buttonRowTransform.gameObject, true);

            if (notification.dialogConfirmAction != null) {
                Utils.AttemptEnableDisableGameObject(OKButton.gameObject, false);

                Utils.AttemptEnableDisableGameObject(yesButton.gameObject, true);
                Utils.AttemptEnableDisableGameObject(noButton.gameObject, true);
                if (notification.isEmergency) {
                    yesButton.GetComponentInChildren<TextMeshProUGUI>(true).text = LocalizationManager.GetLocalizedValue("generic.key.capital-accept");
                    noButton.GetComponentInChildren<TextMeshProUGUI>(true).text = LocalizationManager.GetLocalizedValue("NotificationContainerUI.cs.key.0");
                }
                // Old listeners are removed because the card is reused from the pool; otherwise a
                // previous notification's handlers would also fire.
                yesButton.onClick.RemoveAllListeners();
                noButton.onClick.RemoveAllListeners();

                yesButton.onClick.AddListener(() => { 
                    notification.dialogConfirmAction(notification.dialogObjectReferenceID, true);
                    // Yes closes the card only when deleteOnConfirmation is set, while No always
                    // closes it. Both force removal so the notification leaves the controller even
                    // from the overlay.
                    if (notification.deleteOnConfirmation) {
                        DestroyContainer(true);
                    }
                });
                noButton.onClick.AddListener(() => { 
                    notification.dialogConfirmAction(notification.dialogObjectReferenceID, false);
                    DestroyContainer(true); 
                });

                // Interactivity is restored because FadeContainer and InvokeTimedDestroyContainer
                // turn it off.
                yesButton.interactable = true; 
                noButton.interactable = true;
            } else if (notification.dialogOKAction != null) {
                Utils.AttemptEnableDisableGameObject(OKButton.gameObject, true);
            
                Utils.AttemptEnableDisableGameObject(yesButton.gameObject, false);
                Utils.AttemptEnableDisableGameObject(noButton.gameObject, false);

                OKButton.onClick.RemoveAllListeners();
                OKButton.onClick.AddListener(() => { notification.dialogOKAction(); DestroyContainer(true); });
                OKButton.interactable = true;
            }
        } else {
            DisableAllButtons();
        }
    }

    private void SetOnClickListener(Enums.NotificationOnClickAction type) {
        containerButton.onClick.RemoveAllListeners();
        // Only notifications with a click action make the card catch clicks.
        containerBackground.raycastTarget = type == Enums.NotificationOnClickAction.None ? false : true;

        switch (type) {
            case Enums.NotificationOnClickAction.OpenManagementProject:
                containerButton.onClick.AddListener(() => { Singleton<UIController>.Instance.OpenManagementPanel(Enums.ManagementPanelType.Operations, Enums.ManagementSpecificPanelType.AdminProjects); });
                break;
            case Enums.NotificationOnClickAction.OpenManagementOperations:
                containerButton.onClick.AddListener(() => { Singleton<UIController>.Instance.OpenManagementPanel(Enums.ManagementPanelType.Operations, Enums.ManagementSpecificPanelType.OperationsOverview); });
                break;
            case Enums.NotificationOnClickAction.OpenManagementInbox:
                containerButton.onClick.AddListener(() => { Singleton<UIController>.Instance.OpenManagementPanel(Enums.ManagementPanelType.Email, Enums.ManagementSpecificPanelType.InboxOverview); });
                break;
            case Enums.NotificationOnClickAction.OpenInvestigationPanel:
                containerButton.onClick.AddListener(() => { Singleton<InvestigationPanelUI>.Instance.TryLoadPanel(currentNotification); });
                break;
            case Enums.NotificationOnClickAction.ToggleTerminals:
                containerButton.onClick.AddListener(() => { 
                    Singleton<UIController>.Instance.ShowHideTerminals(true);
                    // The floor comes from the position's z value cast to int, so 2.9 selects
                    // floor 2.
                    FloorManager.SetFloor((int)currentNotification.position.z);
                    Singleton<CameraController>.Instance.CenterCameraOnObject(currentNotification.position, 0);
                });
                break;
            default:
                break;
        }
    }

    private void InvestigateNotification() {
        NotificationController.Instance.InvestigateNotification(currentNotification);
    }

    /// <summary>
    /// Hides the row and every dialog button directly, without the Utils helper.
    /// </summary>
    private void DisableAllButtons() {
        buttonRowTransform.gameObject.SetActive(false);
        OKButton.gameObject.SetActive(false);
        yesButton.gameObject.SetActive(false);
        noButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Without forceRemove an overlay card only closes itself and leaves the notification in the
    /// controller, which is the path the timed close takes. Dialog buttons pass true so their
    /// notification is removed anyway.
    /// </summary>
    public void DestroyContainer(bool forceRemove = false) {
        if (forceRemove || !isDisplayedInOverlay) {
            NotificationController.Instance.RemoveNotification(currentNotification);
        }

        NotificationsPanelUI.Instance.AttemptDisableNotificationsOverlayPanel();

        onDestroy?.Invoke(currentNotification, false);
    }

    /// <summary>
    /// Setting the flag on the notification makes later renders fade it too. The dialog buttons
    /// stop responding while the card stays visible at half alpha.
    /// </summary>
    public void FadeContainer() {
        OKButton.interactable = false; yesButton.interactable = false; noButton.interactable = false;
        currentNotification.isFading = true;
        canvasGroup.alpha = 0.5f;
    }

    /// <summary>
    /// Unity cannot start coroutines on an inactive GameObject, so an inactive card skips the timed
    /// close but still has its dialog buttons disabled.
    /// </summary>
    public void InvokeTimedDestroyContainer(int secondsToYieldBeforeDestruction) {
        OKButton.interactable = false; yesButton.interactable = false; noButton.interactable = false;
        if (gameObject.activeInHierarchy) {
            StartCoroutine(TimedDestroyContainer(secondsToYieldBeforeDestruction));
        }
    }

    /// <summary>
    /// Real-time waits ignore Time.timeScale. With 5 seconds, the fade to 0 starts at 5 s and the
    /// card closes at 9 s, without forced removal.
    /// </summary>
    IEnumerator TimedDestroyContainer(int secondsToYieldBeforeDestruction) {
        yield return new WaitForSecondsRealtime(secondsToYieldBeforeDestruction);
        StartCoroutine(UIController.Instance.FadeCanvasGroup(canvasGroup, 0, 250));
        yield return new WaitForSecondsRealtime(4);

        DestroyContainer();
    }
}
