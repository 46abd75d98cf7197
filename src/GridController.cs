/*
 * Connects the airport grid to the rest of the game. Initialize sizes and builds the grid through
 * GridManager from AirportData, seeds debug colours, starts the NodeReader coroutine, subscribes
 * to FloorManager and sets up pooled area labels. Other code then uses it to list the objects on
 * grid cells, set or reset zone types on person nodes, find the nearest acceptable node with a
 * breadth-first search, and check that positions are valid and unlocked. Area labels go through
 * TextDisplayer instances that share one pool and are rebuilt per area type. Gizmos and the node
 * reader draw or log per-cell state, driven by the public toggle fields, and most calls need
 * Initialize to have run first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using UnityEngine.Jobs;
using static Utils;
using System;
using InputCategory;
using Unity.Collections;

/// <summary>
/// This is the class that communicates with all the outside services as well as connecting them to the services it uses it self.
/// </summary>
public class GridController : SingletonNonDestroy<GridController>, IMultipleFloorToggler, IIndexable
{
    /// <summary>
    /// Draws debug gizmos for every cell of the current floor, with each layer switched on by one
    /// public display field. Layers later in the cell loop draw over earlier ones in the same cell.
    /// After the loop it draws the placement areas, the mouse-hover reader, the start and target
    /// markers and the stored path.
    /// </summary>
    private void OnDrawGizmos()
    {
        // OnDrawGizmos is also called by the editor outside play mode. The grid sizes and
        // randomColors only exist after Initialize, so nothing is drawn until all three conditions
        // hold.
        if (Application.isPlaying && GridManager.GridIsCreated && initialized)
        {
            for (int x = 0; x < GridManager.worldSizeX; x++)
            {
                for (int y = 0; y < GridManager.worldSizeY; y++)
                {
                    // Edge cells are drawn at z 0 from raw x and y, before the grid lookup and
                    // independent of it, so they appear even where the current floor has no grid
                    // reference.
                    if (displayEdgeNodes && (x == 0 || y == 0 || x == GridManager.worldSizeX - 1 || y == GridManager.worldSizeY - 1))
                    {
                        Gizmos.DrawCube(new Vector3(x, y, 0), Vector3.one);
                    }

                    // Cells are read on FloorManager.currentFloor only, so every layer below shows
                    // the floor being viewed. Positions that miss the grid are skipped.
                    if (GridManager.TryGetGridReferenceFromPosition(new Vector3(x, y, FloorManager.currentFloor), out GridReference reference))
                    {
                        if (displayGenericAreas)
                        {
                            if (reference.personNode.areaNbr != 0)
                            {
                                // The colour index is clamped to the last of the 100 colours made
                                // in Initialize, so every area number of 99 or more shares colour
                                // 99.
                                Gizmos.color = randomColors[reference.personNode.areaNbr.ClampMax(randomColors.Count - 1)];
                                Gizmos.DrawCube(reference.personNode.worldPosition.SetZ(0), Vector3.one);
                            }
                        }

                        if (displayTerminalAreas)
                        {
                            // Terminal numbers start at 1, while terminalsToDisplay starts at 0,
                            // so terminal 1 reads entry 0. The index is clamped to the array end:
                            // with a two-entry array, terminal 5 reads entry 1. A terminal number
                            // of 0 means no terminal and is rejected before indexing.
                            if (reference.personNode.TerminalNbr != 0 && terminalsToDisplay[(reference.personNode.TerminalNbr - 1).ClampMax(terminalsToDisplay.Length - 1)])
                            {
                                Gizmos.color = randomColors[reference.personNode.TerminalNbr.ClampMax(randomColors.Count - 1)];
                                Gizmos.DrawCube(reference.personNode.worldPosition.SetZ(0), Vector3.one);
                            }
                        }

                        if (displayCustomAreas)
                        {
                            if (reference.personNode.internationalZoneAreaNbr != 0)
                            {
                                Gizmos.color = randomColors[reference.personNode.internationalZoneAreaNbr];
                                Gizmos.DrawCube(reference.personNode.worldPosition.SetZ(0), Vector3.one);
                            }
                        }

                        if (displayZoneAreas)
                        {
                            if (reference.personNode.zoneAreaNbr != 0)
                            {
                                Gizmos.color = randomColors[reference.personNode.zoneAreaNbr.ClampMax(randomColors.Count - 1)];
                                Gizmos.DrawCube(reference.personNode.worldPosition.SetZ(0), Vector3.one);
                            }
                        }

                        if (displayCreatedGrid)
                        {
                            Gizmos.color = Color.white;
                            Gizmos.DrawCube(reference.Position, Vector3.one);
                        }

                        // An unwalkable node gets a black cross. A walkable node gets a
                        // bottom-left to top-right stroke for its generic zone (a restricted zone
                        // draws a full yellow cross) and a top-left to bottom-right stroke for its
                        // specific zone, so both types can be read from one cell.
                        if (displayPersonGridGizmos)
                        {
                            if (!reference.personNode.isWalkable)
                            {
                                Gizmos.color = Color.black;
                                Gizmos.DrawLine(new Vector3(reference.personNode.worldPosition.x - 0.25f, reference.personNode.worldPosition.y - 0.25f), new Vector3(reference.personNode.worldPosition.x + 0.25f, reference.personNode.worldPosition.y + 0.25f));
                                Gizmos.DrawLine(new Vector3(reference.personNode.worldPosition.x - 0.25f, reference.personNode.worldPosition.y + 0.25f), new Vector3(reference.personNode.worldPosition.x + 0.25f, reference.personNode.worldPosition.y - 0.25f));
                            }
                            else
                            {
                                if (reference.personNode.GenericZoneType == Enums.GenericZoneType.SecureZone)
                                {
                                    Gizmos.color = DataPlaceholderColors.Instance.lightRed;
                                    Gizmos.DrawLine(new Vector3(reference.personNode.worldPosition.x - 0.25f, reference.personNode.worldPosition.y - 0.25f), new Vector3(reference.personNode.worldPosition.x + 0.25f, reference.personNode.worldPosition.y + 0.25f));
                                }
                                else if (reference.personNode.GenericZoneType == Enums.GenericZoneType.OpenZone)
                                {
                                    Gizmos.color = DataPlaceholderColors.Instance.lightGreen;
                                    Gizmos.DrawLine(new Vector3(reference.personNode.worldPosition.x - 0.25f, reference.personNode.worldPosition.y - 0.25f), new Vector3(reference.personNode.worldPosition.x + 0.25f, reference.personNode.worldPosition.y + 0.25f));
                                }
                                else if (reference.personNode.GenericZoneType == Enums.GenericZoneType.RestrictedZone)
                                {
                                    Gizmos.color = Color.yellow;
                                    Gizmos.DrawLine(new Vector3(reference.personNode.worldPosition.x - 0.25f, reference.personNode.worldPosition.y - 0.25f), new Vector3(reference.personNode.worldPosition.x + 0.25f, reference.personNode.worldPosition.y + 0.25f));
                                    Gizmos.DrawLine(new Vector3(reference.personNode.worldPosition.x - 0.25f, reference.personNode.worldPosition.y + 0.25f), new Vector3(reference.personNode.worldPosition.x + 0.25f, reference.personNode.worldPosition.y - 0.25f));
                                }

                                if (reference.personNode.SpecificZoneType == Enums.SpecificZoneType.None)
                                {
                                    Gizmos.color = DataPlaceholderColors.Instance.orange;
                                    Gizmos.DrawLine(new Vector3(reference.personNode.worldPosition.x - 0.25f, reference.personNode.worldPosition.y + 0.25f), new Vector3(reference.personNode.worldPosition.x + 0.25f, reference.personNode.worldPosition.y - 0.25f));
                                }
                                else if (reference.personNode.SpecificZoneType == Enums.SpecificZoneType.InternationalZone)
                                {
                                    Gizmos.color = Color.blue;
                                    Gizmos.DrawLine(new Vector3(reference.personNode.worldPosition.x - 0.25f, reference.personNode.worldPosition.y + 0.25f), new Vector3(reference.personNode.worldPosition.x + 0.25f, reference.personNode.worldPosition.y - 0.25f));
                                }
                            }
                        }

                        // Every object stored on the cell draws the same diagonal, coloured by its
                        // kind: room red, item blue, structure magenta. When several objects share
                        // a cell, the last one drawn sets the visible colour.
                        if (displayMainGridGizmos)
                        {
                            if (reference.information != null)
                            {
                                for (int i = 0; i < reference.information.Length; i++)
                                {
                                    // Each information entry is resolved from its reference ID
                                    // bytes through BuildingController, for every cell on every
                                    // gizmo pass.
                                    PlaceableObject placeableObject = BuildingController.Instance.GetObjectByReferenceID<PlaceableObject>(reference.information.array[i].referenceIDBytes);
                                    if (placeableObject is PlaceableRoom)
                                    {
                                        Gizmos.color = Color.red;
                                        Gizmos.DrawLine(new Vector3(reference.Position.x - 0.25f, reference.Position.y - 0.25f), new Vector3(reference.Position.x + 0.25f, reference.Position.y + 0.25f));
                                    }
                                    else if (placeableObject is PlaceableItem)
                                    {
                                        Gizmos.color = Color.blue;
                                        Gizmos.DrawLine(new Vector3(reference.Position.x - 0.25f, reference.Position.y - 0.25f), new Vector3(reference.Position.x + 0.25f, reference.Position.y + 0.25f));
                                    }
                                    else if (placeableObject is PlaceableStructure)
                                    {
                                        Gizmos.color = Color.magenta;
                                        Gizmos.DrawLine(new Vector3(reference.Position.x - 0.25f, reference.Position.y - 0.25f), new Vector3(reference.Position.x + 0.25f, reference.Position.y + 0.25f));
                                    }
                                }
                            }
                        }

                        if (displayTransitionNodes)
                        {
                            // A linked transition node is green when activated and red when not,
                            // with a line to the node it connects to. A transition node without a
                            // link is drawn magenta instead.
                            if (reference.personNode.IsTransitionNode)
                            {
                                if (reference.personNode.transitionData.transitionNode != null)
                                {
                                    Gizmos.color = reference.personNode.transitionData.isActivated ? Color.green : Color.red;
                                    Gizmos.DrawCube(reference.Position.SetZ(-2), Vector3.one);
                                    Gizmos.DrawLine(reference.Position.SetZ(-3), reference.personNode.transitionData.transitionNode.worldPosition.SetZ(-3));
                                }
                                else
                                {
                                    Gizmos.color = Color.magenta;
                                    Gizmos.DrawCube(reference.Position.SetZ(-2), Vector3.one);
                                }
                            }
                        }

                        if (displayTerminalNodes)
                        {
                            if (reference.personNode.isPartOfTerminal)
                            {
                                Gizmos.color = Color.magenta;
                                Gizmos.DrawCube(reference.Position.SetZ(0), Vector3.one);
                            }
                        }

                        // Shows GetMovementPenalty with modifier 1 for both values of its third
                        // argument: false tints red or green, true tints black or blue. Opacity is
                        // the penalty divided by 10, so a penalty of 4 gives alpha 0.4 and a
                        // penalty of -2.5 gives a green at 0.25.
                        if (displayNodePenalty)
                        {
                            if (reference.personNode.GetMovementPenalty(1, true, false) > 0)
                            {
                                Gizmos.color = Color.red.Opacity(reference.personNode.GetMovementPenalty(1, true, false) / 10);
                                Gizmos.DrawCube(reference.Position, Vector3.one);
                            }
                            else if (reference.personNode.GetMovementPenalty(1, true, false) < 0)
                            {
                                Gizmos.color = Color.green.Opacity(-reference.personNode.GetMovementPenalty(1, true, false) / 10);
                                Gizmos.DrawCube(reference.Position, Vector3.one);
                            }

                            if (reference.personNode.GetMovementPenalty(1, true, true) > 0)
                            {
                                Gizmos.color = Color.black.Opacity(reference.personNode.GetMovementPenalty(1, true, true) / 10);
                                Gizmos.DrawCube(reference.Position, Vector3.one);
                            }
                            else if (reference.personNode.GetMovementPenalty(1, true, true) < 0)
                            {
                                Gizmos.color = Color.blue.Opacity(-reference.personNode.GetMovementPenalty(1, true, true) / 10);
                                Gizmos.DrawCube(reference.Position, Vector3.one);
                            }
                        }

                        // A positive MovementPenalty or MovementPenaltyBi draws opaque red. A
                        // negative value fades with its size divided by 3.5, so -1.75 gives alpha
                        // 0.5.
                        if (displayMovementPenalty)
                        {
                            if (reference.personNode.MovementPenalty > 0)
                            {
                                Gizmos.color = Color.red;
                                Gizmos.DrawCube(reference.Position, Vector3.one);
                            }
                            else if (reference.personNode.MovementPenalty < 0)
                            {
                                Gizmos.color = Color.green.Opacity(-reference.personNode.MovementPenalty / 3.5f);
                                Gizmos.DrawCube(reference.Position, Vector3.one);
                            }

                            if (reference.personNode.MovementPenaltyBi > 0)
                            {
                                Gizmos.color = Color.red;
                                Gizmos.DrawCube(reference.Position, Vector3.one);
                            }
                            else if (reference.personNode.MovementPenaltyBi < 0)
                            {
                                Gizmos.color = Color.blue.Opacity(-reference.personNode.MovementPenaltyBi / 3.5f);
                                Gizmos.DrawCube(reference.Position, Vector3.one);
                            }
                        }

                        if (showNeighbours)
                        {
                            Gizmos.color = Color.green;
                            // A node is marked when its neighbours array has any slot at all,
                            // since the test reads Length and not NeighbourCount.
                            if (reference.personNode != null && reference.personNode.neighbours != null && reference.personNode.neighbours.Length > 0)
                            {
                                Gizmos.DrawCube(reference.personNode.worldPosition, Vector3.one);
                            }
                        }

                        if (showAllNeighbourLines)
                        {
                            Gizmos.color = Color.black;
                            if (reference.personNode != null && reference.personNode.neighbours != null && reference.personNode.NeighbourCount > 0)
                            {
                                // Null slots in the neighbours array are skipped, so only real
                                // links are drawn.
                                for (int i = 0; i < reference.personNode.neighbours.Length; i++)
                                {
                                    if (reference.personNode.neighbours[i] != null)
                                    {
                                        Gizmos.DrawLine(reference.personNode.worldPosition, reference.personNode.neighbours[i].worldPosition);
                                    }
                                }
                            }
                        }

                        if (displayOccupied)
                        {
                            Gizmos.color = Color.red;
                            if (reference.personNode.GetOccupantReferenceIDs().Length > 0)
                            {
                                Gizmos.DrawCube(reference.personNode.worldPosition, Vector3.one);
                            }
                        }

                        if (displayDirtyTiles)
                        {
                            // Tiles below 0.9 cleanliness are tinted orange above 0.5 and red at
                            // 0.5 or less, with alpha of 1 minus cleanliness. For example, 0.7
                            // gives orange at 0.3 and 0.2 gives red at 0.8.
                            if (reference.personNode.cleanliness < 0.9f)
                            {
                                if (reference.personNode.cleanliness > 0.5f)
                                {
                                    Gizmos.color = new Color(1f, 0.5f, 0, 1 - reference.personNode.cleanliness);
                                }
                                else
                                {
                                    Gizmos.color = new Color(1f, 0, 0, 1 - reference.personNode.cleanliness);
                                }

                                Gizmos.DrawCube(reference.personNode.worldPosition, Vector3.one);
                            }
                        }

                        if (displayTerminalOverhang)
                        {
                            if (reference.personNode.hasTerminalAbove)
                            {
                                Gizmos.color = Color.gray;
                                Gizmos.DrawCube(reference.personNode.worldPosition, Vector3.one);
                            }
                        }
                    }
                }
            }

            // Draws the positions currently held in the static arrays of the three placement
            // strategies, which reflect the placement in progress.
            if (displayCurrentPlacementArea)
            {
                for (int i = 0; i < PlacementStrategies.PlaceObjectNonDrag.borderPositions.Length; i++)
                {
                    Gizmos.color = Color.magenta;
                    Gizmos.DrawCube(PlacementStrategies.PlaceObjectNonDrag.borderPositions[i], Vector3.one);
                }

                for (int i = 0; i < PlacementStrategies.PlaceObjectSquareDrag.vectorArray.Length; i++)
                {
                    Gizmos.color = Color.magenta;
                    Gizmos.DrawCube(PlacementStrategies.PlaceObjectSquareDrag.vectorArray[i], Vector3.one);
                }

                for (int i = 0; i < PlacementStrategies.PlaceObjectLineDrag.vectorArray.Length; i++)
                {
                    Gizmos.color = Color.magenta;
                    Gizmos.DrawCube(PlacementStrategies.PlaceObjectLineDrag.vectorArray[i], Vector3.one);
                }
            }

            if (enableVisualNodeReader)
            {
                // The hover reader colours the snapped mouse cell on the current floor by the
                // first rule that matches in the chain below. It then draws lines from that node
                // to the security checkpoints, secure area exits and transition nodes tied to its
                // area.
                if (GridManager.TryGetPersonNodeFromPosition(CameraController.Instance.GetMousePostionSnapped(1, new Vector2(0, 0)).SetZ(FloorManager.currentFloor), out Nodes.PersonNode node))
                {
                    if (!node.isWalkable)
                    {
                        Gizmos.color = Color.black;
                    }
                    else if (node.GenericZoneType == Enums.GenericZoneType.GlobalZone)
                    {
                        Gizmos.color = Color.white;
                    }
                    else if (node.SpecificZoneType == Enums.SpecificZoneType.None)
                    {
                        Gizmos.color = DataPlaceholderColors.Instance.orange;
                    }
                    else if (node.GenericZoneType == Enums.GenericZoneType.SecureZone)
                    {
                        Gizmos.color = Color.red;
                    }
                    else if (node.SpecificZoneType == Enums.SpecificZoneType.RestrictedZone)
                    {
                        Gizmos.color = Color.blue;
                    }
                    else if (node.GenericZoneType == Enums.GenericZoneType.OpenZone)
                    {
                        Gizmos.color = Color.green;
                    }

                    // The cube's z size is the negated current floor, so on floor 2 it is -2 deep.
                    // The same value sets the z of the security lines below.
                    int floor = -FloorManager.currentFloor;
                    Gizmos.DrawCube(CameraController.Instance.GetMousePostionSnapped(1, new Vector2(0, 0)), new Vector3(1, 1, floor));

                    DynamicSimpleArray<PlaceableItem> securityStations = BuildingController.Instance.GetDynamicArrayOfSpecificItemType(Enums.ItemType.SecurityCheckpoint);
                    Gizmos.color = Color.green;
                    for (int i = 0; i < securityStations.Length; i++)
                    {
                        Nodes.PersonNode securityNode = GridManager.GetPersonNodeFromPosition(securityStations.array[i].FloorPosition);
                        // Only stations whose floor node shares an area with the hovered node, as
                        // judged by CompareArea, get a line.
                        if (securityNode.CompareArea(node))
                        {
                            Gizmos.DrawLine(node.worldPosition.SetZ(floor), securityNode.worldPosition.SetZ(floor));
                        }
                    }

                    DynamicSimpleArray<PlaceableItem> securityExits = BuildingController.Instance.GetDynamicArrayOfSpecificItemType(Enums.ItemType.SecureAreaExit);
                    Gizmos.color = Color.blue;
                    for (int i = 0; i < securityExits.Length; i++)
                    {
                        Nodes.PersonNode securityNode = GridManager.GetPersonNodeFromPosition(securityExits.array[i].FloorPosition);
                        if (securityNode.CompareArea(node))
                        {
                            Gizmos.DrawLine(node.worldPosition.SetZ(floor), securityNode.worldPosition.SetZ(floor));
                        }
                    }

                    GenericArea area = AreaManager<GenericArea>.GetArea(node.areaNbr);
                    Gizmos.color = Color.magenta;
                    if (area != null)
                    {
                        // The item count is held in i and the loop index is k, so i is the bound
                        // and not the position. An item is drawn when it exists in the hovered
                        // node's generic area and allows transition from the current floor.
                        for (int i = GenericAreaManager.allTransitionItems.Count, k = 0; k < i; k++)
                        {
                            if (GenericAreaManager.allTransitionItems[k].ExistInArea(area) && GenericAreaManager.allTransitionItems[k].CanTransition(FloorManager.currentFloor))
                            {
                                // GetTransitionNode can return null for the hovered node; such
                                // items draw no line.
                                Nodes.PersonNode transNode = GenericAreaManager.allTransitionItems[k].GetTransitionNode(node);
                                if (transNode != null)
                                {
                                    Gizmos.DrawLine(node.worldPosition.SetZ(-1), transNode.worldPosition.SetZ(-1));
                                }
                            }
                        }
                    }

                    if (showNeighbourLines)
                    {
                        Gizmos.color = Color.black;
                        if (node != null && node.neighbours != null && node.NeighbourCount > 0)
                        {
                            for (int i = 0; i < node.neighbours.Length; i++)
                            {
                                if (node.neighbours[i] != null)
                                {
                                    Gizmos.DrawLine(node.worldPosition, node.neighbours[i].worldPosition);
                                }
                            }
                        }
                    }
                }
            }

            // The start and target markers come from the static GridManager positions. They are
            // drawn on every gizmo pass together with a line between them.
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(GridManager.startPosition, .5f);

            Gizmos.color = Color.red;
            Gizmos.DrawSphere(GridManager.targetPosition, .5f);

            Gizmos.color = Color.black;
            Gizmos.DrawLine(GridManager.startPosition, GridManager.targetPosition);

            Gizmos.color = Color.magenta;
            for (int i = 0; i < path.Length - 1; i++)
            {
                if (i > 0)
                {
                    Gizmos.DrawLine(path[i + 1].worldPosition, path[i].worldPosition);
                }
            }
        }
    }

    /// <summary>
    /// Inspector toggles for OnDrawGizmos; each one enables one block of the per-cell loop.
    /// </summary>
    public bool displayGenericAreas;
    public bool displayCustomAreas;
    public bool displayZoneAreas;
    public bool displayTerminalAreas;
    /// <summary>
    /// Per-terminal filter for displayTerminalAreas, indexed by terminal number minus one. It needs
    /// at least one entry while that layer is on, because the clamp to Length - 1 is -1 for an
    /// empty array.
    /// </summary>
    public bool[] terminalsToDisplay;

    [Space]
    public bool displayCreatedGrid;

    public bool displayPersonGridGizmos;
    public bool displayMainGridGizmos;
    public bool displayTransitionNodes;
    public bool displayTerminalNodes;
    public bool displayEdgeNodes;

    [Space]
    public bool enableNodeReader;

    /// <summary>
    /// The hover gizmo reader in OnDrawGizmos; separate from the coroutine readers.
    /// </summary>
    public bool enableVisualNodeReader;
    /// <summary>
    /// The grid reader in NodeReader; used only on passes where the node-reader branch did not
    /// yield.
    /// </summary>
    public bool enableGridReader;

    [Space]
    public bool displayCurrentPlacementArea;

    public bool displayNodePenalty;
    public bool displayMovementPenalty;
    public bool showNeighbours;
    public bool showAllNeighbourLines;
    public bool showNeighbourLines;

    [Space]
    public bool tileReader;

    [Space]
    public bool displayOccupied;

    public bool displayDirtyTiles;
    public bool displayTerminalOverhang;

    [Space]
    public bool displayTestData;

    /// <summary>
    /// Filled with 100 random opaque colours in Initialize and indexed by area, terminal and zone
    /// numbers in the gizmos.
    /// </summary>
    private readonly List<Color> randomColors = new();

    /// <summary>
    /// The path the gizmos draw. It starts empty, so the drawing loop, which is bounded by Length -
    /// 1, does not run until a path is assigned.
    /// </summary>
    [HideInInspector]
    public Nodes.PersonNode[] path = new Nodes.PersonNode[0];

    /// <summary>
    /// Scratch state of the breadth-first search in GetNearestNode: visited world positions and the
    /// frontier queue. Both are instance fields cleared at the start of each call, so their storage
    /// is reused. A call must finish before another starts on the same instance.
    /// </summary>
    private readonly HashSet<Vector3> closedSet = new();
    private readonly Queue<Nodes.PersonNode> openSet = new();
    public static float nodeDiameter = 1;
    public const string untaggedString = "Untagged";
    const string unWalkableString = "UnWalkable";
    const string walkableString = "Walkable";
    /// <summary>
    /// Layer indices are resolved by name in Initialize. LayerMask.NameToLayer returns -1 when a
    /// layer name is not defined.
    /// </summary>
    [HideInInspector] public int unWalkableLayer;
    [HideInInspector] public int walkableLayer;

    //Connected
    private AirportData airportData;

    /// <summary>
    /// Counts the base area plus each of the five unlockable corners, giving a value from 1 to 6.
    /// With only Left and Right unlocked it returns 3. It reads airportData, so it needs Initialize
    /// to have run.
    /// </summary>
    public int UnlockedAreas
    {
        get
        {
            int amount = 1;
            if (airportData.HasUnlock(Enums.CornerType.Left)) amount++;
            if (airportData.HasUnlock(Enums.CornerType.TopLeft)) amount++;
            if (airportData.HasUnlock(Enums.CornerType.Front)) amount++;
            if (airportData.HasUnlock(Enums.CornerType.TopRight)) amount++;
            if (airportData.HasUnlock(Enums.CornerType.Right)) amount++;
            return amount;
        }
    }

    /// <summary>
    /// Set once the grid, colours, coroutine and pool exist. OnDrawGizmos waits for it.
    /// </summary>
    private bool initialized = false;

    /// <summary>
    /// Builds everything the rest of the class depends on, so it must run before the getters, zone
    /// setters, gizmos or label toggles. It stores the data, sizes and creates the grid, resolves
    /// the layers, seeds the colours, starts the reader, creates the label pool, subscribes to
    /// FloorManager and finally creates the label displayers.
    /// </summary>
    public void Initialize(AirportData airportData)
    {
        this.airportData = airportData;
        // The casts truncate, so a world size of 40.7 by 30.2 gives a 40 by 30 grid.
        GridManager.worldSizeX = (int)airportData.worldSize.x;
        GridManager.worldSizeY = (int)airportData.worldSize.y;
        // Depth is fixed at 5 floors whatever AirportData holds. Both worldSizeZ and
        // currentWorldSize's z are set before CreateCustomSizeGrid builds from currentWorldSize.
        GridManager.worldSizeZ = 5;
        GridManager.currentWorldSize = airportData.worldSize.SetZ(5);
        GridManager.CreateCustomSizeGrid(GridManager.currentWorldSize);

        unWalkableLayer = LayerMask.NameToLayer(unWalkableString);
        walkableLayer = LayerMask.NameToLayer(walkableString);

        // Makes 100 colours, which matches the ClampMax bounds in the gizmos.
        for (int i = 0; i < 100; i++)
        {
            randomColors.Add(new Color(RandomRangeF(0, 1), RandomRangeF(0, 1), RandomRangeF(0, 1), 1));
        }

        // NodeReader never exits. While no reader is on it idles on one-second real-time waits,
        // for as long as this object runs coroutines.
        StartCoroutine(NodeReader());

        // One pool, created with the value 1 as its last argument, is shared by all three text
        // displayers below. Its pooled objects are parented under a new object below this
        // transform.
        zoneTextPool = new PoolHandler<ZoneText>(zoneTextPrefab, Instantiate(new GameObject("AllAreaPanels"), transform).transform, 1);

        initialized = true;

        // Subscribe returns the IndexWrapper kept in floorManagerIndex. SwapIndex later matches
        // its ArrayID.
        floorManagerIndex = FloorManager.Subscribe(this, true);

        // Each displayer reads its area list through a delegate at toggle time, so every toggle
        // sees the areas that exist then. These fields stay null until this point, so
        // ToggleAreaTexts and UpdateAreaText need Initialize to have run.
        textDisplayerZone = new TextDisplayer<ZoneArea>() { getAreas = AreaManager<ZoneArea>.GetAllAreas, pool = zoneTextPool };
        textDisplayerInternational = new TextDisplayer<InternationalArea>() { getAreas = AreaManager<InternationalArea>.GetAllAreas, pool = zoneTextPool };
        textDisplayerTerminal = new TextDisplayer<TerminalArea>() { getAreas = AreaManager<TerminalArea>.GetAllAreas, pool = zoneTextPool };
    }

    /// <summary>
    /// Dispatches on zone kind. A GenericZone resets both zone types on its cells, and a
    /// SpecificZone clears only its own specific type. Any other PlaceableZone changes nothing.
    /// </summary>
    public void ResetZones(Vector3[] array, PlaceableZone zone)
    {
        if (zone is GenericZone)
        {
            ResetZones(array);
        }
        else if (zone is SpecificZone sZone)
        {
            ResetZones(array, sZone);
        }
    }

    /// <summary>
    /// Clears the specific type only where it still equals this zone's type, so cells taken over by
    /// a different specific zone keep theirs. Cells holding a StandModel are left as they are.
    /// </summary>
    public void ResetZones(Vector3[] array, SpecificZone zone)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (ShouldReset(array[i], out GridReference reference))
            {
                if (zone.specificZoneType == reference.personNode.SpecificZoneType)
                {
                    reference.personNode.SpecificZoneType = Enums.SpecificZoneType.None;
                }
            }
        }
    }

    /// <summary>
    /// On each resettable cell, a secure cell first loses an international specific type, then
    /// every non-global cell becomes an open zone. For example, secure plus international becomes
    /// open plus None, restricted becomes open with its specific type kept, and global stays
    /// unchanged.
    /// </summary>
    public void ResetZones(Vector3[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            if (ShouldReset(array[i], out GridReference reference))
            {
                if (reference.personNode.GenericZoneType == Enums.GenericZoneType.SecureZone)
                {
                    if (reference.personNode.SpecificZoneType == Enums.SpecificZoneType.InternationalZone)
                        reference.personNode.SpecificZoneType = Enums.SpecificZoneType.None;
                }

                if (reference.personNode.GenericZoneType != Enums.GenericZoneType.GlobalZone)
                    reference.personNode.GenericZoneType = Enums.GenericZoneType.OpenZone;
            }
        }
    }

    /// <summary>
    /// Returns false for positions off the grid or cells holding any StandModel, so those cells
    /// keep their zones. The out value is whatever the grid lookup produced, even when false is
    /// returned.
    /// </summary>
    bool ShouldReset(Vector3 pos, out GridReference gridReference)
    {
        if (!GridManager.TryGetGridReferenceFromPosition(pos, out gridReference)) return false;
        if (GetListOfAllObjectsFromGridReference<StandModel>(gridReference).Count > 0) return false;
        return true;
    }

    /// <summary>
    /// Removes the object's ID from the information of each border cell. Positions off the grid are
    /// ignored, so the borders may run past the grid edge.
    /// </summary>
    public void RemoveReferenceFromMainGrid(Vector3[] borders, byte[] objectReferenceID)
    {
        for (int i = 0; i < borders.Length; i++)
        {
            RemoveReferenceFromMainGrid(borders[i], objectReferenceID);
        }
    }

    void RemoveReferenceFromMainGrid(Vector3 position, byte[] objectReferenceID)
    {
        if (GridManager.TryGetGridReferenceFromPosition(position, out GridReference reference))
            reference.RemoveFromInformation(objectReferenceID);
    }

    public Nodes.PersonNode GetPersonNodeFromPosition(Vector3 worldPosition)
    {
        // Delegates to GridManager, which can return null for positions without a node, as
        // GetNearestNode's check shows.
        return GridManager.GetPersonNodeFromPosition(worldPosition);
    }

    public List<T> GetListOfAllObjectsFromVectors<T>(Vector3[] positions) where T : PlaceableObject
    {
        // Off-grid positions become null entries, which the list reader skips. An object spanning
        // several positions appears once per position.
        return GetListOfAllObjectsFromListGridReference<T>(GetGridReferencesArrayFromPositions(positions));
    }

    public List<T> GetListOfAllObjectsFromVector<T>(Vector3 position) where T : PlaceableObject
    {
        // Off-grid positions give a new empty list rather than null, so callers can loop without
        // checks.
        if (GridManager.TryGetGridReferenceFromPosition(position, out GridReference reference))
            return GetListOfAllObjectsFromGridReference<T>(reference);
        return new List<T>();
    }

    /// <summary>
    /// Returns a new list of the objects on one cell that are of type T, in the cell's stored
    /// order. A null cell gives an empty list. The cell's information list is created on first
    /// read, so reading a cell never meets null information. Entries whose CategoryObj is not a T,
    /// including null ones, are dropped.
    /// </summary>
    public List<T> GetListOfAllObjectsFromGridReference<T>(GridReference gridRef) where T : PlaceableObject
    {
        List<T> objects = new List<T>();
        if (gridRef != null)
        {
            if (gridRef.information == null)
            {
                gridRef.InstantiateList();
            }

            for (int j = 0; j < gridRef.information.Length; j++)
            {
                Information info = gridRef.information.array[j];

                if (info.CategoryObj is T obj)
                {
                    objects.Add(obj);
                }
            }
        }

        return objects;
    }

    /// <summary>
    /// Concatenates the per-cell results in input order without removing duplicates, so an object
    /// covering three of the cells appears three times. Null cells contribute nothing.
    /// </summary>
    public List<T> GetListOfAllObjectsFromListGridReference<T>(List<GridReference> gridRefs) where T : PlaceableObject
    {
        List<T> objects = new List<T>();

        for (int i = 0; i < gridRefs.Count; i++)
        {
            objects.AddRange(GetListOfAllObjectsFromGridReference<T>(gridRefs[i]));
        }

        return objects;
    }

    /// <summary>
    /// The array form of the overload above, with the same order and duplicate behaviour. It
    /// accepts the index-aligned arrays with null holes from GetGridReferencesArrayFromPositions.
    /// </summary>
    public List<T> GetListOfAllObjectsFromListGridReference<T>(GridReference[] gridRefs) where T : PlaceableObject
    {
        List<T> objects = new List<T>();

        for (int i = 0; i < gridRefs.Length; i++)
        {
            objects.AddRange(GetListOfAllObjectsFromGridReference<T>(gridRefs[i]));
        }

        return objects;
    }

    /// <summary>
    /// The result has the same length and order as positions. An entry stays null where its
    /// position is off the grid.
    /// </summary>
    public GridReference[] GetGridReferencesArrayFromPositions(Vector3[] positions)
    {
        GridReference[] gridReferences = new GridReference[positions.Length];
        for (int i = 0; i < positions.Length; i++)
        {
            if (GridManager.TryGetGridReferenceFromPosition(positions[i], out GridReference reference))
            {
                gridReferences[i] = reference;
            }
        }
        return gridReferences;
    }

    #region Getters

    //Generic-functions
    public T GetItemByTypeFromPosition<T>(Vector3 position, Enums.ItemType itemType) where T : PlaceableItem
    {
        // Returns the first T on the cell, in stored order, whose itemType matches. Returns null
        // when none matches or the position is off the grid.
        List<T> list = GetListOfAllObjectsFromVector<T>(position);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null) continue;

            if ((list[i]).itemType == itemType)
            {
                return list[i];
            }
        }

        return null;
    }

    public T GetItemByTypeFromPosition<T>(Vector3 position) where T : PlaceableItem
    {
        // Returns the first T on the cell regardless of item type, or null when the cell holds
        // none.
        List<T> list = GetListOfAllObjectsFromVector<T>(position);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] is not null)
                return list[i];
        }

        return null;
    }

    /// <summary>
    /// T is unconstrained, so this can search by interface or any base type: every PlaceableObject
    /// on the cell is tested with is T. On failure output is default, which is null for reference
    /// types.
    /// </summary>
    public bool TryGetItemFromPosition<T>(Vector3 position, out T output)
    {
        List<PlaceableObject> list = GetListOfAllObjectsFromVector<PlaceableObject>(position);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] is T t)
            {
                output = t;
                return true;
            }
        }

        output = default;
        return false;
    }

    public bool TryGetItemFromPosition<T>(Vector3 position, Enums.ItemType itemType, out T output) where T : PlaceableItem
    {
        // Same search as GetItemByTypeFromPosition with an item type, reported through a bool and
        // an out value instead of a null result.
        List<T> list = GetListOfAllObjectsFromVector<T>(position);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null) continue;

            if (list[i].itemType == itemType)
            {
                output = list[i];
                return true;
            }
        }

        output = default;
        return false;
    }

    public T GetStructureByTypeFromPosition<T>(Vector3 position, Enums.StructureType structureType) where T : PlaceableStructure
    {
        // Structure version of the item search: the first T whose structureType matches, else
        // null.
        List<T> list = GetListOfAllObjectsFromVector<T>(position);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null) continue;

            if (list[i].structureType == structureType)
            {
                return list[i];
            }
        }

        return null;
    }

    public bool TryGetStructureFromPosition<T>(Vector3 position, Enums.StructureType structureType, out T output) where T : PlaceableStructure
    {
        // Bool and out form of GetStructureByTypeFromPosition, with the same first-match order.
        List<T> list = GetListOfAllObjectsFromVector<T>(position);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null) continue;
            
            if (list[i].structureType == structureType)
            {
                output = list[i];
                return true;
            }
        }

        output = default;
        return false;
    }

    #endregion

    #region CategorySetters

    /// <summary>
    /// The single-position setters use the z of position as the floor. Unlike the plural versions
    /// below, they write to unwalkable and global-zone nodes too. They return false only when no
    /// node exists there.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool SetGenericZoneTypeAtPosition(Vector3 position, Enums.GenericZoneType genericZoneType)
    {
        if (GridManager.TryGetPersonNodeFromPosition(position, out Nodes.PersonNode personNode))
        {
            personNode.GenericZoneType = genericZoneType;
            return true;
        }
        return false;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool SetSpecificZoneTypeAtPosition(Vector3 position, Enums.SpecificZoneType specificZoneType)
    {
        if (GridManager.TryGetPersonNodeFromPosition(position, out Nodes.PersonNode personNode))
        {
            personNode.SpecificZoneType = specificZoneType;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Replaces each position's z with floor, then skips off-grid positions, unwalkable nodes and
    /// global-zone nodes without reporting them.
    /// </summary>
    public void SetGenericZoneTypeAtPositions(Enums.GenericZoneType genericZoneType, int floor, params Vector3[] positions)
    {
        for (int i = 0; i < positions.Length; i++)
        {
            if (GridManager.TryGetPersonNodeFromPosition(new Vector3(positions[i].x, positions[i].y, floor), out Nodes.PersonNode node))
            {
                if (node.isWalkable && node.GenericZoneType != Enums.GenericZoneType.GlobalZone)
                    node.GenericZoneType = genericZoneType;
            }
        }
    }

    /// <summary>
    /// Same as SetGenericZoneTypeAtPositions except that global-zone nodes are overwritten as well;
    /// unwalkable nodes are still skipped.
    /// </summary>
    public void ForceGenericZoneTypeAtPositions(Enums.GenericZoneType genericZoneType, int floor, params Vector3[] positions)
    {
        for (int i = 0; i < positions.Length; i++)
        {
            if (GridManager.TryGetPersonNodeFromPosition(new Vector3(positions[i].x, positions[i].y, floor), out Nodes.PersonNode node))
            {
                if (node.isWalkable)
                    node.GenericZoneType = genericZoneType;
            }
        }
    }

    /// <summary>
    /// Writes only the specific type, under the same skips as SetGenericZoneTypeAtPositions:
    /// off-grid, unwalkable and global-zone nodes.
    /// </summary>
    public void SetSpecificZoneTypeAtPositions(Enums.SpecificZoneType specificZoneType, int floor, params Vector3[] positions)
    {
        for (int i = 0; i < positions.Length; i++)
        {
            if (GridManager.TryGetPersonNodeFromPosition(new Vector3(positions[i].x, positions[i].y, floor), out Nodes.PersonNode node))
            {
                if (node.isWalkable && node.GenericZoneType != Enums.GenericZoneType.GlobalZone)
                    node.SpecificZoneType = specificZoneType;
            }
        }
    }

    #endregion

    /// <summary>
    /// Returns the node at startPosition when it qualifies. Otherwise it searches outward
    /// breadth-first and returns the first qualifying neighbour found, or null if there is none
    /// within the search budget or the start position has no node.
    /// </summary>
    public Nodes.PersonNode GetNearestNode(Vector3 startPosition, PersonPermissions permissions = null, bool checkPermissions = false)
    {
        // With checkPermissions set but no permissions given, a default that grants global and
        // terminal access is used. The replacement stays local to this call.
        if (checkPermissions && permissions == null)
        {
            permissions = new PersonPermissions() { globalAccess = true, terminalAccess = true };
        }

        Nodes.PersonNode personNode = GridManager.GetPersonNodeFromPosition(startPosition);

        if (personNode == null) return null;

        if (personNode.isWalkable)
        {
            // The start node qualifies when it is walkable and is either on floor 0 (the two
            // comparisons together mean Floor == 0) or outside the global zone. With permissions
            // on, the permissions must also grant access to its two zone types.
            if (personNode.Floor <= 0 && personNode.Floor >= 0 || personNode.GenericZoneType != Enums.GenericZoneType.GlobalZone)
            {
                if (!checkPermissions || checkPermissions && permissions.HasAccess(personNode.GenericZoneType, personNode.SpecificZoneType))
                {
                    return personNode;
                }
            }
        }

        closedSet.Clear();
        openSet.Clear();

        // The start node is queued even though it failed the checks. The loop only ever returns
        // nodes reached as neighbours, never the start node itself.
        openSet.Enqueue(personNode);

        int loop = 0;
        int breakValue = 5000;
        while (openSet.Count > 0)
        {
            Nodes.PersonNode node = openSet.Dequeue();

            if (node == null) continue;

            // Visited nodes are tracked by world position, so two node objects at the same
            // position count as one.
            closedSet.Add(node.worldPosition);

            int limitEscape = 0;
            // The scan starts at a random slot and wraps, so among equally near candidates the
            // result can differ between calls. For example, with a count of 4 and a random index
            // of 2, the index is incremented before use, so slots 3, 0, 1 and 2 are visited. Only
            // the first NeighbourCount slots are scanned.
            int count = node.NeighbourCount;
            int index = Utils.RandomIndexInCollection(node.neighbours);
            while (limitEscape < count)
            {
                limitEscape++;

                index++;
                if (index >= count) index = 0;

                Nodes.PersonNode neighbour = node.neighbours[index];
                // Null, visited or already queued neighbours are skipped. openSet.Contains scans
                // the whole queue.
                if (neighbour == null || closedSet.Contains(neighbour.worldPosition) || openSet.Contains(neighbour)) continue;

                // Every new neighbour is counted and queued before any test, including unwalkable
                // ones. The search can therefore pass through unwalkable cells to reach a
                // qualifying node behind them.
                loop++;

                openSet.Enqueue(neighbour);

                if (neighbour.isWalkable)
                {
                    if (neighbour.Floor <= 0 || neighbour.GenericZoneType != Enums.GenericZoneType.GlobalZone)
                    {
                        // With permissions on, a neighbour must share an area with the node it was
                        // reached from, as judged by CompareArea, and its zone types must be
                        // accessible. Without permissions, the first walkable neighbour that is on
                        // floor 0 or below, or outside the global zone, is returned.
                        if (!checkPermissions || (node.CompareArea(neighbour)))
                        {
                            if (checkPermissions && permissions.HasAccess(neighbour.GenericZoneType, neighbour.SpecificZoneType))
                            {
                                return neighbour;
                            }
                            else if (!checkPermissions)
                            {
                                return neighbour;
                            }
                        }
                    }
                }
            }

            // Gives up with null once more than 5000 nodes have been queued. The check runs after
            // each dequeued node is finished, so the count can pass 5000 by up to one node's
            // neighbours.
            if (loop > breakValue) return null;
        }

        return null;
    }

    public Vector3 GetNearestRandomWalkablePosition(Vector3 referencePosition, PersonPermissions permissions)
    {
        // Finds the nearest node the permissions allow, then tries up to NeighbourCount random
        // picks, which may repeat, to step onto one neighbour. The step is taken only when the
        // found node's penalty under permissions.nodeUsageModifier is zero and
        // AreNodePermissionsCompatible accepts the neighbour. If no pick passes, the found node's
        // position is returned, and if no node was found, the input is returned unchanged.
        // permissions must be non-null, because nodeUsageModifier is read from it.
        Nodes.PersonNode personNode = GetNearestNode(referencePosition, permissions, true);

        if (personNode != null)
        {
            int loop = 0;
            int count = personNode.NeighbourCount;
            while (loop < count)
            {
                Nodes.PersonNode neighbour = Utils.RandomItemInCollection(personNode.neighbours);
                loop++;
                if (neighbour != null && personNode.GetMovementPenalty(permissions.nodeUsageModifier) == 0 && AreNodePermissionsCompatible(personNode, neighbour))
                {
                    personNode = neighbour;
                    break;
                }
            }

            return personNode.worldPosition;
        }
        return referencePosition;
    }

    public Vector2 GetNearestNodePositionInDirection(Vector3 referencePosition, Vector3 rotationEuler, Enums.DirectionNonCompass direction, float amount, int floor)
    {
        // The z rotation is normalised and rounded to a quarter turn, then chooses the axis. At 0,
        // Front is +x; at 90, +y; at 180, -x; at 270, -y. Back is always the opposite step. For
        // example, at z 90 with amount 2 from (5,5), Front searches from (5,7,floor) and Back from
        // (5,3,floor).
        int angle = CorrectNegativeAngleValue((int)rotationEuler.z).RoundAngleToQuarterValue();
        if (angle == 0)
        {
            switch (direction)
            {
                case Enums.DirectionNonCompass.Front:
                    // GetNearestNode runs without permissions, so the result is the nearest
                    // acceptable node to the offset point and not necessarily the offset cell
                    // itself.
                    if (GetNearestNode(new Vector3(referencePosition.x + amount, referencePosition.y, floor)) is Nodes.PersonNode front) { return front.worldPosition; }
                    break;
                case Enums.DirectionNonCompass.Back:
                    if (GetNearestNode(new Vector3(referencePosition.x - amount, referencePosition.y, floor)) is Nodes.PersonNode back) { return back.worldPosition; }
                    break;
            }
        }
        else if (angle == 90)
        {
            switch (direction)
            {
                case Enums.DirectionNonCompass.Front:
                    if (GetNearestNode(new Vector3(referencePosition.x, referencePosition.y + amount, floor)) is Nodes.PersonNode front) { return front.worldPosition; }
                    break;
                case Enums.DirectionNonCompass.Back:
                    if (GetNearestNode(new Vector3(referencePosition.x, referencePosition.y - amount, floor)) is Nodes.PersonNode back) { return back.worldPosition; }
                    break;
            }
        }
        else if (angle == 180)
        {
            switch (direction)
            {
                case Enums.DirectionNonCompass.Front:
                    if (GetNearestNode(new Vector3(referencePosition.x - amount, referencePosition.y, floor)) is Nodes.PersonNode front) { return front.worldPosition; }
                    break;
                case Enums.DirectionNonCompass.Back:
                    if (GetNearestNode(new Vector3(referencePosition.x + amount, referencePosition.y, floor)) is Nodes.PersonNode back) { return back.worldPosition; }
                    break;
            }
        }
        else if (angle == 270)
        {
            switch (direction)
            {
                case Enums.DirectionNonCompass.Front:
                    if (GetNearestNode(new Vector3(referencePosition.x, referencePosition.y - amount, floor)) is Nodes.PersonNode front) { return front.worldPosition; }
                    break;
                case Enums.DirectionNonCompass.Back:
                    if (GetNearestNode(new Vector3(referencePosition.x, referencePosition.y + amount, floor)) is Nodes.PersonNode back) { return back.worldPosition; }
                    break;
            }
        }

        // Reached for any other angle or direction, or when no node was found. The Vector3 is
        // converted to Vector2 here, dropping z.
        return referencePosition;
    }

    public bool CheckIfItemTypeExistOnPos(Vector3 position, Enums.ItemType itemType)
    {
        // Unlike the getters above, this reads the cell through GridManager's own list lookup. It
        // returns true on the first item whose type matches.
        List<PlaceableItem> list = GridManager.GetListOfAllObjectsFromVector<PlaceableItem>(position);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null) continue;

            if (list[i].itemType == itemType)
                return true;
        }
        return false;
    }

    public bool CheckIfStructureTypeExistOnPos(Vector3 position, Enums.StructureType structureType)
    {
        // Structure counterpart of CheckIfItemTypeExistOnPos, also through GridManager's lookup.
        List<PlaceableStructure> list = GridManager.GetListOfAllObjectsFromVector<PlaceableStructure>(position);
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null) continue;

            if (list[i].structureType == structureType)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Runs two passes. First every position must pass the grid check (the alternative one when
    /// altGridCheck is set). Then the corner zone of every position must be unlocked. The first
    /// failure writes a localized message to helperText and returns false. helperText is left
    /// untouched on success, and an empty array returns true.
    /// </summary>
    public bool IsLegalWorldPosition(Vector3[] positionArray, ref string helperText, bool altGridCheck = false)
    {
        for (int i = 0; i < positionArray.Length; i++)
        {
            if (altGridCheck)
            {
                if (!GridManager.IsValidGridPositionAlt(positionArray[i]))
                {
                    helperText = LocalizationManager.GetLocalizedValue("GridController.cs.key.9");
                    return false;
                }
            }
            else
            {
                if (!GridManager.IsValidGridPosition(positionArray[i]))
                {
                    helperText = LocalizationManager.GetLocalizedValue("GridController.cs.key.9");
                    return false;
                }
            }
        }

        // Each position is mapped to the unlockable corner zone that contains it. The unlock state
        // is read from AirportController.Instance.AirportData.
        Enums.CornerType[] unlockables = new Enums.CornerType[positionArray.Length];
        for (int i = 0; i < positionArray.Length; i++)
        {
            unlockables[i] = GridManager.GetUnlockableZone(positionArray[i]);
        }

        for (int i = 0; i < unlockables.Length; i++)
        {
            if (!AirportController.Instance.AirportData.HasUnlock(unlockables[i]))
            {
                helperText = LocalizationManager.GetLocalizedValue("GridController.cs.key.10");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Only the comparer node's walkability is tested. Both nodes must have the same generic and
    /// specific zone types.
    /// </summary>
    bool AreNodePermissionsCompatible(Nodes.PersonNode currentNode, Nodes.PersonNode comparerNode)
    {
        return comparerNode.isWalkable && currentNode.GenericZoneType == comparerNode.GenericZoneType && currentNode.SpecificZoneType == comparerNode.SpecificZoneType;
    }

    #region UpdateRoomsZoneType

    public void UpdateItemZoneTypesBetweenPos(Vector3[] posArray)
    {
        // Only built items are refreshed. An item covering several of the positions is refreshed
        // once per covered cell.
        for (int i = 0; i < posArray.Length; i++)
        {
            if (GridManager.TryGetGridReferenceFromPosition(posArray[i], out GridReference referenceObj))
            {
                List<PlaceableItem> items = GetListOfAllObjectsFromGridReference<PlaceableItem>(referenceObj);
                for (int j = 0; j < items.Count; j++)
                {
                    if (items[j] == null) continue;

                    if (items[j].isBuilt)
                    {
                        items[j].UpdateItemZoneTypes();
                    }
                }
            }
        }
    }

    public void UpdateRoomsBetweenPos(Vector3[] posArray)
    {
        // Two passes per cell: UpdateChildRooms runs only after every built room on that cell has
        // refreshed its own zone types, so it sees the refreshed values.
        for (int i = 0; i < posArray.Length; i++)
        {
            if (GridManager.TryGetGridReferenceFromPosition(posArray[i], out GridReference referenceObj))
            {
                List<PlaceableRoom> list = GetListOfAllObjectsFromGridReference<PlaceableRoom>(referenceObj);
                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j] == null) continue;

                    if (list[j].isBuilt)
                    {
                        list[j].UpdateRoomZoneTypes();
                    }
                }

                for (int j = 0; j < list.Count; j++)
                {
                    if (list[j] == null) continue;

                    if (list[j].isBuilt)
                    {
                        list[j].UpdateChildRooms();
                    }
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Called when FloorManager moves this subscriber within one of its arrays. The stored index is
    /// updated only when the array ID matches the one this object was given at subscription.
    /// </summary>
    public void SwapIndex(Guid arrayHashCode, int newIndex)
    {
        if (floorManagerIndex.ArrayID == arrayHashCode)
        {
            floorManagerIndex.Index = newIndex;
        }
    }

    /// <summary>
    /// Polls forever. Each pass takes the first branch that applies: node reader or zone analysis,
    /// then grid reader, then tile reader, else an idle wait. Real-time waits keep polling while
    /// the game's time scale is zero.
    /// </summary>
    IEnumerator NodeReader()
    {
        while (true)
        {
            // Copied from the UI on every pass, so switching zone analysis on or off takes effect
            // on the next pass.
            exposeNodeReaderValues = UIController.Instance.zoneAnalysActive;
            if (enableNodeReader || exposeNodeReaderValues)
            {
                if (GridManager.GridIsCreated)
                {
                    // GetMouseButton is true for as long as a button is held, so holding either
                    // button, or pressing Escape, closes zone analysis. This loop notices the
                    // change on its next pass.
                    if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButton((int)ButtonType.LeftClick) || Input.GetMouseButton((int)ButtonType.RightClick))
                    {
                        UIController.Instance.EnableDisableZoneAnalysis(false);
                    }
                    Vector3 mousePos = CameraController.Instance.GetMousePostionSnapped(1, new Vector2(0, 0)).SetZ(FloorManager.currentFloor);
                    Nodes.PersonNode node = GridManager.GetPersonNodeFromPosition(mousePos);

                    // The panel or log is rebuilt only when the snapped cell changes. While the
                    // mouse stays on one cell, each frame costs only the lookups above.
                    if (mousePos != currentPosition)
                    {
                        currentPosition = mousePos;

                        // currentPosition is already updated, so a missing node is reported once
                        // until the mouse moves. The highlighter is not moved for this cell, and
                        // the loop waits 0.1 real seconds.
                        if (node == null)
                        {
                            nodeAnalyzed = false;
                            if (exposeNodeReaderValues)
                            {
                                HoverPanel.Instance.DisplayPanelInWorld(LocalizationManager.GetLocalizedValue("GridController.cs.key.0"), LocalizationManager.GetLocalizedValue("GridController.cs.key.1"), Color.white, DataPlaceholderColors.Instance.lightRed);
                            }
                            else
                            {
                                print("Node is null at: " + mousePos);
                            }
                            yield return new WaitForSecondsRealtime(0.1f);
                            continue;
                        }

                        // Builds the occupant list with a leading separator: IDs 4 and 9 give ",
                        // 4, 9". It stays empty when the node has no occupants.
                        string occupants = "";
                        for (int i = 0; i < node.GetOccupantReferenceIDs().Length; i++)
                        {
                            occupants += ", " + node.GetOccupantReferenceIDs()[i].ToString();
                        }

                        // Details are shown only when the node's area number resolves to a
                        // GenericArea. Otherwise the red failure panel or log is used.
                        if (AreaManager<GenericArea>.GetArea(node.areaNbr) != null)
                        {
                            if (exposeNodeReaderValues)
                            {
                                nodeAnalyzed = true;
                                analysisResult.Clear();
                                analysisResult.AppendLine($"<b>{LocalizationManager.GetLocalizedValue("generic.key.position")}:</b> {(node != null ? ((Vector2)node.worldPosition).ToString() : "N/A")}");
                                analysisResult.AppendLine($"<b>{LocalizationManager.GetLocalizedValue("generic.key.zone")}:</b> {(node != null ? LocalizationManager.GetLocalizedValue(LocalizationManager.GetGenericKeyFromEnum(node.GenericZoneType)) + (node.SpecificZoneType != Enums.SpecificZoneType.None ? $" ({LocalizationManager.GetLocalizedValue(LocalizationManager.GetGenericKeyFromEnum(node.SpecificZoneType))})" : "") : "N/A")}");
                                analysisResult.AppendLine($"<b>{LocalizationManager.GetLocalizedValue("object-name.key.floor")}:</b> {(node != null ? node.Floor.ToString() : "N/A")}");
                                analysisResult.AppendLine();
                                // Area numbers of 0 or less print N/A, which treats 0 as no area.
                                analysisResult.AppendLine($"<b>{LocalizationManager.GetLocalizedValue("generic.key.secure-area")} (#):</b> {(node != null ? (node.zoneAreaNbr > 0 ? node.zoneAreaNbr.ToString() : "N/A") : "N/A")}");
                                analysisResult.AppendLine($"<b>{LocalizationManager.GetLocalizedValue("generic.key.international-area")} (#):</b> {(node != null ? (node.internationalZoneAreaNbr > 0 ? node.internationalZoneAreaNbr.ToString() : "N/A") : "N/A")}");
                                analysisResult.AppendLine($"<b>{LocalizationManager.GetLocalizedValue("buildbuttons-panel.key.terminal-header")} (#):</b> {(node != null ? (node.TerminalNbr > 0 ? node.TerminalNbr.ToString() : "N/A") : "N/A")}");
                                HoverPanel.Instance.DisplayPanelInWorld(LocalizationManager.GetLocalizedValue("GridController.cs.key.2"), analysisResult.ToString(), Color.white, DataPlaceholderColors.Instance.lightGreen);
                            }
                            else
                            {
                                int amount = 0;
                                // Counts transition items that exist in the node's generic area
                                // for the debug log. Any exception while counting turns the count
                                // into -1 instead of stopping the coroutine.
                                try
                                {
                                    for (int i = 0; i < GenericAreaManager.allTransitionItems.Count; i++)
                                    {
                                        if (GenericAreaManager.allTransitionItems[i].ExistInArea(AreaManager<GenericArea>.GetArea(node.areaNbr)))
                                        {
                                            amount++;
                                        }
                                    }
                                }
                                catch { amount = -1; }

                                print($"Position: {node.worldPosition} | Walkable: {node.isWalkable} | Penalty: {node.MovementPenalty} | Generic: {node.GenericZoneType} | Specific: {node.SpecificZoneType} | Occupied: {node.IsOccupied()} by {occupants} | Node #: {node.TerminalNbr} {node.zoneAreaNbr} {node.Floor} {node.areaNbr} | International zone number: {node.internationalZoneAreaNbr} | Transition items: {amount} | Security exits: {ZoneAreaManager.GetItemsInSameArea<SecurityAreaExitController>(Enums.ItemType.SecureAreaExit, node.worldPosition).Count} | Security checkpoints: {ZoneAreaManager.GetItemsInSameArea<SecurityStationController>(Enums.ItemType.SecurityCheckpoint, node.worldPosition).Count}");
                            }
                        }
                        else
                        {
                            nodeAnalyzed = false;
                            if (exposeNodeReaderValues)
                            {
                                HoverPanel.Instance.DisplayPanelInWorld(LocalizationManager.GetLocalizedValue("GridController.cs.key.0"), LocalizationManager.GetLocalizedValue("GridController.cs.key.3"), Color.white, DataPlaceholderColors.Instance.lightRed);
                            }
                            else
                            {
                                print($"Area is null at: {node.worldPosition} area: {node.areaNbr}");
                            }
                        }


                        // The highlight is green after a successful analysis and red when the area
                        // was missing.
                        SelectionHighlightController.Instance.SetSelectionHighlighter(mousePos, Vector2.one, Vector2.zero, "Weather", 0, nodeAnalyzed ? Color.green : Color.red, Enums.SelectionImage.Square, 0);

                    }
                    // A node-reader pass yields a single frame and skips the grid and tile
                    // readers. When the grid is not created yet, the pass falls through to them
                    // instead.
                    yield return null;
                    continue;
                }
            }

            if (enableGridReader && GridManager.GridIsCreated)
            {
                Vector2 mousePos = CameraController.Instance.GetMousePostionSnapped(1, new Vector2(0, 0));
                // Logs once per 0.1 real seconds while the cell under the mouse has a person node
                // and an information list.
                if (GridManager.TryGetGridReferenceFromPosition(new Vector3(mousePos.x, mousePos.y, FloorManager.currentFloor), out GridReference reference))
                {
                    if (reference != null && reference.personNode != null && reference.information != null)
                    {
                        print($"POSITION: {reference.personNode.worldPosition} | Information Count: {reference.information.Length} | Neigbours: {reference.personNode.NeighbourCount} | Penalty: {reference.personNode.MovementPenalty} | Generic: {reference.personNode.GenericZoneType} | Specific: {reference.personNode.SpecificZoneType}");
                    }
                }

                yield return new WaitForSecondsRealtime(0.1f);
            }
            else if (tileReader && GridManager.GridIsCreated)
            {
                Vector2 mousePos = CameraController.Instance.GetMousePostionSnapped(1, new Vector2(0, 0));
                if (TiledObjectsManager.Instance.TryGetTileable(new Vector4(mousePos.x, mousePos.y, FloorManager.currentFloor), out ITileable tileable))
                {
                    print($"Position: {tileable.Position} Has parent: {tileable.HasTileParent()} Type: {tileable.TileType}");
                }

                yield return new WaitForSecondsRealtime(0.1f);
            }
            else
            {
                // Idle polling once per real second, so turning a reader on can take up to a
                // second to show any effect.
                yield return new WaitForSecondsRealtime(1);
            }
        }
    }

    #region Texts

    public GameObject zoneTextPrefab;
    private PoolHandler<ZoneText> zoneTextPool;

    private TextDisplayer<ZoneArea> textDisplayerZone;
    private TextDisplayer<InternationalArea> textDisplayerInternational;
    private TextDisplayer<TerminalArea> textDisplayerTerminal;

    /// <summary>
    /// Shows one pooled ZoneText per area of type T. getAreas supplies the current areas, and pool
    /// is the pool shared by all displayers.
    /// </summary>
    internal class TextDisplayer<T> where T : Area
    {
        public Func<List<T>> getAreas;
        public PoolHandler<ZoneText> pool;

        private readonly List<ZoneText> displayedTexts = new List<ZoneText>();

        /// <summary>
        /// Always returns the current labels to the pool first, so true rebuilds the labels from
        /// the present area list and false leaves none shown. An area gets no label when the pool
        /// yields no object for it.
        /// </summary>
        public void ToggleAreaTexts(bool value)
        {
            for (int i = 0; i < displayedTexts.Count; i++)
            {
                pool.ReturnPoolObject(displayedTexts[i]);
            }

            // When hiding, raycasting is also switched off on each label just returned. When
            // showing, the fresh labels below switch it back on.
            if (!value)
            {
                for (int i = 0; i < displayedTexts.Count; i++)
                {
                    displayedTexts[i].EnableDisableRaycasting(false);
                }
            }

            displayedTexts.Clear();

            if (value)
            {
                List<T> areas = getAreas();
                for (int i = 0; i < areas.Count; i++)
                {
                    if (pool.TryGetPoolObject(true, out ZoneText text))
                    {
                        text.SetArea(areas[i]);
                        text.EnableDisableRaycasting(true);
                        displayedTexts.Add(text);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the text of the labels already shown without changing which areas have labels.
        /// Areas added since the last toggle get no label until the next toggle.
        /// </summary>
        public void UpdateAreaText()
        {
            for (int i = 0; i < displayedTexts.Count; i++)
            {
                displayedTexts[i].UpdateArea();
            }
        }
    }

    /// <summary>
    /// Zone toggles the zone and international labels together. Any other area type goes to the
    /// terminal labels.
    /// </summary>
    public void ToggleAreaTexts(bool value, Area.AreaType areaType)
    {
        if (areaType is Area.AreaType.Zone)
        {
            textDisplayerZone.ToggleAreaTexts(value);
            textDisplayerInternational.ToggleAreaTexts(value);
        }
        else
        {
            textDisplayerTerminal.ToggleAreaTexts(value);
        }
    }

    public void UpdateAreaText(Area.AreaType areaType)
    {
        if (areaType is Area.AreaType.Zone)
        {
            textDisplayerZone.UpdateAreaText();
            textDisplayerInternational.UpdateAreaText();
        }
        else
        {
            textDisplayerTerminal.UpdateAreaText();
        }
    }

    #endregion

    /// <summary>
    /// Set from FloorManager.Subscribe in Initialize and compared in SwapIndex.
    /// </summary>
    public IndexWrapper floorManagerIndex;

    #region Node-Reader

    /// <summary>
    /// Node-reader state: a mirror of the UI zone-analysis flag, the last snapped cell handled,
    /// whether that cell produced an analysis (green highlight) and a reused text builder.
    /// </summary>
    private bool exposeNodeReaderValues = false;
    private Vector3 currentPosition;
    private bool nodeAnalyzed = false;
    private StringBuilder analysisResult = new StringBuilder();

    #endregion

    /// <summary>
    /// The floor argument is not used. The current UIController.toggledZones state is re-applied to
    /// the zone and international labels, rebuilding them from the current area lists each time
    /// this is called.
    /// </summary>
    public void ShowHide(int floor)
    {
        ToggleAreaTexts(UIController.Instance.toggledZones, Area.AreaType.Zone);
    }

    /// <summary>
    /// Serializable so Unity can store and show its three integers as part of a serialized field.
    /// </summary>
    [Serializable]
    public struct AreaToDisplay
    {
        public int size;
        public int sizeSet;
        public int nbr;
    }
}
