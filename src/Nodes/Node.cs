/*
 * Base pathfinding node holding a world position, the g and h costs, and a parent link for
 * rebuilding a path. Heap ordering compares total cost first and breaks ties on the heuristic.
 */
using System;
using UnityEngine;

namespace Nodes
{
    [Serializable]
    public class Node : IHeapItem<Node>, IPosition
    {
        public Vector3 worldPosition;
        public bool activated;

        public int gCost, hCost;
        public Node parent;

        public Vector3 Position
        {
            // The setter discards writes, so Position always reflects worldPosition.
            get => worldPosition;
            set {}
        }

        /// <summary>
        /// The floor is the z coordinate truncated to an int.
        /// </summary>
        public int Floor => (int)worldPosition.z;

        /// <summary>
        /// Final total cost of node
        /// </summary>
        public int FCost => gCost + hCost;

        public virtual int NodeType => 0;

        public int HeapIndex { get; set; }

        /// <summary>
        /// Returns negative when this node's FCost is lower. When both FCosts are 10, hCost 3
        /// against 5 gives -1. A null argument or an exception both report equality (0).
        /// </summary>
        public virtual int CompareItemTo(Node other)
        {
            int compare;
            if (other == null)
                return 0;

            try
            {
                compare = FCost.CompareTo(other.FCost);
                if (compare == 0)
                {
                    compare = hCost.CompareTo(other.hCost);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Exception in compare to: " + e.StackTrace);
                return 0;
            }

            return compare;
        }
    }
}
