/*
 * Singleton registry of conveyor belt nodes, held both in a dictionary keyed by world position for
 * lookups and in a list for iteration; AddConveyorBeltNode and RemoveConveyorBeltNode keep the two
 * in step. On top of the registry it offers nearest-node search, refresh of a node and its
 * neighbours, and a pass that records for every tilt-tray node which baggage bays and baggage
 * claim rooms the belt pathfinder can reach. It also switches belt arrow visibility together with
 * AirportController's underground asset flag, and in the editor it draws the nodes of the current
 * floor as gizmos.
 */
using System.Collections.Generic;
using UnityEngine;
using static Nodes.ConveyorBeltNode;
using static Enums;

public class ConveyorBeltSystemController : Singleton<ConveyorBeltSystemController>
{
    /// <summary>
    /// Keys are the nodes' own worldPosition, while lookups round the query with
    /// Utils.RoundVectorToInt, so a node is only found if its stored position equals that rounded
    /// value.
    /// </summary>
    readonly Dictionary<Vector3, Nodes.ConveyorBeltNode> allConveyorBeltNodes = new Dictionary<Vector3, Nodes.ConveyorBeltNode>();
    /// <summary>
    /// Holds the same nodes as the dictionary, for index-based loops.
    /// </summary>
    readonly List<Nodes.ConveyorBeltNode> allConveyorBeltNodesList = new List<Nodes.ConveyorBeltNode>();

    /// <summary>
    /// Current arrow visibility; the parameterless ToggleArrows flips it and ShowHide reapplies it.
    /// </summary>
    public bool conveyorbeltsToggled = false;
    ToggleSystem beltArrows;

    private void Awake()
    {
        // Base singleton setup runs before the arrow toggle group is created.
        base.Awake();
        beltArrows = new ToggleSystem();
    }

    #region ConveyorBeltNode Helper Functions

    /// <summary>
    /// The search first tries an exact lookup at the position with z set to the floor, then scans
    /// every node on that floor for the smallest 2D distance. If that floor has no nodes it calls
    /// itself once with checkFloor false, scanning all floors, and the inner call cannot recurse
    /// again. It returns null only when no nodes are registered.
    /// </summary>
    public Nodes.ConveyorBeltNode GetAbsoluteNearestConveyorBeltWithFloor(Vector3 position, int floor, bool checkFloor = true)
    {
        Nodes.ConveyorBeltNode bestNode = GetConveyorBeltNodeAtPosition(Utils.SetZ(position, floor));
        if (bestNode != null)
        {
            return bestNode; // return the NavigationNode at this field
        }

        float bestDistanceSoFar = float.MaxValue;
        //and then loop though all NavigationNodes relatively close by (in all directions)
        int bnLenght = allConveyorBeltNodesList.Count;
        for (int j = 0; j < bnLenght; j++)
        {
            Nodes.ConveyorBeltNode bn = allConveyorBeltNodesList[j];
            if (!checkFloor || bn.Floor == floor)
            {
                // Distance ignores z, so in the unfiltered pass nodes on other floors compete on
                // horizontal distance alone.
                float d = Utils.GetDistance2D(position, bn.Position);
                if (d < bestDistanceSoFar)
                {
                    // save this field as the currently closest.
                    bestDistanceSoFar = d;
                    bestNode = bn;
                }
            }
        }

        // call the same function again, but with checkFloor off so it can find a BeltNode on another floor
        if (bestNode == null && checkFloor)
        {
            return GetAbsoluteNearestConveyorBeltWithFloor(position, floor, false);
        }

        return bestNode;
    }

    public Nodes.ConveyorBeltNode GetConveyorBeltNodeAtPosition(Vector3 pos)
    {
        allConveyorBeltNodes.TryGetValue(Utils.RoundVectorToInt(pos), out Nodes.ConveyorBeltNode o);
        return o;
    }

    /// <summary>
    /// Calls updateNode on the node at pos and on its eight neighbours one snapSize step away on
    /// the same z. Example: with snapSize 1 at (5,5), cells x 4 to 6 and y 4 to 6 are visited, and
    /// empty cells are skipped by the null-conditional.
    /// </summary>
    public void UpdateSurroundingNodes(Vector3 pos, float snapSize)
    {
        for (int xIndex = -1; xIndex <= 1; xIndex++)
        {
            for (int yIndex = -1; yIndex <= 1; yIndex++)
            {
                GetConveyorBeltNodeAtPosition(new Vector3(pos.x + snapSize * xIndex, pos.y + snapSize * yIndex, pos.z))?.updateNode.Invoke();
            }
        }
    }

