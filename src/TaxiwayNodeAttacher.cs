/*
 * Ties a placed object to a TaxiwayNode and keeps the node in step with that object's lifecycle.
 * Awake subscribes to placed, build and remove notifications. Placement creates the node and
 * decides whether it is active, build refreshes it and can apply a one-way rule, and removal hands
 * the node back to TaxiwayController. The remaining members expose the node's travel direction,
 * foundation, occupancy and one-way settings. NotifyOnPlaced must run first, because the other
 * handlers and accessors use the node it creates.
 */
using Nodes;
using UnityEngine;

public class TaxiwayNodeAttacher : NodeAttacher, IObserverOnPlaced, IObserverOnBuild, IObserverOnRemove
{
    #region Properties

    public TaxiwayNode TaxiwayNode { get; private set; }

    public Enums.TravelDirectionRule TravelDirection
    {
        get => TaxiwayNode.travelDirection;
        set => TaxiwayNode.travelDirection = value;
    }

    public Enums.FoundationType FoundationType
    {
        // Reads as Grass and ignores writes while no node has been created.
        get => TaxiwayNode != null ? TaxiwayNode.foundationType : Enums.FoundationType.Grass;
        set
        {
            if (TaxiwayNode != null) TaxiwayNode.foundationType = value;
        }
    }

    #endregion

    #region Variables

    public Enums.StructureType taxiwayNodeType;
    public bool isHoldingPoint;
    /// <summary>
    /// Node whose link from this one is cut when one-way status is switched on.
    /// </summary>
    public TaxiwayNodeAttacher oneWayNodeToBlock;
    /// <summary>
    /// When set, the first build notification makes the node one-way.
    /// </summary>
    public bool setAsOneWayOnStart;

    #endregion

    #region UnityEvents

    private void Awake()
    {
        base.Awake();
        // Each subscription depends on plo, so an attacher without one never receives these
        // notifications.
        if (plo != null) plo.SubscribeToPlaced(this);
        if (plo != null) plo.SubscribeToBuild(this);
        if (plo != null) plo.SubscribeToRemove(this);
    }

    #endregion

    #region Observers

    /// <summary>
    /// Does nothing until NotifyOnPlaced has created the node.
    /// </summary>
    public void NotifyOnBuild()
    {
        if (TaxiwayNode != null)
        {
            UpdateTaxiwayNode();
            if (setAsOneWayOnStart)
            {
                TaxiwayNode.travelDirection = Enums.TravelDirectionRule.OneWay;
                UpdateOneWayStatus(true);
            }
        }
    }

    public void NotifyOnPlaced()
    {
        // The connector position is rounded with Utils.RoundVectorByValue at 0.5, and the tile
        // lookup below uses the same rounded value.
        TaxiwayNode = Singleton<TaxiwayController>.Instance.CreateNewNode(Utils.RoundVectorByValue(connector.position, 0.5f), taxiwayNodeType);

        if (plo is TaxiwayNodeModel)
        {
            // While loading is still in progress, the activated flag stays as created; after
            // loading, the node is active only when no buildable occupies its tile.
            if (SaveLoadGameDataController.loadComplete)
            {
                //if on the same tile then dont worry
                TaxiwayNode.activated =
                    !Singleton<TiledObjectsManager>.Instance.ContainsBuildable(Utils.RoundVectorByValue(connector.position, 0.5f));
            }
        }
        else if (plo is StandModel)
        {
            TaxiwayNode.activated = true;
        }
        else
        {
            TaxiwayNode.activated = plo.isActivated;
        }

        // Copies only a true value, so a false field never clears a flag already set on the node.
        if (isHoldingPoint) TaxiwayNode.isHoldingPoint = isHoldingPoint;

        // Deicing pads are made one-way at placement rather than at build.
        if (plo is DeicingPadController) UpdateOneWayStatus(true);
    }

    public void NotifyOnRemove()
    {
        // A runway node can be shared by overlapping runways. With a single overlapping runway the
        // node is removed outright; otherwise, for each consecutive pair, it is removed unless one
        // runway's position matches its x and the other's matches its y.
        if (plo is RunwayModel && taxiwayNodeType == Enums.StructureType.Runway)
        {
            var overlappingRwys = GridManager.GetListOfAllObjectsFromVector<RunwayModel>(TaxiwayNode.worldPosition);

            if (overlappingRwys.Count == 1)
            {
                Singleton<TaxiwayController>.Instance.RemoveNode(TaxiwayNode);
            }
            else
            {
                for (var i = 1; i < overlappingRwys.Count; i++)
                {
                    var midPoint = TaxiwayNode.worldPosition;
                    if (overlappingRwys[i].Position.x != midPoint.x || overlappingRwys[i - 1].Position.y != midPoint.y)
                        if (overlappingRwys[i].Position.y != midPoint.y ||
                            overlappingRwys[i - 1].Position.x != midPoint.x)
                            Singleton<TaxiwayController>.Instance.RemoveNode(TaxiwayNode);
                }
            }
        }
        else
        {
            Singleton<TaxiwayController>.Instance.RemoveNode(TaxiwayNode);
        }
    }

    #endregion

    #region Methods

    private void UpdateTaxiwayNode()
    {
        TaxiwayNode.UpdateTaxiwayNode();
    }


    public bool IsNodeOccupied()
    {
        return TaxiwayNode.IsOccupied();
    }


    /// <summary>
    /// Passing true blocks the node of oneWayNodeToBlock, drops it from the allowed list and marks
    /// this node one-way; passing false refreshes the node through UpdateTaxiwayNode and clears the
    /// flag.
    /// </summary>
    public void UpdateOneWayStatus(bool status)
    {
        if (status)
        {
            if (oneWayNodeToBlock != null)
            {
                TaxiwayNode.blockedNode = oneWayNodeToBlock.TaxiwayNode;
                TaxiwayNode.RemoveFromAllowedNodesList(oneWayNodeToBlock.TaxiwayNode);
            }

            TaxiwayNode.isOneWay = true;
        }
        else
        {
            TaxiwayNode.UpdateTaxiwayNode();
            TaxiwayNode.isOneWay = false;
        }
    }


    /// <summary>
    /// Sets the direction rule first, then refreshes the node before applying the one-way values
    /// for the given rotation.
    /// </summary>
    public void UpdateOneWayStatus(Enums.TravelDirectionRule travelDirection, int rotation)
    {
        TravelDirection = travelDirection;
        TaxiwayNode.UpdateTaxiwayNode();
        TaxiwayNode.SetOneWayValues(rotation);
    }

    /// <summary>
    /// Reapplies the one-way values from the node's stored rotation and returns that rotation.
    /// </summary>
    public float RestoreOneWayStatus()
    {
        TaxiwayNode.UpdateTaxiwayNode();
        TaxiwayNode.SetOneWayValues(TaxiwayNode.rotation);

        return TaxiwayNode.rotation;
    }

    #endregion
}
