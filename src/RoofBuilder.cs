/*
 * Manages one roof tile on a multi-floor grid. It chooses the tile's material and rotation from
 * which of its eight same-floor neighbours also hold a roof, and shows or hides the tile as the
 * viewed floor changes. Initialize must run first: it sets floor and position, marks ground person
 * nodes under raised tiles, and may add a random detail variant. It also subscribes to
 * FloorManager and computes the neighbour positions that GetConnectors and UpdatePiece index into.
 * ShowHide chooses between the roof mesh for views from above and a sprite for underground views;
 * Remove ends the FloorManager subscription.
 */
using System;
using UnityEngine;

public class RoofBuilder : MonoBehaviour, IMultipleFloorObject, IFloor, IMultipleFloorToggler, IIndexable, IShowOnFloor, IPosition
{
    /// <summary>
    /// Filled by GetConnectors in the order of vectorArray, so index i is the i-th neighbour
    /// position from SetConnectorPosition.
    /// </summary>
    readonly bool[] connectors = new bool[8];
    public MeshRenderer roofTile;
    public SpriteRenderer roofTileBelow;
    public Enums.TaxiwayBuilderType builderType;
    /// <summary>
    /// Handle returned by FloorManager.Subscribe. SwapIndex keeps its Index current, and Remove
    /// passes it back to unsubscribe.
    /// </summary>
    public IndexWrapper floorManagerIndex;
    private Vector2[] vectorArray;
    private bool renderRoofDetail;
    public int Floor { get; set; }

    public Vector3 Position
    {
        get
        {
            return transform.position;
        }
        set
        {
            transform.position = value;
        }
    }

    public void Initialize(Vector3 position, int floor)
    {
        roofTileBelow.enabled = false;
        roofTile.enabled = false;
        Floor = floor;
        Position = position;
        // Only tiles above floor 0 do this. The grid positions around the tile, with Z forced to 0
        // and snap size 4, get person nodes (created if absent) flagged as having a terminal
        // above.
        if (Floor > 0)
        {
            var positions = TiledObjectsManager.GetFullGridPositions(centerPos: Utils.SetZ(v: Position, z: 0f), snapSize: 4);
            foreach (Vector3 position2 in positions)
            {
                if (GridManager.TryGetPersonNodeFromPosition(position: position2, node: out Nodes.PersonNode node, createIfNull: true))
                {
                    node.hasTerminalAbove = true;
                }
            }
        }
        // ChanceOccured with 0.05f decides whether this tile gets a random roof detail and a
        // random quarter-turn rotation of its mesh.
        renderRoofDetail = Utils.ChanceOccured(chancePercentage: 0.05f);
        if (renderRoofDetail)
        {
            SetMaterialProperties(mpb: TileBuilderManager.roofPropertyBlock);
            roofTile.transform.rotation = Quaternion.Euler(euler: Utils.SetZ(v: Vector3.zero, z: Utils.GetRandomQuarterAngleValue()));
        }
        floorManagerIndex = FloorManager.Subscribe(this, true);
        // Neighbour positions are computed last, and GetConnectors indexes into this array, so
        // UpdatePiece can run only after Initialize.
        vectorArray = SetConnectorPosition(rootPosition: Position, offset: TrafficController.GlobalRoadNodeOffset);
    }

    public void SetMaterialProperties(MaterialPropertyBlock mpb)
    {
        // Each case turns on exactly one of eight detail slots, four in _DetailAD and four in
        // _DetailEH, by setting that component to 1 and all others to 0.
        int randomValue = Utils.RandomRangeI(min: 0, max: 7);
        switch (randomValue)
        {
            case 0:
                mpb.SetVector(name: "_DetailAD", value: new Vector4(x: 1, y: 0, z: 0, w: 0));
                mpb.SetVector(name: "_DetailEH", value: Vector4.zero);
                break;
            case 1:
                mpb.SetVector(name: "_DetailAD", value: new Vector4(x: 0, y: 1, z: 0, w: 0));
                mpb.SetVector(name: "_DetailEH", value: Vector4.zero);
                break;
            case 2:
                mpb.SetVector(name: "_DetailAD", value: new Vector4(x: 0, y: 0, z: 1, w: 0));
                mpb.SetVector(name: "_DetailEH", value: Vector4.zero);
                break;
            case 3:
                mpb.SetVector(name: "_DetailAD", value: new Vector4(x: 0, y: 0, z: 0, w: 1));
                mpb.SetVector(name: "_DetailEH", value: Vector4.zero);
                break;
            case 4:
                mpb.SetVector(name: "_DetailAD", value: Vector4.zero);
                mpb.SetVector(name: "_DetailEH", value: new Vector4(x: 1, y: 0, z: 0, w: 0));
                break;
            case 5:
                mpb.SetVector(name: "_DetailAD", value: Vector4.zero);
                mpb.SetVector(name: "_DetailEH", value: new Vector4(x: 0, y: 1, z: 0, w: 0));
                break;
            case 6:
                mpb.SetVector(name: "_DetailAD", value: Vector4.zero);
                mpb.SetVector(name: "_DetailEH", value: new Vector4(x: 0, y: 0, z: 1, w: 0));
                break;
            case 7:
                mpb.SetVector(name: "_DetailAD", value: Vector4.zero);
                mpb.SetVector(name: "_DetailEH", value: new Vector4(x: 0, y: 0, z: 0, w: 1));
                break;
        }
        // In Initialize the block passed in is the shared TileBuilderManager.roofPropertyBlock. It
        // is overwritten on each call and then applied to this tile's renderer.
        roofTile.SetPropertyBlock(properties: mpb);
    }

