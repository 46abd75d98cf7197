using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The notifications side panel and its popup overlay. While the panel is open every notification
/// is listed in the overview; while it is closed new ones pop up in the overlay instead, and the
/// overlay hides itself once it is empty.
/// </summary>
public class NotificationsPanelUI : Singleton<NotificationsPanelUI>, IPanel
{
    /// <summary>
    /// Popups beyond this count push the oldest popup out of the overlay; its notification stays
    /// listed.
    /// </summary>
    private const int MAX_POPUP_NOTIFICATIONS = 5;

    // Prefab(s) need to be assigned in the inspector.
    public GameObject notificationContainerPrefab;

    private Transform notificationList;
    private Transform overlayPanel;
    private PanelAnimationHandler panelAnimationHandler;

    private PoolHandler<NotificationContainerUI> overviewPool;
    private PoolHandler<NotificationContainerUI> overlayPool;
    private readonly List<NotificationContainerUI> overviewContainers = new List<NotificationContainerUI>();
    private readonly List<NotificationContainerUI> overlayContainers = new List<NotificationContainerUI>();

    Transform IPanel.transform { get => base.transform; }

    public bool IsDisplayed { get; set; }

    public void InitializePanel()
    {
        Transform notificationsDisplay = transform.Find("NotificationsDisplay");
        notificationList = notificationsDisplay.Find("ScrollView/Viewport/NotificationList");
        overlayPanel = transform.Find("NotificationsOverlayPanel");
        panelAnimationHandler = notificationsDisplay.GetComponent<PanelAnimationHandler>();

        overviewPool = new PoolHandler<NotificationContainerUI>(notificationContainerPrefab, notificationList, 10, true);
        overlayPool = new PoolHandler<NotificationContainerUI>(notificationContainerPrefab, overlayPanel, MAX_POPUP_NOTIFICATIONS, true);

        if (notificationList == null || overlayPanel == null || panelAnimationHandler == null)
        {
            Debug.Log("WARNING: NotificationsPanelUI unit test failed! Check components connections.");
        }

        // Only the overlay stays on this object; the overview is shown through the animation handler.
        Utils.AttemptEnableDisableGameObject(overlayPanel.gameObject, false);
        Utils.AttemptEnableDisableGameObject(notificationsDisplay.gameObject, false);
    }

    public void ShowHidePanel(bool status)
    {
        // IsDisplayed guards against replaying the same animation when the state is already set.
        if (status && !IsDisplayed)
        {
            IsDisplayed = true;

            // Popups move into the overview, which lists every notification anyway.
            ClearOverlayContainers();
            UpdatePanel();
            panelAnimationHandler.EnableDisableAnimation(true, null, false);
        }
        else if (!status && IsDisplayed)
        {
            IsDisplayed = false;
            panelAnimationHandler.EnableDisableAnimation(false, null, false);
            ClearOverviewContainers();
        }
    }

    /// <summary>
    /// Rebuilds the overview from the notifications that are shown in the UI, oldest first.
    /// </summary>
    public void UpdatePanel()
    {
        ClearOverviewContainers();

        List<Notification> notifications = Singleton<NotificationController>.Instance.GetNotifications();
        for (int i = 0; i < notifications.Count; i++)
        {
            if (!notifications[i].ignoreUIContainer)
            {
                GenerateContainerInOverview(notifications[i]);
            }
        }
    }

    public void GenerateContainerInOverview(Notification notification)
    {
        if (overviewPool.TryGetPoolObject(true, out NotificationContainerUI container))
        {
            container.SetContainerValues(notification, false, false, DestroyNotificationContainer);
            // Newer notifications are placed after older ones.
            container.transform.SetAsLastSibling();
            container.transform.localScale = Vector3.one;
            overviewContainers.Add(container);
        }
    }

    public void GeneratePopupNotification(Notification notification)
    {
        if (overlayContainers.Count >= MAX_POPUP_NOTIFICATIONS)
        {
            ReturnOverlayContainer(overlayContainers[0]);
        }

        if (overlayPool.TryGetPoolObject(true, out NotificationContainerUI container))
        {
            Utils.AttemptEnableDisableGameObject(overlayPanel.gameObject, true);
            // The container is launched first, so its timed removal can start on an active object.
            container.SetContainerValues(notification, true, true, (Notification destroyedNotification, bool fade) => DestroyOverlayNotificationContainer(destroyedNotification));
            container.transform.SetAsLastSibling();
            container.transform.localScale = Vector3.one;
            overlayContainers.Add(container);
        }
    }

    /// <summary>
    /// Takes the notification's container out of the overview. With fadeContainer the container
    /// stays listed and is only faded.
    /// </summary>
    public void DestroyNotificationContainer(Notification notification, bool fadeContainer = false)
    {
        NotificationContainerUI container = GetContainer(overviewContainers, notification);
        if (container == null)
        {
            return;
        }

        if (fadeContainer)
        {
            container.FadeContainer();
            return;
        }

        overviewContainers.Remove(container);
        overviewPool.ReturnPoolObject(container);
    }

    public void DestroyOverlayNotificationContainer(Notification notification)
    {
        NotificationContainerUI container = GetContainer(overlayContainers, notification);
        if (container != null)
        {
            ReturnOverlayContainer(container);
        }

        AttemptDisableNotificationsOverlayPanel();
    }

    /// <summary>
    /// Hides the overlay once no popup is left in it.
    /// </summary>
    public void AttemptDisableNotificationsOverlayPanel()
    {
        if (overlayContainers.Count == 0)
        {
            Utils.AttemptEnableDisableGameObject(overlayPanel.gameObject, false);
        }
    }

    private void ReturnOverlayContainer(NotificationContainerUI container)
    {
        overlayContainers.Remove(container);
        overlayPool.ReturnPoolObject(container);
    }

    private void ClearOverviewContainers()
    {
        for (int i = 0; i < overviewContainers.Count; i++)
        {
            overviewPool.ReturnPoolObject(overviewContainers[i]);
        }
        overviewContainers.Clear();
    }

    private void ClearOverlayContainers()
    {
        for (int i = 0; i < overlayContainers.Count; i++)
        {
            overlayPool.ReturnPoolObject(overlayContainers[i]);
        }
        overlayContainers.Clear();
        AttemptDisableNotificationsOverlayPanel();
    }

    private static NotificationContainerUI GetContainer(List<NotificationContainerUI> containers, Notification notification)
    {
        for (int i = 0; i < containers.Count; i++)
        {
            if (containers[i].currentNotification == notification)
            {
                return containers[i];
            }
        }
        return null;
    }
}
