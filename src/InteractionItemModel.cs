using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A placeable item with interaction points that people claim by reference ID. Free occupiable
/// points are kept in per-person-type lists, and walkable tiles around the item are tracked for
/// pathfinding.
/// </summary>
public class InteractionItemModel : PlaceableItem, IObserverOnPlaced, IVariation, IHeapItem<InteractionItemModel>
{
    [Space, Header("--- Interaction Item ---")]
    public Enums.InteractionItemGroup interactionItemGroup;
    public bool isAccessible;

    /// <summary>
    /// Set once the lists exist, so later calls never replace lists that already hold points.
    /// </summary>
    private bool interanctionPointListsInstantiated = false;

    public override Enums.FilthTileType ObjectFilthTileType
    {
        get { return SingletonNonDestroy<DataPlaceholderItems>.Instance.GetInteractionItemFilthTileType(interactionItemGroup); }
    }

    private Animator animator;
    private bool hasInteractionAnimator = false;

    private ParticleSystem particles;

    public InteractionOccupancyData[] interactionPoints; // several interaction points per item. People who interact with the item occupy the points.
    protected Transform interactionPointFolder;
    public List<Transform> interactionPointTransforms;
    // List of all nodes that surround this item.
    [System.NonSerialized] public List<Nodes.PersonNode> surroundingAccessNodes;
    // List of nodes that are both surrounding the item and available for traversal according to the pathfinding system.
    [System.NonSerialized] public List<Nodes.PersonNode> accessibleAccessNodes;

    /// <summary>
    /// Available lists hold occupiable points with no occupant. Unoccupiable lists hold points that
    /// are used without being claimed.
    /// </summary>
    private DynamicArray<InteractionOccupancyData> availableOccupiableAnyPersonInteractionPoints;
    private DynamicArray<InteractionOccupancyData> unoccupiableAnyPersonInteractionPoints;

    private DynamicArray<InteractionOccupancyData> availableOccupiablePassengerInteractionPoints;
    private DynamicArray<InteractionOccupancyData> unoccupiablePassengerInteractionPoints;

    private DynamicArray<InteractionOccupancyData> availableOccupiableEmployeeInteractionPoints;
    /// <summary>
    /// Occupied employee points are tracked separately so serving points linked to them can be
    /// found.
    /// </summary>
    private DynamicArray<InteractionOccupancyData> currentlyOccupiedEmployeeInteractionPoints;
    private DynamicArray<InteractionOccupancyData> unoccupiableEmployeeInteractionPoints;

    public List<Vector3> debugList = new List<Vector3>();

