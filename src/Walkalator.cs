/*
 * A placeable moving walkway that links its two start points to its two end points in the
 * person-node grid. After the build phase, NotifyOnBuild runs SetTransitionData. That call makes
 * each start node a neighbour and transition node of its matching end node, gives those four nodes
 * a negative movement penalty, and records smaller negative penalties over a widening cone of
 * nearby nodes. ToggleActivation switches the transition nodes and belt animation together. Remove
 * undoes the links and zeroes every recorded penalty before the base removal.
 */
using System.Collections.Generic;
using UnityEngine;

public class Walkalator : PlaceableItem, IObserverOnBuild
{
    // Private fields
    private readonly Transform[] start = new Transform[2];
    private readonly Transform[] end = new Transform[2];
    private Animator walkingBand;

    /// <summary>
    /// Nodes given a penalty around the start points (MovementPenalty) and around the end points
    /// (MovementPenaltyBi), kept so Remove can zero them.
    /// </summary>
    private readonly List<Nodes.PersonNode> catchNodes = new List<Nodes.PersonNode>();
    private readonly List<Nodes.PersonNode> catchNodesBi = new List<Nodes.PersonNode>();

    /// <summary> Animation Speed </summary>
    private float WalkalatorSpeed => 2;
    /// <summary>
    /// This and the four node properties below are recomputed from the interaction points on every
    /// read, at the z of this item's floor.
    /// </summary>
    public Vector3 StartPosition => Utils.SetZ(start[0].position, Floor);
    /// <summary> Person Node A </summary>
    private Nodes.PersonNode StartNodeA => GridManager.GetPersonNodeFromPosition(Utils.SetZ(start[0].position, Floor));
    /// <summary> Person Node B </summary>
    private Nodes.PersonNode StartNodeB => GridManager.GetPersonNodeFromPosition(Utils.SetZ(start[1].position, Floor));
    /// <summary> Person Node A </summary>
    private Nodes.PersonNode EndNodeA => GridManager.GetPersonNodeFromPosition(Utils.SetZ(end[0].position, Floor));
    /// <summary> Person Node B </summary>
    private Nodes.PersonNode EndNodeB => GridManager.GetPersonNodeFromPosition(Utils.SetZ(end[1].position, Floor));

    // Protected methods
    protected new void Awake()
    {
        base.Awake();
        walkingBand = transform.Find("Sprite/WalkingSurface").GetComponent<Animator>();
        start[0] = transform.Find("InteractionPoints/StartNodeA");
        start[1] = transform.Find("InteractionPoints/StartNodeB");
        end[0] = transform.Find("InteractionPoints/EndNodeA");
        end[1] = transform.Find("InteractionPoints/EndNodeB");
        // Registers for NotifyOnBuild, which builds the grid links once the build phase is over.
        SubscribeToBuild(this);
    }

