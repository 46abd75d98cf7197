/*
 * A graph node for aircraft taxi routing. UpdateTaxiwayNode rebuilds up to eight neighbour links
 * by asking TaxiwayController to search around the node, then prunes a blocked node on one-way
 * links; SetOneWayValues prunes by rotation and should run after it, because a later update
 * re-adds everything. Aircraft reference IDs queue in occupeeRefs, where the head is the only one
 * allowed to move through. That queue is not serialized directly: SetForSerializer copies it to an
 * array, and SetForDeserializer and InitiateLists restore it.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

namespace Nodes
{
    [Serializable]
    public class TaxiwayNode : Node, IHeapItem<TaxiwayNode>
    {
        public int penalty;
        public int backwardsPenalty;

        /// <summary>
        /// Route cost added on top of path cost: the structure penalty plus any backwards penalty.
        /// </summary>
        public int Penalty
        {
            get { return penalty + backwardsPenalty; }
        }

        /// <summary>
        /// SetOneWayValues acts on 0 or 360, 90 or 450, 180 and 270; other values are stored but
        /// prune nothing.
        /// </summary>
        public int rotation;

        public bool isHoldingPoint;

        public bool isOneWay;

        public Enums.TravelDirectionRule travelDirection;

        public Enums.StructureType structureType;

        public Enums.FoundationType foundationType;

        public bool arrivalOnly, departureOnly;

        /// <summary>
        /// Not serialized, so it can be null after loading until InitiateLists creates it.
        /// </summary>
        [NonSerialized] public List<TaxiwayNode> adjacentTaxiwayNodes;

        /// <summary>
        /// Ordered queue of aircraft reference IDs; the first entry is the only one IsTravelable
        /// admits besides an empty node.
        /// </summary>
        [NonSerialized] public LinkedList<String> occupeeRefs;

        public List<Enums.ThreeStepScale> nonAllowedSizes = new List<Enums.ThreeStepScale>();

        /// <summary>
        /// Array copy of the queue written by SetForSerializer just before saving.
        /// </summary>
        public string[] occupeeRefsToSerialize = new string[] { };

        [NonSerialized] public TaxiwayNode frontNode, rightNode, backNode, leftNode;

        [NonSerialized] public TaxiwayNode topRightNode, bottomRightNode, bottomLeftNode, topLeftNode;

        /// <summary>
        /// Set together with the direction fields in UpdateTaxiwayNode but left untouched by
        /// RemoveFromAllowedNodesList and SetOneWayValues, so they still hold links that pruning
        /// removed.
        /// </summary>
        [NonSerialized] public TaxiwayNode frontNodeConnector, rightNodeConnector, backNodeConnector, leftNodeConnector;

        [NonSerialized]
        public TaxiwayNode topRightNodeConnector, bottomRightNodeConnector, bottomLeftNodeConnector, topLeftNodeConnector;

        /// <summary>
        /// When isOneWay is set, this neighbour is dropped on every update; any non-null value also
        /// turns off the rotation pruning in SetOneWayValues.
        /// </summary>
        [NonSerialized] public TaxiwayNode blockedNode;

        /// <summary>
        /// Starts with penalty 350 for runways and 100 for de-icing stands, while UpdateTaxiwayNode
        /// later sets 100 and 1000, so the value depends on whether an update has run.
        /// </summary>
        public TaxiwayNode(Vector2 pos, Enums.StructureType structureType)
        {
            worldPosition = Utils.RoundVectorByValue(pos, 0.5f);
            this.structureType = structureType;
            penalty = structureType == Enums.StructureType.Runway
                ? 350
                : structureType == Enums.StructureType.AircraftDeicingStand
                    ? 100
                    : 0;
            backwardsPenalty = 0;
            adjacentTaxiwayNodes = new List<TaxiwayNode>();
            occupeeRefs = new LinkedList<string>();
        }

        public void UpdateTaxiwayNode()
        {
            if (this != null)
            {
                penalty = structureType == Enums.StructureType.Runway
                    ? 100
                    : structureType == Enums.StructureType.AircraftDeicingStand
                        ? 1000
                        : 0;

                // Everything is cleared first so links to nodes removed since the last update
                // cannot remain.
                ClearAdjacentNodes();

                // Diagonal neighbours are searched with 1.5 times this radius, so 6 units instead
                // of 4.
                float searchRadius = 4f;

                // searching for allowed nodes (builds with just grid)
                frontNode = Singleton<TaxiwayController>.Instance.SearchForNode(searchRadius,
                    Enums.DirectionNonCompass.Front, this);
                if (frontNode != null)
                {
                    AddToAllowedNodesList(frontNode);
                    frontNodeConnector = frontNode;
                }

                rightNode = Singleton<TaxiwayController>.Instance.SearchForNode(searchRadius,
                    Enums.DirectionNonCompass.Right, this);
                if (rightNode != null)
                {
                    AddToAllowedNodesList(rightNode);
                    rightNodeConnector = rightNode;
                }

                backNode = Singleton<TaxiwayController>.Instance.SearchForNode(searchRadius,
                    Enums.DirectionNonCompass.Back, this);
                if (backNode != null)
                {
                    AddToAllowedNodesList(backNode);
                    backNodeConnector = backNode;
                }

                leftNode = Singleton<TaxiwayController>.Instance.SearchForNode(searchRadius,
                    Enums.DirectionNonCompass.Left, this);
                if (leftNode != null)
                {
                    AddToAllowedNodesList(leftNode);
                    leftNodeConnector = leftNode;
                }

                topRightNode = Singleton<TaxiwayController>.Instance.SearchForNode(searchRadius * 1.5f,
                    Enums.DirectionNonCompass.TopRight, this);
                if (topRightNode != null)
                {
                    AddToAllowedNodesList(topRightNode);
                    topRightNodeConnector = topRightNode;
                }

                bottomRightNode = Singleton<TaxiwayController>.Instance.SearchForNode(searchRadius * 1.5f,
                    Enums.DirectionNonCompass.BottomRight, this);
                if (bottomRightNode != null)
                {
                    AddToAllowedNodesList(bottomRightNode);
                    bottomRightNodeConnector = bottomRightNode;
                }

                bottomLeftNode = Singleton<TaxiwayController>.Instance.SearchForNode(searchRadius * 1.5f,
                    Enums.DirectionNonCompass.BottomLeft, this);
                if (bottomLeftNode != null)
                {
                    AddToAllowedNodesList(bottomLeftNode);
                    bottomLeftNodeConnector = bottomLeftNode;
                }

                topLeftNode = Singleton<TaxiwayController>.Instance.SearchForNode(searchRadius * 1.5f,
                    Enums.DirectionNonCompass.TopLeft, this);
                if (topLeftNode != null)
                {
                    AddToAllowedNodesList(topLeftNode);
                    topLeftNodeConnector = topLeftNode;
                }

                // one way specifics
                if (isOneWay && blockedNode != null)
                {
                    RemoveFromAllowedNodesList(blockedNode);
                }
            }
        }

        public void AddToAllowedNodesList(TaxiwayNode tn)
        {
            // A node found in two directions is still listed once.
            adjacentTaxiwayNodes.AddIfNotContains(tn);
        }

        /// <summary>
        /// Drops the node from the adjacency list and nulls every direction field that pointed to
        /// it; the connector fields keep it.
        /// </summary>
        public void RemoveFromAllowedNodesList(TaxiwayNode tn)
        {
            if (tn == null)
                return;

            adjacentTaxiwayNodes.Remove(tn);
            if (tn == frontNode)
                frontNode = null;
            if (tn == rightNode)
                rightNode = null;
            if (tn == backNode)
                backNode = null;
            if (tn == leftNode)
                leftNode = null;
            if (tn == topRightNode)
                topRightNode = null;
            if (tn == bottomRightNode)
                bottomRightNode = null;
            if (tn == bottomLeftNode)
                bottomLeftNode = null;
            if (tn == topLeftNode)
                topLeftNode = null;
        }

        public void SetOneWayValues()
        {
            SetOneWayValues(rotation);
        }

        /// <summary>
        /// Applies only to OneWay travel without a blocked node. It removes the straight neighbour
        /// on one side and the two diagonals next to it; for example, rotation 0 removes right,
        /// top-right and bottom-right. The rotation is stored even when nothing was pruned.
        /// </summary>
        public void SetOneWayValues(int rotation)
        {
            if (travelDirection == Enums.TravelDirectionRule.OneWay && blockedNode == null)
                switch (rotation)
                {
                    case 0 or 360:
                        adjacentTaxiwayNodes.Remove(rightNode);
                        rightNode = null;
                        adjacentTaxiwayNodes.Remove(topRightNode);
                        topRightNode = null;
                        adjacentTaxiwayNodes.Remove(bottomRightNode);
                        bottomRightNode = null;
                        break;
                    case 90 or 450:
                        adjacentTaxiwayNodes.Remove(frontNode);
                        frontNode = null;
                        adjacentTaxiwayNodes.Remove(topRightNode);
                        topRightNode = null;
                        adjacentTaxiwayNodes.Remove(topLeftNode);
                        topLeftNode = null;
                        break;
                    case 180:
                        adjacentTaxiwayNodes.Remove(leftNode);
                        leftNode = null;
                        adjacentTaxiwayNodes.Remove(topLeftNode);
                        topLeftNode = null;
                        adjacentTaxiwayNodes.Remove(bottomLeftNode);
                        bottomLeftNode = null;
                        break;
                    case 270:
                        adjacentTaxiwayNodes.Remove(backNode);
                        backNode = null;
                        adjacentTaxiwayNodes.Remove(bottomLeftNode);
                        bottomLeftNode = null;
                        adjacentTaxiwayNodes.Remove(bottomRightNode);
                        bottomRightNode = null;
                        break;
                }

            this.rotation = rotation;
        }

        void ClearAdjacentNodes()
        {
            adjacentTaxiwayNodes.Clear();

            // set to null to avoid reference to nonexisting node
            leftNodeConnector = null;
            frontNodeConnector = null;
            backNodeConnector = null;
            rightNodeConnector = null;
            topRightNodeConnector = null;
            bottomRightNodeConnector = null;
            bottomLeftNodeConnector = null;
            topLeftNodeConnector = null;

            leftNode = null;
            frontNode = null;
            backNode = null;
            rightNode = null;
            bottomRightNode = null;
            bottomLeftNode = null;
            topRightNode = null;
            topLeftNode = null;
        }

        /// <summary>
        /// LinkedList.Remove drops only the first matching ID.
        /// </summary>
        public void RemoveFromOccupeeList(String referenceID) => occupeeRefs.Remove(referenceID);

        /// <summary>
        /// A priority entry goes to the head and so becomes the one allowed to travel. An ID
        /// already queued is left where it is and false is returned.
        /// </summary>
        public bool AddToOccupeeList(String referenceID, bool priority)
        {
            if (!occupeeRefs.Contains(referenceID))
            {
                if (priority)
                {
                    occupeeRefs.AddFirst(referenceID);
                }
                else
                {
                    occupeeRefs.AddLast(referenceID);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Capped at 4, so six queued aircraft report 4.
        /// </summary>
        public int GetOccupiedCount() => occupeeRefs.Count.Clamp(0, 4);

        /// <summary>
        /// Returns the IDs queued ahead of referenceID: [A, B, C] asked for C gives [A, B]. An ID
        /// not in the queue returns the whole queue.
        /// </summary>
        public List<String> GetOccupees(String referenceID)
        {
            var occupees = new List<String>();
            foreach (var occupee in occupeeRefs.ToArray())
            {
                if (occupee.Equals(referenceID))
                {
                    break;
                }

                occupees.Add(occupee);
            }

            return occupees;
        }

        public void ClearAllOccupied() => occupeeRefs.Clear();

        public bool IsOccupied() => occupeeRefs.Count > 0;

        /// <summary>
        /// Travel is allowed on an empty node or for the aircraft at the head of the queue.
        /// </summary>
        public bool IsTravelable(String referenceID) =>
            occupeeRefs.Count == 0 || occupeeRefs.First.Value.Equals(referenceID);

        /// <summary>
        /// Swaps only when referenceIDToSwap sits directly ahead of myReferenceID: SortUp(C, B) on
        /// [A, B, C] gives [A, C, B] and true. The list is rebuilt from the array even when nothing
        /// moved.
        /// </summary>
        public bool SortUp(String myReferenceID, String referenceIDToSwap)
        {
            var occupees = occupeeRefs.ToArray();
            bool didSort = false;
            for (int i = 1; i < occupees.Length; i++)
            {
                if (occupees[i].Equals(myReferenceID) && occupees[i - 1].Equals(referenceIDToSwap))
                {
                    occupees[i - 1] = myReferenceID;
                    occupees[i] = referenceIDToSwap;
                    didSort = true;
                    break;
                }
            }

            occupeeRefs = new LinkedList<string>(occupees);

            return didSort;
        }

        /// <summary>
        /// Moves the ID to the head; an ID not yet queued is simply added at the head.
        /// </summary>
        public void ForceSortUp(String myReferenceID)
        {
            RemoveFromOccupeeList(myReferenceID);
            AddToOccupeeList(myReferenceID, true);
        }

        /// <summary>
        /// True only when the other ID sits directly ahead of this one, not anywhere ahead.
        /// </summary>
        public bool IsAheadOfIndex(String myReferenceID, String otherReferenceID)
        {
            var occupees = occupeeRefs.ToArray();
            for (int i = 1; i < occupees.Length; i++)
            {
                if (occupees[i].Equals(myReferenceID) && occupees[i - 1].Equals(otherReferenceID))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// LinkedList.First is null when the queue is empty, so callers need IsOccupied first.
        /// </summary>
        public String PeekFirstOccupee() => occupeeRefs.First.Value;

        public bool ContainsReference(String reference)
        {
            foreach (var value in occupeeRefs.ToArray())
            {
                if (value.Equals(reference))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Departure-only nodes reject arrivals and arrival-only nodes reject departures; any other
        /// direction is accepted.
        /// </summary>
        public bool CanSupportTravelDirection(Enums.TravelDirection travelDirection)
        {
            if (travelDirection == Enums.TravelDirection.Arrival && departureOnly)
                return false;
            if (travelDirection == Enums.TravelDirection.Departure && arrivalOnly)
                return false;

            return true;
        }

        public bool CanSupportAllSizes() => nonAllowedSizes.Count == 0;

        /// <summary>
        /// SetAllowedSize never adds duplicates, so through it a count of 3 means three different
        /// disallowed sizes.
        /// </summary>
        public bool SupportNoSizes() => nonAllowedSizes.Count == 3;

        public bool CanSupportSize(Enums.ThreeStepScale size)
        {
            for (int i = 0; i < nonAllowedSizes.Count; i++)
            {
                if (nonAllowedSizes[i] == size)
                    return false;
            }

            return true;
        }

        public void ResetSizes()
        {
            nonAllowedSizes.Clear();
        }

        /// <summary>
        /// true removes the size from the disallowed list and false adds it, once.
        /// </summary>
        public void SetAllowedSize(Enums.ThreeStepScale size, bool value)
        {
            if (value)
            {
                nonAllowedSizes.Remove(size);
                return;
            }

            nonAllowedSizes.AddIfNotContains(size);
        }

        /// <summary>
        /// Creates the non-serialized lists only when they are missing, keeping existing contents.
        /// </summary>
        public void InitiateLists()
        {
            if (adjacentTaxiwayNodes == null)
                adjacentTaxiwayNodes = new List<TaxiwayNode>();
            if (occupeeRefs == null)
                occupeeRefs = new LinkedList<string>();
        }

        /// <summary>
        /// Concrete is high quality, asphalt medium, and any other foundation low.
        /// </summary>
        public Enums.QualityType GetQuality()
        {
            return foundationType switch
            {
                Enums.FoundationType.Asphalt => Enums.QualityType.Medium,
                Enums.FoundationType.Concrete => Enums.QualityType.High,
                _ => Enums.QualityType.Low
            };
        }

        public new int CompareItemTo(TaxiwayNode nodeToCompare)
        {
            return base.CompareItemTo(nodeToCompare);
        }

        public void SetForSerializer()
        {
            occupeeRefsToSerialize = occupeeRefs.ToArray();
        }

        /// <summary>
        /// A null array leaves the current queue unchanged.
        /// </summary>
        public void SetForDeserializer(String[] occupees)
        {
            if (occupees != null)
                occupeeRefs = new LinkedList<string>(occupees);
        }

        /// <summary>
        /// Iterates a copy, so queue entries whose aircraft lookup returns null can be removed
        /// during the loop.
        /// </summary>
        public void ValidateIfOccupiedAircraftExists()
        {
            var list = occupeeRefs.ToList();
            for (int i = 0; i < list.Count; i++)
            {
                if(Singleton<AirTrafficController>.Instance.GetAircraftByReferenceID(list[i]) == null)
                {
                    occupeeRefs.Remove(list[i]);
                }
            }
        }
    }
}
