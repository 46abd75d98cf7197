/*
 * Defines the shared abstract base for objects the player places on the grid, carrying each one
 * from a mouse-following ghost through placement, optional planning, construction, activation,
 * operation, wear, cleaning and removal. ChangeToPlaced registers the object with the floor,
 * building, grid and selection managers, then queues construction, marks it planned, or finishes
 * it at once through ChangeToBuilt. Remove undoes those registrations, resets zones it owned and
 * settles money. Condition and cleanliness stay within 0..1 and drive pooled damage and filth
 * tiles plus world notifications, while ToggleActivation and ToggleOperation keep isActivated,
 * shouldBeActivated and isOperated in step. Eight lazily created observer lists let other
 * components react to each lifecycle step, and loaded objects receive saved state through
 * SetObjectFromSerializer before placement so ChangeToPlaced restores rather than starts
 * construction.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System;
using TMPro;

/// <summary>
/// Subclasses override the virtual hooks (SetVariation, HasOptions, CanBuildOnFloor,
/// ShouldShowOnFloor, IsAccessible and others), which return neutral defaults here, and extend the
/// lifecycle methods by overriding and calling through.
/// </summary>
public abstract class PlaceableObject : MonoBehaviour, ISubjectOnPlaced, ISubjectOnBuild, ISubjectOnRemove, ISubjectOnActivate, ISubjectOnDeactivate, ISubjectOnOperate, ISubjectOnInoperate, ISubjectOnShowHide, IGameWorldClickHandler, IRemovableObject, IInvestigatable, INameableObject, IMultipleHighlightInvoker, IColorable, IPosition, IComparable<PlaceableObject>, ITransform, IFloorPosition, IRotation, IReference, IVariation, IFloor, IMultipleFloorObject, IMultipleFloorToggler, IIndexable, IShowOnFloor, IHeapItem<PlaceableObject>, ISnapable, IEqualityComparer<Reference>, ITerminalAreaNumber, ISecureAreaNumber, ICostable, IOperationCostable {

    [Header("--- PREFAB VALUES (PLO)---")]
    [Space]
    public string staticObjectNameKey;
    [TextArea] public string objectDescription;
    public string objectName;
    public bool skipSizeInName;
    [Space]
    public Enums.ThreeStepScale objectSize;
    [HideInInspector] public Enums.ObjectType objectType;
    /// <summary>
    /// Base price at Low quality; ObjectCost scales it by quality and Remove refunds or returns
    /// part of that scaled value.
    /// </summary>
    public float objectCost;
    [Space]
    public float conditionReductionRate;
    public float cleanlinessReductionRate;
    /// <summary>
    /// When true, every filth tile spawns at the object's own position rather than at a random cell
    /// inside the border.
    /// </summary>
    public bool staticFilthPos;
    /// <summary>
    /// Filth type used for the tiles that are not picked as Dust in UpdateCleanlinessVisualization.
    /// </summary>
    public Enums.FilthTileType specificFilth = Enums.FilthTileType.Dust;
    [Space]
    [Header("--- Placement (PLO) ---")]
    public Enums.PlacementType placementType;
    /// <summary>
    /// A value of exactly 1.0 makes ReverseSnapOffset rotate the offset a quarter turn; any other
    /// value makes it swap the two components.
    /// </summary>
    public float snapSize = 1.0f;
    public bool hideArea;
    [Space]
    public Vector2 objectGridSize;
    /// <summary>
    /// Added to the snapped mouse position during PrePlacement and turned with the object by
    /// ReverseSnapOffset, so it must be kept in step with the current rotation.
    /// </summary>
    public Vector2 snapOffset;
    /// <summary>
    /// Footprint cell count computed in Awake; it caps how many damage or filth tiles can be shown.
    /// </summary>
    private int objectAreaSize;
    public float descriptionSizeModifier = 1f;
    public bool displayPriceText = true;
    [Space]
    public bool affectsAreas;
    /// <summary>
    /// When set, Remove refreshes every road node and nearby road builders.
    /// </summary>
    public bool affectsRoadNodes;
    /// <summary>
    /// When set, Remove resets the generic zone on every border cell back to the global zone and
    /// merges secure zones if any cell changed.
    /// </summary>
    public bool shouldResetGenericArea;
    public bool shouldResetSpecificArea;
    /// <summary>
    /// Objects with this set are never put in the construction queue and go straight to built.
    /// </summary>
    public bool shouldNotConstruct;
    public bool cannotBePlacedOnUpperFloors;

    [Space]
    [Header("--- Construction (PLO) ---")]
    public int constructionEnergyRequired;
    /// <summary>
    /// Awake raises 0 to 1 and only prints a warning above 250.
    /// </summary>
    public int nbrOfContractorsPossible;
    /// <summary>
    /// Awake always resets this to false, so the serialized value has no effect unless something
    /// sets it later.
    /// </summary>
    public bool shouldToggleSprite;
    public bool shouldUpdateSpriteMaterial;

    [Space]
    [Header("--- Appearance (PLO) ---")]
    protected bool shouldBeVisible;
    /// <summary>
    /// When true, ToggleSprite leaves the sprite GameObject alone and only notifies observers, so
    /// the subclass must show and hide itself.
    /// </summary>
    public bool usesCustomSpriteToggle = false;
    [Space]
    public bool hasVariations;                     
    public Sprite descriptionSpriteOverrider = null;
    public float descriptionRotationOverrider;
    public bool doNotUserDescriptionRotation;
    public float customStartRotation;
    [Space]
    public bool ignoreVariationSpriteSetting;   // There are editor values for each quality and size type that can be inputted for each type of object. Will be used after the object is placed by the player at its respective quality and size type.
    public bool requiresMatchingBaseSprite;
    /// <summary>
    /// Decides which sprite the first shadow copies: the base sprite, the variation sprite, or a
    /// shadow looked up from the variation sprite.
    /// </summary>
    public Enums.ShadowRenderingMode shadowRenderingMode;

    public SpriteRenderer variationSpriteRenderer;  // The sprite renderer responsible for showing variations (is different for different objects, can be stand- or spines-based)
    public SpriteRenderer baseSpriteRenderer;       // The sprite renderer responsible for showing the base sprite (is different for different objects, can be stand- or spines-based)
    [Space]
    public bool hasOverlaySprite;
    /// <summary>
    /// Together with IsRightClickable decides whether ChangeToPlaced adds the object to the
    /// selection controller's clickable list.
    /// </summary>
    public bool isLeftClickable = false;
    public bool isRightClickable = false;
    [Space]
    public SpriteRenderer[] colorableSprites;
    [Space]
    protected ShadowHandler[] shadows;

    [Space]
    [Header("--- STATE VALUES (PLO)(set in-game) ---")]
    [SerializeField] public Reference reference;
    /// <summary>
    /// Set by SetObjectFromBaseSerializer; it makes Awake keep a non-empty saved reference and
    /// makes ChangeToPlaced restore state instead of charging and building.
    /// </summary>
    public bool spawnFromSerializable;
    public Enums.QualityType objectQuality;
    public int variationIndex;      // What index of the 'variations'-array to look for a sprite. It will be provided by Serializer upon SceneSaving: It stores this value in the save file from beginning. Will be used after the object is placed by the player.

    [Space]
    public bool isAlwaysActivated;
    /// <summary>
    /// The state the player wants; it survives breakage so UpdateObjectFunctionality can switch the
    /// object back on once repaired.
    /// </summary>
    public bool shouldBeActivated;
    public bool isActivated;    // Indicating that the object is currently powered on and can be used
    public bool isOperated;     // Indicating if the object is currently used

    [Space]
    public float condition;
    public bool isBroken;       // Indicating if the object is broken (in need of repair)
    public bool isBeingRepaired;        // Indicating if the object is in need of repair, however it is currently being repaired
    [Space]
    public bool canBreak = true;

    [Space]
    public float cleanliness;
    public bool canBeDirty = true;

    [Space]
    [Header("Placement (PLO)")]
    public bool isPlaced;               // If the object is placed (as in: not the ghostobject that is moved with mouse and being set down by the player)
    /// <summary>
    /// Fixed objects count as built on placement, cannot be renamed, skip the construction effect
    /// and sound, and notify build observers in Start.
    /// </summary>
    public bool isFixedObject;
    [Space]
    [Header("Job Tasks (PLO)")]
    public bool shouldSetZ = true;
    /// <summary>
    /// Chooses lit or unlit sprite materials, affects shadow activation and blocks earth patches
    /// during construction; recomputed by CheckIfPlacedInside unless restored from a save.
    /// </summary>
    public bool isInside;
    public bool canOnlyBePlacedOutside;

    [Space]
    [Header("Construction (PLO)")]
    public bool isBuilt;                        // If the object is built. Different stages are required if not. Excludes cleaned. Relates to being completed
    public bool isPlanned;                      // If the object is planned to be constructed
    public bool isMarkedForDemolish;            // If the object is supposed to be demolished
    public bool constructionInProgress;         // If the object is being built. Only used when an object is being constructed, not demolished. Is used from serializer if objects were in this state upon saving. Basically: we left the scene and didn't come back in this state.
    public bool deconstructionInProgress;       // If the object is being destroyed. Only used when an object is being demolished, not built.
    public float constructionEnergyAdded;       // Is used from serializer if objects were in this state upon saving. Basically: we left the scene and didn't come back in this state.
    /// <summary>
    /// Localization key used for the deactivated notification instead of the default key; an empty
    /// string means the default.
    /// </summary>
    protected string overrideActivationMessage = "";

    /// <summary>
    /// Base Z value; SetZOnFloor adds the terminal floor shift to it on floors above 0.
    /// </summary>
    public float startZ;

    /// <summary>
    /// Tile types that make a cell illegal in IsLegalTiles; an empty array lets every tile type
    /// pass.
    /// </summary>
    public Enums.TileType[] nonLegalTiles;
    /// <summary>
    /// Pooled tiles currently shown for damage and dirt; created lazily and always returned to the
    /// pool when shrunk or cleared.
    /// </summary>
    private List<FilthTile> damageTiles;
    private List<FilthTile> filthTiles;

    /// <summary>
    /// Cache for FloorPosition; Vector3.zero doubles as the not-yet-computed marker.
    /// </summary>
    private Vector3 floorPosition;

    [HideInInspector] public Transform spriteTransform;
    [HideInInspector] public OverlayHandler overlay;
    [HideInInspector] public Transform objectFolder;
    [HideInInspector] public BoundaryHandler boundary;
    [HideInInspector] public Transform particlesTransform = null;
    [HideInInspector] public Transform animatorsTransform = null;
    [HideInInspector] public Transform audioTransform = null;
    [HideInInspector] public Transform lightsTransform = null;

    /// <summary>
    /// When true, loading zeroes operationsCost so the object adds nothing to running costs.
    /// </summary>
    public virtual bool IsNotPlacedByPlayer => false;

    /// <summary>
    /// Observer lists stay null until the first subscription, and each Notify method returns early
    /// on null.
    /// </summary>
    private List<IObserverOnPlaced> observersOnPlaced;
    private List<IObserverOnBuild> observersOnBuild;
    private List<IObserverOnRemove> observersOnRemove;
    private List<IObserverOnActivate> observersOnActivate;
    private List<IObserverOnDeactivate> observersOnDeactivate;
    private List<IObserverOnOperate> observersOnOperate;
    private List<IObserverOnInoperate> observersOnInoperate;
    private List<IObserverOnShowHide> observersOnShowHide;

    public Reference Reference => reference;
    public byte[] ReferenceBytes => reference.referenceBytes;
    public string ReferenceID => reference.referenceID;
    public virtual Enums.PlacementType PlacementType => placementType;
    public virtual bool DisplayRawVariationsText => false;
    public virtual bool DisplayPriceText { get => displayPriceText; set => displayPriceText = value; }
    public virtual float VariationPivotX => 0.5f;
    public float SnapSize => snapSize; // The size in which the object is snapped when using the mouse


    public virtual bool ShouldBuild => !shouldNotConstruct;
    /// <summary>
    /// Area lookups use FloorPosition, so they follow the cached position rather than the live
    /// transform.
    /// </summary>
    public virtual int ZoneAreaNumber => AreaManager<ZoneArea>.GetAreaNumber(FloorPosition);
    public virtual int InternationalAreaNumber => AreaManager<InternationalArea>.GetAreaNumber(FloorPosition);
    public virtual int TerminalNumber => AreaManager<TerminalArea>.GetAreaNumber(FloorPosition);
    public virtual ZoneArea ZoneArea => AreaManager<ZoneArea>.GetArea(FloorPosition);

    public Vector3 Position { get => Transform.position; set => Transform.position = value; }
    public Vector3 FloorPosition
    {
        get
        {
            // Computed once from the first read; later moves or floor changes do not update it,
            // and a real position of exactly (0,0,0) recomputes on every read.
            if (floorPosition == Vector3.zero)
            {
                floorPosition = new Vector3(Position.x, Position.y, Floor);
            }
            return floorPosition;
        }
    }
    /// <summary>
    /// Colorable objects are always right-clickable, because the color menu opens from a right
    /// click.
    /// </summary>
    public bool IsColorable => colorableSprites.Length != 0;
    public bool IsRightClickable => IsColorable || isRightClickable || HasOptions();

    public virtual bool IsPlanned
    {
        get => isPlanned;
        set
        {
            isPlanned = value;
        }
    }

    public virtual Vector3 ConstructionPosition => FloorPosition;
    /// <summary>
    /// Each read picks a new random cell inside the border.
    /// </summary>
    public virtual Vector3 RandomConstructionPosition => GetRandomPositionWithinBorder();
    public Quaternion Rotation => Transform.rotation;

    /// <summary>
    /// Called when a manager array moves this object to a new slot; the Guid identifies which of
    /// the three wrappers owns that array, checked in floor, object, array order, and an unknown
    /// Guid changes nothing.
    /// </summary>
    public virtual void SwapIndex(Guid arrayHashCode, int newIndex)
    {
        if (floorManagerIndex.ArrayID == arrayHashCode)
        {
            floorManagerIndex.Index = newIndex;
        }
        else if (objectManagerIndex.ArrayID == arrayHashCode)
        {
            objectManagerIndex.Index = newIndex;
        }
        else if (arrayManagerIndex.ArrayID == arrayHashCode)
        {
            arrayManagerIndex.Index = newIndex;
        }
    }

    private Transform cachedTransform;
    private bool hasCachedTransform = false;
    /// <summary>
    /// Caches the first non-null transform; while Unity reports the component destroyed before
    /// caching, null is returned and nothing is cached.
    /// </summary>
    public virtual Transform Transform { get { if (!hasCachedTransform) { if (transform == null) { return null; } cachedTransform = transform; hasCachedTransform = true; } return cachedTransform; } }

    public virtual string ObjectName { get => objectName; set => objectName = value; }
    public bool IsNameable
    {
        get
        {
            if (isFixedObject)
            {
                return false;
            }

            // Apart from fixed objects, only non-dragable placements and rooms can carry a custom
            // name; ChangeToPlaced clears the name of new nameable objects.
            return (placementType == Enums.PlacementType.NonDragable ||
                    objectType == Enums.ObjectType.Room);
        }
    }

    public Vector2 ObjectAreaSize => objectGridSize;

    /// <summary>
    /// Width derives from the smaller footprint side divided by 5, depth and height are fixed at 1
    /// and 2.
    /// </summary>
    public virtual Vector3 WorldNotificationContainerDimensions => new Vector3(GetWorldNotificationSize(), 1, 2);

    /// <summary>
    /// Byte view of the quality enum, so values must fit the enum's numeric range.
    /// </summary>
    public byte Quality { get => (byte)objectQuality; set => objectQuality = (Enums.QualityType)value; }
    public virtual float ObjectCost
    {
        get
        {
            // Scales the base price by quality: with objectCost 100, Low gives 100, Medium 150 and
            // High 200; any other value falls back to 100.
            switch(objectQuality)
            {
                case Enums.QualityType.Low:
                    return objectCost;

                case Enums.QualityType.Medium:
                    return objectCost * 1.5f;

                case Enums.QualityType.High:
                    return objectCost * 2f;

                default:
                    return objectCost;
            }
        }
    }

    public float operationsCost;
    public virtual float OperationsCost
    {
        get
        {
            // Higher quality lowers running costs: with operationsCost 30, Low gives 30, Medium 20
            // and High about 17.14.
            switch (objectQuality)
            {
                case Enums.QualityType.Low:
                    return operationsCost;

                case Enums.QualityType.Medium:
                    return operationsCost / 1.5f;

                case Enums.QualityType.High:
                    return operationsCost / 1.75f;

                default:
                    return operationsCost;
            }
        }
    }

    /// <summary>
    /// Setters clamp to 0..1, so UseObject and RepairObject can over- or undershoot without leaving
    /// the range.
    /// </summary>
    public float Condition { get => condition; set => condition = Utils.Clamp(value, 0, 1f); }
    public float Cleanliness { get => cleanliness; set => cleanliness = Utils.Clamp(value, 0, 1f); }
    public virtual float ConditionReductionRate => conditionReductionRate;
    public virtual float CleanlinessReductionRate => cleanlinessReductionRate;
    protected virtual bool HasMovingParts => false;
    public virtual Enums.FilthTileType ObjectFilthTileType => Enums.FilthTileType.Dust;
    /// <summary>
    /// Floor index the object stands on; new objects take the current floor in ChangeToPlaced,
    /// loaded ones the saved floor.
    /// </summary>
    public virtual int Floor { get; set; }
    public virtual bool ShouldSpawnWorldNotifications => !(objectType == Enums.ObjectType.Room);

    /// <summary>
    /// Slots in manager arrays, kept current through SwapIndex; floorManagerIndex is set by
    /// FloorManager.Subscribe and handed back in Remove.
    /// </summary>
    public IndexWrapper objectManagerIndex;
    public IndexWrapper floorManagerIndex;
    public IndexWrapper arrayManagerIndex;

    /// <summary>
    /// Runs on instantiation, before any save data or placement, so it sets defaults that
    /// SetObjectFromSerializer may overwrite later.
    /// </summary>
    protected virtual void Awake()
    {
        shouldToggleSprite = false;
        // Every placeable prefab needs a child named "Boundary" with a BoundaryHandler; border
        // positions, centre and penalties all come from it.
        boundary = transform.Find("Boundary").GetComponent<BoundaryHandler>();

        if (boundary == null)
        {
            Debug.Log("WARNING: Boundary returned null!");
        }

        // A fresh Reference is made unless the object is loading with a non-empty saved ID, so a
        // reused ID keeps grid and notification keys stable across saves.
        if (!spawnFromSerializable || ReferenceID.Equals(""))
        {
            reference = new Reference();
        }

        if (transform.Find("Sprite") != null)
        {
            spriteTransform = transform.Find("Sprite");
        }

        if (hasOverlaySprite)
        {
            overlay = (OverlayHandler)transform.Find("Overlay").GetComponent<OverlayHandler>();
            Utils.AttemptEnableDisableGameObject(overlay.gameObject, true);
        }

        // Shadows start hidden and are only shown once placement or building enables them.
        shadows = GetComponentsInChildren<ShadowHandler>(true);

        if (shadows.Length > 0)
        {
            EnableDisableShadows(false);
        }

        // New objects start fully intact and clean; loading overwrites both in
        // SetObjectFromSerializer.
        Condition = 1f;
        Cleanliness = 1f;

        // Product of the footprint sides, e.g. a 3x2 object gives 6, the most damage or filth
        // tiles it can show.
        objectAreaSize = (int)(objectGridSize.x * objectGridSize.y);

        // A zero value becomes 1; values above 25000 are kept and only logged.
        if(constructionEnergyRequired == 0)
        {
            constructionEnergyRequired = 1;
        } else if(constructionEnergyRequired > 25000)
        {
            print($"[WARNING]: Construction energy required is very high. Is this correct? Currently at: {constructionEnergyRequired}");
        }

        // A zero value becomes 1; values above 250 are kept and only logged.
        if(nbrOfContractorsPossible == 0)
        {
            nbrOfContractorsPossible = 1;
        } else if(nbrOfContractorsPossible > 250)
        {
            print($"[WARNING]: Contractors possible is very high. Is this correct? Currently at: {nbrOfContractorsPossible}");
        }
    }

    protected virtual void Start()
    {
        // Loaded built objects and fixed objects never pass through ChangeToBuilt, so build
        // observers are told here instead.
        if((spawnFromSerializable && isBuilt) || isFixedObject)
        {
            NotifyObserversOnBuild();
        }
    }

    // ---------- SUBSCRIBE / NOTIFY METHODS BELOW ----------
    // Used to notify the appropriate objects when special actions are commenced (activation, placement, removal etc.)

    // ------ ONPLACED ------
    public void SubscribeToPlaced(IObserverOnPlaced observer)
    {
        // Same pattern for every event: create the list on first use and ignore an observer
        // already present.
        if (observersOnPlaced == null)
        { observersOnPlaced = new List<IObserverOnPlaced>(); }

        if (!observersOnPlaced.Contains(observer))
        { observersOnPlaced.Add(observer); }
    }

    /// <summary>
    /// Iterates by index over the live list, so observers are called in subscription order.
    /// </summary>
    public void NotifyObserversOnPlaced()
    {
        if (observersOnPlaced == null)
        { return; }

        for (int i = 0; i < observersOnPlaced.Count; i++)
        { observersOnPlaced[i].NotifyOnPlaced(); }
    }

    /// <summary>
    /// Safe to call before any subscription because of the null-conditional.
    /// </summary>
    public void UnsubscribeFromPlaced(IObserverOnPlaced observer)
    { observersOnPlaced?.Remove(observer); }


    // ------ ONBUILD ------
    public void SubscribeToBuild(IObserverOnBuild observer)
    {
        if (observersOnBuild == null)
        { observersOnBuild = new List<IObserverOnBuild>(); }

        if (!observersOnBuild.Contains(observer))
        { observersOnBuild.Add(observer); }
    }

    public void NotifyObserversOnBuild()
    {
        if (observersOnBuild == null)
        { return; }

        for (int i = 0; i < observersOnBuild.Count; i++)
        { observersOnBuild[i].NotifyOnBuild(); }
    }

    public void UnsubscribeFromBuild(IObserverOnBuild observer)
    { observersOnBuild?.Remove(observer); }


    // ------ ONREMOVE ------
    public void SubscribeToRemove(IObserverOnRemove observer)
    {
        if (observersOnRemove == null)
        { observersOnRemove = new List<IObserverOnRemove>(); }

        if (!observersOnRemove.Contains(observer))
        { observersOnRemove.Add(observer); }
    }

    public void NotifyObserversOnRemove()
    {
        if (observersOnRemove == null)
        { return; }

        for (int i = 0; i < observersOnRemove.Count; i++)
        { observersOnRemove[i].NotifyOnRemove(); }
    }

    public void UnsubscribeFromRemove(IObserverOnRemove observer)
    { observersOnRemove?.Remove(observer); }


    // ------ ONACTIVATE ------
    public void SubscribeToActivate(IObserverOnActivate observer)
    {
        if (observersOnActivate == null)
        { observersOnActivate = new List<IObserverOnActivate>(); }

        if (!observersOnActivate.Contains(observer))
        { observersOnActivate.Add(observer); }
    }

    public void NotifyObserversOnActivate()
    {
        if (observersOnActivate == null)
        { return; }

        for (int i = 0; i < observersOnActivate.Count; i++)
        { observersOnActivate[i].NotifyOnActivate(); }
    }

    public void UnsubscribeFromActivate(IObserverOnActivate observer)
    { observersOnActivate?.Remove(observer); }


    // ------ ONDEACTIVATE ------
    public void SubscribeToDeactivate(IObserverOnDeactivate observer)
    {
        if (observersOnDeactivate == null)
        { observersOnDeactivate = new List<IObserverOnDeactivate>(); }

        if (!observersOnDeactivate.Contains(observer))
        { observersOnDeactivate.Add(observer); }
    }

    public void NotifyObserversOnDeactivate()
    {
        if (observersOnDeactivate == null)
        { return; }

        for (int i = 0; i < observersOnDeactivate.Count; i++)
        { observersOnDeactivate[i].NotifyOnDeactivate(); }
    }

    public void UnsubscribeFromDeactivate(IObserverOnDeactivate observer)
    { observersOnDeactivate?.Remove(observer); }


    // ------ ONOPERATE ------
    public void SubscribeToOperate(IObserverOnOperate observer)
    {
        if (observersOnOperate == null)
        { observersOnOperate = new List<IObserverOnOperate>(); }

        if (!observersOnOperate.Contains(observer))
        { observersOnOperate.Add(observer); }
    }

    public void NotifyObserversOnOperate()
    {
        if (observersOnOperate == null)
        { return; }

        for (int i = 0; i < observersOnOperate.Count; i++)
        { observersOnOperate[i].NotifyOnOperate(); }
    }

    public void UnsubscribeFromOperate(IObserverOnOperate observer)
    { observersOnOperate?.Remove(observer); }


    // ------ ONINOPERATE ------
    public void SubscribeToInoperate(IObserverOnInoperate observer)
    {
        if (observersOnInoperate == null)
        { observersOnInoperate = new List<IObserverOnInoperate>(); }

        if (!observersOnInoperate.Contains(observer))
        { observersOnInoperate.Add(observer); }
    }

    public void NotifyObserversOnInoperate()
    {
        if (observersOnInoperate == null)
        { return; }

        for (int i = 0; i < observersOnInoperate.Count; i++)
        { observersOnInoperate[i].NotifyOnInoperate(); }
    }

    public void UnsubscribeFromInoperate(IObserverOnInoperate observer)
    { observersOnInoperate?.Remove(observer); }


    // ------ ONSHOWHIDE ------
    public void SubscribeToShowHide(IObserverOnShowHide observer)
    {
        if (observersOnShowHide == null)
        { observersOnShowHide = new List<IObserverOnShowHide>(); }

        // Unlike the other events, no Contains check is made, so an observer subscribed twice is
        // notified twice.
        observersOnShowHide.Add(observer);
    }

    public void NotifyObserversOnShowHide(bool value)
    {
        if (observersOnShowHide == null)
        { return; }

        for (int i = 0; i < observersOnShowHide.Count; i++)
        { observersOnShowHide[i].NotifyOnShowHide(value); }
    }

    public void UnsubscribeFromShowHide(IObserverOnShowHide observer)
    { observersOnShowHide?.Remove(observer); }
    

    // ---------- SUBSCRIBE / NOTIFY METHODS ABOVE ----------

    public virtual void Remove()
    {
        // Observers are notified and the floor subscription dropped before the destroyed-object
        // check, so both happen even when the Unity object is already gone.
        NotifyObserversOnRemove();
        FloorManager.UnSubscribe(floorManagerIndex);

        // Uses Unity's overloaded null checks, which are true for destroyed objects; nothing after
        // this line runs for them.
        if (this == null || transform == null || Transform == null) return;

        // Mirrors ChangeToBuilt, which added the running cost; unbuilt objects never added it.
        if (isBuilt)
        {
            Singleton<EconomyController>.Instance.ReduceOperationsCost(OperationsCost);
        }
        
        if(shouldResetGenericArea || shouldResetSpecificArea)
        {
            // The border cells are reset one by one; the flags record whether any cell changed so
            // the more costly merges and area resets run only when needed.
            Vector3[] positions = GetAllBorderPositions();
            bool genericRemoved = false;
            bool specificRemoved = false;
            bool internationalZoneUpdate = false;

            for(int i = 0; i < positions.Length; i++)
            {
                // Code dealing with the generic zones

                if(shouldResetGenericArea)
                {
                    // The flag turns true on the first cell whose generic zone the grid controller
                    // reports as changed and stays true.
                    if(SingletonNonDestroy<GridController>.Instance.SetGenericZoneTypeAtPosition(positions[i], Enums.GenericZoneType.GlobalZone) && !genericRemoved)
                    {
                        genericRemoved = true;
                    }
                }

                // Code dealing with the specific zones

                if (shouldResetSpecificArea)
                {
                    // Cells without a person node are skipped for the specific zone reset only.
                    var pNode = GridManager.GetPersonNodeFromPosition(positions[i]);

                    if (pNode == null)
                        continue;

                    if(pNode.SpecificZoneType == Enums.SpecificZoneType.InternationalZone && !internationalZoneUpdate)
                    {
                        internationalZoneUpdate = true;
                    }

                    if (pNode.SpecificZoneType != Enums.SpecificZoneType.None)
                    {
                        specificRemoved = true;
                    }

                    // Set zone type
                    pNode.SpecificZoneType = Enums.SpecificZoneType.None;
                }
            }

            if (shouldResetGenericArea)
            {
                AreaManager<ZoneArea>.ResetArea(positions, true);
                AreaManager<GenericArea>.ResetArea(positions, true);

                // Secure zone tiles are re-merged only when at least one cell actually lost its
                // generic zone.
                if(genericRemoved)
                    TileMerger.MergeSecureZone();
            }

            // Staff zones are re-merged whenever any specific zone was cleared; international
            // areas are also reset and validated only if an international cell was among them.
            if (shouldResetSpecificArea & specificRemoved)
            {
                if (internationalZoneUpdate)
                {
                    TileMerger.MergeSpecificZones(Enums.SpecificZoneType.InternationalZone);

                    AreaManager<InternationalArea>.ResetArea(positions, true);
                    AreaManager<InternationalArea>.ValidateAreas();
                }

                TileMerger.MergeSpecificZones(Enums.SpecificZoneType.StaffZone);
            }


        }

        // Pending job tasks tied to this object's reference are closed before it leaves the
        // building lists.
        if (this is IJobTaskObject)
        {
            Singleton<JobTaskController>.Instance.CompleteJobTaskByJobTaskObject(this.ReferenceID, false, false, "");
        }

        if (affectsRoadNodes)
        {
            // Road builders are refreshed within twice the longer footprint side, e.g. a 3x5
            // object refreshes those within 10 units.
            Singleton<TrafficController>.Instance.UpdateAllRoadNodes();

            // Update builders
            Singleton<BuildingController>.Instance.UpdateBuildersByTypeAndWithinPos<RoadBuilder, PlaceableStructure>(Singleton<BuildingController>.Instance.GetDynamicArrayOfSpecificStructureType(Enums.StructureType.Road), Position, Math.Max(objectGridSize.x, objectGridSize.y) * 2f);
        }

        // Detaches the object from notifications, selection, the building list and the main grid,
        // in that order, using the reference bytes and current border cells.
        Singleton<NotificationController>.Instance.RemoveAllInvestigatableObjectNotifications(ReferenceBytes);
        Singleton<SelectionController>.Instance.RemoveClickableObjectFromList(this);
        Singleton<BuildingController>.Instance.RemoveFromObjectList(this);
        SingletonNonDestroy<GridController>.Instance.RemoveReferenceFromMainGrid(GetAllBorderPositions(), ReferenceBytes);

        Singleton<BuildingController>.Instance.UpdateSurroundingBuilders(FloorPosition, this);

        // Money is settled when construction is simulated or for any placement type except
        // square-dragable; planned objects and relocations are skipped.
        if (Singleton<ConstructionController>.Instance.simulateConstruction || placementType != Enums.PlacementType.SquareDragable)
        {
            if (!IsPlanned && !Singleton<BuildingController>.Instance.RelocationActive)
            {
                if (isBuilt || deconstructionInProgress)
                {
                    // Built objects, or ones being taken down, return half the quality-scaled
                    // price, e.g. 100 back for an object whose ObjectCost is 200.
                    Singleton<EconomyController>.Instance.CollectRefund<PlaceableObject>(ObjectCost * 0.5f, this);
                }
                else
                {
                    // Unbuilt objects pass the negated full price to PayForConstruction.
                    Singleton<EconomyController>.Instance.PayForConstruction<PlaceableObject>(-ObjectCost, this);
                }
            }
        }

        // Area objects leave their area and the zone area labels are redrawn.
        if(this is IAreaObject iAreaObject)
        {
            iAreaObject.RemoveObjectFromArea();
            SingletonNonDestroy<GridController>.Instance.UpdateAreaText(Area.AreaType.Zone);
        }
    }

    public virtual bool CanDemolish()
    {
        return true;
    }

    /// <summary>
    /// Called while the object is still a ghost that follows the mouse; isPlaced stays false until
    /// ChangeToPlaced.
    /// </summary>
    public virtual void PrePlacement(TemplateObject t = null)
    {
        isPlaced = false;

        // The template's x and y shift the snap offset so each object in a template keeps its
        // place relative to the mouse.
        transform.position = Singleton<CameraController>.Instance.GetMousePostionSnapped(SnapSize, (t == null ? snapOffset : snapOffset + new Vector2(t.x, t.y)));
    }

    public virtual bool CanInitiatePlacement()
    {
        // Placement can only start once the airport has a delivery site.
        return Singleton<AirportController>.Instance.hasDeliverySite;
    }

    public virtual bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
    {
        return IsLegalWorldPosition(positionArray, ref helperText);
    }

    public virtual bool IsLegalWorldPosition(Vector3[] positionArray, ref string helperText)
    {
        // Too few positions means part of the footprint fell outside the grid: a 2x3 object needs
        // at least 6.
        if (positionArray.Length < objectGridSize.x * objectGridSize.y)
        {
            helperText = LocalizationManager.GetLocalizedValue("GridController.cs.key.9");
            return false;
        }

        // Rejects floors the subclass refuses and the highest viewable floor.
        if (!CanBuildOnFloor(FloorManager.currentFloor) || FloorManager.currentFloor == FloorManager.MAX_VIEWABLE_FLOOR)
        {
            helperText = LocalizationManager.GetLocalizedValueVariables("PlaceableObject.cs.key.cannotfloor");
            return false;
        }

        // Any floor other than 0 needs the floor construction permit project completed.
        if(CannotBuildOnMultipleFloor())
        {
            helperText = LocalizationManager.GetLocalizedValue("PlaceableObject.cs.key.0");
            return false;
        }

        // Fences are flagged so the grid controller can apply its fence-specific rules.
        return SingletonNonDestroy<GridController>.Instance.IsLegalWorldPosition(positionArray, ref helperText, this is PlaceableFence);
    }

    /// <summary>
    /// True when building above the ground floor before the floor construction permit is complete.
    /// </summary>
    public virtual bool CannotBuildOnMultipleFloor() => FloorManager.currentFloor != 0 && !Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.FloorConstructionPermit);

    /// <summary>
    /// Returns false as soon as a planned tile is hit outside planning mode, unless this object is
    /// a zone; counter then holds only the illegal cells counted so far.
    /// </summary>
    public bool IsLegalTiles(Vector3[] positionArray, out int counter, bool breakIfFalse = true, int wLayer = 0)
    {
        bool isLegalTile = true; // Assume we are legal
        counter = 0;
        for (int i = 0; i < positionArray.Length; i++)
        {
            // The w component selects which tile layer is searched.
            Vector4 pos = positionArray[i].SetW(wLayer);

            // A cell is checked against a normal tile first and then a centre tile; cells without
            // either count as legal.
            if (Singleton<TiledObjectsManager>.Instance.TryGetTileable(pos, out ITileable value) || Singleton<TiledObjectsManager>.Instance.TryGetCenterTile(pos, out value))
            {
                if (value.IsPlanned && !Singleton<BuildingController>.Instance.PlanningMode && !(this is PlaceableZone))
                {
                    return false;
                }

                // With breakIfFalse the first match stops the scan; without it every illegal cell
                // is counted and the result stays false once any cell failed.
                for (int j = 0; j < nonLegalTiles.Length; j++) // These are the different tile-types that makes a position illegal to build on
                {
                    if (nonLegalTiles[j] == value.TileType)
                    {
                        isLegalTile = false;
                        counter++;
                        if (breakIfFalse) { break; }
                    }
                }
            }

            // If it is not legal to build here, then we do not need to check any following positions
            if (!isLegalTile && breakIfFalse) { break; }
        }
        return isLegalTile;
    }

    /// <summary>
    /// Turns a ghost or a freshly loaded object into a placed one; the order matters because the
    /// object list count, grid entries and observer notifications must exist before construction or
    /// building starts.
    /// </summary>
    public virtual void ChangeToPlaced(bool setFolder = false)
    {
        // The returned slot is kept so Remove can unsubscribe and SwapIndex can track moves.
        floorManagerIndex = FloorManager.Subscribe(this);

        // New objects take the floor being viewed; loaded objects keep the saved floor and, if
        // they were mid-construction, are re-queued once.
        if(!spawnFromSerializable)
        {
            Floor = FloorManager.currentFloor;
        }
        else
        {
            if (constructionInProgress || deconstructionInProgress)
            {
                if (!Singleton<ConstructionController>.Instance.IsObjectInConstructionQueue(ReferenceID))
                {
                    Singleton<ConstructionController>.Instance.AddObjectToOperationsQueue(this, constructionInProgress ? Enums.ConstructionOperation.Construct : Enums.ConstructionOperation.Deconstruct);
                }
            }
        }

        // Fixed objects are treated as built from the moment they are placed.
        isBuilt |= isFixedObject;

        // Truncates z to a whole degree and clears any x or y tilt.
        transform.eulerAngles = new(0, 0, (int)transform.eulerAngles.z); // Resetting rotation on x- and y-axis (if it has rotated upon placement)

        if (setFolder)
        {
            transform.SetParent(objectFolder);
        }
        // The list count is read before AddToObjectsList further down, so the first object gets
        // suffix 0.
        gameObject.name = new StringBuilder(ObjectName).Append(Singleton<BuildingController>.Instance.GetObjectListCount()).ToString();

        if (hasOverlaySprite)
        {
            overlay.TogglePlacementOverlay(false);
        }

        // For objects that can only stand outside the inside check is skipped and the stored
        // isInside is used.
        UpdateSpriteMaterials(canOnlyBePlacedOutside);

        // Appearance follows the construction state: building hides the sprite when toggled and
        // shows the construct overlay without shadows, demolishing shows the deconstruct overlay,
        // and otherwise the overlay is hidden (unless planned) and shadows are shown.
        if (constructionInProgress && !deconstructionInProgress)
        {
            if (shouldToggleSprite)
            {
                ToggleSprite(false);
            }
            if (hasOverlaySprite)
            {
                overlay.SetConstructionOverlayByConstructionOperation(Enums.ConstructionOperation.Construct);
            }
            EnableDisableShadows(false);
        } else
        if (!constructionInProgress && deconstructionInProgress)
        {
            if (shouldToggleSprite)
            {
                ToggleSprite(false);
            }
            if (hasOverlaySprite)
            {
                overlay.SetConstructionOverlayByConstructionOperation(Enums.ConstructionOperation.Deconstruct);
            }
        } else
        {
            if (hasOverlaySprite && !IsPlanned)
            {
                overlay.ToggleConstructionOverlay(false);
            }
            EnableDisableShadows(true);
        }

        // Registers in the building list and main grid before zones, clicks and observers, which
        // read those registrations.
        Singleton<BuildingController>.Instance.AddToObjectsList(this);
        AddToMainGrid();

        // Only boundaries with a zone-affecting layer refresh zones on their cells.
        if (boundary.hasZoneAffectingLayer)
        {
            GridManager.UpdateZoneOnPositions(GetAllBorderPositions());
        }

        // Objects with neither click type nor options never enter the clickable list.
        if ((isLeftClickable || IsRightClickable || HasOptions()))
        {
            Singleton<SelectionController>.Instance.AddClickableObjectToList(this);
        }

        // Observers are told before isPlaced turns true and before any build or planning step.
        NotifyObserversOnPlaced();

        isPlaced = true;

        // New objects that are not planned either enter the construction queue or, when
        // construction is not simulated, already built or exempt, are finished at once with
        // activation on.
        if (!spawnFromSerializable)
        {
            if (!IsPlanned)
            {
                if (Singleton<ConstructionController>.Instance.simulateConstruction && !isBuilt && !shouldNotConstruct)
                {
                    Singleton<ConstructionController>.Instance.AddObjectToOperationsQueue(this, Enums.ConstructionOperation.Construct);
                }
                else
                {
                    ChangeToBuilt(true);
                }
            }
            else
            {
                SetPlanningAppearance(true);
            }

            // The automatic GameObject name was already set above; only the displayed custom name
            // is cleared.
            if (IsNameable)
            {
                ObjectName = "";
            }
        }
        else
        {
            if(IsPlanned)
            {
                SetPlanningAppearance(true);
            }

            // Loaded built objects skip ChangeToBuilt, so their running cost is added back here;
            // objects with zero cost, including ones not placed by the player, add nothing.
            if (isBuilt && operationsCost != 0)
            {
                Singleton<EconomyController>.Instance.AddOperationsCost(OperationsCost);
            }

        }

        // Runs last so the Z shift applies after any parenting above.
        if(shouldSetZ)
            SetZOnFloor();
    }

    /// <summary>
    /// Converts a planned object into a real one, using the same queue-or-build choice as
    /// ChangeToPlaced for new objects.
    /// </summary>
    public virtual void ChangeFromPlanned()
    {
        IsPlanned = false;

        SetPlanningAppearance(false);

        if (Singleton<ConstructionController>.Instance.simulateConstruction && !isBuilt && !shouldNotConstruct)
        {
            Singleton<ConstructionController>.Instance.AddObjectToOperationsQueue(this, Enums.ConstructionOperation.Construct);
        }
        else
        {
            // Objects without an overlay sprite have overlay null, so the overlay is only toggled
            // when present.
            overlay?.ToggleConstructionOverlay(false);
            ChangeToBuilt(true);
        }

    }

    /// <summary>
    /// Objects above the ground floor are lifted by the terminal floor shift and every sprite
    /// renderer under the sprite child moves to the floor's items layer.
    /// </summary>
    public virtual void SetZOnFloor()
    {
        if (Floor > 0)
        {
            string floorLayer = GetSpriteLayer();
            Position = Position.SetZ(startZ + FloorManager.TERMINAL_FLOOR_SHIFT);

            var rendererChildren = spriteTransform.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer spriteRenderer in rendererChildren)
            {
                spriteRenderer.sortingLayerName = floorLayer;
            }
        } else
        {
            // On floor 0 only Z is reset; sorting layers are left as they are.
            Position = Position.SetZ(startZ);
        }
    }

    /// <summary>
    /// The layer name comes from an extension on the floor index.
    /// </summary>
    public string GetSpriteLayer()
    {
        return Floor.GetItemsLayer();
    }

    /// <summary>
    /// Completes construction: clears both progress flags and fills the energy so the completion
    /// percentage reads full, then runs the side effects that depend on being built.
    /// </summary>
    public virtual void ChangeToBuilt(bool activateOnBuild)
    {
        isBuilt = true;
        constructionInProgress = false;
        deconstructionInProgress = false;
        constructionEnergyAdded = constructionEnergyRequired;

        Singleton<EnvironmentController>.Instance.AttemptRemoveEarthPatches(this);

        // The sprite only becomes visible if the object should show on the floor currently viewed.
        if (shouldToggleSprite)
        {
            ToggleSprite(ShouldShowOnFloor(FloorManager.currentFloor));
        }

        InvokePlayBuiltAudio(false);

        // The construction effect is skipped for fixed objects and while the game is still
        // launching.
        if (!isFixedObject && Singleton<GameController>.Instance.gameLaunched)
        {
            Singleton<ConstructionController>.Instance.TriggerConstructionEffect(this, Enums.ConstructionOperation.Construct);
        }

        if (this is IJobTaskObject iJobTaskObject)
        {
            iJobTaskObject.CreateJobTasks(false);
        }

        if (boundary.hasWalkableAffectingLayer)
        {
            GridManager.UpdateWalkableStatusOnPositions(GetAllBorderPositions());
        }

        // Passing invokedFromBuild suppresses the power sound during the build step.
        shouldBeActivated = activateOnBuild;
        ToggleActivation(shouldBeActivated, true);

        // Paired with the ReduceOperationsCost call in Remove.
        Singleton<EconomyController>.Instance.AddOperationsCost(OperationsCost);

        NotifyObserversOnBuild();

        EnableDisableShadows(true);

        if (this is IAreaObject iAreaObject)
        {
            iAreaObject.AddObjectToArea();
            SingletonNonDestroy<GridController>.Instance.UpdateAreaText(Area.AreaType.Zone);
            SingletonNonDestroy<GridController>.Instance.UpdateAreaText(Area.AreaType.Terminal);
        }

        // Runs last so the connection update sees the fully built object.
        Singleton<ConnectionManager>.Instance.TriggerUpdate();

    }

    /// <summary>
    /// Uses the boundary's penalty for all border cells and keys them by the reference bytes.
    /// </summary>
    public void AddToMainGrid()
    {
        GridManager.AddObjectToMainGrid(GetAllBorderPositions(), boundary.penalty, ReferenceBytes);
    }

    /// <summary>
    /// A 1x1 object is its own single border cell; larger ones ask the boundary for the cells on
    /// the given floor.
    /// </summary>
    public virtual Vector3[] GetAllBorderPositions() => objectGridSize == Vector2.one ? new Vector3[1] { new Vector3(Position.x, Position.y, Floor) } : boundary.GetAllBorderPositions(Floor);
    public virtual Vector3[] GetAllBorderPositionsForPlacement() => objectGridSize == Vector2.one ? new Vector3[1] { new Vector3(Position.x, Position.y, Floor) } : boundary.GetAllBorderPositionsForPlacement(Floor);
    public virtual Vector3[] GetAllBorderPositionsAtFloor(int floor) => objectGridSize == Vector2.one ? new Vector3[1] { new Vector3(Position.x, Position.y, floor) } : boundary.GetAllBorderPositions(floor);

    /// <summary>
    /// Default allows relocation with an empty reason; subclasses supply the refusal text.
    /// </summary>
    public virtual bool CanBeRelocated(out string reason)
    {
        reason = "";
        return true;
    }

    /// <summary>
    /// Adds energy when building an unbuilt object and removes it when deconstructing; totals are
    /// not clamped here, and the caller decides when the job is complete.
    /// </summary>
    public void ConstructObject(float constructionEnergyQuota, Enums.ConstructionOperation constructionDirection)
    {
        if(constructionDirection == Enums.ConstructionOperation.Construct)
        {
            if (!isBuilt)
            {
                constructionEnergyAdded += constructionEnergyQuota;

                // Outdoor construction may drop an earth patch over the object's footprint, with
                // the chance taken from GetRemainingConstructionCompletionPercentage.
                if (!isInside && Utils.ChanceOccured(GetRemainingConstructionCompletionPercentage()))
                {
                    Singleton<EnvironmentController>.Instance.AttemptPlaceRandomEarthPatch(boundary.GetBorderCenter(), GetAdjustedObjectAreaSize(), false, Floor);
                }
            }
        } else
        if (constructionDirection == Enums.ConstructionOperation.Deconstruct)
        {
            // Deconstruction subtracts regardless of isBuilt.
            constructionEnergyAdded -= constructionEnergyQuota;
        }
    }

    /// <summary>
    /// Progress as constructionEnergyAdded relative to constructionEnergyRequired.
    /// </summary>
    public float GetConstructionCompletionPercentage()
    {
        return Utils.CalculatePercentage(constructionEnergyAdded, constructionEnergyRequired);
    }

    public float GetRemainingConstructionCompletionPercentage()
    {
        return Utils.CalculatePercentage(constructionEnergyRequired, constructionEnergyAdded);
    }

    /// <summary>
    /// Central switch for power state; construction, breakage and wear all route through here, and
    /// allowDialog lets a player action explain why a broken object will not turn on.
    /// </summary>
    public virtual void ToggleActivation(bool status, bool invokedFromBuild = false, bool allowDialog = false)
    {
        // Always-activated objects ignore the request, stay on and notify activation observers
        // every call.
        if(isAlwaysActivated)
        {
            isActivated = true;
            shouldBeActivated = true;
            NotifyObserversOnActivate();
            return;
        }

        // Sound plays only for a real change made outside building, template placement and
        // multi-selection.
        bool playAudio = 
                            !invokedFromBuild &&                        // Don't play any sounds if we are activating as a part of the object being built
                            status != isActivated &&                    // Do not play sounds if we are toggling when constructing the object or deconstructing the object
                            !Singleton<TemplateController>.Instance.IsPlacingTemplate() && // Do not play sounds if we are toggling from an object placed in a template
                            !Singleton<SelectionController>.Instance.IsMultipleSelected(); // Do not play sounds if we are selecting multiple objects

        // Unbuilt objects are forced off and lose the wish to be on.
        if (!isBuilt)
        {
            isActivated = false;
            shouldBeActivated = false;
        }
        else
        {
            // Turning on a broken object does nothing and returns before the notification update,
            // so shouldBeActivated keeps its previous value.
            if (status && isBroken)
            {
                if (allowDialog)
                {
                    DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("PlaceableObject.cs.key.2"), false, TextAlignmentOptions.Center);
                }
                return;
            }
            else
            {
                isActivated = status;

                if (status)
                {
                    NotifyObserversOnActivate();
                }
                else
                {
                    // Switching off also stops any ongoing operation before deactivation observers
                    // are told.
                    ToggleOperation(false);
                    NotifyObserversOnDeactivate();
                }

                // While broken, the wish to be on is kept so repair can restore it.
                if (!isBroken)
                {
                    shouldBeActivated = status;
                }
                if (!invokedFromBuild && playAudio)
                {
                    InvokePlayPowerOnOffAudio(status);
                }
            }
        }
        // Refreshes the deactivated notification to match the new state.
        UpdateActivationWorldNotificationSpawnStatus();
    }

    /// <summary>
    /// Starting operation first tries to switch the object on, so an operated object is normally
    /// activated.
    /// </summary>
    public virtual void ToggleOperation(bool status)
    {
        if(status && !isActivated)
        {
            ToggleActivation(true);
        }

        isOperated = status;

        if (status)
        {
            NotifyObserversOnOperate();
        }
        else
        {
            NotifyObserversOnInoperate();
        }
    }

    /// <summary>
    /// Each use wears the object by its rate plus the multiplier, e.g. rate 0.01 and multiplier
    /// 0.02 takes condition from 1 to 0.97, then breakage and dirt are re-evaluated.
    /// </summary>
    public virtual void UseObject(float multiplier, bool affectCondition, bool affectCleanliness)
    {
        if (affectCondition)
        {
            Condition -= ConditionReductionRate + multiplier;
        }
        if (affectCleanliness)
        {
            Cleanliness -= CleanlinessReductionRate + multiplier;
        }

        UpdateObjectFunctionality();
        UpdateObjectCleanliness();
    }

    /// <summary>
    /// Adds repair progress; isBeingRepaired stays true until the clamped condition reaches exactly
    /// 1.
    /// </summary>
    public void RepairObject(float repairValue)
    {
        Condition += repairValue;
        if (Condition == 1f)
        {
            isBeingRepaired = false;
        }
        else
        {
            isBeingRepaired = true;
        }

        // Charges a tenth of the price per full unit of repair, scaled by the repair reduction
        // modifier: ObjectCost 200, repairValue 0.5 and modifier 1 cost 10.
        Singleton<EconomyController>.Instance.PayRepairCostForObject<PlaceableObject>((ObjectCost / 10f) * repairValue * Singleton<ProgressionManager>.Instance.GetStaticModifier(Enums.SpecificProjectType.RepairReduction), this);

        UpdateObjectFunctionality();
    }

    /// <summary>
    /// Derives isBroken from condition and reacts: broken objects switch off and raise a
    /// notification, working ones switch back on if wanted and clear it.
    /// </summary>
    public virtual void UpdateObjectFunctionality()
    {
        // An object becomes broken near zero but only counts as fixed once condition is above zero
        // and repair has finished, so it stays broken while being repaired.
        if(Mathf.Approximately(Condition, 0))
        {
            isBroken = true;
        } else if(Condition > 0 && !isBeingRepaired)
        {
            isBroken = false;
        }

        if(isBroken)
        {
            if(isActivated)
            {
                ToggleActivation(false, false);
            }

            if (!isBeingRepaired)
            {
                // The notification text differs depending on whether a service technician has been
                // hired; none is raised while repair is under way.
                Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectBroken, FloorPosition, false, ReferenceBytes, Singleton<AirportController>.Instance.HasHiredEmployeeType(Enums.EmployeeType.ServiceTechnician) ? LocalizationManager.GetLocalizedValueVariables("PlaceableObject.cs.key.24", new string[] { ObjectName }) : LocalizationManager.GetLocalizedValueVariables("PlaceableObject.cs.key.34", new string[] { ObjectName }), this);
            }
        } else
        {
            // Uses the kept wish from shouldBeActivated to power the object back on after repair.
            if(!isActivated && shouldBeActivated)
            {
                ToggleActivation(true);
            }

            Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectBroken, ReferenceBytes);
        }

        UpdateConditionVisualization();
    }

    public float GetConditionPercentage()
    {
        return Utils.CalculatePercentage(Condition, 1f);
    }

    /// <summary>
    /// Keeps the number of pooled damage tiles in line with the current condition while broken, and
    /// returns them all once the object works again.
    /// </summary>
    private void UpdateConditionVisualization()
    {
        if(isBroken)
        {
            damageTiles ??= new();

            // The target count scales the footprint cell count by the reversed condition value.
            int amountToShow = (int)(objectAreaSize * Utils.ReversePercentageValue(Condition));
            int amountShowing = damageTiles.Count;

            // Missing tiles are drawn from the pool at random cells; a failed pool request simply
            // leaves one fewer tile.
            if(amountToShow > amountShowing)
            {
                for(int i = 0; i < amountToShow - amountShowing; i++)
                {
                    if (Singleton<ObjectPoolController>.Instance.filthTilesPool.TryGetPoolObject(true, out FilthTile filthTile))
                    {
                        filthTile.SetFilthTileValues(Enums.FilthTileType.Damage, GetRandomPositionWithinBorder(), Floor, Cleanliness, false);

                        damageTiles.Add(filthTile);
                    }
                }
            } else if (amountShowing > amountToShow)
            {
                // Surplus tiles are taken from the front of the list, returned to the pool and
                // then removed, so the list is not changed while being read.
                List<FilthTile> toBeRemoved = new();

                for(int i = 0;i < amountShowing - amountToShow; i++)
                {
                    toBeRemoved.Add(damageTiles[i]);
                    Singleton<ObjectPoolController>.Instance.filthTilesPool.ReturnPoolObject(damageTiles[i]);
                }

                for(int i = 0;i < toBeRemoved.Count; i++)
                {
                    damageTiles.Remove(toBeRemoved[i]);
                }
            }
        } else
        {
            // When no longer broken every damage tile goes back to the pool.
            if(damageTiles != null)
            {
                for(int i = 0; i < damageTiles.Count; i++)
                {
                    Singleton<ObjectPoolController>.Instance.filthTilesPool.ReturnPoolObject(damageTiles[i]);
                }

                damageTiles.Clear();
            }
        }        
    }

    /// <summary>
    /// Below 0.25 is always filthy; between 0.25 and 0.66 only when proactive cleaning is enabled,
    /// e.g. 0.5 counts only then.
    /// </summary>
    public bool IsFilthy()
    {
        return Cleanliness < 0.25f || (Cleanliness < 0.66f && Singleton<AirportController>.Instance.AirportData.proactiveCleaningEnabled);
    }

    /// <summary>
    /// Updates only the tiles; the dirty notification is refreshed by UpdateObjectCleanliness.
    /// </summary>
    public void CleanObject(float cleanValue)
    {
        Cleanliness += cleanValue;

        UpdateCleanlinessVisualization();
    }

    /// <summary>
    /// Raises the dirty notification only when no janitor is hired, clears it once clean, then
    /// syncs the filth tiles.
    /// </summary>
    public virtual void UpdateObjectCleanliness()
    {
        if (IsFilthy())
        {
            if (!Singleton<AirportController>.Instance.HasHiredEmployeeType(Enums.EmployeeType.Janitor))
            {
                Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectDirty, FloorPosition, false, ReferenceBytes, LocalizationManager.GetLocalizedValueVariables("PlaceableObject.cs.key.39", new string[] { LocalizationManager.GetLocalizedValue("PlaceableObject.cs.key.3") }), this);
            }
        }
        else
        {
            Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectDirty, ReferenceBytes);
        }

        UpdateCleanlinessVisualization();
    }

    public float GetCleanlinessPercentage()
    {
        return Utils.CalculatePercentage(Cleanliness, 1f);
    }

    /// <summary>
    /// Mirrors UpdateConditionVisualization for filth tiles, driven by cleanliness instead of
    /// condition.
    /// </summary>
    private void UpdateCleanlinessVisualization()
    {
        if (IsFilthy())
        {
            filthTiles ??= new();

            int amountToShow = (int)(objectAreaSize * Utils.ReversePercentageValue(Cleanliness));
            int amountShowing = filthTiles.Count;

            if (amountToShow > amountShowing)
            {
                for (int i = 0; i < amountToShow - amountShowing; i++)
                {
                    if (Singleton<ObjectPoolController>.Instance.filthTilesPool.TryGetPoolObject(true, out FilthTile filthTile))
                    {
                        // A chance check with 0.4 picks Dust, otherwise specificFilth; with
                        // staticFilthPos the tile goes to the object's position.
                        filthTile.SetFilthTileValues(Utils.ChanceOccured(0.4f) ? Enums.FilthTileType.Dust : specificFilth, staticFilthPos ? Position : GetRandomPositionWithinBorder(), Floor, Cleanliness, false, staticFilthPos);

                        filthTiles.Add(filthTile);
                    }
                }
            }
            else if (amountShowing > amountToShow)
            {
                List<FilthTile> toBeRemoved = new();

                for (int i = 0; i < amountShowing - amountToShow; i++)
                {
                    toBeRemoved.Add(filthTiles[i]);
                    Singleton<ObjectPoolController>.Instance.filthTilesPool.ReturnPoolObject(filthTiles[i]);
                }

                for (int i = 0; i < toBeRemoved.Count; i++)
                {
                    filthTiles.Remove(toBeRemoved[i]);
                }
            }
        }
        else
        {
            if (filthTiles != null)
            {
                for (int i = 0; i < filthTiles.Count; i++)
                {
                    Singleton<ObjectPoolController>.Instance.filthTilesPool.ReturnPoolObject(filthTiles[i]);
                }

                filthTiles.Clear();
            }
        }
    }

    /// <summary>
    /// Observers always hear the requested state first, even when the sprite itself is not toggled
    /// here.
    /// </summary>
    public virtual void ToggleSprite(bool value)
    {
        // Notify observer that is subscribed to ShowHide functionality of what the sprite state is
        NotifyObserversOnShowHide(value);

        shouldBeVisible = value;

        // Skipped for custom toggles and for prefabs without a "Sprite" child.
        if (!usesCustomSpriteToggle && spriteTransform != null)
        {
            Utils.AttemptEnableDisableGameObject(spriteTransform.gameObject, value);
        }
    }

    /// <summary>
    /// No-op by default; subclasses with variations apply size, quality and index here, and loading
    /// calls it with invokedAtPlacement true.
    /// </summary>
    public virtual void SetVariation(Enums.ThreeStepScale sizeType, Enums.QualityType qualityType, int variationIndex, bool invokedAtPlacement = false) { }

    public virtual void SetObjectAppearance() { }

    /// <summary>
    /// In Base shadow mode the first shadow copies the new base sprite; without a base renderer
    /// only a warning is printed.
    /// </summary>
    protected void SetObjectBaseSprite(Sprite sprite)
    {
        if (baseSpriteRenderer != null)
        {
            baseSpriteRenderer.sprite = sprite;
            if (shadowRenderingMode == Enums.ShadowRenderingMode.Base && shadows.Length > 0)
            {
                shadows[0].SetShadowSprite(sprite);
            }
        }
        else
        {
            print("WARNING: A base sprite was not able to be correctly set due to missing base sprite renderer!");
        }
    }
    /// <summary>
    /// Sets the variation sprite and picks the first shadow's sprite by mode; any mode other than
    /// Variation or Specific passes null.
    /// </summary>
    protected void SetObjectVariationSprite(Sprite sprite)
    {
        if (variationSpriteRenderer != null)
        {
            variationSpriteRenderer.sprite = sprite;

            Sprite spriteShadow = null;
            // Specific mode looks up a dedicated shadow sprite from the item or structure data by
            // the variation sprite.
            if (shadowRenderingMode == Enums.ShadowRenderingMode.Variation)
            {
                spriteShadow = sprite;
            } else
            if (shadowRenderingMode == Enums.ShadowRenderingMode.Specific)
            {
                if(objectType == Enums.ObjectType.Item)
                {
                    spriteShadow = SingletonNonDestroy<DataPlaceholderItems>.Instance.GetSpecificShadowSpriteByVariationSprite(sprite);
                } else if(objectType == Enums.ObjectType.Structure)
                {
                    spriteShadow = SingletonNonDestroy<DataPlaceholderStructures>.Instance.GetSpecificShadowSpriteByVariationSprite(sprite);
                }
            }
                        
            // Does nothing without a variation renderer or shadows.
            if (shadows.Length > 0)
            {
                shadows[0].SetShadowSprite(spriteShadow);
            }
        }
    }

    /// <summary>
    /// Enabling also activates each shadow with the inside flag and moving-parts setting; disabling
    /// only hides.
    /// </summary>
    public void EnableDisableShadows(bool status)
    {
        for (int i = 0; i < shadows.Length; i++)
        {
            shadows[i].ToggleShadow(status);

            if (status)
            {
                shadows[i].ActivateShadow(isInside, HasMovingParts);
            }
        }
    }

    /// <summary>
    /// Plays only when construction is simulated and the object is not fixed, or when forced.
    /// </summary>
    public void InvokePlayBuiltAudio(bool overridePlacementSound)
    {
        if ((!isFixedObject && Singleton<ConstructionController>.Instance.simulateConstruction) || overridePlacementSound)
        {
            Enums.AudioClip audioClip = Enums.AudioClip.None;
            if (objectType == Enums.ObjectType.Item)
            {
                audioClip = Enums.AudioClip.ItemBuilt;
            } else
            if (objectType == Enums.ObjectType.Structure)
            {
                // Assumes every Structure-type object is a PlaceableStructure; terminal
                // foundations always use the large sound.
                if ((this as PlaceableStructure).structureType == Enums.StructureType.TerminalFoundation)
                {
                    audioClip = Enums.AudioClip.LargeStructureBuilt;
                } else
                {
                    // Other structures choose by size: Small gives the small sound, Medium and
                    // Large the large one; any other size plays nothing.
                    switch (objectSize)
                    {
                        case Enums.ThreeStepScale.Small:
                            audioClip = Enums.AudioClip.SmallStructureBuilt;
                            break;

                        case Enums.ThreeStepScale.Medium:
                        case Enums.ThreeStepScale.Large:
                            audioClip = Enums.AudioClip.LargeStructureBuilt;
                            break;
                    }
                }
            }

            if(audioClip != Enums.AudioClip.None)
            {
                Singleton<AudioController>.Instance.PlayAudio(audioClip, 1f, Position, 100f, true);
            }
        }
    }

    /// <summary>
    /// Heard from a wider range than the built sound.
    /// </summary>
    public virtual void InvokePlayPowerOnOffAudio(bool status)
    {
        Singleton<AudioController>.Instance.PlayAudio(status ? Enums.AudioClip.PowerOnObject : Enums.AudioClip.PowerOffObject, 1f, Position, 250f);
    }

    /// <summary>
    /// Tints every colorable sprite with the same color.
    /// </summary>
    public void ColorObject(Color color)
    {
        for (int i = 0; i < colorableSprites.Length; i++)
        {
            colorableSprites[i].color = color;
        }
    }

    /// <summary>
    /// Returns null and white respectively when the object has no colorable sprites.
    /// </summary>
    public Sprite GetFirstColorableSprite()
    {
        return colorableSprites.Length == 0 ? null : colorableSprites[0].sprite;
    }

    public Color GetFirstColorableSpriteColor()
    {
        return colorableSprites.Length == 0 ? Color.white : colorableSprites[0].color;
    }

    /// <summary>
    /// Base objects have no variations.
    /// </summary>
    public virtual Variation[] GetVariations()
    {
        return new Variation[0];
    }

    public virtual string GetVariationsText(Enums.ThreeStepScale size)
    {
        return size.ToString();
    }

    /// <summary>
    /// Objects without an overlay ignore planning appearance.
    /// </summary>
    public virtual void SetPlanningAppearance(bool status)
    {
        if (overlay != null)
        {
            overlay.SetPlanningOverlay(status);
        }
    }

    /// <summary>
    /// With snapSize 1 each call turns the offset a quarter turn, (x,y) to (y,-x): (1,0) goes to
    /// (0,-1), (-1,0), (0,1) and back to (1,0) after four calls; otherwise x and y swap and two
    /// calls restore it.
    /// </summary>
    public virtual void ReverseSnapOffset()
    {
        if (SnapSize == 1.0f)
        {
            snapOffset = new(snapOffset.y, -snapOffset.x);
        }
        else
        {
            snapOffset = new(snapOffset.y, snapOffset.x);

        }
    }

    private Vector2 GetReversedGridSize()
    {
        return new(objectGridSize.y, objectGridSize.x);
    }

    /// <summary>
    /// At 90 or 270 degrees the footprint sides are swapped; exact float comparison means other
    /// angles keep the stored size.
    /// </summary>
    public Vector2 GetCorrectGridSizeBasedOnRoation()
    {
        if(transform.eulerAngles.z == 90 || transform.eulerAngles.z == 270)
        {
            return GetReversedGridSize();
        }
        return objectGridSize;
    }

    /// <summary>
    /// Brings the snap offset from its unrotated value to the given angle before setting the
    /// rotation; three quarter turns for 90 equal one turn the other way, so the offset must still
    /// be unrotated when this runs.
    /// </summary>
    public void CorrectObjectRotation(int rotation)
    {
        if (SnapSize == 1.0f)
        {
            if (rotation == 90)
            {
                ReverseSnapOffset();
                ReverseSnapOffset();
                ReverseSnapOffset();
            }
            else if (rotation == 180)
            {
                ReverseSnapOffset();
                ReverseSnapOffset();
            }
            else if (rotation == 270)
            {
                ReverseSnapOffset();
            }
        }
        else
        {
            if (rotation == 90 || rotation == 270)
            {
                ReverseSnapOffset();
            }
        }

        transform.eulerAngles = new(0, 0, rotation);
    }

    /// <summary>
    /// Turns the offset with the object; returns early when the object has been destroyed.
    /// </summary>
    public void RotateObject(int degree)
    {
        if (transform == null || this == null)
        { return; }

        ReverseSnapOffset();
        // With degree 90 each call steps the angle down by 90: 270 gives 180, and 0 gives -90,
        // which Unity reads back as 270.
        transform.eulerAngles = new(0, 0, ((int)(transform.eulerAngles.z - degree) / 90) * degree); // To snap the object to right angle, we need to adjust it with the move its performing
    }

    /// <summary>
    /// Inside objects use the unlit material and layer, outside ones the lit material and default
    /// layer; the overlay follows the same choice.
    /// </summary>
    public void UpdateSpriteMaterials(bool ignoreInsideCheck)
    {
        if (!ignoreInsideCheck) // Used when we already know if we are inside (e.g. When EmployeeCanvas is created)
        {
            CheckIfPlacedInside();
        }

        if (shouldUpdateSpriteMaterial && spriteTransform != null)
        {
            var spriteRenderers = spriteTransform.GetComponentsInChildren<SpriteRenderer>(true);
            
            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                // GetLitNonLitMateral receives true for outside objects.
                spriteRenderers[i].material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetLitNonLitMateral(!isInside );
                spriteRenderers[i].gameObject.layer = isInside ? LayerMask.NameToLayer(Utils.noLitLayer) : LayerMask.NameToLayer(Utils.defaultLayer);
            }
        }

        if(hasOverlaySprite)
        {
            overlay.UpdateOverlaySpriteMaterial(isInside);
        }
    }

    /// <summary>
    /// Inside means at least one border cell lies on a Floor tile; without a boundary isInside is
    /// left unchanged.
    /// </summary>
    public virtual void CheckIfPlacedInside()
    {
        if (boundary != null)
        {            
            isInside = Singleton<TiledObjectsManager>.Instance.GetTileablesFromPosition(GetAllBorderPositions(), Enums.TileType.Floor).Count() > 0;
        }
    }
    /// <summary>
    /// Width and height of the border area; the first corner is the upper one, e.g. (5,4) and (2,2)
    /// give (3,2); returns (1,1) when the boundary or GameObject is gone.
    /// </summary>
    public Vector2 GetAdjustedObjectAreaSize()
    {
        if (gameObject == null || boundary == null)
        { return Vector2.one; }

        var area = boundary.border.GetAdjustedObjectArea();

        return new Vector2(area[0].x - area[1].x, area[0].y - area[1].y);
    }
    protected Vector2[] GetAdjustedObjectArea()
    {
        return boundary.border.GetAdjustedObjectArea();
    }

    private Vector2[] GetWalkableObjectArea()
    {
        return boundary.GetWalkableBoundary().GetAdjustedObjectArea();
    }

    /// <summary>
    /// Single-tile objects return FloorPosition; otherwise a random cell between the two border
    /// corners on the object's floor.
    /// </summary>
    public Vector3 GetRandomPositionWithinBorder()
    {
        Vector2[] area = boundary.border.GetAdjustedObjectArea();
        Vector2 areaSize = new(area[0].x - area[1].x, area[0].y - area[1].y);

        // Do not alter position if we only have 1 tile
        if (areaSize.x == 1.0f && areaSize.y == 1.0f)
        {
            return FloorPosition;
        }

        return new Vector3(Utils.RandomRangeI(area[0].x, area[1].x), Utils.RandomRangeI(area[0].y, area[1].y), Floor);
    }

    /// <summary>
    /// Single-tile objects return the position of the nearest grid node; larger ones sample the
    /// walkable area shifted back by one cell and snap to the nearest node, falling back to
    /// FloorPosition if none is found.
    /// </summary>
    public virtual Vector3 GetRandomWalkablePositionWithinBorder()
    {
        Vector2 areasize = GetAdjustedObjectAreaSize();

        // Do not alter position if we only have 1 tile
        if (areasize.x == 1.0f && areasize.y == 1.0f)
        {
            var nearestNode = SingletonNonDestroy<GridController>.Instance.GetNearestNode(FloorPosition);
            return nearestNode.worldPosition;
        }

        Vector2[] area = GetWalkableObjectArea();

        Vector3 lookupPosition = new Vector3(Utils.RandomRangeI(area[0].x - 1, area[1].x - 1), Utils.RandomRangeI(area[0].y - 1, area[1].y - 1), Floor);
        Nodes.PersonNode randomNode = SingletonNonDestroy<GridController>.Instance.GetNearestNode(lookupPosition);
        if (randomNode != null)
        {
            return randomNode.worldPosition;
        }
        return FloorPosition;
    }

    public Vector3 GetNearRandomPositionWithinBorder(Vector2 referencePosition)
    {
        // Unlike the other samplers, an object only one cell wide in either direction returns
        // FloorPosition.
        Vector2 areasize = GetAdjustedObjectAreaSize();

        // Do not alter position if we only have 1 tile
        if (areasize.x == 1.0f || areasize.y == 1.0f)
        {
            return FloorPosition;
        }

        // Samples within half the area size around the border centre.
        Vector2 positionCenter = boundary.GetBorderCenter();
        Vector2 min = new(positionCenter.x - areasize.x / 2f, positionCenter.y - areasize.y / 2f);
        Vector2 max = new(positionCenter.x + areasize.x / 2f, positionCenter.y + areasize.y / 2f);
        Vector3 randomPosition = new(Utils.RandomRangeI(min.x, max.x), Utils.RandomRangeI(min.y, max.y), Floor);
        // A sample whose GetDistance2D to the reference is below 25 is used as is.
        if(Utils.GetDistance2D(referencePosition, randomPosition) < 25f)
        {
            return randomPosition;
        } else
        {
            // Otherwise a point is built close to the reference, offset on one axis by a small
            // positive amount and on the other by a small mixed range, with even odds for which
            // axis gets which.
            if(Utils.RandomRangeF(0, 1) < 0.5f)
            {
                return new(referencePosition.x + Utils.RandomRangeI(-2, 1), referencePosition.y + Utils.RandomRangeI(1, 2), Floor);
            } else
            {
                return new(referencePosition.x + Utils.RandomRangeI(1, 2), referencePosition.y + Utils.RandomRangeI(-2, 1), Floor);
            }
        }      
    }

    /// <summary>
    /// Picks a horizontal or vertical edge with even odds, then a random coordinate along it, half
    /// a cell beyond: at Position (10,10) with size (4,2) the corners are (8,9) and (12,11), so a
    /// top pick gives y 11.5.
    /// </summary>
    public Vector3 GetRandomPositionOutsideBorderEdge()
    {
        float positionX, positionY;        
        Vector2 objectSize = GetAdjustedObjectAreaSize();
        // The min and max corners around the pivot. The point is
        // placed half a cell outside one random edge.
        Vector2 objectMinCorner = new(Position.x - objectSize.x / 2, Position.y - objectSize.y / 2);
        Vector2 objectMaxCorner = new(Position.x + objectSize.x / 2, Position.y + objectSize.y / 2);
        if (Utils.RandomRangeF(0f, 1f) < 0.5f)
        {
            // Default width
            positionX = Utils.RandomRangeI(objectMinCorner.x, objectMaxCorner.x);
            if(Utils.RandomRangeF(0f, 1f) < 0.5f)
            {
                // Subtracted height
                positionY = objectMinCorner.y - 0.5f;
            } else
            {
                // Added height
                positionY = objectMaxCorner.y + 0.5f;
            }
        }
        else
        {
            // Default height
            positionY = Utils.RandomRangeI(objectMinCorner.y, objectMaxCorner.y);
            if (Utils.RandomRangeF(0f, 1f) < 0.5f)
            {
                // Subtracted width
                positionX = objectMinCorner.x - 0.5f;

            }
            else
            {
                // Added width
                positionX = objectMaxCorner.x + 0.5f;
            }
        }
        return new Vector3(positionX, positionY, Floor);
    }

    /// <summary>
    /// Default access point is the object's own floor position.
    /// </summary>
    public virtual Vector3 GetEmployeeAccessPoint() => FloorPosition;

    /// <summary>
    /// Relies on Unity's overloaded equality, so a destroyed object reports false.
    /// </summary>
    public bool DoesGameObjectExist()
    {
        return this != null;
    }

    /// <summary>
    /// Needs an overlay, because the click data uses its local position.
    /// </summary>
    public virtual GameWorldClickData GetGameWorldClickData()
    {
        return new(boundary.GetBorderCenter(), new Vector2[1] { GetCorrectGridSizeBasedOnRoation() }, overlay.transform.localPosition); ;
    }

    /// <summary>
    /// Clicks are only accepted on built objects that are visible on the current floor and not
    /// being demolished.
    /// </summary>
    private bool IsInClickableState() => !deconstructionInProgress && ShouldShowOnFloor(FloorManager.currentFloor) && isBuilt;
    public bool CanClickOn(Enums.MouseClick mouseClick)
    {
        // Any accepts either click type.
        return mouseClick switch
        {
            Enums.MouseClick.Right => RightClickable(),
            Enums.MouseClick.Left => LeftClickable(),
            Enums.MouseClick.Any => RightClickable() || LeftClickable(),
            _ => false,
        };

        bool IsClickable() => IsInClickableState();
        bool RightClickable() => (IsRightClickable && IsClickable());
        bool LeftClickable() => (isLeftClickable && IsClickable());
    }

    /// <summary>
    /// Returning true also makes the object right-clickable and adds it to the clickable list.
    /// </summary>
    public virtual bool HasOptions()
    {
        return false;
    }

    /// <summary>
    /// Null by default; subclasses with options return their list.
    /// </summary>
    public virtual List<RightClickOption> GetObjectOptions()
    {
        return null;
    }

    protected SpriteRenderer[] GetObjectSpriteRenderers()
    {
        return GetComponentsInChildren<SpriteRenderer>();
    }

    /// <summary>
    /// Usable only when built, switched on and not marked for demolition.
    /// </summary>
    public virtual bool IsAvailable()
    {
        return isBuilt && isActivated && !isMarkedForDemolish;
    }

    public virtual bool IsAccessible() 
    { 
        return false;
    }

    /// <summary>
    /// Uses the smaller footprint side divided by 5, e.g. a 3x5 object gives 0.6.
    /// </summary>
    public float GetWorldNotificationSize()
    {
        float minSize = 5;

        if(objectGridSize.x < objectGridSize.y)
        {
            return objectGridSize.x / minSize;
        }

        return objectGridSize.y / minSize;
    }

    /// <summary>
    /// Keeps the deactivated notification in line with the power state, and always removes it for
    /// objects that spawn no notifications, such as rooms.
    /// </summary>
    protected void UpdateActivationWorldNotificationSpawnStatus()
    {
        if (ShouldSpawnWorldNotifications)
        {
            if (isActivated)
            {
                Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectDeactivated, ReferenceBytes);
            }
            else
            {
                // Broken or unbuilt objects that are off get no deactivated notification; broken
                // ones have their own.
                if (isBuilt && !isBroken)
                {
                    // An empty override uses the default key; the object name fills the message.
                    Singleton<NotificationController>.Instance.SpawnWorldNotification(Enums.NotificationType.ObjectDeactivated, FloorPosition, false, ReferenceBytes, LocalizationManager.GetLocalizedValueVariables(overrideActivationMessage.Equals("") ? "PlaceableObject.cs.key.29" : overrideActivationMessage, new string[] { ObjectName }), this);
                }
            }
        }
        else
        {
            Singleton<NotificationController>.Instance.RemoveNotification(Enums.NotificationType.ObjectDeactivated, ReferenceBytes);
        }
    }

    public virtual void HighlightInteractors() { /* By default do nothing */ }
    public virtual void UnhighlightInteractors() { /* By default do nothing */ }

    /// <summary>
    /// Centers the camera on the object and reports that investigation started.
    /// </summary>
    public virtual bool InvokeInvestigationState() 
    {
        Singleton<CameraController>.Instance.CenterCameraOnObject(FloorPosition, 20);
        return true;
    } 

    #region ObjectSerialization
    /// <summary>
    /// Restores identity, position, rotation and floor; must run before ChangeToPlaced, which reads
    /// spawnFromSerializable and Floor.
    /// </summary>
    public void SetObjectFromBaseSerializer(PlaceableObjectBaseSerializable plobs)
    {
        spawnFromSerializable = true;
        reference = new(plobs.referenceID);
        // Rotation is snapped to the nearest multiple of 90 degrees. Example: a saved z of 179.6
        // gives 1.9956, rounded to 2, so 180 degrees. Values just under a right angle round up to
        // it.
        transform.position = plobs.position;
        transform.eulerAngles = new(0, 0, Mathf.RoundToInt(plobs.rotation.eulerAngles.z / 90) * 90);
        Floor = plobs.floor;
    }

    /// <summary>
    /// Restores the rest of the saved state, then re-applies appearance, activation and tiles from
    /// it.
    /// </summary>
    public virtual void SetObjectFromSerializer(PlaceableObjectSerializable plos)
    {
        SetObjectFromBaseSerializer(plos);

        ObjectName = plos.objectName;
        variationIndex = plos.variationIndex;
        objectQuality = (Enums.QualityType)plos.objectQuality;
        objectSize = (Enums.ThreeStepScale)plos.objectSize;
        isActivated = plos.isActivated;

        shouldBeActivated = plos.shouldBeActivated;

        // Zeroing here keeps ChangeToPlaced from adding running costs for objects the player did
        // not place.
        if (IsNotPlacedByPlayer)
        {
            operationsCost = 0; // Override this as it should not do anything
        }

        isBuilt = plos.isBuilt;
        isMarkedForDemolish = plos.isMarkedForDemolish;
        constructionInProgress = plos.constructionInProgress;
        deconstructionInProgress = plos.deconstructionInProgress;
        constructionEnergyAdded = plos.constructionEnergyAdded;
        IsPlanned = plos.isPlanned;
        // Assigned through the properties, so saved values outside 0..1 are clamped.
        Condition = plos.condition;
        isBroken = plos.isBroken;
        isBeingRepaired = plos.isBeingRepaired;
        Cleanliness = plos.cleanliness;
        isInside = plos.isInside;

        // Only the first saved color is applied, to every colorable sprite.
        if (plos.colors != null && plos.colors.Count > 0)
        {
            ColorObject(plos.colors[0]);
        }

        // Build observers subscribed by now are told at load time.
        if (isBuilt)
        {
            NotifyObserversOnBuild();
        }

        // Variation sprites are applied with the restored size, quality and index.
        if(hasVariations)
        {
            SetVariation(objectSize, objectQuality, variationIndex, true);
        }

        // Re-runs activation for non-room objects so notifications and observers match the saved
        // state; unbuilt objects end up off.
        if (objectType != Enums.ObjectType.Room)
        {
            ToggleActivation(isActivated);
        }

        // Rebuilds the pooled damage and filth tiles from the restored values.
        UpdateCleanlinessVisualization();
        UpdateConditionVisualization();

        // Shortens the GameObject name to at most 20 characters.
        gameObject.name = gameObject.name.SafeSubstring(0, 20);
    }
    #endregion

    /// <summary>
    /// Default allows every floor; subclasses restrict it and IsLegalWorldPosition checks the
    /// current floor.
    /// </summary>
    public virtual bool CanBuildOnFloor(int floor)
    {
        return true;
    }

    public virtual bool ShouldShowOnFloor(int floor)
    {
        return true;
    }

    /// <summary>
    /// Planned objects show sprite and overlay together on visible floors; unbuilt ones show the
    /// overlay and show the sprite only when shouldToggleSprite is false; built ones follow
    /// visibility with the overlay hidden.
    /// </summary>
    public virtual void ShowHide(int floor)
    {
        if (!IsPlanned)
        {
            if (!isBuilt)
            {
                overlay?.ToggleConstructionOverlay(ShouldShowOnFloor(floor));
                ToggleSprite(!shouldToggleSprite && ShouldShowOnFloor(floor));
            }
            else
            {
                ToggleSprite(ShouldShowOnFloor(floor));
                overlay?.ToggleConstructionOverlay(false);
            }
        }
        else
        {
            ToggleSprite(ShouldShowOnFloor(floor));
            overlay?.ToggleConstructionOverlay(ShouldShowOnFloor(floor));
        }
    }

    protected int GetFloor()
    {
        return Floor;
    }

    /// <summary>
    /// Compares in reverse, so the lower FCost ranks higher: this 3 and other 5 give
    /// 5.CompareTo(3), which is 1.
    /// </summary>
    public int CompareItemTo(PlaceableObject other)
    {
        return other.FCost.CompareTo(FCost);
    }

    /// <summary>
    /// Heap slot and ordering cost used by the heap through CompareItemTo.
    /// </summary>
    public int HeapIndex { get; set; }
    public float FCost { get; set; }

    /// <summary>
    /// Compares byte by byte over the first reference's length.
    /// </summary>
    public bool Equals(Reference x, Reference y)
    {
        for (int i = 0; i < x.referenceBytes.Length; i++)
        {
            if (x.referenceBytes[i] != y.referenceBytes[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns 0 for matching references and 1 otherwise.
    /// </summary>
    public int CompareTo(PlaceableObject other)
    {
        return Equals(reference, other.reference) ? 0 : 1;
    }

    /// <summary>
    /// True when quality, size and floor all match; the variation index is not compared.
    /// </summary>
    public bool CompareVariations(PlaceableObject other)
    {
        return other.objectQuality == objectQuality && other.objectSize == objectSize && other.Floor == Floor;
    }

    /// <summary>
    /// Rolls every byte into the hash with 17 and 23: bytes {1,2} give 17*23+1=392, then
    /// 392*23+2=9018; larger inputs wrap in the default unchecked context.
    /// </summary>
    public int GetHashCode(Reference obj)
    {
        int hash = 17;

        for (int i = 0; i < obj.referenceBytes.Length; i++)
        {
            hash = hash * 23 + obj.referenceBytes[i];
        }

        return hash;
    }
}