    /// <summary>Add ConveyorBeltNode to list for execution per frame and dictionary for position</summary>
    public void AddConveyorBeltNode(Nodes.ConveyorBeltNode bn)
    {
        // A node at a position that is already occupied is added to neither collection, which
        // keeps the dictionary and the list the same size.
        if (bn != null && !allConveyorBeltNodes.ContainsKey(bn.worldPosition))
        {
            allConveyorBeltNodes.Add(bn.worldPosition, bn);
            allConveyorBeltNodesList.Add(bn);
        }
    }

    /// <summary>Remove ConveyorBeltNode from list and dictionary</summary>
    public void RemoveConveyorBeltNode(Nodes.ConveyorBeltNode node)
    {
        allConveyorBeltNodes.Remove(node.worldPosition);
        allConveyorBeltNodesList.Remove(node);
    }

    public int GetConveyorBeltNodeListCount()
    {
        return allConveyorBeltNodesList.Count;
    }

    /// <summary>
    /// Every registered node recomputes its state through its own updateNode delegate.
    /// </summary>
    public void UpdateAllConveyorBeltNodes()
    {
        int bnLenght = allConveyorBeltNodesList.Count;
        for (int i = 0; i < bnLenght; i++)
        {
            allConveyorBeltNodesList[i].updateNode.Invoke();
        }
    }

    /// <summary>
    /// For each TiltTray node the reachable lists are cleared and rebuilt. Each baggage bay's
    /// departure node and each claim room's target node is checked with the pathfinder, costing
    /// tilt trays times (bays plus claims) path checks. A target is recorded with result[0] as its
    /// start node.
    /// </summary>
    public void UpdateAllBeltConnections()
    {
        DynamicSimpleArray<PlaceableItem> cargoBays = BuildingController.Instance.GetDynamicArrayOfSpecificItemType(ItemType.BaggageBay);
        DynamicSimpleArray<PlaceableRoom> baggageClaims = BuildingController.Instance.GetDynamicArrayOfSpecificRoomType(RoomType.BaggageClaimArea);

        for (int i = 0; i < allConveyorBeltNodesList.Count; i++)
        {
            Nodes.ConveyorBeltNode bn = allConveyorBeltNodesList[i];

            if (bn != null && bn.conveyorBeltNodeType == ConveyorBeltNodeType.TiltTray)
            {
                bn.ClearReachables();

                for (int j = 0; j < cargoBays.Length; j++)
                {
                    // Items of type BaggageBay are read as CargoBayController to reach their
                    // departure belt node.
                    Nodes.ConveyorBeltNode cargoBayNode = (cargoBays.array[j] as CargoBayController).GetAttachedConveyorBeltNode(ConveyorBeltNodeType.BaggageBayDeparture);

                    Nodes.ConveyorBeltNode[] result;
                    if (PathRequestManagerConveyorBelt.Instance.VerifyPathExists(bn, cargoBayNode, out result))
                    {
                        // An empty path, or one whose first step is the tilt tray's TrueBackNode,
                        // is not recorded.
                        if (result.Length != 0 && result[0] != bn.TrueBackNode)
                        {
                            bn.reachableBaggageBays.Add(new ReachableNode<Nodes.ConveyorBeltNode>()
                            {
                                target = cargoBayNode,
                                startnode = result[0]
                            });
                        }
                    }
                }

                for (int j = 0; j < baggageClaims.Length; j++)
                {
                    Nodes.ConveyorBeltNode baggageClaimBeltNode = ((baggageClaims.array[j] as BaggageClaimRoom).baggageClaimAreaConveyorBeltTargetNode);

                    // A claim room with no target, or one at the origin, gets a randomly chosen
                    // overground turn belt among its items, stored on the room so later passes
                    // reuse it. With no such turn, the target stays as it was for the path check.
                    if (baggageClaimBeltNode == null || baggageClaimBeltNode.worldPosition == Vector3.zero)
                    {
                        List<ConveyorBeltModel> items = ItemsManager.GetListOfRoomItems<ConveyorBeltModel>(ItemType.ConveyorBelt, false, baggageClaims.array[j]);
                        List<Nodes.ConveyorBeltNode> nodes = new List<Nodes.ConveyorBeltNode>();
                        for (int k = 0; k < items.Count; k++)
                        {
                            if (items[k].ConveyorBeltNode.conveyorBeltNodeType == ConveyorBeltNodeType.OvergroundBelt && items[k].ConveyorBeltNode.isTurn)
                            {
                                nodes.Add(items[k].ConveyorBeltNode);
                            }
                        }

                        if (nodes.Count > 0 && items.Count > 0)
                        {
                            Nodes.ConveyorBeltNode randomNode = Utils.RandomItemInCollection<Nodes.ConveyorBeltNode>(nodes);
                            (baggageClaims.array[j] as BaggageClaimRoom).baggageClaimAreaConveyorBeltTargetNode = randomNode;
                            baggageClaimBeltNode = randomNode;
                        }
                    }

                    Nodes.ConveyorBeltNode[] result;
                    if (PathRequestManagerConveyorBelt.Instance.VerifyPathExists(bn, baggageClaimBeltNode, out result))
                    {
                        if (result.Length != 0 && result[0] != bn.TrueBackNode)
                        {
                            bn.reachableBaggageClaims.Add(new ReachableNode<PlaceableRoom>()
                            {
                                target = baggageClaims.array[j],
                                startnode = result[0]
                            });
                        }
                    }
                }
            }
        }
    }

