/*
 * Keeps the live list of notifications and creates them through the Spawn methods. Each one goes
 * either to the notifications panel, as a popup or as an overview container, or, for
 * WorldNotification instances, to a pooled WorldNotificationHandler shown in the world. After
 * InitializeNotificationSystem subscribes it to the TimeController, minute ticks hold back
 * non-emergency spawns until enough minutes have passed and loading has finished; after that they
 * expire overdue choice dialogs and periodically prune world notifications, while five-minute
 * ticks refresh the flight-process indicator. All removal funnels through RemoveNotification,
 * which tears down the matching panel container or returns the world handler to the pool before
 * dropping the entry. Notification holds one entry's data and derived flags, WorldNotification
 * adds container sizing, and NotificationSettings holds display defaults.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using static Enums;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Brief> Handler class for 'Notification'-type
/// objects, where notification buttons on the
/// screen and actual 'Notification' instance can be altered and visualized
/// </summary>
public class NotificationController : Singleton<NotificationController>, IObserverMinutesTimeInstant, IObserverFiveMinutesTime
{
    /// <summary>
    /// Serves two counts of minute ticks: how long spawning stays closed after start, and how many
    /// ticks pass between world notification verifications once it opens.
    /// </summary>
    private const int UPDATE_WORLD_NOTIFICATION_COUNT = 30;

    /// <summary>
    /// The single store every lookup and removal searches; it is created in
    /// InitializeNotificationSystem, so no spawn, getter or removal may run before that call.
    /// </summary>
    private DynamicArray<Notification> allNotifications;
    /// <summary>
    /// Handlers currently taken from the pool and showing a world notification;
    /// RemoveWorldNotification finds a handler here by matching its data to the notification
    /// instance.
    /// </summary>
    private readonly DynamicArray<WorldNotificationHandler> displayedWorldNotifications = new DynamicArray<WorldNotificationHandler>(8, true);
    /// <summary>
    /// Stays false until the acceptance counter reaches UPDATE_WORLD_NOTIFICATION_COUNT with
    /// loading complete, and no code here sets it back to false.
    /// </summary>
    private bool acceptNewNotifications;
    private NotificationCategory[] allNotificationTypes;
    /// <summary>
    /// The object whose investigation overlay is active; InvestigateNotification tears its overlay
    /// down before starting a new one, and DisableInvestigationOverlay clears it.
    /// </summary>
    private IInvestigatable currentInvestigatedObject;
    public bool investigationOverlayActive;
    private PoolHandler<WorldNotificationHandler> worldNotificationPool;
    /// <summary>
    /// Shared result buffer for both reference-based getters; each call clears it, so a result from
    /// one call is overwritten by the next call to either getter.
    /// </summary>
    private DynamicArray<Notification> tempNotificationsList;
    private int defaultNotificationAcceptanceCounter;
    private int worldNotificationVerificationCounter;
    private Notification tempNotification;
    private DynamicArray<Notification> notificationsToAnalyze;

    /// <summary>
    /// Brief> Sets up all vital data for the Notification system
    /// </summary>
    public void InitializeNotificationSystem()
    {
        allNotifications = new DynamicArray<Notification>(8, true);
        // Every value of NotificationCategory in declaration order, cached for
        // GetNotificationCategories.
        allNotificationTypes = Enum.GetValues(typeof(NotificationCategory)).Cast<NotificationCategory>().ToArray<NotificationCategory>();
        worldNotificationPool = new PoolHandler<WorldNotificationHandler>(DataPlaceholderUI.Instance.worldNoitificationContainerPrefab, null, 8, true, 0, null);
        tempNotificationsList = new DynamicArray<Notification>(8, true);
        TimeController.Instance.Subscribe((IObserverMinutesTimeInstant)this);
        TimeController.Instance.Subscribe((IObserverFiveMinutesTime)this);
    }

    /// <summary>
    /// Brief> This function is called every instant a minute passes. Both in build- and playing mode
    /// </summary>
    public void NotifyMinuteHasPassedInstant()
    {
        // Until acceptance opens, every minute tick counts up; the switch needs both at least
        // UPDATE_WORLD_NOTIFICATION_COUNT ticks and a finished load, so with a slow load the
        // counter keeps growing and acceptance opens on the first tick after loading ends.
        if (!acceptNewNotifications)
        {
            defaultNotificationAcceptanceCounter++;
            if (defaultNotificationAcceptanceCounter >= UPDATE_WORLD_NOTIFICATION_COUNT && SaveLoadGameDataController.loadComplete)
            {
                acceptNewNotifications = true;
            }
        }

        // Checked again rather than as an else, so the tick that opens acceptance also runs the
        // fast feed and starts the verification count.
        if (acceptNewNotifications)
        {
            AnalyzeFastNotificationFeed();
            worldNotificationVerificationCounter++;
            // With a count of 30, verification runs on every 30th minute tick after acceptance
            // opens, and the counter then restarts from zero.
            if (worldNotificationVerificationCounter >= UPDATE_WORLD_NOTIFICATION_COUNT)
            {
                VerifyAllSpawnedWorldNotifications();
                worldNotificationVerificationCounter = 0;
            }
        }
    }

    /// <summary>
    /// Brief> This function is called every five minutes
    /// </summary>
    public void NotifyFiveMinutesHasPassed()
    {
        // No effect before acceptance opens; afterwards the flight-process indicator can lag the
        // actual notifications by up to five minutes.
        if (acceptNewNotifications)
        {
            AnalyzeSlowNotificationFeed();
        }
    }

    /// <summary>
    /// Brief> Function that activly runs every minute to check if any dialog notifications has exceeded
    /// their timeframe without an action, and shuts them down !!
    /// </summary>
    private void AnalyzeFastNotificationFeed()
    {
        // Elapsed time is measured from this continuous time back to each notification's recorded
        // occurrence time.
        DateTime a = TimeController.Instance.GetCurrentContinuousTime();
        notificationsToAnalyze = allNotifications;
        for (int i = 0; i < notificationsToAnalyze.Length; i++)
        {
            tempNotification = notificationsToAnalyze.array[i];

            // Only notifications with a confirm callback expire; OK-only dialogs and plain
            // notifications are never removed here.
            if (tempNotification.IsChoiceDialog)
            {
                // The test is strictly greater: with promptLengthMinutes 30 and an occurrence at
                // 10:00, nothing happens at 10:30 (30 is not > 30), and at 10:31 the callback
                // fires with the stored default response and the entry is removed.
                if ((a - tempNotification.occuranceTime.Time).TotalMinutes > tempNotification.promptLengthMinutes)
                {
                    tempNotification.dialogConfirmAction(tempNotification.dialogObjectReferenceID, tempNotification.defaultResponse);
                    RemoveNotification(tempNotification);
                }
            }
        }
    }

    /// <summary>
    /// Brief> Function that activly runs every five minutes to check if any notifications that should be displayed in the notification pop up container still exists.
    /// If not, it shuts down the pop up container
    /// </summary>
    private void AnalyzeSlowNotificationFeed()
    {
        notificationsToAnalyze = allNotifications;

        // Once a match is found, the flag short-circuits the test for every later entry, so the
        // result is true as soon as one qualifying notification exists.
        bool isCriticalResult = false;

        for (int i = 0; i < notificationsToAnalyze.Length; i++)
        {
            tempNotification = notificationsToAnalyze.array[i];

            if (!isCriticalResult && tempNotification.category == NotificationCategory.ATC && tempNotification.isCritical)
            {
                // A critical ATC notification only counts when it still points at something,
                // either an object reference or an investigatable object.
                if (tempNotification.objectReference != null || tempNotification.InvestigatableObject != null)
                {
                    isCriticalResult = true;
                }
            }
        }

        // Called every time with the computed flag, so the indicator is turned off again when no
        // qualifying notification remains.
        Singleton<UIController>.Instance.ToggleFlightProcessNotification(isCriticalResult);
    }

    /// <summary>
    /// Brief> Spawns a notification type. Certain notification types is added to their respective pool list
    /// </summary>
    public bool SpawnNotification(NotificationType type, Vector3 location, bool isCritical, byte[] objectReference,
        string text, NotificationOnClickAction onClickAction = NotificationOnClickAction.None, bool ignoreUIContainer = false,
        IInvestigatable investigatableObject = null, bool isEmergency = false)
    {
        // If notifications are not accepted yet, only emergencies proceed
        if (!acceptNewNotifications && type != NotificationType.Emergency)
        {
            // The gate checks only the type, so a non-Emergency type with isEmergency set is still
            // rejected, and false tells the caller nothing was created.
            return false;
        }

        // Category and investigation type are always derived from the type, not passed by the
        // caller.
        Notification newNotification = new Notification(type, location, isCritical, objectReference, text, onClickAction, ignoreUIContainer,
            investigatableObject, GetInvestigationType(type), GetNotificationCategory(type), isEmergency);
        GenerateNotification(newNotification);
        // True means the notification reached GenerateNotification, which can still drop it
        // silently as a duplicate.
        return true;
    }

    public void SpawnDialogNotification(NotificationType type, Vector3 location, bool isCritical, byte[] objectReference,
        string text, IInvestigatable investigatableObject = null, string dialogObjectReferenceID = "", int promptLengthMinutes = 30,
        bool deleteOnConfirmation = true, Action<string, bool> dialogConfirmAction = null, bool defaultResponse = false, Action dialogOKAction = null,
        bool isEmergency = false)
    {
        // Dialogs skip the acceptance gate and are created at any time; the dialog constructor
        // forces NotificationOnClickAction.None and shows the entry in the panel.
        Notification newNotification = new Notification(type, location, isCritical, objectReference, text, investigatableObject,
        GetInvestigationType(type), GetNotificationCategory(type),
        dialogObjectReferenceID, promptLengthMinutes, deleteOnConfirmation,
        dialogConfirmAction, defaultResponse, dialogOKAction, isEmergency);
        GenerateNotification(newNotification);
    }

    /// <summary>
    /// Brief> Spawns a world notification upon a certain world object. Certain notification types is added to their respective pool list
    /// </summary>
    public void SpawnWorldNotification(NotificationType type, Vector3 position, bool isCritical, byte[] objectReference,
        string text, IInvestigatable investigatableObject, FailedActivityData failedActivityData = null, bool isEmergency = false, bool ignoreInvestigatableObject = false,
        string situationReferenceID = "")
    {
        // A deactivation first clears every notification tied to that object reference, so the
        // deactivation notice is not blocked by the object's older world notification.
        if (type == NotificationType.ObjectDeactivated)
        {
            RemoveAllObjectNotifications(objectReference);
        }

        // Evaluated as (not ignoring and the object already has one) or a world notification at
        // the same position exists, so the position check applies even when
        // ignoreInvestigatableObject is true.
        if (!ignoreInvestigatableObject && WorldNotificationForObjectExists(objectReference) || WorldNotificationExistsAtPosition(position))
        {
            return;
        }

        // The constructor fixes ignoreUIContainer to true, so world notifications never create
        // panel containers.
        Notification worldNotification = new WorldNotification(type, position, isCritical, objectReference, text, investigatableObject, GetInvestigationType(type),
            GetNotificationCategory(type), failedActivityData, isEmergency, situationReferenceID);

        // The flag is passed on so a world notification without an investigatable object can still
        // get a handler.
        GenerateNotification(worldNotification, ignoreInvestigatableObject);
    }

    #region Manipulation

    /// <summary>
    /// Brief> Generates a new notification container and instance
    /// </summary>
    private void GenerateNotification(Notification notification, bool ignoreInvestigatableObject = false)
    {
        // Do not spawn if an exact same notification type and string reference with same text is already displayed
        for (int i = 0; i < allNotifications.Length; i++)
        {
            // IsDuplicate is called on the new notification, which increments the occurrence count
            // of the existing entry; nothing else happens for a duplicate.
            if (notification.IsDuplicate(allNotifications.array[i], true))
            {
                return;
            }
        }

        // Added before any UI is built, so a world notification stays in the store even when
        // GenerateWorldNotification then shows no handler.
        AddNotification(notification);

        if (notification is WorldNotification)
        {
            GenerateWorldNotification((WorldNotification)notification, ignoreInvestigatableObject);
            return;
        }

        // Notifications flagged to ignore the UI container are stored only; they produce no
        // container and no sound, and GetNbrOfUnseenNotificationsByCategory skips them.
        if (!notification.ignoreUIContainer)
        {
            // When the panel is closed the entry appears as a popup, and when it is open it goes
            // straight into the overview.
            if (!Singleton<NotificationsPanelUI>.Instance.IsDisplayed)
            {
                Singleton<NotificationsPanelUI>.Instance.GeneratePopupNotification(notification);
            } else
            {
                Singleton<NotificationsPanelUI>.Instance.GenerateContainerInOverview(notification);
            }
            
            // The sound plays only for critical notifications, and only when a container was
            // created for them.
            if (notification.isCritical)
            {
                Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.RecieveNotification);
            }
        }
    }

    private void AddNotification(Notification notification)
    {
        // No uniqueness check here; GenerateNotification's duplicate scan is the only guard
        // against repeated entries.
        allNotifications.Add(notification);
    }

    public void RemoveNotification(Notification notification)
    {
        // The lookup overloads below pass null when nothing matches, so removing an absent
        // notification is a silent no-op.
        if(notification == null)
        {
            return;
        }

        if (notification is WorldNotification)
        {
            RemoveWorldNotification((WorldNotification)notification);
        } else
        {
            // Mirrors GenerateNotification: an open panel destroys the overview container,
            // otherwise the popup container is destroyed.
            if (!notification.ignoreUIContainer)
            {
                if (Singleton<NotificationsPanelUI>.Instance.IsDisplayed)
                {
                    Singleton<NotificationsPanelUI>.Instance.DestroyNotificationContainer(notification);
                } else
                {
                    Singleton<NotificationsPanelUI>.Instance.DestroyOverlayNotificationContainer(notification);
                }
            }
        }
        // Runs for world and panel notifications alike, even when no handler or container was
        // found.
        allNotifications.Remove(notification);
    }

    public void RemoveNotification(NotificationType type)
    {
        // Removes only the first stored notification of that type, in insertion order.
        RemoveNotification(GetNotification(type));
    }

    public void RemoveNotification(NotificationType type, byte[] objectReference)
    {
        RemoveNotification(GetNotification(type, objectReference));
    }

    public void RemoveNotification(NotificationType type, string objectReferenceID)
    {
        RemoveNotification(GetNotification(type, objectReferenceID));
    }

    public void RemoveNotificationBySituationReference(NotificationType type, string situationReferenceID)
    {
        RemoveNotification(GetNotificationBySituationReference(type, situationReferenceID));
    }

    /// <summary>
    /// Removal only touches allNotifications, so iterating the passed buffer stays stable while
    /// entries are removed.
    /// </summary>
    private void RemoveNotifications(DynamicArray<Notification> notifications)
    {
        for (int i = 0; i < notifications.Length; i++)
        {
            RemoveNotification(notifications.array[i]);
        }
    }

    public void RemoveAllObjectNotifications(byte[] objectReference)
    {
        RemoveNotifications(GetNotificationsByObjectReference(objectReference));
    }

    public void RemoveAllInvestigatableObjectNotifications(byte[] objectReference)
    {
        RemoveNotifications(GetNotificationsByInvestigatableObjectReference(objectReference));
    }

    /// <summary>
    /// The two lookups share one buffer, so they run one after the other; anything matched by
    /// object reference is already gone before the second lookup runs.
    /// </summary>
    public void RemoveAllAssociatedNotifications(byte[] objectReference)
    {
        RemoveNotifications(GetNotificationsByObjectReference(objectReference));
        RemoveNotifications(GetNotificationsByInvestigatableObjectReference(objectReference));
    }

    #region World Notifications

    private void GenerateWorldNotification(WorldNotification worldNotification, bool ignoreInvestigatableObject)
    {
        // A world notification without an investigatable object gets no handler unless the caller
        // asked to ignore that requirement.
        if (!ignoreInvestigatableObject && worldNotification.InvestigatableObject == null)
        {
            return;
        }

        WorldNotificationHandler worldNotificationHandler = null;

        // When the pool gives no object, the notification remains stored but nothing is shown for
        // it.
        if (!worldNotificationPool.TryGetPoolObject(false, out worldNotificationHandler))
        {
            return;
        }

        // The flag becomes true only when SetContainer completes without throwing; only then is
        // the handler launched and tracked as displayed.
        bool bugFound = false;
        try
        {
            worldNotificationHandler.SetContainer(worldNotification);
            bugFound = true;
        } catch (Exception e)
        {
            // The exception is logged and swallowed, so the handler obtained from the pool is not
            // launched or added to the displayed list.
            print("[NOTIFICATION]: Could not set world notification! Stack: " + e.StackTrace);
        }

        if (bugFound)
        {
            worldNotificationHandler.Launch();
            displayedWorldNotifications.Add(worldNotificationHandler);
        }
    }

    private void RemoveWorldNotification(WorldNotification worldNotification)
    {
        // Handlers are matched by instance, so a notification that never got a handler yields null
        // and nothing is returned to the pool.
        WorldNotificationHandler worldNotificationHandler = GetWorldNotificationHandler(worldNotification);
        
        if(worldNotificationHandler == null)
        {
            return;
        }

        // Dropped from the displayed list before going back to the pool, so
        // GetActiveWorldNotifications no longer reports it.
        displayedWorldNotifications.Remove(worldNotificationHandler);

        worldNotificationPool.ReturnPoolObject(worldNotificationHandler);
    }

    private bool WorldNotificationForObjectExists(byte[] objectReference)
    {
        for (int i = 0; i < allNotifications.Length; i++)
        {
            // The == on byte arrays compares array references, so two distinct arrays with the
            // same bytes do not match here.
            if(allNotifications.array[i] is WorldNotification && allNotifications.array[i].objectReference == objectReference)
            {
                return true;
            }
        }
        return false;
    }

    private bool WorldNotificationExistsAtPosition(Vector3 position)
    {
        for (int i = 0; i < allNotifications.Length; i++)
        {
            // Positions are compared after Utils.RoundVectorToInt, so any two positions that round
            // to the same value count as occupied by one world notification.
            if (allNotifications.array[i] is WorldNotification && Utils.RoundVectorToInt(allNotifications.array[i].position) == Utils.RoundVectorToInt(position))
            {
                return true;
            }
        }
        return false;
    }

    private void VerifyAllSpawnedWorldNotifications()
    {
        // Matches are collected first and removed afterwards, so removal does not change the
        // collection being enumerated.
        List<WorldNotification> miscastedNotifications = new List<WorldNotification>();

        // This walks the raw backing array, and the is-pattern test is false for null entries, so
        // empty slots are passed over.
        foreach (Notification notification in allNotifications.array)
        {
            // Catches world notifications that have an object reference but no investigatable
            // object, including those that were stored without getting a handler.
            if(notification is WorldNotification worldNotification && worldNotification.objectReference != null && worldNotification.InvestigatableObject == null)
            {
                miscastedNotifications.Add(worldNotification);
            }
        }

        for (int i = 0; i < miscastedNotifications.Count; i++)
        {
            RemoveNotification(miscastedNotifications[i]);
        }
    }
    #endregion

    #region Investigation

    /// <summary>
    /// Brief> Brings attention to the object or position a notification concerns
    /// </summary>
    public void InvestigateNotification(Notification notification)
    {
        // An active investigation is torn down first; with none active, all panels are hidden
        // instead, so the screen is cleared either way before the new focus.
        if(currentInvestigatedObject != null)
        {
            DisableInvestigationOverlay(currentInvestigatedObject.Reference);
        } else
        {
            Singleton<UIController>.Instance.HideAllPanels();
        }

        if(notification is WorldNotification worldNotification)
        {
            IInvestigatable investigatableObject = worldNotification.InvestigatableObject;
            // Investigation starts only when the object exists and either the investigation panel
            // loads for this notification or failed-activity data is present.
            if (investigatableObject != null && (Singleton<InvestigationPanelUI>.Instance.TryLoadPanel(notification) || worldNotification.FailedActivityData != null))
            {
                currentInvestigatedObject = investigatableObject;
                investigationOverlayActive = true;

                // The failed path is highlighted only when the object did not enter its own
                // investigation state and the failed-activity data reports valid positions.
                if (!investigatableObject.InvokeInvestigationState() && worldNotification.FailedActivityData != null && worldNotification.FailedActivityData.IsPositionsValid)
                {
                    Singleton<AirportController>.Instance.InvestigateFailedPath(worldNotification.FailedActivityData.OriginPosition,
                        worldNotification.FailedActivityData.TargetPosition, InteractableObjectType.Person, new SelectionHighlighterData(currentInvestigatedObject,
                        currentInvestigatedObject.Reference, currentInvestigatedObject.WorldNotificationContainerDimensions, 0));
                    return;
                }
            }
        } else
        {
            // Try to select an object via 'investigatableObject' or just try to center the camera on a non-investigatable position
            try
            {
                IInvestigatable investigatableObject = notification.InvestigatableObject;

                // The camera follows the object only when it is followable and already within the
                // camera view; otherwise the view jumps to its floor position.
                if (investigatableObject is ICameraFollowable cameraFollowable && Singleton<CameraController>.Instance.IsPositionWithinCameraView(cameraFollowable.Position))
                {
                    Singleton<CameraController>.Instance.SetTargetToFollow(true, cameraFollowable);
                } else
                {
                    Vector3 position = investigatableObject != null ? investigatableObject.FloorPosition : notification.position;
                    // The floor comes from the z component cast to int, which truncates toward
                    // zero: z 2.0 and 2.7 both select floor 2.
                    FloorManager.SetFloor((int)position.z);
                    Singleton<CameraController>.Instance.CenterCameraOnObject(position, 0f);
                }
            } catch (Exception e)
            {
                // Any exception while finding a position is logged and swallowed, so the camera
                // simply stays where it was.
                Debug.Log("[NOTIFICATION CONTAINER]: Couldn't find position to center camera on " + e.Message + ", stack: " + e.StackTrace);
            }
        }
    }

    public void DisableInvestigationOverlay(Reference agentReference)
    {
        // Clears every highlight layer the investigation may have created, whichever path was
        // taken, then resets both investigation fields.
        Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteFailedPathHighlighting();
        Singleton<MultipleSelectionHighlightContoller>.Instance.DeleteSelectionHighlighter(agentReference);
        Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();
        Singleton<HeatMapManager>.Instance.ToggleWalkableHeatMap(false);
        currentInvestigatedObject = null;
        investigationOverlayActive = false;
    }

    #endregion

    public void FadeNotifications(List<Notification> notifications)
    {
        for (int i = 0; i < notifications.Count; i++)
        {
            // Only marks the entries and removes their overview containers while the panel is
            // open; they stay in allNotifications.
            notifications[i].isFading = true;

            if (Singleton<NotificationsPanelUI>.Instance.IsDisplayed)
            {
                Singleton<NotificationsPanelUI>.Instance.DestroyNotificationContainer(notifications[i], true);
            }
        }
    }
    #endregion

    #region Getters

    private Notification GetNotification(NotificationType type)
    {
        for (int i = 0; i < allNotifications.Length; i++)
        {
            // Returns the first match in insertion order, or null when no notification has that
            // type.
            if (allNotifications.array[i].type == type)
            {
                return allNotifications.array[i];
            }
        }
        return null;
    }

    private Notification GetNotification(NotificationType type, byte[] objectReference)
    {
        for (int i = 0; i < allNotifications.Length; i++)
        {
            // The object reference is matched by array instance, not by content.
            if (allNotifications.array[i].type == type && allNotifications.array[i].objectReference == objectReference)
            {
                return allNotifications.array[i];
            }
        }
        return null;
    }

    private Notification GetNotification(NotificationType type, string dialogObjectReferenceID)
    {
        for (int i = 0; i < allNotifications.Length; i++)
        {
            // string.Equals is used, so two null IDs also count as a match.
            if (allNotifications.array[i].type == type && string.Equals(allNotifications.array[i].dialogObjectReferenceID, dialogObjectReferenceID))
            {
                return allNotifications.array[i];
            }
        }
        return null;
    }

    private WorldNotification GetNotificationBySituationReference(NotificationType type, string situationReferenceID)
    {
        for (int i = 0; i < allNotifications.Length; i++)
        {
            // Only world notifications are searched, so a panel notification with the same type is
            // never returned.
            if (allNotifications.array[i] is WorldNotification && allNotifications.array[i] is WorldNotification worldNotification && worldNotification.type == type
                && worldNotification.situationReferenceID.Equals(situationReferenceID))
            {
                return worldNotification;
            }
        }
        return null;
    }

    public DynamicArray<Notification> GetNotificationsByObjectReference(byte[] objectReference)
    {
        // Clearing the shared buffer here invalidates any earlier result still held by a caller.
        tempNotificationsList.Clear();
        for (int i = 0; i < allNotifications.Length; i++)
        {
            if (allNotifications.array[i].objectReference == objectReference)
            {
                tempNotificationsList.Add(allNotifications.array[i]);
            }
        }
        return tempNotificationsList;
    }

    public List<Notification> GetNotificationsByObjectReferenceAsList(byte[] objectReference)
    {
        // Copies the shared buffer into a new list, so this result survives later lookups.
        return GetNotificationsByObjectReference(objectReference).ToList();
    }

    private DynamicArray<Notification> GetNotificationsByInvestigatableObjectReference(byte[] investigatableObjectReference)
    {
        tempNotificationsList.Clear();
        for (int i = 0; i < allNotifications.Length; i++)
        {
            // Read as (a world notification whose investigatable object's ReferenceID equals the
            // argument) or (any notification whose objectReference is that same array instance),
            // so panel notifications can match through the second branch.
            if(allNotifications.array[i] is WorldNotification worldNotification && worldNotification.InvestigatableObject != null &&
                worldNotification.InvestigatableObject.ReferenceID.Equals(investigatableObjectReference) || allNotifications.array[i].objectReference == investigatableObjectReference)
            {
                tempNotificationsList.Add(allNotifications.array[i]);
            }
        }
        return tempNotificationsList;
    }

    private WorldNotificationHandler GetWorldNotificationHandler(WorldNotification worldNotification)
    {
        for (int i = 0; i < displayedWorldNotifications.Length; i++)
        {
            // Matches by instance against the data each handler was given in SetContainer.
            if(displayedWorldNotifications.array[i].currentWorldNotificationData == worldNotification)
            {
                return displayedWorldNotifications.array[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Explain> Gets the amount of unseen notifications of a certain category
    /// </summary>
    /// <param name="category">The notification category that is checked for</param>
    /// <returns></returns>
    public int GetNbrOfUnseenNotificationsByCategory(NotificationCategory category)
    {
        int result = 0;
        for (int i = 0; i < allNotifications.Length; i++)
        {
            // Counts only entries that were shown in the panel, not yet seen, and of the requested
            // category; world notifications never count because they ignore the UI container.
            if(!allNotifications.array[i].ignoreUIContainer && !allNotifications.array[i].hasBeenSeen && allNotifications.array[i].category == category)
            {
                result++;
            }
        }
        return result;
    }

    public List<Notification> GetNotifications()
    {
        // Returns a new list, so callers can change it without touching the store.
        return allNotifications.ToList();
    }

    public DynamicArray<WorldNotificationHandler> GetActiveWorldNotifications()
    {
        return displayedWorldNotifications;
    }
    #endregion

    #region Get Notification Data

    /// <summary>
    /// Brief> Gets all the notification categories that exist in the game
    /// </summary>
    /// <returns>Returns a list of categories</returns>
    public List<NotificationCategory> GetNotificationCategories()
    {
        // A new list on each call, copied from the array cached at initialization.
        return allNotificationTypes.ToList();
    }

    /// <summary>
    /// Brief> Gets the notification category a notification type belongs to
    /// </summary>
    /// <param name="type">The notification type</param>
    public NotificationCategory GetNotificationCategory(NotificationType type)
    {
        // Several types share a category; for example DialogPrompt and AircraftDelayDialog both
        // map to ATC, which makes a critical dialog count toward the flight-process indicator.
        switch (type)
        {
            case NotificationType.AirportClosed:
            case NotificationType.ATCNotBuilt:
            case NotificationType.RunwayNotBuilt:
            case NotificationType.StandNotBuilt:
            case NotificationType.LowGARating:
            case NotificationType.LowAirlineRating:
            case NotificationType.LowAirportRating:
            case NotificationType.DialogPrompt:
            case NotificationType.AircraftFlightNoStand:
            case NotificationType.AircraftFlightNoStandBaggageBay:
            case NotificationType.AircraftFlightNoCheckInDesk:
            case NotificationType.AircraftFlightNoTerminalCheckInDesk:
            case NotificationType.AircraftFlightNoCheckInDeskBaggageBay:
            case NotificationType.AircraftFlightNoCheckInDeskStandBaggageBay:
            case NotificationType.AircraftFlightNotEnoughCheckIn:
            case NotificationType.AircraftFlightNotEnoughCheckInBaggageBay:
            case NotificationType.AircraftFlightStandOccupied:
            case NotificationType.AircraftFlightHoldingPattern:
            case NotificationType.AircraftFlightCantLand:
            case NotificationType.AircraftFlightNotAccepted:
            case NotificationType.AircraftFlightNoDeicing:
            case NotificationType.AircraftFlightGoAround:
            case NotificationType.AircraftFlightLandedRestrictedTime:
            case NotificationType.AircraftFlightNotRefuled:
            case NotificationType.AircraftFlightNotCleaned:
            case NotificationType.AircraftFlightNoStairTruck:
            case NotificationType.AircraftFlightNoAirsideShuttleBus:
            case NotificationType.AircraftFlightNoRemoteService:
            case NotificationType.AircraftFlightNoPushback:
            case NotificationType.AircraftFlightNoAirportPoliceCar:
            case NotificationType.AircraftFlightNoAmbulance:
            case NotificationType.AircraftFlightNoFireTruck:
            case NotificationType.AircraftFlightNoHangar:
            case NotificationType.AircraftFlightNoDeicingPad:
            case NotificationType.AircraftFlightNoRunwayEntry:
            case NotificationType.AircraftFlightRunwayAssignmentIssue:
            case NotificationType.AircraftAnimalBlocksPath:
            case NotificationType.AircraftDelayDialog:
            case NotificationType.AircraftFlightCheckInDeskBlocked:
            case NotificationType.FirstAircraftTypeLanded:
                return NotificationCategory.ATC;

            case NotificationType.LowPassengerRating:
            case NotificationType.PersonCantCheckIn:
            case NotificationType.PersonCantBoardAircraft:
            case NotificationType.PersonCantClaimBaggage:
                return NotificationCategory.Passenger;

            case NotificationType.PersonCantLocateStaffRoom:
            case NotificationType.PersonCantWork:
            case NotificationType.TerminalEmployeeJobTaskAssignmentMismatch:
                return NotificationCategory.Staff;

            case NotificationType.LowSecurityRating:
            case NotificationType.Emergency:
            case NotificationType.ObjectBroken:
            case NotificationType.ObjectDirty:
            case NotificationType.ObjectNotFunctional:
            case NotificationType.ObjectMaxLoad:
            case NotificationType.ObjectNoSecureAreaZoneExit:
            case NotificationType.ObjectNotConnected:
            case NotificationType.ObjectDeactivated:
            case NotificationType.ObjectNotStaffed:
            case NotificationType.ObjectNotReachable:
            case NotificationType.PersonFailedPath:
            case NotificationType.VehicleFailedPath:
            case NotificationType.AircraftFlightFailedPath:
                return NotificationCategory.Incidents;

            case NotificationType.TransitNotBuilt:
            case NotificationType.ArrivalTransitNotEnough:
            case NotificationType.VehicleCheckpointNotBuilt:
            case NotificationType.TerminalVehicleJobTaskAssignmentMismatch:
            case NotificationType.DepartureTransitNotEnough:
                return NotificationCategory.Vehicles;

            case NotificationType.BaggageWrongDestination:
                return NotificationCategory.ConveyorBeltSystem;

            case NotificationType.NewEmail:
            case NotificationType.NewProcurement:
                return NotificationCategory.Business;

            case NotificationType.ProjectCompleted:
                return NotificationCategory.Project;

            case NotificationType.SeasonChange:
            case NotificationType.WeatherChange:
                return NotificationCategory.Weather;

            case NotificationType.ObjectRepaired:
            case NotificationType.ObjectCleaned:
            case NotificationType.PersonCantPassSecurity:
            case NotificationType.PersonCantPassPassportCheckpoint:
            case NotificationType.PersonCantLeaveSecurity:
            case NotificationType.PersonCantLeaveAirport:
            case NotificationType.TransitionNodeZonesDontMatch:
            case NotificationType.TerminalNoPathway:
                return NotificationCategory.Other;
        }
        // Any type not listed above is logged and falls back to Other, so the switch must be
        // extended whenever a new type is added.
        print("[WARNING]: Notification type " + type.ToString() + " returned a null category!");
        return NotificationCategory.Other;
    }

    public InvestigationType GetInvestigationType(NotificationType type)
    {
        // This uses the underlying enum values: every type whose value lies between
        // PersonFailedPath and AircraftFlightFailedPath inclusive, plus TerminalNoPathway, is a
        // pathfinding investigation, so the declaration order of NotificationType matters.
        if (type >= NotificationType.PersonFailedPath && type <= NotificationType.AircraftFlightFailedPath || type == NotificationType.TerminalNoPathway)
        {
            return InvestigationType.Pathfinding;
        }
        return InvestigationType.None;
    }

    public string GetNotificationText(NotificationType type)
    {
        return "";
    }

    /// <summary>
    /// Brief> Gets the notification icon based on the notification type.
    /// </summary>
    public Sprite GetNotificationIcon(NotificationType type)
    {
        return null;
    }
    #endregion
}

/// <summary>
/// Brief> Encapsulates all needed data to generate a notification container in the 
/// notification panel and to add functionality to it based on a tile
/// </summary>
public class Notification : IInvestigationData, IFailedInvestigationData, IComparable<Notification>, IEquatable<Notification>
{
    /// <summary>
    /// Type and objectReference, together with Text, make up the identity IsDuplicate checks.
    /// </summary>
    public NotificationType type;
    public Vector3 position;
    public bool isCritical;
    public byte[] objectReference;
    public NotificationOnClickAction onClickAction;
    public bool ignoreUIContainer;
    public bool isEmergency;

    public string dialogObjectReferenceID;
    public int promptLengthMinutes;
    public bool deleteOnConfirmation;
    /// <summary>
    /// A non-null confirm callback makes this a choice dialog, which the fast feed expires after
    /// promptLengthMinutes.
    /// </summary>
    public Action<string, bool> dialogConfirmAction;
    public bool defaultResponse;
    public Action dialogOKAction;

    public NotificationCategory category;
    public bool hasBeenSeen;
    public bool isFading;
    /// <summary>
    /// Set at construction from the current world time; the fast feed measures dialog expiry from
    /// it.
    /// </summary>
    public WorldTime occuranceTime;
    /// <summary>
    /// Starts at zero on the stored entry and grows by one each time an identical notification is
    /// rejected as a duplicate.
    /// </summary>
    public int nbrOfOccurrences;
    public Sprite categoryIcon;
    public Color categoryColor;

    public Sprite typeIcon;

    public string severityText;
    public Color severityColor;

    #region Properties
    public string Header { get; }
    public string Text { get; set; }
    public IInvestigatable InvestigatableObject { get; set; }
    public InvestigationType InvestigationType { get; set; }
    public FailedActivityData FailedActivityData { get; set; }
    /// <summary>
    /// Any confirm callback or OK callback makes this a dialog.
    /// </summary>
    public bool IsDialog { get { return IsChoiceDialog || dialogOKAction != null; } }
    public bool IsChoiceDialog { get { return dialogConfirmAction != null; } }
    /// <summary>
    /// default(Vector3) is the zero vector, so a notification at the origin without an
    /// investigatable object is not investigatable.
    /// </summary>
    public bool IsInvestigatable { get { return position != default(Vector3) || InvestigatableObject!= null; } }
    /// <summary>
    /// Dialogs are never deletable; otherwise non-critical entries are, and critical ones only when
    /// they are emergencies, so critical plus emergency is deletable while critical alone is not.
    /// </summary>
    public bool IsDeletable { get { return !IsDialog && (!isCritical || isEmergency); } }

    public WorldTime StartTime { get { return null; } }
    public TimeSpan Duration { get { return new TimeSpan(); } }
    public WorldTime EndTime { get { return null; } }
    public float CompletionPercentage { get; set; }
    public bool IsResolved { get { return false; } }
    #endregion

    public Notification(NotificationType type, Vector3 position, bool isCritical, byte[] objectReference, string text, NotificationOnClickAction onClickAction, bool ignoreUIContainer,
        IInvestigatable investigatableObject, InvestigationType investigationType, NotificationCategory category, bool isEmergency)
    {
        // Both constructors go through Initialize, so every notification reads the time and the
        // placeholder singletons on creation, and those must exist at that point.
        Initialize(type, position, isCritical, objectReference, text, onClickAction, ignoreUIContainer, investigatableObject, investigationType, category, isEmergency);
    }

    public Notification(NotificationType type, Vector3 position, bool isCritical, byte[] objectReference, string text, IInvestigatable investigatableObject, InvestigationType investigationType,
        NotificationCategory category, string dialogObjectReferenceID, int promptLengthMinutes, bool deleteOnConfirmation, Action<string, bool> dialogConfirmAction,
        bool defaultResponse, Action dialogOKAction, bool isEmergency)
    {
        // Dialog notifications always use NotificationOnClickAction.None and always show in the UI
        // container.
        Initialize(type, position, isCritical, objectReference, text, NotificationOnClickAction.None, false, investigatableObject,
            investigationType, category, isEmergency);

        this.dialogObjectReferenceID = dialogObjectReferenceID;
        this.promptLengthMinutes = promptLengthMinutes;
        this.deleteOnConfirmation = deleteOnConfirmation;
        this.dialogConfirmAction = dialogConfirmAction;
        this.defaultResponse = defaultResponse;
        this.dialogOKAction = dialogOKAction;
    }

    /// <summary>
    /// Brief> Common constructor call to set all common variables
    /// </summary>
    private void Initialize(NotificationType type, Vector3 position, bool isCritical, byte[] objectReference, string text, NotificationOnClickAction onClickAction, bool ignoreUIContainer,
        IInvestigatable investigatableObject, InvestigationType investigationType, NotificationCategory category, bool isEmergency)
    {
        this.type = type;
        this.position = position;
        this.isCritical = isCritical;
        this.objectReference = objectReference;
        Text = text;
        this.onClickAction = onClickAction;
        this.ignoreUIContainer = ignoreUIContainer;
        InvestigatableObject = investigatableObject;
        InvestigationType = investigationType;
        this.isEmergency = isEmergency;
        this.category = category;
        // Captures creation time, not the time the notification is displayed.
        occuranceTime = Singleton<TimeController>.Instance.GetCurrentWorldTime();
        categoryIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.GetNotificationCategoryIcon(category);
        categoryColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetNotificationTypeColor(category);
        typeIcon = SingletonNonDestroy<DataPlaceholderUI>.Instance.GetNotificationTypeIcon(type);

        // Critical notifications get "!!!" and the light red color; all others get "!" and the
        // dark gray panel color.
        severityText = isCritical ? "!!!" : "!";
        severityColor = isCritical? SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed : DataPlaceholderColors.Instance.PanelDarkGray;
    }

    public bool IsDuplicate(Notification comparingNotification, bool increaseDuplicationCount)
    {
        // Dialog prompts are never duplicates, so identical prompts can exist side by side.
        if(type == NotificationType.DialogPrompt)
        {
            return false;
        }

        // Object references are compared as array instances, and the text must also match exactly,
        // case included.
        if (type == comparingNotification.type && objectReference == comparingNotification.objectReference)
        {
            if (Text.Equals(comparingNotification.Text))
            {
                if (increaseDuplicationCount)
                {
                    // The occurrence count grows on the instance passed in, not on the one
                    // IsDuplicate is called on.
                    comparingNotification.nbrOfOccurrences++;
                }
                return true;
            };
            return false;
        }
        return false;
    }

    #region TimeCalculations

    public int CompareTo(Notification other)
    {
        // Returns 0 only for the very same instance and 1 in every other case, never a negative
        // value.
        if (other.Equals(this))
        {
            return 0;
        }
        return 1;
    }

    #endregion

    public virtual bool Equals(Notification other)
    {
        // No == overload is declared on Notification, so this is instance identity.
        return this == other;
    }

}

/// <summary>
/// Brief> Encapsulates all needed data to generate a notification container upon
/// an instance and an associated tile/world position
/// </summary>
public class WorldNotification : Notification
{
    /// <summary>
    /// Looked up by RemoveNotificationBySituationReference; it defaults to an empty string, not
    /// null.
    /// </summary>
    public string situationReferenceID;
    public float containerSizePercentage;
    public float containerMinHeightValue;
    public float containerMaxHeightValue;
    public bool selfDestroy;

    public WorldNotification(NotificationType type, Vector3 location, bool isCritical, byte[] objectReference, string text, IInvestigatable investigatableObject, InvestigationType investigationType,
        NotificationCategory category, FailedActivityData failedActivityData, bool isEmergency, string situationReferenceID = "") : base(type, location, isCritical, objectReference, text, NotificationOnClickAction.None, true, investigatableObject, investigationType, category, isEmergency)
    {
        this.situationReferenceID = situationReferenceID;

        // Without an investigatable object the dimensions default to Vector3.one.
        Vector3 containerSize = investigatableObject != null ? investigatableObject.WorldNotificationContainerDimensions : Vector3.one;
        containerSizePercentage = containerSize.x;
        // The y and z values are always stored as negative magnitudes: dimensions (0.5, 2, -3)
        // give a percentage of 0.5, a min of -2 and a max of -3, and the default Vector3.one gives
        // 1, -1, -1.
        containerMinHeightValue = Mathf.Abs(containerSize.y) * -1;
        containerMaxHeightValue = Mathf.Abs(containerSize.z) * -1;

        FailedActivityData = failedActivityData;
        // Marked to self-destroy exactly when failed-activity data was supplied.
        selfDestroy = failedActivityData != null;
    }
}

/// <summary>
/// Serializable plain data, so these defaults apply to a freshly created instance.
/// </summary>
[Serializable]
public class NotificationSettings
{
    /// <summary>
    /// Defaults to 5 seconds, with both popup display and badges on.
    /// </summary>
    public int visibilitySeconds = 5;
    public bool showNotificationAsPopup = true;
    public bool showNotificationBadge = true;
}