    // Public methods
    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);
        // A negative speed parameter; ToggleBeltAnimation restores the same value when the item is
        // active.
        walkingBand.SetFloat("speed", -WalkalatorSpeed);
    }
    /// <summary>
    /// Removes item, cleans up
    /// </summary>
    public override void Remove()
    {
        // NODES SETUP
        var nodeA = StartNodeA;
        // nodeA to nodeD are start A, start B, end A and end B. Start nodes carry MovementPenalty
        // and end nodes MovementPenaltyBi, and both link directions are removed, matching what
        // SetTransitionData set.
        var nodeB = StartNodeB;
        var nodeC = GridManager.GetPersonNodeFromPosition(Utils.SetZ(end[0].position, Floor));
        var nodeD = GridManager.GetPersonNodeFromPosition(Utils.SetZ(end[1].position, Floor));

        // NODES RESETTING
        // Setting movement penalty to zero, not changing it's global value
        nodeA.MovementPenalty = 0;
        nodeB.MovementPenalty = 0;
        nodeC.MovementPenaltyBi = 0;
        nodeD.MovementPenaltyBi = 0;

        // Removing tunnel for PersonNode
        nodeA.RemoveNeighbour(nodeC);
        nodeB.RemoveNeighbour(nodeD);
        nodeC.RemoveNeighbour(nodeA);
        nodeD.RemoveNeighbour(nodeB);

        // Resetting Transition Node
        ResetTransitionNodes(nodeA, nodeB, nodeC, nodeD);

        // Setting Penalty to previously penalized tiled nodes
        for (int i = 0; i < catchNodes.Count; i++)
        {
            // Only recorded nodes are reset, so nodes never reached by the cone keep their
            // penalty.
            catchNodes[i].MovementPenalty = 0;
        }

        for (int i = 0; i < catchNodesBi.Count; i++)
        {
            catchNodesBi[i].MovementPenaltyBi = 0;
        }

        // BASE ITEM REMOVE
        base.Remove();
    }
    /// <summary>
    /// Data
    /// </summary>
    public override Variation[] GetVariations()
    {
        // Three sizes sharing one icon and low quality, each with its own localized name.
        return new Variation[]
        {
            new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.walkalatorIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.0")),
            new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.walkalatorIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.1")),
            new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderItems>.Instance.walkalatorIcon, LocalizationManager.GetLocalizedValue("PlaceableItem.cs.key.2"))
        };
    }

    private void ResetTransitionNodes(params Nodes.PersonNode[] personNodes)
    {
        for (int i = 0; i < personNodes.Length; i++)
        {
            personNodes[i].ResetTransitionNode();
        }
    }
    public override void ToggleSprite(bool status)
    {
        base.ToggleSprite(status);
        // The belt speed is reapplied only when the item is shown, taken from the current
        // activation state.
        if (status) ToggleBeltAnimation(isActivated);
    }

    /// <summary>
    /// Toggles Transition Nodes
    /// </summary>
    public override void ToggleActivation(bool status, bool invokedFromBuild = false, bool allowDialog = false)
    {
        var nodeA = StartNodeA;
        var nodeB = StartNodeB;
        var nodeC = EndNodeA;
        var nodeD = EndNodeB;

        nodeA.ToggleTransitionNode(status);
        nodeB.ToggleTransitionNode(status);
        nodeC.ToggleTransitionNode(status);
        nodeD.ToggleTransitionNode(status);

        ToggleBeltAnimation(status);
        base.ToggleActivation(status, invokedFromBuild, allowDialog);
    }

    /// <summary>
    /// Cannot be relocated
    /// </summary>
    public override bool CanBeRelocated(out string reason)
    {
        // Always refuses relocation, with an empty reason.
        reason = "";
        return false;
    }

    private void ToggleBeltAnimation(bool value)
    {
        walkingBand.SetFloat("speed", value ? -WalkalatorSpeed : 0.0f);
    }

    /// <summary>
    /// This happens after the build phase!
    /// Sets data for transition nodes and additional neighbours from the front of the item
    /// </summary>
    public void SetTransitionData()
    {
        // The local names map nodeA to StartNodeA, nodeC to StartNodeB, nodeD to EndNodeA and
        // nodeF to EndNodeB.
        var nodeA = StartNodeA;
        var nodeC = StartNodeB;
        var nodeD = EndNodeA;
        var nodeF = EndNodeB;

        // Clearing first keeps repeated calls from recording nodes again across builds.
        catchNodes.Clear();
        catchNodesBi.Clear();

        // Keeping track of node iterations for destroying them (resetting the penalty)
        int num = 0;

        // Movement Penalty, a.k.a. how expensive it is to pass this item
        float penalty = 3.5f;

        // Setting up movement directions based on overall item direction
        int coneLength = 0;
        // One of three cone lengths, picked by objectSize.
        Utils.SetValueBasedOnSize(objectSize, value => coneLength = value, 6, 8, 9);

        // For i of 1 or more, dist is i * penalty / coneLength - penalty: with coneLength 6, i = 1
        // gives about -2.92 and i = 5 about -0.58, so the penalty climbs toward zero farther out.
        // Both inner passes use the same i and differ only by num, which rises after each pass, so
        // step i covers side offsets 2i and 2i + 1 and the cone widens.
        for (int i = 0; i < coneLength; i++)
        {
            // direction
            int eulerZ = (int)Rotation.eulerAngles.z;

            // length
            float dist = Utils.ClampMin(i, 1) * (penalty / coneLength) - penalty;

            // 2 tracks on which PNs walk on
            for (int track = 0; track < 2; track++)
            {
                // The angle is truncated to an int, and any value other than exactly 0, 90 or 270
                // takes the Down branch. In every branch the start-node cones and end-node cones
                // run opposite ways along the walkway, and the two nodes of each pair spread to
                // opposite sides.
                if (eulerZ == 270) // Right
                {
                    // Track 1
                    TryGetNodeFromPosition(nodeA.worldPosition, i, -num, dist, (node, penalty) => node.MovementPenalty = penalty, catchNodes);
                    TryGetNodeFromPosition(nodeC.worldPosition, i, num, dist, (node, penalty) => node.MovementPenalty = penalty, catchNodes);

                    // Track 2
                    TryGetNodeFromPosition(nodeD.worldPosition, -i, num, dist, (node, penalty) => node.MovementPenaltyBi = penalty, catchNodesBi);
                    TryGetNodeFromPosition(nodeF.worldPosition, -i, -num, dist, (node, penalty) => node.MovementPenaltyBi = penalty, catchNodesBi);
                }
                else if (eulerZ == 90) // Left
                {
                    // Track 1
                    TryGetNodeFromPosition(nodeA.worldPosition, -i, num, dist, (node, penalty) => node.MovementPenalty = penalty, catchNodes);
                    TryGetNodeFromPosition(nodeC.worldPosition, -i, -num, dist, (node, penalty) => node.MovementPenalty = penalty, catchNodes);

                    // Track 2
                    TryGetNodeFromPosition(nodeD.worldPosition, i, num, dist, (node, penalty) => node.MovementPenaltyBi = penalty, catchNodesBi);
                    TryGetNodeFromPosition(nodeF.worldPosition, i, -num, dist, (node, penalty) => node.MovementPenaltyBi = penalty, catchNodesBi);
                }
                else if (eulerZ == 0) // Up
                {
                    // Track 1
                    TryGetNodeFromPosition(nodeA.worldPosition, num, i, dist, (node, penalty) => node.MovementPenalty = penalty, catchNodes);
                    TryGetNodeFromPosition(nodeC.worldPosition, -num, i, dist, (node, penalty) => node.MovementPenalty = penalty, catchNodes);

                    // Track 2
                    TryGetNodeFromPosition(nodeD.worldPosition, num, -i, dist, (node, penalty) => node.MovementPenaltyBi = penalty, catchNodesBi);
                    TryGetNodeFromPosition(nodeF.worldPosition, -num, -i, dist, (node, penalty) => node.MovementPenaltyBi = penalty, catchNodesBi);
                }
                else // Down
                {
                    // Track 1
                    TryGetNodeFromPosition(nodeA.worldPosition, -num, -i, dist, (node, penalty) => node.MovementPenalty = penalty, catchNodes);
                    TryGetNodeFromPosition(nodeC.worldPosition, num, -i, dist, (node, penalty) => node.MovementPenalty = penalty, catchNodes);

                    // Track 2
                    TryGetNodeFromPosition(nodeD.worldPosition, -num, i, dist, (node, penalty) => node.MovementPenaltyBi = penalty, catchNodesBi);
                    TryGetNodeFromPosition(nodeF.worldPosition, num, i, dist, (node, penalty) => node.MovementPenaltyBi = penalty, catchNodesBi);
                }
                // Tilt num
                num++;
            }
        }

        // Movement penalty
        nodeA.MovementPenalty = -penalty;
        nodeC.MovementPenalty = -penalty;
        nodeD.MovementPenaltyBi = -penalty;
        nodeF.MovementPenaltyBi = -penalty;

        // Start A links to end A and start B to end B in both directions, after all four endpoints
        // get the full negative penalty; these are the same pairs Remove unlinks.
        nodeA.AddNeighbour(nodeD);
        nodeC.AddNeighbour(nodeF);
        nodeD.AddNeighbour(nodeA);
        nodeF.AddNeighbour(nodeC);

        // Start nodes point at their end node with Reversed direction; end nodes get no target and
        // Normal direction.
        nodeA.SetTransitionNode(nodeD, Enums.TransitionType.Walk, Enums.TransitionItemType.Walkalator, Enums.AllowedDirection.Reversed);
        nodeC.SetTransitionNode(nodeF, Enums.TransitionType.Walk, Enums.TransitionItemType.Walkalator, Enums.AllowedDirection.Reversed);
        nodeD.SetTransitionNode(null, Enums.TransitionType.Walk, Enums.TransitionItemType.Walkalator, Enums.AllowedDirection.Normal);
        nodeF.SetTransitionNode(null, Enums.TransitionType.Walk, Enums.TransitionItemType.Walkalator, Enums.AllowedDirection.Normal);

        nodeA.ToggleTransitionNode(true);
        nodeC.ToggleTransitionNode(true);
        nodeD.ToggleTransitionNode(true);
        nodeF.ToggleTransitionNode(true);
    }

    private void TryGetNodeFromPosition(Vector3 pos, float _length, float _width, float penalty, System.Action<Nodes.PersonNode, float> setPenalty, List<Nodes.PersonNode> listToAdd)
    {
        // _length shifts x and _width shifts y, so the Up and Down callers pass num first and i
        // second.
        var newPosition = new Vector3(pos.x + _length, pos.y + _width, Floor);
        // The lookup first runs with the last argument false; only when that finds nothing and the
        // spot holds a floor tile is it retried with true.
        if (GridManager.TryGetPersonNodeFromPosition(newPosition, out Nodes.PersonNode nodeF, false))
        {
            setPenalty(nodeF, penalty);
            listToAdd.Add(nodeF);
        }
        else
        {
            // Covering tailing tile, that has no nodes on it & rest of it
            // Step 1: Check if position contains a floor
            if (Singleton<TiledObjectsManager>.Instance.ContainsTileable(newPosition, Enums.TileType.Floor))
            {
                // Step 2: Set penalty on found nodes
                if (GridManager.TryGetPersonNodeFromPosition(newPosition, out Nodes.PersonNode node, true))
                {
                    setPenalty(node, penalty);
                    listToAdd.Add(node);
                }
            }
        }
    }

    public void NotifyOnBuild()
    {
        // Runs the whole grid setup each time the build notification arrives.
        SetTransitionData();
    }
}
