using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Controller class for taxiways.
/// </summary>
public class TaxiwayController : Singleton<TaxiwayController>
{
    /// <summary>
    /// Taxiway nodes.
    /// </summary>
    public List<Nodes.TaxiwayNode> Taxiways
    {
        get
        {
            return taxiwayNodesList;
        }
    }

    // maps positions to taxiway nodes
    private readonly Dictionary<Vector2, Nodes.TaxiwayNode> taxiwayNodesByPosition = new Dictionary<Vector2, Nodes.TaxiwayNode>();
    // to store for serialization
    private readonly List<Nodes.TaxiwayNode> taxiwayNodesList = new List<Nodes.TaxiwayNode>();
    // dictionary to store position and nodes
    private readonly Dictionary<Vector2, TaxiwayBuilderNode> taxiwayBuilderNodesDict = new Dictionary<Vector2, TaxiwayBuilderNode>();
    /// <summary>
    /// Kept in step with taxiwayBuilderNodesDict so that UpdateTaxiwayTiles can iterate by index
    /// across frames.
    /// </summary>
    private readonly DynamicArray<TaxiwayBuilderNode> taxiwayBuilderNodesArray = new DynamicArray<TaxiwayBuilderNode>(32);

    /// <summary>
    /// Pool to handle taxiway nodes.
    /// </summary>
    private PoolHandler<TaxiwayNodeOverlay> pool;
    /// <summary>
    /// Currently displayed taxiway nodes.
    /// </summary>
    private readonly List<TaxiwayNodeOverlay> currentlyDisplayedTaxiways = new List<TaxiwayNodeOverlay>();
    /// <summary>
    /// Raising either flag queues a deferred batch update in the coroutines below.
    /// </summary>
    public static bool shouldMergeTaxiwayTiles;
    public static bool shouldMergeTaxiwayNodes;
    public int requredSwapDistance = 10;
    public bool enableSameSwap = true;
    public bool enableOppositeSwap = true;
    public bool enableAircraftPathTimeout = false;
    public int aircraftPathTimeout = 200;
    public AircraftController selectedAircraft;

    [Header("Gizmos")]
    public bool showTaxiwayBuilderNodes;
    public bool showTaxiwayNodeOccupiees;
    public bool showTaxiwayNodesNeigbours;
    public bool enableTaxiwayReader;
    public bool displayAircraftOccipiedNodes;
    public bool displayAircraftPath;

    private void Awake()
    {
        /// <summary>
        /// Creates a new taxiway node template.
        /// </summary>
        /// <param name="parent"><see cref="Transform"/> to parent the template.</param>
        /// <returns>The created template.</returns>
        GameObject CreateTaxiwayNodeTemplate(Transform parent)
        {
            // creating a dynamic game object dedicated to taxiway nodes
            GameObject tileObject = new GameObject("TaxiwayNode");
            tileObject.transform.SetParent(parent);
            // setting scale
            tileObject.transform.localScale = Vector3.one * 3;
            // creating a sprite renderer
            SpriteRenderer spriteRenderer = tileObject.AddComponent<SpriteRenderer>();
            // setting the sorting layer to above objects
            spriteRenderer.sortingLayerName = "AboveObjects";
            // setting the order in layer to 10
            spriteRenderer.sortingOrder = 10;
            // setting the material
            spriteRenderer.material = DataPlaceholderMaterials.Instance.nonLitMateral;
            // setting the circle sprite
            spriteRenderer.sprite = DataPlaceholder.Instance.genericCircle;
            // disabling the sprite
            spriteRenderer.enabled = false;
            // adding a taxiway node component
            TaxiwayNodeOverlay taxiwayTile = tileObject.AddComponent<TaxiwayNodeOverlay>();
            // setting the sprite renderer
            taxiwayTile.spriteRenderer = spriteRenderer;

            return tileObject;
        }

        // The pool is created after base.Awake, so the singleton instance is set before any
        // template exists.
        base.Awake();
        // creating a transform to hold the tiles
        Transform parent = new GameObject("Taxiway Overlay Nodes").transform;
        // initializing the pool
        pool = new PoolHandler<TaxiwayNodeOverlay>(CreateTaxiwayNodeTemplate(parent), parent);
    }

    private void Start()
    {
        StartCoroutine(UpdateTaxiwayTiles());
        StartCoroutine(UpdateTaxiwayNodes());
    }

