/*
 * A conveyor belt grid cell that serves as a pathfinding node and decides where a baggage item
 * goes next. Its four neighbour links, its rotation and its sorting setting feed GetDiversionNode,
 * which either picks among two side candidates, looks up a precomputed route toward a destination,
 * or falls back to the neighbour the belt faces. The reachable lists are filled from outside and
 * emptied by ClearReachables. Heap ordering is inherited unchanged from Node's cost comparison.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Nodes
{
    [Serializable]
    public class ConveyorBeltNode : Node, IHeapItem<ConveyorBeltNode>
    {
        public bool isOperational;
        public bool isHighSpeed;
        public bool isTurn;
        /// <summary>
        /// Only 0, 90, 180 and 270 are recognised, by exact float comparison; any other value (for
        /// example 89.9) makes TrueFrontNode and TrueBackNode return null and leaves the split
        /// buffers in GetDiversionNode empty.
        /// </summary>
        public float rotation;
        public float OutputSpeed { get; set; }

        public Enums.ConveyorBeltSortingSetting conveyorBeltSortingSetting =
            Enums.ConveyorBeltSortingSetting.ToDestination;

        /// <summary>
        /// Each entry pairs a baggage bay node with the neighbour of this node to leave through
        /// toward it; GetDiversionNode scans linearly and the first matching entry wins.
        /// </summary>
        public readonly List<ReachableNode<ConveyorBeltNode>> reachableBaggageBays = new();
        /// <summary>
        /// Same shape as the bay list but keyed by room; consulted only after no bay matched and
        /// only when a destination room is given.
        /// </summary>
        public readonly List<ReachableNode<PlaceableRoom>> reachableBaggageClaims = new();

        public Enums.ConveyorBeltNodeType conveyorBeltNodeType;

        /// <summary>
        /// Not serialized, so these links are lost on save and load and must be rebuilt before
        /// TrueFrontNode or GetDiversionNode can return anything.
        /// </summary>
        [NonSerialized] public ConveyorBeltNode frontNode, rightNode, backNode, leftNode;

        public float offset = 10;

        public string occupyingObjectReferenceID = "";

        /// <summary>
        /// Two-slot scratch buffer reused by every GetDiversionNode call on this node, so its
        /// contents only mean something during a single call.
        /// </summary>
        [NonSerialized] private readonly ConveyorBeltNode[] nodes = new ConveyorBeltNode[2];

        public bool nodeNonDrivable;

        public Action updateNode;

        /// <summary>
        /// Maps rotation to the neighbour the belt points at: 0 gives rightNode, 90 frontNode, 180
        /// leftNode and 270 backNode; TrueBackNode below returns the opposite side for each of the
        /// same angles.
        /// </summary>
        public ConveyorBeltNode TrueFrontNode
        {
            get
            {
                if (rotation == 0)
                {
                    return rightNode;
                }

                if (rotation == 90)
                {
                    return frontNode;
                }

                if (rotation == 180)
                {
                    return leftNode;
                }

                if (rotation == 270)
                {
                    return backNode;
                }

                return null;
            }
        }

        public ConveyorBeltNode TrueBackNode
        {
            get
            {
                if (rotation == 0)
                {
                    return leftNode;
                }

                if (rotation == 90)
                {
                    return backNode;
                }

                if (rotation == 180)
                {
                    return rightNode;
                }

                if (rotation == 270)
                {
                    return frontNode;
                }

                return null;
            }
        }

        [NonSerialized] public ConveyorBeltScannerController parentConveyorBeltScanner;
        [NonSerialized] public ConveyorBeltCargoDestroyerController parentConveyorBeltCargoDestroyer;

        /// <summary>
        /// Position is rounded through Utils.RoundVectorToInt; the node starts operational but with
        /// activated false until ActivateNode runs.
        /// </summary>
        public ConveyorBeltNode(Vector2 worldPos, float offset, Enums.ConveyorBeltNodeType conveyorBeltNodeType,
            Action updateNode)
        {
            worldPosition = Utils.RoundVectorToInt(worldPos);
            this.offset = offset;
            this.conveyorBeltNodeType = conveyorBeltNodeType;
            this.updateNode = updateNode;
            isOperational = true;
        }

        public void ActivateNode()
        {
            activated = true;
            isOperational = true;
        }

        /// <summary>
        /// Hides the base method only to match the IHeapItem&lt;ConveyorBeltNode&gt; signature;
        /// ordering is Node's F-cost then H-cost comparison.
        /// </summary>
        public new int CompareItemTo(ConveyorBeltNode nodeToCompare)
        {
            return base.CompareItemTo(nodeToCompare);
        }

        /// <summary>
        /// For the three split settings, two candidate neighbours go into the buffer and a random
        /// one that is not null is returned. ToDestination returns the stored start neighbour for a
        /// matching bay or claim. If no candidate or route is found, or the setting is none of
        /// these four, the result is TrueFrontNode, which may itself be null.
        /// </summary>
        public ConveyorBeltNode GetDiversionNode(ConveyorBeltNode destinationNode, PlaceableRoom destinationRoom)
        {
            // Cleared first so candidates from a previous call cannot be returned, and so
            // ToDestination, which fills nothing, reaches the fallback.
            nodes[0] = null;
            nodes[1] = null;
            if (conveyorBeltSortingSetting == Enums.ConveyorBeltSortingSetting.LeftAndRight)
            {
                // The two neighbours on either side of TrueFrontNode: at rotation 0 the belt faces
                // rightNode, so the sides are backNode and frontNode.
                if (rotation == 0 || rotation == 180)
                {
                    nodes[0] = backNode;
                    nodes[1] = frontNode;
                }
                else if (rotation == 90 || rotation == 270)
                {
                    nodes[0] = leftNode;
                    nodes[1] = rightNode;
                }
            }
            else if (conveyorBeltSortingSetting == Enums.ConveyorBeltSortingSetting.ForwardAndLeft)
            {
                // Each case pairs TrueFrontNode (rightNode at 0, frontNode at 90, leftNode at 180,
                // backNode otherwise) with one side neighbour; the final else also catches
                // unrecognised rotations.
                if (rotation == 0)
                {
                    nodes[0] = frontNode;
                    nodes[1] = rightNode;
                }
                else if (rotation == 90)
                {
                    nodes[0] = frontNode;
                    nodes[1] = leftNode;
                }
                else if (rotation == 180)
                {
                    nodes[0] = leftNode;
                    nodes[1] = backNode;
                }
                else
                {
                    nodes[0] = backNode;
                    nodes[1] = rightNode;
                }
            }
            else if (conveyorBeltSortingSetting == Enums.ConveyorBeltSortingSetting.ForwardAndRight)
            {
                // Pairs TrueFrontNode with the other side neighbour from the ForwardAndLeft case,
                // for example at 90 frontNode with rightNode instead of leftNode.
                if (rotation == 0)
                {
                    nodes[0] = backNode;
                    nodes[1] = rightNode;
                }
                else if (rotation == 90)
                {
                    nodes[0] = frontNode;
                    nodes[1] = rightNode;
                }
                else if (rotation == 180)
                {
                    nodes[0] = leftNode;
                    nodes[1] = frontNode;
                }
                else
                {
                    nodes[0] = backNode;
                    nodes[1] = leftNode;
                }
            }
            else if (conveyorBeltSortingSetting == Enums.ConveyorBeltSortingSetting.ToDestination)
            {
                foreach (var baggageBay in reachableBaggageBays)
                {
                    if (baggageBay.target == destinationNode)
                    {
                        return baggageBay.startnode;
                    }
                }

                // Bays are searched first, so a matching bay overrides a matching claim room.
                if (destinationRoom != null)
                {
                    foreach (var baggageClaim in reachableBaggageClaims)
                    {
                        if (baggageClaim.target == destinationRoom)
                        {
                            return baggageClaim.startnode;
                        }
                    }
                }
            }
            else
            {
                return TrueFrontNode;
            }

            // A random start index is advanced before each check and wrapped at 2, so each slot is
            // tried at most once. For example, a start of 1 becomes 2, wraps to 0, tries nodes[0],
            // then nodes[1]. With one null slot, the other slot is always returned.
            var n = 0;
            var end = nodes.Length;
            var index = nodes.RandomIndexInCollection();
            while (n < end)
            {
                n++;
                index++;
                if (index >= end)
                {
                    index = 0;
                }

                if (nodes[index] != null)
                    return nodes[index];
            }

            return TrueFrontNode;
        }

        /// <summary>
        /// Empties both route tables so stale routes are gone before new ones are added.
        /// </summary>
        public void ClearReachables()
        {
            reachableBaggageBays.Clear();
            reachableBaggageClaims.Clear();
        }

        /// <summary>
        /// A route entry: the target and the neighbour of the owning node to start from.
        /// </summary>
        public struct ReachableNode<T>
        {
            public T target;
            public ConveyorBeltNode startnode;
        }
    }
}