    #endregion ConveyorBeltNode Helper Functions

    /// <summary>
    /// Registered objects are the ones switched by ToggleArrows.
    /// </summary>
    public void AddToBeltArrowToggleList(IToggleable obj)
    {
	    beltArrows.Add(obj);
    }

    public void RemoveBeltArrowToggleList(IToggleable obj)
    {
	    beltArrows.Remove(obj);
    }

    public void ToggleArrows()
    {
        ToggleArrows(!conveyorbeltsToggled);
    }

    /// <summary>
    /// Arrow visibility and AirportController.showUndergroundAssets are always set to the same
    /// value here.
    /// </summary>
    public void ToggleArrows(bool value)
    {
        conveyorbeltsToggled = value;
        beltArrows.Toggle(value);
        AirportController.Instance.showUndergroundAssets = value;
    }

    /// <summary>
    /// Reapplies the stored state to the arrows and the underground flag without changing it.
    /// </summary>
    public void ShowHide(int floor)
    {
        ToggleArrows(conveyorbeltsToggled);
    }

    /// <summary>
    /// Only nodes whose truncated z equals the current floor are drawn: green if activated, red
    /// otherwise, plus a yellow half-unit bar toward each connected neighbour.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (allConveyorBeltNodesList == null)
            return;

        int bnLenght = allConveyorBeltNodesList.Count;

        for (int i = 0; i < bnLenght; i++)
        {
            Nodes.ConveyorBeltNode bn = allConveyorBeltNodesList[i];
            if (bn != null && (int)bn.worldPosition.z == FloorManager.currentFloor)
            {
                Gizmos.color = bn.activated ? Color.green : Color.red;
                Gizmos.DrawSphere(bn.worldPosition, 0.1f);
                Gizmos.color = Color.yellow;
                if (bn.frontNode != null)
                {
                    Gizmos.DrawCube(new Vector2(bn.worldPosition.x, bn.worldPosition.y + 0.5f), new Vector2(0.25f, 0.5f));
                }
                if (bn.rightNode != null)
                {
                    Gizmos.DrawCube(new Vector2(bn.worldPosition.x + 0.5f, bn.worldPosition.y), new Vector2(0.5f, 0.25f));
                }
                if (bn.backNode != null)
                {
                    Gizmos.DrawCube(new Vector2(bn.worldPosition.x, bn.worldPosition.y - 0.5f), new Vector2(0.25f, 0.5f));
                }
                if (bn.leftNode != null)
                {
                    Gizmos.DrawCube(new Vector2(bn.worldPosition.x - 0.5f, bn.worldPosition.y), new Vector2(0.5f, 0.25f));
                }

            }
        }
    }
}