    /// <summary>
    /// Displays or hides all taxiway nodes.
    /// </summary>
    /// <param name="value">Whether to display the taxiway nodes.</param>
    public void ToggleTaxiwayOverlay(bool value)
    {
        // releasing taxiway tiles
        for (int i = 0; i < currentlyDisplayedTaxiways.Count; i++)
        {
            pool.ReturnPoolObject(currentlyDisplayedTaxiways[i]);
        }
        // clearing taxiway tiles
        currentlyDisplayedTaxiways.Clear();
        if (value)
        {
            // looping through taxiway nodes
            for (int i = 0; i < taxiwayNodesList.Count; i++)
            {
                // trying to retrieve an object
                if (pool.TryGetPoolObject(false, out TaxiwayNodeOverlay taxiwayNode))
                {
                    // initializing the taxiway node
                    taxiwayNode.taxiwayNode = taxiwayNodesList[i];
                    // launching the taxiway node
                    taxiwayNode.Launch();
                    // adding the taxiway node to the list
                    currentlyDisplayedTaxiways.Add(taxiwayNode);
                }
            }
        }

        // Entrance arrows and runway direction arrows follow the same toggle as the node overlay.
        var entrances = BuildingController.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.RunwayEntrance);
        for (int i = 0; i < entrances.Length; i++)
        {
            if (value)
                (entrances[i] as RunwayEntrance).DisplayArrows();
            else
                (entrances[i] as RunwayEntrance).HideArrows();

        }

