/*
 * Shows one pooled world notification as an icon that bobs along the z axis above its position and
 * reacts to floor changes. SetContainer takes the notification data and derives position, floor,
 * scale and the height range. Update loops the height animation and, for self-destroying
 * notifications, asks NotificationController to remove the notification after a count of frames.
 * Launch subscribes to FloorManager and keeps the returned index, which SwapIndex updates and
 * Reset uses to unsubscribe. Initialize must run before SetContainer or ShowHide, since it caches
 * both sprite renderers.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(FixRotation))]
public class WorldNotificationHandler : MonoBehaviour, IComparable<WorldNotificationHandler>, IPosition, IPoolableObject, IMultipleFloorObject
{
    public WorldNotification currentWorldNotificationData;

    /// <summary>
    /// Set by Launch and cleared by Reset and Initialize; while it is false, Update does not
    /// animate and ShowHide hides both renderers.
    /// </summary>
    private bool isActivated = false;

    private Vector3 startPosition = Vector3.zero;
    private Vector3 endPosition = Vector3.zero;

    public bool selfDestroy = false;

    private SpriteRenderer spriteRenderer;

    private SpriteRenderer background;

    public AnimationCurve heightAnimationCurve;
    private float animationCounter = 0f;
    /// <summary>
    /// Length of one bob cycle in seconds, since the counter advances by Time.deltaTime.
    /// </summary>
    private float maxAnimationCount = 3f;

    private float destroyCounter = 0f;
    /// <summary>
    /// Counted in Update calls, not seconds: destroyCounter gains one per frame.
    /// </summary>
    private float maxDestroyCount = 2500f;

    public IndexWrapper floorManagerIndex;

    public Vector3 Position { get; set; }
    public float HitBoxScaleSize { get; private set; }

    public Enums.ObjectPoolType ObjectPoolType => Enums.ObjectPoolType.UI;

    public int Floor { get; set; }

    public void Initialize()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        background = transform.Find("Background").GetComponent<SpriteRenderer>();

        Utils.AttemptEnableDisableGameObject(gameObject, false);
        isActivated = false;
    }

    public void Launch()
    {
        isActivated = true;

        floorManagerIndex = FloorManager.Subscribe(this, true);

        Utils.AttemptEnableDisableGameObject(gameObject, true);
    }

    public void Reset()
    {
        isActivated = false;
        FloorManager.UnSubscribe(floorManagerIndex);

        Utils.AttemptEnableDisableGameObject(gameObject, false);
    }

    public int CompareTo(WorldNotificationHandler other)
    {
        if (other != this)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Called when the FloorManager array holding this handler reorders; the index changes only if
    /// the array ID matches the one stored at subscription.
    /// </summary>
    public void SwapIndex(Guid arrayHashCode, int newIndex)
    {
        if (floorManagerIndex.ArrayID == arrayHashCode)
        {
            floorManagerIndex.Index = newIndex;
        }
    }

    private void Update()
    {
        if (isActivated && currentWorldNotificationData != null)
        {
            try
            {
                // Wrapping the counter keeps the curve sampled between 0 and 1 each cycle; at 1.5
                // seconds the curve is evaluated at 0.5.
                if (animationCounter >= maxAnimationCount)
                {
                    animationCounter = 0f;
                }
                transform.position = Vector3.Lerp(startPosition, endPosition, heightAnimationCurve.Evaluate(animationCounter / maxAnimationCount));
                animationCounter += Time.deltaTime;
            }
            catch (Exception)
            {
                // Any exception while animating clears the notification data, which skips this
                // branch on later frames.
                currentWorldNotificationData = null;
            }
        }

        if (selfDestroy)
        {
            if (destroyCounter >= maxDestroyCount)
            {
                selfDestroy = false;
                // selfDestroy is cleared first, so removal is requested only once.
                NotificationController.Instance.RemoveNotification(currentWorldNotificationData);
            }
            else
            {
                destroyCounter++;
            }
        }
    }

    public void SetContainer(WorldNotification worldNotification)
    {
        currentWorldNotificationData = worldNotification;

        Vector3 position;
        int floor;
        // Notifications tied to an object follow that object's position and floor. Free
        // notifications use their own position on floor 0, grow their size percentage fourfold and
        // set the height range to 0 and -1.
        if (currentWorldNotificationData.InvestigatableObject != null)
        {
            position = currentWorldNotificationData.InvestigatableObject.Position;
            floor = currentWorldNotificationData.InvestigatableObject.Floor;
        }
        else
        {
            position = currentWorldNotificationData.position;
            floor = 0;
            worldNotification.containerSizePercentage *= 4f;
            worldNotification.containerMinHeightValue = 0f;
            worldNotification.containerMaxHeightValue = -1f;
        }

        // Visual scale is 2.5 times the size percentage, while the hit box keeps the percentage
        // itself; a percentage of 0.2 gives a scale of 0.5 and a hit box size of 0.2.
        transform.localScale = Vector3.one * worldNotification.containerSizePercentage * 2.5f;
        HitBoxScaleSize = worldNotification.containerSizePercentage;
        Position = position;
        Floor = floor;

        // Start and end differ only in z, taken from the notification's min and max height values.
        startPosition = new Vector3(position.x, position.y, currentWorldNotificationData.containerMinHeightValue);
        endPosition = Utils.SetZ(startPosition, currentWorldNotificationData.containerMaxHeightValue);

        spriteRenderer.sprite = worldNotification.typeIcon;

        Utils.AttemptEnableDisableGameObject(background.gameObject, true);

        // Both counters restart, so a reused handler begins a fresh cycle and a full self-destroy
        // countdown.
        animationCounter = 0f;

        destroyCounter = 0f;
        selfDestroy = worldNotification.selfDestroy;
    }

    public void Interact()
    {
        NotificationController.Instance.InvestigateNotification(currentWorldNotificationData);
    }

    public void ShowHide(int floor)
    {
        if (isActivated)
        {
            bool show = ShouldShowOnFloor(floor);
            spriteRenderer.enabled = show;
            background.enabled = show;
        }
        else
        {
            spriteRenderer.enabled = false;
            background.enabled = false;
        }
    }

    /// <summary>
    /// Structures marked cannotBuiltBelowTerminal that sit on floor 0 or above show on every
    /// non-negative floor, and other linked objects decide for themselves. Without a linked object,
    /// only TerminalNoPathway notifications show, and they show on every floor.
    /// </summary>
    public bool ShouldShowOnFloor(int floor)
    {
        if (currentWorldNotificationData != null && currentWorldNotificationData.InvestigatableObject != null)
        {
            if (currentWorldNotificationData.InvestigatableObject is PlaceableStructure placeableStructure 
                && placeableStructure.cannotBuiltBelowTerminal
                && currentWorldNotificationData.InvestigatableObject.Floor >= 0)
            {
                return floor >= 0;
            }
            else
            {
                return currentWorldNotificationData.InvestigatableObject.ShouldShowOnFloor(floor);
            }
        }
        else if (currentWorldNotificationData.type == Enums.NotificationType.TerminalNoPathway)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