    public void UpdatePiece()
    {
        // The tile is reset to Plain first, so any pattern not matched below stays plain. Examples
        // are all eight neighbours present, two diagonals missing, or fewer than two sides
        // present.
        GetConnectors();
        SetBuilderPiece(builderPieceType: Enums.TaxiwayBuilderType.Plain, rotation: 0);
        // Index mapping from SetConnectorPosition, in units of the offset: 0 (-1,-1), 1 (-1,0), 2
        // (-1,+1), 3 (0,-1), 4 (0,+1), 5 (+1,-1), 6 (+1,0), 7 (+1,+1). So 1, 3, 4 and 6 are the
        // side neighbours and 0, 2, 5 and 7 the diagonals.
        bool connector0 = connectors[0];
        bool connector1 = connectors[1];
        bool connector2 = connectors[2];
        bool connector3 = connectors[3];
        bool connector4 = connectors[4];
        bool connector5 = connectors[5];
        bool connector6 = connectors[6];
        bool connector7 = connectors[7];
        // One missing side neighbour gives a StraightEdge; here the +X neighbour (6) is missing,
        // which gives rotation 90. Two adjacent missing sides give a CornerEdge further down.
        if (connector4 && !connector6 && connector3 && connector1)
        {
            //SINGLES
            SetBuilderPiece(builderPieceType: Enums.TaxiwayBuilderType.StraightEdge, rotation: 90);
        }
        else if (connector4 && connector6 && connector3 && !connector1)
        {
            //SINGLES
            SetBuilderPiece(builderPieceType: Enums.TaxiwayBuilderType.StraightEdge, rotation: 270);
        }
        else if (!connector4 && connector6 && connector3 && connector1)
        {
            //SINGLES
            SetBuilderPiece(builderPieceType: Enums.TaxiwayBuilderType.StraightEdge, rotation: 180);
        }
        else if (connector4 && connector6 && !connector3 && connector1)
        {
            //SINGLES
            SetBuilderPiece(builderPieceType: Enums.TaxiwayBuilderType.StraightEdge, rotation: 0);
        }
        else if (connector4 && connector6 && connector3 && connector1)
        {
            // All four sides are present, and a single missing diagonal gives a TurnEdge. For
            // example, only index 7 (+X,+Y) missing gives rotation 90.
            if (!connector7 && connector5 && connector0 && connector2)
            {
                //TURNS
                SetBuilderPiece(builderPieceType: Enums.TaxiwayBuilderType.TurnEdge, rotation: 90);
            }
            else if (connector7 && !connector5 && connector0 && connector2)
            {
                //TURNS
                SetBuilderPiece(builderPieceType: Enums.TaxiwayBuilderType.TurnEdge, rotation: 0);
            }
            else if (connector7 && connector5 && !connector0 && connector2)
            {
                //TURNS
                SetBuilderPiece(builderPieceType: Enums.TaxiwayBuilderType.TurnEdge, rotation: 270);
            }
            else if (connector7 && connector5 && connector0 && !connector2)
            {
                //TURNS
                SetBuilderPiece(builderPieceType: Enums.TaxiwayBuilderType.TurnEdge, rotation: 180);
            }
        }
        else if (!connector4 && !connector6 && connector3 && connector1)
        {
            //CORNERS
            SetBuilderPiece(builderPieceType: Enums.TaxiwayBuilderType.CornerEdge, rotation: 180);
        }
        else if (!connector4 && connector6 && connector3 && !connector1)
        {
            //CORNERS
            SetBuilderPiece(builderPieceType: Enums.TaxiwayBuilderType.CornerEdge, rotation: 270);
        }
        else if (connector4 && connector6 && !connector3 && !connector1)
        {
            //CORNERS
            SetBuilderPiece(builderPieceType: Enums.TaxiwayBuilderType.CornerEdge, rotation: 0);
        }
        else if (connector4 && !connector6 && !connector3 && connector1)
        {
            //CORNERS
            SetBuilderPiece(builderPieceType: Enums.TaxiwayBuilderType.CornerEdge, rotation: 90);
        }
    }