        foreach (PlaceableStructure currentData in BuildingController.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.Runway))
        {
            (currentData as RunwayModel).ToggleDirectionArrows(value);
        }
    }

    private IEnumerator UpdateTaxiwayNodes()
    {
        while (true)
        {
            // Waits 10 seconds before updating, so further edits made during the wait are folded
            // into the same update. The flag is cleared only after the update, so requests raised
            // during the wait are absorbed too.
            if (shouldMergeTaxiwayNodes)
            {
                yield return new WaitForSeconds(10);
                UpdateAllTaxiwayNodes();
                shouldMergeTaxiwayNodes = false;
            }
            yield return new WaitForSeconds(1);
        }
    }

    public void UpdateAllTaxiwayNodes()
    {
        for (int i = 0; i < taxiwayNodesList.Count; i++)
        {
            taxiwayNodesList[i].UpdateTaxiwayNode();
            taxiwayNodesList[i].SetOneWayValues();
        }
    }

    /// <summary>
    /// Searches for the closest taxiway node to the given position.
    /// </summary>
    /// <param name="position">Position to start looking at.</param>
    /// <returns>The nearest taxiway node, or null in case there are no existing taxiway nodes.</returns>
    public Nodes.TaxiwayNode SearchForNearest(Vector2 position)
    {
        Nodes.TaxiwayNode temp = null;
        float distance = float.MaxValue;
        // Scans every node, which is linear in node count. The <= comparison means the later of
        // two nodes at equal distance wins.
        for (int i = taxiwayNodesList.Count, k = 0; k < i; k++)
        {
            if (taxiwayNodesList[k] != null)
            {
                float tempDistance = Utils.GetDistance(taxiwayNodesList[k].worldPosition, position);
                if (tempDistance <= distance)
                {
                    distance = tempDistance;
                    temp = taxiwayNodesList[k];
                }
            }
        }
        return temp;
    }

    /// <summary>
    /// Tries to get a taxiway node at a rounded version of the input Vector3 position.
    /// </summary>
    /// <param name="position">Position to get a node at.</param>
    /// <returns></returns>
    public Nodes.TaxiwayNode GetNodeAtPosition(Vector3 position)
    {
        // Positions are rounded to 0.5 before lookup, which means stored keys must already lie on
        // that grid.
        taxiwayNodesByPosition.TryGetValue(Utils.RoundVectorByValue(position, 0.5f), out Nodes.TaxiwayNode result);
        return result;
    }

    public bool TryGetNodeAtPosition(Vector3 position, out Nodes.TaxiwayNode taxiwayNode)
    {
        return taxiwayNodesByPosition.TryGetValue(Utils.RoundVectorByValue(position, 0.5f), out taxiwayNode);
    }

    public List<Nodes.TaxiwayNode> GetNodesAtPositions(Vector2[] positions)
    {
        List<Nodes.TaxiwayNode> nodes = new List<Nodes.TaxiwayNode>(positions.Length);

        for (int i = 0; i < positions.Length; i++)
        {
            if (GetNodeAtPosition(positions[i]) is Nodes.TaxiwayNode tn)
            {
                nodes.Add(tn);
            }
        }
        return nodes;
    }

    /// <summary>
    /// Checks if a node exist, based on the node's position.
    /// </summary>
    /// <param name="node">Node to use for position.</param>
    /// <returns></returns>
    public bool TaxiwayNodeExist(Nodes.TaxiwayNode node)
    {
        if (node == null)
            return false;

        // The position is not rounded here, so a node off the 0.5 grid reports as missing.
        return taxiwayNodesByPosition.ContainsKey(node.worldPosition);
    }

    /// <summary>
    /// Checks if all nodes exist, based on the nodes' positions.
    /// </summary>
    /// <param name="nodes">Nodes to use for position.</param>
    /// <returns></returns>
    public bool TaxiwayNodeExist(params Nodes.TaxiwayNode[] nodes)
    {
        for (int i = 0; i < nodes.Length; i++)
        {
            if (nodes[i] == null)
            {
                return false;
            }

            if (taxiwayNodesByPosition.ContainsKey(nodes[i].worldPosition) == false)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Gets the closest taxiway node based on position given.
    /// </summary>
    /// <param name="position">The position to get the closest taxiway node from.</param>
    /// <returns>A taxiway node.</returns>
    public Nodes.TaxiwayNode GetNearestNode(Vector3 position)
    {
        return SearchForNearest(position);
    }

    public bool TryGetNearestNode(Vector3 position, out Nodes.TaxiwayNode node)
    {
        node = SearchForNearest(position);

        return node != null;
    }

    /// <summary>
    /// The first node at a position wins, and later nodes at that position are ignored. Null is
    /// ignored too.
    /// </summary>
    public void AddToTaxiwayList(Nodes.TaxiwayNode tn)
    {
        if (tn == null || taxiwayNodesByPosition.ContainsKey(tn.worldPosition))
        {
            return;
        }

        taxiwayNodesByPosition.Add(tn.worldPosition, tn);
        taxiwayNodesList.Add(tn);
    }

    /// <summary>
    /// Creates a new node.
    /// </summary>
    /// <param name="position">Position of the node.</param>
    /// <returns></returns>
    public Nodes.TaxiwayNode CreateNewNode(Vector3 position, Enums.StructureType taxiwayNodeType)
    {
        // Returns any existing node at the rounded position, and in that case taxiwayNodeType is
        // ignored.
        if (TryGetNodeAtPosition(position, out Nodes.TaxiwayNode tn) == false)
        {
            tn = new Nodes.TaxiwayNode(position, taxiwayNodeType);
            AddToTaxiwayList(tn);
        }
        return tn;
    }

    /// <summary>
    /// Removes a node from the node list and node dictionaries.
    /// </summary>
    /// <param name="tn">Taxiway node to remove.</param>
    public void RemoveNode(Nodes.TaxiwayNode tn)
    {
        if (tn == null)
        {
            return;
        }

        // Removal is by position, so a different node stored at the same position is removed from
        // the dictionary as well.
        taxiwayNodesByPosition.Remove(tn.worldPosition);
        taxiwayNodesList.Remove(tn);
    }

    public void ReleaseAllNodes(string referenceId)
    {
        for (int i = 0; i < taxiwayNodesList.Count; i++)
        {
            taxiwayNodesList[i].RemoveFromOccupeeList(referenceId);
        }
    }

    public void ReleaseAllNodes()
    {
        for (int i = 0; i < taxiwayNodesList.Count; i++)
        {
            taxiwayNodesList[i].ClearAllOccupied();
        }
    }

    /// <summary>
    /// Gets a list of taxiway nodes that can be used for serialization.
    /// </summary>
    /// <returns>List of nodes.</returns>
    public List<Nodes.TaxiwayNode> GetSerializableTaxiwayNodeList()
    {
        return taxiwayNodesList;
    }

    /// <summary>
    /// Gets the number of taxiway nodes in the list.
    /// </summary>
    /// <returns></returns>
    public int GetTaxiwayNodeCount()
    {
        return taxiwayNodesList.Count;
    }

    /// <summary>
    /// Searches for a node in a certain direction with a max offset from a start position.
    /// </summary>
    /// <param name="maxOffset">The max offset to search for. </param>
    /// <param name="direction">DirectionNonCompass to search in.</param>
    /// <param name="node">Node to search from its position.</param>
    /// <returns></returns>
    public Nodes.TaxiwayNode SearchForNode(float maxOffset, Enums.DirectionNonCompass direction, Nodes.TaxiwayNode node)
    {
        Nodes.TaxiwayNode wantedRoad = null;
        int globalMovingOffset = TrafficController.GlobalRoadNodeOffset;
        // Steps outward by TrafficController.GlobalRoadNodeOffset, starting at 0, and stops at the
        // first node other than the start node. For example, with offset 1 and maxOffset 3 it
        // probes i = 0, 1, 2, 3. If the offset were 0 or less, the loop would never end.
        for (int i = 0; i <= maxOffset; i += globalMovingOffset)
        {
            switch (direction)
            {
                case Enums.DirectionNonCompass.Front:
                    // Diagonal directions move the same distance i on both axes.
                    wantedRoad = GetNodeAtPosition(new Vector2(node.worldPosition.x, node.worldPosition.y + i).RoundVectorByValue(0.5f));
                    break;
                case Enums.DirectionNonCompass.Right:
                    wantedRoad = GetNodeAtPosition(new Vector2(node.worldPosition.x + i, node.worldPosition.y).RoundVectorByValue(0.5f));
                    break;
                case Enums.DirectionNonCompass.Back:
                    wantedRoad = GetNodeAtPosition(new Vector2(node.worldPosition.x, node.worldPosition.y - i).RoundVectorByValue(0.5f));

                    break;
                case Enums.DirectionNonCompass.Left:
                    wantedRoad = GetNodeAtPosition(new Vector2(node.worldPosition.x - i, node.worldPosition.y).RoundVectorByValue(0.5f));

                    break;
                case Enums.DirectionNonCompass.TopRight:
                    wantedRoad = GetNodeAtPosition(new Vector2(node.worldPosition.x + i, node.worldPosition.y + i).RoundVectorByValue(0.5f));

                    break;
                case Enums.DirectionNonCompass.BottomRight:
                    wantedRoad = GetNodeAtPosition(new Vector2(node.worldPosition.x + i, node.worldPosition.y - i).RoundVectorByValue(0.5f));

                    break;
                case Enums.DirectionNonCompass.BottomLeft:
                    wantedRoad = GetNodeAtPosition(new Vector2(node.worldPosition.x - i, node.worldPosition.y - i).RoundVectorByValue(0.5f));

                    break;
                case Enums.DirectionNonCompass.TopLeft:
                    wantedRoad = GetNodeAtPosition(new Vector2(node.worldPosition.x - i, node.worldPosition.y + i).RoundVectorByValue(0.5f));
                    break;
            }
            if (wantedRoad != null && (wantedRoad != node))
            {
                return wantedRoad;
            }
        }
        return null;
    }

    public void UpdateAllRunwayConnections()
    {
        foreach (PlaceableStructure currentData in BuildingController.Instance.GetArrayOfSpecificStructureType(Enums.StructureType.Runway))
        {
            (currentData as RunwayModel).FindHangarsAndDeicingPads();
        }
    }

    public void ValidateTaxiwayOccupiees()
    {
        for (int i = 0; i < taxiwayNodesList.Count; i++)
        {
            taxiwayNodesList[i].ValidateIfOccupiedAircraftExists();
        }
    }

    private IEnumerator UpdateTaxiwayTiles()
    {
        while (true)
        {
            if(shouldMergeTaxiwayTiles)
            {
                shouldMergeTaxiwayTiles = false;
                int length = taxiwayBuilderNodesArray.Length;
                int counter = 0;
                // Yields roughly every length/100 pieces, spreading one refresh over about 100
                // frames. Below 100 pieces maxCount becomes 0, so the yield behaviour then depends
                // on Utils.CheckCounter.
                int maxCount = length / 100;

                for (int i = 0; i < length; i++)
                {
                    try
                    {
                        taxiwayBuilderNodesArray.array[i].UpdatePiece();
                    }
                    catch(System.Exception) { }
                    if(Utils.CheckCounter(ref counter, maxCount))
                    {
                        yield return null;
                    }
                }
            }
            yield return new WaitForSeconds(1);
        }
    }

    public TaxiwayBuilderNode GetBuilderNodeAtPostion(Vector2 pos)
    {
        taxiwayBuilderNodesDict.TryGetValue(pos.RoundVectorByValue(0.5f), out TaxiwayBuilderNode result);
        return result;
    }

    public bool TryGetBuilderNodeAtPostion(Vector2 pos, out TaxiwayBuilderNode node)
    {
        // Unlike GetBuilderNodeAtPostion, this does not round, so the caller must pass a position
        // already on the 0.5 grid.
        return taxiwayBuilderNodesDict.TryGetValue(pos, out node);
    }

    public void AddToTaxiwayBuilderList(TaxiwayBuilderNode tbn)
    {
        // checking if a node already exists at that position
        if (taxiwayBuilderNodesDict.ContainsKey(tbn.worldPosition) == false)
        {
            taxiwayBuilderNodesDict.Add(tbn.worldPosition, tbn);
            taxiwayBuilderNodesArray.Add(tbn);
        }
    }

    public void UpdateAllTaxiwayBuilders()
    {
        for (int i = 0; i < taxiwayBuilderNodesArray.Length; i++)
        {
            taxiwayBuilderNodesArray.array[i].UpdatePiece();
        }
    }

    public void RemoveBuilderNode(TaxiwayBuilderNode node, bool destroyGameObject = false)
    {
        taxiwayBuilderNodesDict.Remove(node.worldPosition);
        taxiwayBuilderNodesArray.Remove(node);
        if (destroyGameObject)
        {
            Destroy(node.gameObject);
        }
    }

    public void RemoveBuilderNodeAtPosition(Vector3 position, bool destroyGameObject = false)
    {
        // The Vector3 is narrowed to Vector2 for the key, and is not rounded.
        if(taxiwayBuilderNodesDict.TryGetValue(position, out TaxiwayBuilderNode node))
        {
            RemoveBuilderNode(node, destroyGameObject);
        }
    }

    /// <summary>
    /// Pooled marker drawn at one taxiway node. Blue marks an activated node and red marks an
    /// inactive one. It is visible only on floor 0 and above.
    /// </summary>
    internal class TaxiwayNodeOverlay : MonoBehaviour, IPoolableObject, IMultipleFloorObject
    {
        /// <summary>
        /// Pool, this object belongs in.
        /// </summary>
        public Enums.ObjectPoolType ObjectPoolType { get { return Enums.ObjectPoolType.Unspecified; } }
        /// <summary>
        /// <see cref="SpriteRenderer"/> owned by gameobject.
        /// </summary>
        public SpriteRenderer spriteRenderer;
        /// <summary>
        /// Taxiway node this overlay is bound to.
        /// </summary>
        public Nodes.TaxiwayNode taxiwayNode;
        /// <summary>
        /// Whether or not this object is active.
        /// </summary>
        private bool isActive = false;

        /// <summary>
        /// Gets or sets the floor this object is on. 0 is standard level.
        /// </summary>
        public int Floor { get; set; }
        public IndexWrapper floorManagerIndex;

        /// <summary>
        /// Swaps the current floorManagerIndex, assumming success in the operation.
        /// </summary>
        /// <param name="newIndex"></param>
        public void SwapIndex(System.Guid arrayHashCode, int newIndex)
        {
            // The index is updated only when the notification comes from the array this object is
            // registered in.
            if (floorManagerIndex.ArrayID == arrayHashCode)
            {
                floorManagerIndex.Index = newIndex;
            }
        }

        public void Initialize()
        {
            // Setting floor value
            Floor = 0;
            floorManagerIndex = FloorManager.Subscribe(this);
        }

        /// <summary>
        /// Launch this object into the world.
        /// </summary>
        public void Launch()
        {
            // if the taxiway node is valid
            if (taxiwayNode != null)
            {
                // move the transform to the taxiway node
                transform.localPosition = taxiwayNode.worldPosition;
                // setting the colors
                spriteRenderer.color = taxiwayNode.activated == true ? DataPlaceholderColors.Instance.lightBlue :
                    DataPlaceholderColors.Instance.lightRed;
                // setting active
                isActive = true;
                // displaying on floor
                ShowHide(FloorManager.currentFloor);
            }
        }

        /// <summary>
        /// Resets this object.
        /// </summary>
        public void Reset()
        {
            // Resetting node
            taxiwayNode = null;
            // Setting right attributes
            isActive = false;
            // Displaying on floor
            ShowHide(FloorManager.currentFloor);
        }

        public bool ShouldShowOnFloor(int floor)
        {
            return floor >= 0;
        }

        /// <summary>
        /// Makes sure the overlay is shown only on the right floor.
        /// </summary>
        /// <param name="floor"></param>
        public void ShowHide(int floor)
        {
            spriteRenderer.enabled = isActive && ShouldShowOnFloor(floor);
        }
    }
}