    #region Item Setup & Configuration
    /// <summary>
    /// Returns the variations of this item.
    /// </summary>
    /// <returns>An array with all the variations belonging to this item.</returns>
    public override Variation[] GetVariations()
    {
        List<Variation> variations = new List<Variation>();
        if (itemType == Enums.ItemType.Chair)
        {
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.chairIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.5")));
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 1, SingletonNonDestroy<DataPlaceholderItems>.Instance.chairIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.6")));
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.chairIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.3")));
        }
        else if (itemType == Enums.ItemType.Armchair)
        {
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.armchairIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.14")));
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.armchairIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.3")));
        }
        else if (itemType == Enums.ItemType.Sofa)
        {
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.sofaIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.14")));
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.sofaIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.3")));
        }
        else if (itemType == Enums.ItemType.Bench)
        {
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.benchIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.14")));
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.benchIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.3")));
        }
        else if (itemType == Enums.ItemType.GateSeating)
        {
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.gateSeatingIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.10")));
            variations.Add(new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.gateSeatingIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.11")));
        }
        else if (itemType == Enums.ItemType.ModularSofa)
        {
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.cafeSeatingIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.12")));
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.cafeSeatingIcon, LocalizationManager.GetLocalizedValue("object-name.key.modular-sofa-corner")));
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 1, SingletonNonDestroy<DataPlaceholderItems>.Instance.cafeSeatingIcon, LocalizationManager.GetLocalizedValue("object-name.key.modular-sofa-corner")));
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.High, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.cafeSeatingIcon, LocalizationManager.GetLocalizedValue("object-name.key.bar-stool")));
        }
        else if (itemType == Enums.ItemType.Shelf)
        {
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.smallShelfIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.15")));
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.smallShelfIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.16")));
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 1, SingletonNonDestroy<DataPlaceholderItems>.Instance.smallShelfIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.17")));
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.High, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.smallShelfIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.18")));
            variations.Add(new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.mediumShelfIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.15")));
            variations.Add(new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.largeShelfIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.15")));
        }
        else if (itemType == Enums.ItemType.VendingMachine)
        {
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.vendingMachineIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.0")));
            variations.Add(new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 1, SingletonNonDestroy<DataPlaceholderItems>.Instance.vendingMachineIcon, LocalizationManager.GetLocalizedValue("InteractionItemModel.cs.key.1")));
        }

        return variations.ToArray();
    }

    /// <summary>
    /// Initializes some variables that we were unable to set in the prefab manually, since they're dynamic.
    /// </summary>
    protected void Awake()
    {
        base.Awake();
        interactionPointFolder = transform.Find("InteractionPoints");

        for (int i = 0; i < interactionPointFolder.childCount; i++)
        {
            Transform interactionPoint = interactionPointFolder.GetChild(i);
            // The list may be pre-filled in the prefab. Contains keeps a child from being added
            // twice.
            if (!interactionPointTransforms.Contains(interactionPoint))
            {
                interactionPointTransforms.Add(interactionPoint);
            }
        }

        Animator animatorFound;
        if ((animatorFound = transform.Find("Sprite").GetComponentInChildren<Animator>()) != null)
        {
            animator = animatorFound;
            hasInteractionAnimator = true;
        }

        ParticleSystem particlesFound;
        if ((particlesFound = transform.Find("Sprite").GetComponentInChildren<ParticleSystem>()) != null)
        {
            particles = particlesFound;
        }

        SubscribeToPlaced(this);
        conditionReductionRate = SingletonNonDestroy<DataPlaceholderItems>.Instance.GetInteractionItemConditionReductionRate(interactionItemGroup);
        cleanlinessReductionRate = SingletonNonDestroy<DataPlaceholderItems>.Instance.GetInteractionItemCleanlinessReductionRate(interactionItemGroup);
        surroundingAccessNodes = new List<Nodes.PersonNode>();
        accessibleAccessNodes = new List<Nodes.PersonNode>();
    }

    /// <summary>
    /// Configure the base interaction point data and assign it to available and/or unoccupied lists.
    /// </summary>
    public void NotifyOnPlaced()
    {
        // Items loaded from save data build their lists in SetObjectFromSerializer instead, so
        // doing it here would add points twice.
        if (!spawnFromSerializable)
        {
            InstantiateInteractionPointLists();
            for (int i = 0; i < interactionPoints.Length; i++)
            {
                InteractionOccupancyData io = interactionPoints[i];
                // Point data and transforms are matched by position. interactionPointTransforms
                // must hold at least as many entries as interactionPoints.
                io.transform = interactionPointTransforms[i];
                io.index = i;

                switch (io.allowedPersonType)
                {
                    case Enums.PersonType.Any:
                        // At placement every occupiable point starts free.
                        if (io.isNotOccupiable)
                        {
                            unoccupiableAnyPersonInteractionPoints.Add(io);
                        }
                        else
                        {
                            availableOccupiableAnyPersonInteractionPoints.Add(io);
                        }
                        break;
                    case Enums.PersonType.Passenger:
                        if (io.isNotOccupiable)
                        {
                            unoccupiablePassengerInteractionPoints.Add(io);
                        }
                        else
                        {
                            availableOccupiablePassengerInteractionPoints.Add(io);
                        }
                        break;
                    case Enums.PersonType.Employee:
                        if (io.isNotOccupiable)
                        {
                            unoccupiableEmployeeInteractionPoints.Add(io);
                        }
                        else
                        {
                            availableOccupiableEmployeeInteractionPoints.Add(io);
                        }
                        break;
                }
                interactionPoints[i] = io;
            }
        }

        GenerateAccessPoints();
    }

    public override void ChangeToBuilt(bool activateOnBuild)
    {
        base.ChangeToBuilt(true);
        UpdateAccessPoints();
    }

    private void InstantiateInteractionPointLists()
    {
        if (!interanctionPointListsInstantiated)
        {
            availableOccupiableAnyPersonInteractionPoints = new DynamicArray<InteractionOccupancyData>(2, true);
            unoccupiableAnyPersonInteractionPoints = new DynamicArray<InteractionOccupancyData>(2, true);

            availableOccupiablePassengerInteractionPoints = new DynamicArray<InteractionOccupancyData>(2, true);
            unoccupiablePassengerInteractionPoints = new DynamicArray<InteractionOccupancyData>(2, true);

            availableOccupiableEmployeeInteractionPoints = new DynamicArray<InteractionOccupancyData>(2, true);
            currentlyOccupiedEmployeeInteractionPoints = new DynamicArray<InteractionOccupancyData>(2, true);
            unoccupiableEmployeeInteractionPoints = new DynamicArray<InteractionOccupancyData>(2, true);

            interanctionPointListsInstantiated = true;
        }
    }

    private void GenerateAccessPoints()
    {
        List<Vector3> potentialAccessNodes = new List<Vector3>();

        // Step 1: Get Item Edge Positions
        Vector2[] adjustedObjectArea = GetAdjustedObjectArea();
        // The adjusted area corners are pulled half a tile inward and rounded to tile coordinates.
        // The other two corners are then built from their x and y parts.
        Vector2 bottomLeftEdge = new Vector2(
                                    Utils.RoundToIntLikeANormalPerson(adjustedObjectArea[0].x + 0.5f),
                                    Utils.RoundToIntLikeANormalPerson(adjustedObjectArea[0].y + 0.5f)
                             );
        Vector2 topRightEdge = new Vector2(
                                    Utils.RoundToIntLikeANormalPerson(adjustedObjectArea[1].x - 0.5f),
                                    Utils.RoundToIntLikeANormalPerson(adjustedObjectArea[1].y - 0.5f)
                            );
        Vector2 leftRightEdge = new Vector2(
                                    Utils.RoundToIntLikeANormalPerson(topRightEdge.x),
                                    Utils.RoundToIntLikeANormalPerson(bottomLeftEdge.y)
                                );
        Vector2 upDownEdge = new Vector2(
                                    Utils.RoundToIntLikeANormalPerson(bottomLeftEdge.x),
                                    Utils.RoundToIntLikeANormalPerson(topRightEdge.y)
                               );

        // Step 2: Construct Object Edges
        int areaDistance = Mathf.CeilToInt(Vector2.Distance(bottomLeftEdge, upDownEdge));
        int areaLength = Mathf.CeilToInt(Vector2.Distance(topRightEdge, upDownEdge));
        // The four loops step along the item's edges from the corner positions, giving candidate
        // tile positions in a fixed order around the item.
        for (int i = 0; i < areaDistance; i++)
        {
            potentialAccessNodes.Add(new Vector2(topRightEdge.x, topRightEdge.y + i));
        }

        for (int j = 0; j < areaLength; j++)
        {
            potentialAccessNodes.Add(new Vector2(leftRightEdge.x + j, leftRightEdge.y));
        }

        for (int k = areaDistance - 1; k >= 0; k--)
        {
            potentialAccessNodes.Add(new Vector2(bottomLeftEdge.x, bottomLeftEdge.y - k));
        }

        for (int l = areaLength - 1; l >= 0; l--)
        {
            potentialAccessNodes.Add(new Vector2(upDownEdge.x - l, upDownEdge.y));
        }

        // Step 3: Get the nodes from the grid
        for (int i = 0; i < potentialAccessNodes.Count; i++)
        {
            // Candidates are placed on the item's floor. Positions with no grid node return null
            // and are dropped, so fewer nodes than candidates can be collected. Nodes are appended
            // to any already in the list.
            Nodes.PersonNode accessNode = GridManager.GetPersonNodeFromPosition(Utils.SetZ(potentialAccessNodes[i], Floor));

            if (accessNode != null)
            {
                surroundingAccessNodes.Add(accessNode);
            }
        }
    }

    /// <summary>
    /// Verify that all nodes surrounding the item are traversable and assign them as access points to use when generating a path towards the item.
    /// </summary>
    public void UpdateAccessPoints()
    {
        UpdateItemZoneTypes();

        isAccessible = true;
        accessibleAccessNodes.Clear();
        debugList.Clear();

        float currentNodeAccessibility = 0f;
        float shortestDistance = 10000f;

        for (int i = 0; i < interactionPoints.Length; i++)
        {
            InteractionOccupancyData io = interactionPoints[i];

            // A point without a transform marks the whole item inaccessible and stops at once,
            // leaving accessibleAccessNodes only partly filled.
            if (io.transform == null)
            {
                isAccessible = false;
                return;
            }

            // Only occupiable points get an access node. Unoccupiable points add nothing, so an
            // index into accessibleAccessNodes counts occupiable points only.
            if (!io.isNotOccupiable)
            {
                Nodes.PersonNode accessNodeCandidate = null;
                currentNodeAccessibility = 0f;
                // The search is reset for each point, so each point picks its own nearest node.
                // Two points may pick the same node.
                shortestDistance = float.MaxValue;

                for (int j = 0; j < surroundingAccessNodes.Count; j++)
                {
                    Nodes.PersonNode node = surroundingAccessNodes[j];

                    // A node must be walkable and in the item's generic zone. Non-conveyor items
                    // also need the same specific zone. Conveyor belts accept any specific zone
                    // except BelowExtension.
                    if (!node.isWalkable || node.GenericZoneType != currentGenericZoneType) continue;
                    if (itemType != Enums.ItemType.ConveyorBelt && node.SpecificZoneType != currentSpecificZoneType) continue;
                    if (itemType == Enums.ItemType.ConveyorBelt && node.SpecificZoneType == Enums.SpecificZoneType.BelowExtension) continue;

                    // Nodes with a movement penalty of exactly 100 are never chosen as access
                    // nodes.
                    if (node.MovementPenalty != 100f)
                    {
                        currentNodeAccessibility = Utils.GetDistance(io.transform.position, node.worldPosition);
                        if (currentNodeAccessibility < shortestDistance)
                        {
                            shortestDistance = currentNodeAccessibility;
                            accessNodeCandidate = node;
                        }
                    }
                }

                if (accessNodeCandidate != null)
                {
                    accessibleAccessNodes.Add(accessNodeCandidate);
                }
                else
                {
                    // One occupiable point with no usable neighbour makes the whole item
                    // inaccessible, although other points may still have nodes.
                    isAccessible = false;
                }
            }
        }
    }

    /// <summary>
    /// Gets an overview of whether the item has no usable interaction points left or not.
    /// </summary>
    /// <param name="personType">The person type that gets checked.</param>
    /// <returns></returns>
    public bool IsOccupied(Enums.PersonType personType)
    {
        // This may run before placement, so the lists are created on demand.
        InstantiateInteractionPointLists();

        switch (personType)
        {
            case Enums.PersonType.Any:
                // True means no free occupiable point remains for that type.
                return availableOccupiableAnyPersonInteractionPoints.Length <= 0;
            case Enums.PersonType.Passenger:
                return availableOccupiablePassengerInteractionPoints.Length <= 0;
            case Enums.PersonType.Employee:
                return availableOccupiableEmployeeInteractionPoints.Length <= 0;
        }

        // Person types other than Any, Passenger and Employee are never reported as full.
        return false;
    }

    /// <summary>
    /// Determines if a specific interaction point is occupied by another object than itself.
    /// </summary>
    /// <param name="interactionPointIndex">The index of the interaction point.</param>
    /// <param name="occupyingObjectReferenceID">The entity that checks the point.</param>
    /// <param name="checkWithDistance">Determines whether we should verify that the occupant of another reference ID is within some distance of the current interaction point.</param>
    /// <param name="occupationIndexNbrToCheckAgainst">The ID of the other entity to compare against.</param>
    /// <returns></returns>
    public bool IsInteractionPointOccupied(int interactionPointIndex, string occupyingObjectReferenceID, bool checkWithDistance, int occupationIndexNbrToCheckAgainst = -1)
    {
        // An out-of-range index is clamped to the first or last point, so a bad index checks a
        // neighbouring point instead of throwing.
        InteractionOccupancyData currentInteractionOccupancyData = interactionPoints[Utils.Clamp(interactionPointIndex, 0, interactionPoints.Length - 1)];

        // An empty occupant ID or the caller's own ID both count as free, so a person never blocks
        // itself.
        if (currentInteractionOccupancyData.OccupyingObjectReferenceID.Equals("") ||
            currentInteractionOccupancyData.OccupyingObjectReferenceID.Equals(occupyingObjectReferenceID))
        {
            return false;
        }
        else
        {
            // Without either check, any other occupant counts as occupying the point. With a
            // check, the occupant must still be a real person near the point or ahead in the
            // queue.
            if (checkWithDistance || occupationIndexNbrToCheckAgainst > -1)
            {
                bool result = true;
                PersonController personController = Singleton<AirportController>.Instance.GetPersonByReferenceID<PersonController>(currentInteractionOccupancyData.OccupyingObjectReferenceID);
                if (personController != null)
                {
                    // An occupant more than 1.5 units (2D) from its point is treated as having
                    // left.
                    if (checkWithDistance && Utils.GetDistance2D(currentInteractionOccupancyData.transform.position, personController.Position) > 1.5f)
                    {
                        result = false;
                    }
                    else if (occupationIndexNbrToCheckAgainst > -1 && (personController.PersonModel.currentQueuePointIndex >= occupationIndexNbrToCheckAgainst || personController.PersonModel.currentQueuePointIndex == -1))
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }

                // The point data is a reference type (it is compared with null elsewhere), so
                // clearing the ID here changes the stored point itself. This makes the check
                // release stale points as a side effect.
                if (!result)
                {
                    currentInteractionOccupancyData.OccupyingObjectReferenceID = "";
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Select a random interaction point from the corresponding list, toggle the occupation (if so desired) & return it.
    /// </summary>
    /// <param name="personType">What type of interaction point to search for.</param>
    /// <param name="fetchOccupiablePoint">Determines if we should fetch the point from the occupiable or unoccupiable interaction point lists.</param>
    /// <param name="shouldOccupy">Determines whether we want the item to mark the interaction point as occupied.</param>
    /// <param name="occupyingObjectReferenceID">The ID of the object that occupies the point.</param>
    /// <returns>The interaction point data that represents a spot on the item where a person can queue & order from.</returns>
    public InteractionOccupancyData GetRandomAvailableInteractionPoint(Enums.PersonType personType, bool fetchOccupiablePoint, bool shouldOccupy, string occupyingObjectReferenceID)
    {
        // A caller that already holds a point on this item gets that point back, whatever type or
        // list was asked for.
        InteractionOccupancyData io = AttemptGetOccupiedInteractionPoint(occupyingObjectReferenceID);

        if (io == null)
        {
            switch (personType)
            {
                case Enums.PersonType.Any:
                    if (fetchOccupiablePoint)
                    {
                        if (availableOccupiableAnyPersonInteractionPoints.Length > 0)
                        {
                            io = availableOccupiableAnyPersonInteractionPoints.GetRandomItem();
                        }
                    }
                    else
                    {
                        if (unoccupiableAnyPersonInteractionPoints.Length > 0)
                        {
                            io = unoccupiableAnyPersonInteractionPoints.GetRandomItem();
                        }
                    }
                    break;

                case Enums.PersonType.Passenger:
                    if (fetchOccupiablePoint)
                    {
                        if (availableOccupiablePassengerInteractionPoints.Length > 0)
                        {
                            io = availableOccupiablePassengerInteractionPoints.GetRandomItem();
                        }
                    }
                    else
                    {
                        if (unoccupiablePassengerInteractionPoints.Length > 0)
                        {
                            io = unoccupiablePassengerInteractionPoints.GetRandomItem();
                        }
                    }
                    break;

                case Enums.PersonType.Employee:
                    if (fetchOccupiablePoint)
                    {
                        if (availableOccupiableEmployeeInteractionPoints.Length > 0)
                        {
                            io = availableOccupiableEmployeeInteractionPoints.GetRandomItem();
                        }
                    }
                    else
                    {
                        if (unoccupiableEmployeeInteractionPoints.Length > 0)
                        {
                            io = unoccupiableEmployeeInteractionPoints.GetRandomItem();
                        }
                    }
                    break;
            }
        }

        // Occupying removes the point from its available list, so a later random pick cannot
        // return it.
        if (io != null && shouldOccupy)
        {
            OccupyInteractionPoint(io.index, occupyingObjectReferenceID);
        }

        return io;
    }

    /// <summary>
    /// Retrieve a random employee serveable interaction point.
    /// </summary>
    /// <param name="occupyingObjectReferenceID">The ID of the object that occupies the target point.</param>
    /// <returns>The data of the interaction point that an employee can serve from.</returns>
    public InteractionOccupancyData GetRandomEmployeeServeableInteractionPoint(string occupyingObjectReferenceID)
    {
        InteractionOccupancyData io = AttemptGetOccupiedInteractionPoint(occupyingObjectReferenceID);

        if (io != null)
        {
            return io;
        }
        else
        {
            // This scans the occupied employee points once each, starting just after a random
            // index so the load spreads across them. Example: with length 3 and random index 1,
            // the order is 2, 0, 1. With no occupied employee points the loop never runs and null
            // is returned.
            int i = 0;
            int currentLength = currentlyOccupiedEmployeeInteractionPoints.Length;
            int j = currentlyOccupiedEmployeeInteractionPoints.GetRandomIndex();
            while (i < currentLength)
            {
                i++;
                j++;
                if (j >= currentLength)
                {
                    j = 0;
                }

                // A negative opposite index means the occupied point has no linked serving point,
                // so it is skipped.
                int oppsiteTransformIndex = currentlyOccupiedEmployeeInteractionPoints.array[j].oppositeInteractionPointTransformIndex;

                if (oppsiteTransformIndex >= 0)
                {
                    io = interactionPoints[oppsiteTransformIndex];

                    // Only a linked point with no occupant is claimed. It is occupied before being
                    // returned so a second caller cannot take it too.
                    if (io.OccupyingObjectReferenceID.Equals(""))
                    {
                        OccupyInteractionPoint(io.index, occupyingObjectReferenceID);
                        return io;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Loops through all interaction points on the item & attempts to retrieve the one that currently is occupied by the parsed entity ID.
    /// </summary>
    /// <param name="occupyingObjectReferenceID">The entity ID to look for.</param>
    /// <returns>The interaction point where the parsed entity is.</returns>
    private InteractionOccupancyData AttemptGetOccupiedInteractionPoint(string occupyingObjectReferenceID)
    {
        for (int i = 0; i < interactionPoints.Length; i++)
        {
            if (interactionPoints[i].OccupyingObjectReferenceID.Equals(occupyingObjectReferenceID))
            {
                return interactionPoints[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Toggle the occupancy of a specific interaction point, add it to the corresponding occupancy list.
    /// </summary>
    /// <param name="interactionPointIndex">The index of the interaction point.</param>
    /// <param name="occupyingObjectReferenceID">The ID of the occupying object.</param>
    public void OccupyInteractionPoint(int interactionPointIndex, string occupyingObjectReferenceID)
    {
        // Clamped like the other index lookups. Employee points are also recorded as occupied so
        // serving points linked to them can be found.
        InteractionOccupancyData currentInteractionPoint = interactionPoints[Utils.Clamp(interactionPointIndex, 0, interactionPoints.Length - 1)];
        currentInteractionPoint.OccupyingObjectReferenceID = occupyingObjectReferenceID;
        currentInteractionPoint.hasBeenOccupied = true;
        AddRemoveInteractionPointToAvailabilityList(Enums.OperatorType.Subtract, currentInteractionPoint);

        if (currentInteractionPoint.allowedPersonType == Enums.PersonType.Employee)
        {
            currentlyOccupiedEmployeeInteractionPoints.Add(currentInteractionPoint);
        }
    }

    /// <summary>
    /// Remove an entity from an interaction point, add it to the corresponding unoccupied list.
    /// </summary>
    /// <param name="interactionPointIndex">The index of the interaction point.</param>
    public void UnoccupyInteractionPoint(int interactionPointIndex)
    {
        InteractionOccupancyData currentInteractionPoint = interactionPoints[Utils.Clamp(interactionPointIndex, 0, interactionPoints.Length - 1)];
        currentInteractionPoint.OccupyingObjectReferenceID = "";
        currentInteractionPoint.hasBeenOccupied = false;
        AddRemoveInteractionPointToAvailabilityList(Enums.OperatorType.Add, currentInteractionPoint);

        if (currentInteractionPoint.allowedPersonType == Enums.PersonType.Employee)
        {
            currentlyOccupiedEmployeeInteractionPoints.Remove(currentInteractionPoint);
        }
    }

    /// <summary>
    /// Removes the occupancy of the parsed entity ID from the attempted interaction point index.
    /// </summary>
    /// <param name="interactionPointIndex">The index of the interaction point.</param>
    /// <param name="occupyingObjectReferenceID">The entity ID that occupies the point.</param>
    public void SafeUnoccupyInteractionPoint(int interactionPointIndex, string occupyingObjectReferenceID)
    {
        if (interactionPoints[Utils.Clamp(interactionPointIndex, 0, interactionPoints.Length - 1)].OccupyingObjectReferenceID.Equals(occupyingObjectReferenceID))
        {
            UnoccupyInteractionPoint(interactionPointIndex);
        }
    }

    /// <summary>
    /// Attempts to find the interaction point that is currently occupied by the parsed entity ID and then unoccupies the point.
    /// </summary>
    /// <param name="referenceID">The entity ID that should be removed from an interaction point.</param>
    public void PurgeOccupantFromInteractionItem(string referenceID)
    {
        for (int i = 0; i < interactionPoints.Length; i++)
        {
            if (interactionPoints[i].OccupyingObjectReferenceID.Equals(referenceID))
            {
                interactionPoints[i].OccupyingObjectReferenceID = "";
                interactionPoints[i].hasBeenOccupied = false;
                AddRemoveInteractionPointToAvailabilityList(Enums.OperatorType.Add, interactionPoints[i]);
                if (interactionPoints[i].allowedPersonType == Enums.PersonType.Employee)
                {
                    currentlyOccupiedEmployeeInteractionPoints.Remove(interactionPoints[i]);
                }
            }
        }
    }

    /// <summary>
    /// Loops through all interaction points and unoccupies each one of them, moving all points to the unoccupied lists.
    /// </summary>
    public void UnoccupyAllInteractionPoints()
    {
        for (int i = 0; i < interactionPoints.Length; i++)
        {
            interactionPoints[i].OccupyingObjectReferenceID = "";
            interactionPoints[i].hasBeenOccupied = false;
            if (!interactionPoints[i].isNotOccupiable)
            {
                AddRemoveInteractionPointToAvailabilityList(Enums.OperatorType.Add, interactionPoints[i]);
            }
        }
        currentlyOccupiedEmployeeInteractionPoints?.Clear();
    }

    /// <summary>
    /// Determines which list to append or remove the interaction point from.
    /// </summary>
    /// <param name="operatorType">Determines whether we're adding or removing from the list.</param>
    /// <param name="interactionPoint">The actual point that we want to move between the lists.</param>
    private void AddRemoveInteractionPointToAvailabilityList(Enums.OperatorType operatorType, InteractionOccupancyData interactionPoint)
    {
        switch (interactionPoint.allowedPersonType)
        {
            case Enums.PersonType.Any:
                switch (operatorType)
                {
                    case Enums.OperatorType.Add:
                        // Available lists may not exist yet, so adding is skipped until they are
                        // created.
                        if (availableOccupiableAnyPersonInteractionPoints != null)
                        {
                            // Contains keeps a point from being listed twice when it is released
                            // more than once.
                            if (!availableOccupiableAnyPersonInteractionPoints.Contains(interactionPoint))
                            {
                                availableOccupiableAnyPersonInteractionPoints.Add(interactionPoint);
                            }
                        }
                        break;
                    case Enums.OperatorType.Subtract:
                        availableOccupiableAnyPersonInteractionPoints.Remove(interactionPoint);
                        break;
                }
                break;
            case Enums.PersonType.Passenger:
                switch (operatorType)
                {
                    case Enums.OperatorType.Add:
                        if (availableOccupiablePassengerInteractionPoints != null)
                        {
                            if (!availableOccupiablePassengerInteractionPoints.Contains(interactionPoint))
                            {
                                availableOccupiablePassengerInteractionPoints.Add(interactionPoint);
                            }
                        }
                        break;
                    case Enums.OperatorType.Subtract:
                        availableOccupiablePassengerInteractionPoints.Remove(interactionPoint);
                        break;
                }
                break;
            case Enums.PersonType.Employee:
                switch (operatorType)
                {
                    case Enums.OperatorType.Add:
                        if (availableOccupiableEmployeeInteractionPoints != null)
                        {
                            if (!availableOccupiableEmployeeInteractionPoints.Contains(interactionPoint))
                            {
                                availableOccupiableEmployeeInteractionPoints.Add(interactionPoint);
                            }
                        }
                        break;
                    case Enums.OperatorType.Subtract:
                        availableOccupiableEmployeeInteractionPoints.Remove(interactionPoint);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Loop through all the interaction point data and ensure that the occupation of each point is correct, based on the distance between each occupant and its point.
    /// </summary>
    public void VerifyCurrentOccupation()
    {
        for (int i = 0; i < interactionPoints.Length; i++)
        {
            // Points flagged to ignore verification keep their occupant however far away the
            // occupant is.
            if (interactionPoints[i].ignoreVerification) continue;

            string referenceID = interactionPoints[i].OccupyingObjectReferenceID;

            if (!referenceID.Equals(""))
            {
                PersonController persn = Singleton<AirportController>.Instance.GetPersonByReferenceID<PersonController>(referenceID);
                // The occupant is dropped if it no longer exists or is more than 5 units (2D) from
                // the point. This is a looser limit than the 1.5 used in
                // IsInteractionPointOccupied.
                if (persn == null || Utils.GetDistance2D(persn.Position, interactionPoints[i].transform.position) > 5f)
                {
                    UnoccupyInteractionPoint(i);
                }
            }
        }
    }

    /// <summary>
    /// Loop through all interaction point data and get the amount of interaction points that are suitable for a person type.
    /// </summary>
    /// <param name="personType">The person type that should be matched against.</param>
    /// <returns>Amount of interaction points that a person type can utilize.</returns>
    public int GetNbrOfInteractionPointsByPersonType(Enums.PersonType personType)
    {
        int count = 0;

        for (int i = 0; i < interactionPoints.Length; i++)
        {
            if (interactionPoints[i].allowedPersonType == personType)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Loops through all interaction points and attempts to increment the index each time a match of suitability is found in regards to the parsed person type.
    /// </summary>
    /// <param name="index">The index of the interaction point that should be retrieved.</param>
    /// <param name="personType">The person type to match against.</param>
    /// <returns>The transform of the matching interaction point, or the item's own transform if there is no match.</returns>
    public Transform GetInteractionPointByIndexAndPersonType(int index, Enums.PersonType personType)
    {
        // The index counts only points of the given type. Example: with types Employee, Passenger,
        // Employee, index 1 for Employee returns the third point.
        int currentIndex = 0;
        for (int i = 0; i < interactionPoints.Length; i++)
        {
            if (interactionPoints[i].allowedPersonType == personType)
            {
                if (currentIndex == index)
                {
                    return interactionPoints[i].transform;
                }
                currentIndex++;
            }
        }

        // With no match, the item's own transform is returned instead of null.
        return transform;
    }

    /// <summary>
    /// Loop through all interaction point data and retrieve the index of the matched interaction point given one specific vector.
    /// </summary>
    /// <param name="interactionPoint">The vector of the interaction point that should be found.</param>
    /// <returns>The index of the interaction point, -1 if no match was found.</returns>
    public int GetInteractionPointIndexByVector(Vector3 interactionPoint)
    {
        for (int i = 0; i < interactionPoints.Length; i++)
        {
            // Positions are rounded and compared in x and y only, so z is ignored and the first
            // point on the same tile wins.
            if (Utils.ToVector2(Utils.RoundVectorToInt(interactionPoints[i].transform.position)) == Utils.ToVector2(Utils.RoundVectorToInt(interactionPoint)))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Attempts to get a specific interaction point transform.
    /// </summary>
    /// <param name="index">The index of said transform.</param>
    /// <returns>The interaction point transform.</returns>
    public Transform GetInteractionPointByIndex(int index)
    {
        // If the lookup throws, for example when there are no points, the item name is logged and
        // the item's own transform is returned.
        try
        {
            return interactionPoints[Utils.Clamp(index, 0, interactionPoints.Length - 1)].transform;
        }
        catch (System.Exception)
        {
            Debug.Log(objectName);
        }

        return transform;
    }

    /// <summary>
    /// Retrieves the transform data of the first interaction point.
    /// </summary>
    /// <returns>The transform data from the interaction point that is leading to a furniture item.</returns>
    public Transform GetInteractionEntryPoint()
    {
        // Assumes at least one interaction point exists.
        return interactionPoints[0].transform;
    }

    /// <summary>
    /// Attempts to retrieve the accessNode that the parsed index of an interaction point transform corresponds to.
    /// </summary>
    /// <param name="index">The index of an interaction point.</param>
    /// <returns>The accessNode that the interaction point index linked to the parsed index, or null if no match.</returns>
    public Nodes.PersonNode GetInteractionPointAccessNodeByIndex(int index)
    {
        // An index of -1 or one past the collected nodes returns null.
        if (index == -1 || index >= accessibleAccessNodes.Count)
        {
            return null;
        }

        // If the stored node has become unwalkable or moved to another zone since it was chosen,
        // all access nodes are rebuilt before answering.
        if (!accessibleAccessNodes[index].isWalkable || accessibleAccessNodes[index].GenericZoneType != currentGenericZoneType || accessibleAccessNodes[index].SpecificZoneType != currentSpecificZoneType)
        {
            UpdateAccessPoints();
        }

        if (!isAccessible)
        {
            return null;
        }

        return accessibleAccessNodes[index];
    }

    /// <summary>
    /// Get a random position that corresponds to one of the interaction points for this item.
    /// </summary>
    /// <returns>A vector for where to move in the world space.</returns>
    public Vector3 GetRandomInteractionPointAccessNodePosition()
    {
        // A recompute is tried only when the item is already marked inaccessible. If still no node
        // is found, the item's floor position is used.
        if (!isAccessible)
        {
            UpdateAccessPoints();
        }

        if (accessibleAccessNodes.Count == 0)
        {
            return FloorPosition;
        }
        else
        {
            Nodes.PersonNode accessNode = GetInteractionPointAccessNodeByIndex(Utils.RandomRangeI(0f, accessibleAccessNodes.Count - 1));
            return accessNode != null ? accessNode.worldPosition : FloorPosition;
        }
    }

    public override Vector3 GetEmployeeAccessPoint()
    {
        if (!isAccessible)
        {
            UpdateAccessPoints();
        }

        // Falls back to the floor position when no access node exists, so callers always get a
        // position.
        if (isAccessible && accessibleAccessNodes.Count > 0)
        {
            return Utils.RandomItemInCollection<Nodes.PersonNode>(accessibleAccessNodes).worldPosition;
        }

        return FloorPosition;
    }

    /// <summary>
    /// Attempts to get the occupying entity on the paralleled interaction point index of the item transform.
    /// </summary>
    /// <param name="index">The index of the interaction point that should be examined.</param>
    /// <returns>The personController of the occupying entity, or null.</returns>
    public PersonController GetOccupyingPersonByIndex(int index)
    {
        return Singleton<AirportController>.Instance.GetPersonByReferenceID<PersonController>(interactionPoints[index].OccupyingObjectReferenceID);
    }

    /// <summary>
    /// Sets the variation for a specific interaction item model.
    /// </summary>
    /// <param name="sizeType">The size type of the item.</param>
    /// <param name="qualityType">The quality type of the item.</param>
    /// <param name="variationIndex">The variation index of the item.</param>
    /// <param name="invokedAtPlacement">Determines if the method was called as a result of placement or if it was called from some other part of the app.</param>
    public override void SetVariation(Enums.ThreeStepScale sizeType, Enums.QualityType qualityType, int variationIndex, bool invokedAtPlacement)
    {
        if (!hasVariations) return;

        objectQuality = qualityType;
        this.variationIndex = variationIndex;

        if (!isPlaced)
        {
            // The medium modular sofa uses the alternative placement sprite for variation 0 and
            // the normal sprite for every other index.
            if (itemType == Enums.ItemType.ModularSofa && qualityType == Enums.QualityType.Medium)
            {
                if (variationIndex == 0)
                {
                    descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderItems>.Instance.modularSofaPlaceableAlternative;
                }
                else
                {
                    descriptionSpriteOverrider = SingletonNonDestroy<DataPlaceholderItems>.Instance.modularSofaPlaceableNormal;
                }
            }
        }

        SetObjectAppearance();

        if (invokedAtPlacement)
        {
            // The small medium modular sofa with variation 0 has its first point moved to a
            // diagonal offset and turned -45 degrees. This is done only when called at placement.
            if (itemType == Enums.ItemType.ModularSofa && sizeType == Enums.ThreeStepScale.Small && qualityType == Enums.QualityType.Medium && variationIndex == 0)
            {
                interactionPointTransforms[0].localPosition = new Vector2(0.37f, -0.37f);
                interactionPointTransforms[0].localRotation = Quaternion.Euler(0, 0, -45f);
            }
        }
    }

    /// <summary>
    /// Toggle the object electricity status, logistics status & reset the interaction item.
    /// </summary>
    /// <param name="status">Determines whether to enable or disable the object.</param>
    /// <param name="invokedFromBuild">Confirms to the ToggleActivation method that we're either building from existing data or exited the non physical on-hover placement mode.</param>
    /// <param name="allowDialog">Determines whether we should allow the creation of dialog bubbles for the entities that own the interaction point.</param>
    public override void ToggleActivation(bool status, bool invokedFromBuild = false, bool allowDialog = false)
    {
        base.ToggleActivation(status, invokedFromBuild, allowDialog);

        // Deactivating releases every point so nobody keeps a claim on a disabled item.
        if (!status)
        {
            InstantiateInteractionPointLists();
            UnoccupyAllInteractionPoints();
        }
    }
    #endregion

    /// <summary>
    /// Custom Interaction method that handles all interaction-related events for a specific item instance.
    /// Play animations, spawn particles and/or play audio.
    /// </summary>
    /// <param name="useObject">Determines whether we should subtract condition, change item milestones, etc.</param>
    /// <param name="animatorStateName">The Unity animator state, make sure it's available in the animator controller on the object.</param>
    /// <param name="audioClip">The specific audio clip to play.</param>
    /// <param name="interactionMultiplier">The object multiplier for each interaction.</param>
    /// <param name="affectCondition">Determines whether we want to use the item (affect condition) or if we just want to play the animation as an idle animation.</param>
    public virtual void Interact(bool useObject = true, string animatorStateName = "", Enums.AudioClip audioClip = Enums.AudioClip.None, float interactionMultiplier = 0f, bool affectCondition = true)
    {
        if (useObject)
        {
            UseObject(interactionMultiplier, affectCondition, true);
        }

        if (hasInteractionAnimator)
        {
            PlayAnimation(animatorStateName);
        }

        if (particles != null)
        {
            StartCoroutine(PlayParticles());
        }

        if (audioClip != Enums.AudioClip.None)
        {
            PlayAudio(audioClip);
        }
    }

    /// <summary>
    /// Play an animation
    /// </summary>
    /// <param name="stateName">The state of the animation to be played</param>
    private void PlayAnimation(string stateName)
    {
        // The animation plays only while the animator's object is active in the hierarchy.
        if (animator.gameObject.activeInHierarchy)
        {
            animator.Play(stateName);
        }
    }

    /// <summary>
    /// Play the attached particles and stop them after two seconds.
    /// </summary>
    private System.Collections.IEnumerator PlayParticles()
    {
        particles.Play();
        // Particles run for two seconds and then stop.
        yield return Utils.twoSecondWait;
        particles.Stop();
    }

    /// <summary>
    /// Play an audio clip at this items world position
    /// </summary>
    /// <param name="audioClip">The desired audio clip to play</param>
    private void PlayAudio(Enums.AudioClip audioClip)
    {
        Singleton<AudioController>.Instance.PlayAudio(audioClip, 0.7f, Position, 20f, false);
    }

    /// <summary>
    /// Compare the condition of this model and another
    /// </summary>
    /// <param name="other">The other model to compare costs with</param>
    /// <returns>
    /// an integer value that determines if the object is in a higher, lower or equal condition state than the parsed object.
    /// </returns>
    public new int CompareItemTo(InteractionItemModel other)
    {
        // Hides the base method with a typed overload but keeps the base comparison.
        return base.CompareItemTo(other);
    }

    /// <summary>
    /// Maps the parsed serialized interaction item to the current item model
    /// </summary>
    /// <param name="its">The parsed serialized interaction item</param>
    public void SetObjectFromSerializer(InteractionItemSerializable its)
    {
        base.SetObjectFromSerializer(its);
        // Shelf points are regenerated before mapping so the point array matches the loaded shelf.
        if (itemType == Enums.ItemType.Shelf)
        {
            (this as ShelfModel).GenerateInteractionPoints(true);
        }

        InstantiateInteractionPointLists();
        for (int i = 0; i < interactionPoints.Length; i++)
        {
            // Points beyond the saved count get no transform or index and are not added to any
            // list.
            if (i < its.interactionPoints.Count)
            {
                interactionPoints[i].transform = interactionPointTransforms[i];
                interactionPoints[i].index = i;
                interactionPoints[i].OccupyingObjectReferenceID = its.interactionPoints[i].occupyingObjectReferenceID;
                switch (interactionPoints[i].allowedPersonType)
                {
                    case Enums.PersonType.Any:
                        if (interactionPoints[i].isNotOccupiable)
                        {
                            unoccupiableAnyPersonInteractionPoints.Add(interactionPoints[i]);
                        }
                        else if (interactionPoints[i].OccupyingObjectReferenceID.Equals(""))
                        {
                            availableOccupiableAnyPersonInteractionPoints.Add(interactionPoints[i]);
                        }
                        break;
                    case Enums.PersonType.Passenger:
                        if (interactionPoints[i].isNotOccupiable)
                        {
                            unoccupiablePassengerInteractionPoints.Add(interactionPoints[i]);
                        }
                        else if (interactionPoints[i].OccupyingObjectReferenceID.Equals(""))
                        {
                            availableOccupiablePassengerInteractionPoints.Add(interactionPoints[i]);
                        }
                        break;
                    case Enums.PersonType.Employee:
                        if (interactionPoints[i].isNotOccupiable)
                        {
                            unoccupiableEmployeeInteractionPoints.Add(interactionPoints[i]);
                        }
                        else if (interactionPoints[i].OccupyingObjectReferenceID.Equals(""))
                        {
                            availableOccupiableEmployeeInteractionPoints.Add(interactionPoints[i]);
                        }
                        break;
                }
            }
        }
    }
}