    /// <summary>
    /// Builds the eight neighbour positions around rootPosition, with x outer and y inner from -1
    /// to 1, skipping the centre. Each is offset by the given distance and rounded by
    /// RoundVectorByValue with 0.5. Before rounding, offset 4 at (10,10) gives (6,6) first and
    /// (10,6) fourth.
    /// </summary>
    public static Vector2[] SetConnectorPosition(Vector2 rootPosition, int offset)
    {
        int count = 0;
        Vector2[] vectorArray = new Vector2[8];
        for (int x = -1; x <= 1; x++)
        {
            for (int y = -1; y <= 1; y++)
            {
                if (x == 0 && y == 0)
                {
                    continue;
                }
                vectorArray[count] = Utils.RoundVectorByValue(v: new Vector2(x: rootPosition.x + (offset * x), y: rootPosition.y + (offset * y)), roundValue: 0.5f);
                count++;
            }
        }
        return vectorArray;
    }

    /// <summary>
    /// Plain tiles turn shadows off and keep their current rotation; edge pieces get the Z rotation
    /// and cast shadows.
    /// </summary>
    public void SetBuilderPiece(Enums.TaxiwayBuilderType builderPieceType, int rotation)
    {
        builderType = builderPieceType;
        roofTile.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetRoofMaterial(pieceType: builderPieceType);
        if (builderPieceType == Enums.TaxiwayBuilderType.Plain)
        {
            roofTile.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }
        else
        {
            roofTile.transform.eulerAngles = Utils.SetZ(v: Vector3.zero, z: rotation);
            roofTile.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        }
    }

    public void GetConnectors()
    {
        for (int i = 0; i < vectorArray.Length; i++)
        {
            // The lookup uses this tile's Floor as Z, so only roofs on the same floor count as
            // neighbours.
            connectors[i] = Singleton<TileBuilderManager>.Instance.ContainsRoof(position: Utils.SetZ(v: vectorArray[i], z: Floor));
        }
    }

    public void ShowHide(int floor)
    {
        bool roofTileValue = false;
        bool roofTileBelowValue = false;
        // The floor directly above this tile, where a terminal tile would cover this roof.
        int terminalAboveFloor = Floor + 1;
        // Shows the roof mesh when the viewed floor is above a non-negative tile floor. For
        // example, Floor 0 viewed from floor 1 shows it unless a tileable sits at the rounded
        // position on floor 1.
        if (Floor >= 0 && Floor <= floor - 1 && floor > 0)
        {
            if (!Singleton<TiledObjectsManager>.Instance.ContainsTileable(pos: Utils.SetZ(v: Utils.RoundVectorToInt(v: Position), z: terminalAboveFloor)))
            {
                roofTileValue = true;
                // On the top floor, while it is the highest viewable floor, the shift is reduced
                // by 0.01.
                float zShift = FloorManager.IsMaxViewableFloor && Floor == FloorManager.MAX_FLOOR ? FloorManager.TERMINAL_FLOOR_SHIFT - 0.01f : FloorManager.TERMINAL_FLOOR_SHIFT;
                roofTile.transform.localPosition = Utils.SetZ(v: Vector3.zero, z: zShift);
            }
        }
        else if (Floor == floor + 1 && floor < 0 && !Singleton<TiledObjectsManager>.Instance.ContainsTileable(pos: Utils.SetZ(v: Utils.RoundVectorToInt(v: Position), z: Floor - 1)))
        {
            // Underground case: when the viewed floor is one below this tile's floor (for example
            // Floor -1 viewed from -2) and nothing tileable occupies that lower floor here, the
            // below sprite is enabled instead.
            roofTileBelowValue = true;
        }
        // Both renderers are written on every call, so switching floors leaves no earlier
        // visibility behind.
        roofTile.enabled = roofTileValue;
        roofTileBelow.enabled = roofTileBelowValue;
    }

    public void SwapIndex(Guid arrayHashCode, int newIndex)
    {
        // Only an update for the array this tile was subscribed into changes the stored index.
        if (floorManagerIndex.ArrayID == arrayHashCode)
        {
            floorManagerIndex.Index = newIndex;
        }
    }

    public bool ShouldShowOnFloor(int floor)
    {
        // True on the tile's own floor, or whenever both floors are at or above 0. For example,
        // Floor 2 on floor 0 gives true and Floor -1 on floor 0 gives false.
        return Floor == floor || (Floor >= 0 && floor >= 0);
    }

    public void Remove()
    {
        FloorManager.UnSubscribe(indexWrapper: floorManagerIndex);
    }
}
