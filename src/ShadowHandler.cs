using UnityEngine;

// This class handles the displaying of shadows for objects

[RequireComponent(typeof(SpriteRenderer))]
public class ShadowHandler : MonoBehaviour, System.IComparable<ShadowHandler>
{
    // encapsulate to avoid 'bad_handle' warning every frame
    [HideInInspector]
    SpriteRenderer shadowSprite;
    /// <summary>
    /// Cached lookup that returns null once the object is destroyed; ShadowSystem treats that null
    /// as the signal to unsubscribe.
    /// </summary>
    public SpriteRenderer ShadowSprite
    {
        get
        {
            if (shadowSprite == null)
            {
                // Unity's overloaded equality makes this true after destruction, even though the
                // reference still exists.
                if (this == null || transform == null) return null;
                shadowSprite = transform.GetComponent<SpriteRenderer>();
            }

            return shadowSprite;
        }
    }

    [Space]
    [Header("--- Shadow Controller ---")]
    public float shadowDistance;
    public bool cannotAccessPLO;
    public bool updateSpriteFromParent;
    public float shadowHeight;

    [Space]
    public bool useShadowLocalOffsetZ;
    public float shadowLocalZOffset;
    public float maxShadowLocalZOffset = 40;
    
    // this parameter forces the shadow to be fixedly rotated, and ignore any rotation on the object
    public bool fixedShadowRotation;

    // transform to use to offset (to calculate where to put the shadow)
    public Transform referenceTransform;


    [HideInInspector] public Vector2 shadowOffsetVectorDistanceModifier = Vector2.zero;
    [HideInInspector] public Vector2 shadowOffsetVector;
    [HideInInspector] public int shadowOffsetRotation;
    [HideInInspector] public Vector2 cachedReferenceTransformPosition;
    [HideInInspector] public Vector2 cachedReferenceTransformScale;
    public bool shouldUpdateShadow = false;
    public bool parentObjectIsMoving;

    public bool shadowIsDisplayed = false;

    public bool isSimpleShadow = false;
    public bool debugShadow = false;

    // --- Built in ---
    void Awake()
    {
        // ignore this layer always
        // the shadows are drawn with a different shader that will cause the sprite to be lit
        gameObject.layer = LayerMask.NameToLayer(Utils.noLitLayer);
        // The local z at wake becomes the stacking height, and ShadowSystem reapplies it after
        // every move.
        shadowHeight = transform.localPosition.z;
    }

    void Start()
    {
        ShadowSprite.material = DataPlaceholderMaterials.Instance.nonLitMateral;

        // only turn on shadows if you can't access PLO, otherwise will be using sub sprites
        if (cannotAccessPLO)
            ActivateShadow(true, parentObjectIsMoving);

        // simple shadow immediately activates
        if (isSimpleShadow)
            ActivateShadow(false, true);
    }

    // --- Functions ---
    public void ActivateShadow(bool isInside, bool parentObjectIsMoving)
    {
        // certain cases where shadow will never be used
        if (referenceTransform == null)
            return;

        // set up shadow global system for inside and outside
        // activate shadows, but only for hidden objects
        bool objectIsOutside = !isInside;
        // Only outside shadows follow the sun; inside ones are placed once below and never
        // updated.
        shouldUpdateShadow = objectIsOutside;

        this.parentObjectIsMoving = parentObjectIsMoving;
        cachedReferenceTransformPosition = referenceTransform.position;
        cachedReferenceTransformScale = transform.localScale;
        // Defaults down-left: distance 3 gives (-3, -3). Inside shadows without fixed rotation
        // replace it with (3, 3).
        shadowOffsetVectorDistanceModifier = new Vector2(-shadowDistance, -shadowDistance);

        if (shouldUpdateShadow)
        {
            // subscribe to the shadow events
            ShadowSystem.Instance.Subscribe(this);
        }
        else
        {
            if (fixedShadowRotation)
            {
                shadowOffsetRotation = -45;
                // Quaternion.identity.z is 0, so the angle ends up exactly -45 degrees.
                transform.eulerAngles = new Vector3(0, 0, Quaternion.identity.z + shadowOffsetRotation);
            }
            else
            {
                shadowOffsetVectorDistanceModifier = new Vector2(shadowDistance, shadowDistance);
                transform.position = (Vector2)referenceTransform.position + shadowOffsetVectorDistanceModifier;
            }
        }

        // copy sprite from shadow parent
        if (updateSpriteFromParent)
        {
            // Needs a parent whenever updateSpriteFromParent is set, since transform.parent is
            // used directly.
            SpriteRenderer parent = transform.parent.GetComponent<SpriteRenderer>();
            if (parent != null)
            {
                ShadowSprite.sprite = parent.sprite;
            }
        }

    }

    public void SetShadowHeight(float height)
    {
        shadowHeight = height;
    }

    public void SetShadowDistance(float distance)
    {
        shadowDistance = distance;
    }

    public void ResetShadow()
    {
        // Precondition: referenceTransform must be set. This puts the shadow up-right by
        // shadowDistance and ignores the sun angle.
        shadowOffsetVectorDistanceModifier = new Vector3(shadowDistance, shadowDistance, 0);
        Vector2 newPosition = (Vector2)referenceTransform.position + shadowOffsetVectorDistanceModifier;
        transform.position = new Vector2(newPosition.x, newPosition.y);
    }

    public int CompareTo(ShadowHandler other)
    {
        if (other.GetInstanceID() == GetInstanceID())
            return 0;

        return 1;
    }

    #region Shadow Helper Functions
    // These are the main functions used by the DayCycleController to change dynamically

    public void SetCurrentShadowColor()
    {
        // called in a forced instance by DayCycleController when initializing the day time
        ShadowSprite.color = Singleton<EnvironmentController>.Instance.GetCurrentOutsideShadowColor();
    }

    public void SetShadowLocalPosition(Vector3 localPosition)
    {
        if (useShadowLocalOffsetZ)
        {
            // to create depth, adjust ratio of distance to offset
            transform.localPosition = new Vector3(localPosition.x, localPosition.y, localPosition.z + Mathf.Lerp(0, shadowLocalZOffset, localPosition.z / maxShadowLocalZOffset));
        }
        else
        {
            transform.localPosition = localPosition;
        }
    }

    public void SetShadowSprite(Sprite sprite)
    {
        ShadowSprite.sprite = sprite;
    }

    public void ToggleShadow(bool status)
    {
        // for use of turning off shadows of traffic control prefabs; supports true/false

        shadowIsDisplayed = status;

        // For subscribed outside shadows, ShadowSystem sets enabled again on its next pass,
        // overriding this value.
        ShadowSprite.enabled = status;
    }
    #endregion
}
