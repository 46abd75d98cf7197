/*
 * A terminal floor tile, planned or built. When created, it updates its person-grid node once
 * loading has finished, places a roof builder at the tile's centre and raises
 * `TiledObjectsManager.terminalCount`. `Remove` reverses these effects and clears the cell. It
 * refunds through the base class, fixes the flag on the ground node below, resets the node and
 * demolishes the objects standing on it. It also removes the wall on the same cell, resets the
 * zones so merges get rescheduled, and lowers the count.
 */
using UnityEngine;

public class TerminalFloor : Tile, ITileable, ISnapable, IFloor, IShowOnFloor, ITileType, IPlanable, IWLayer, ICostable, IOperationCostable, IIndexable, IIndexWrapper
{
    public override Enums.TileType TileType => Enums.TileType.Floor;

    public override int Layer => LayerMask.NameToLayer(Utils.noLitLayer);

    public override bool AffectsArea => true;

    /// <summary>
    /// Upper floors are lifted by the shared `TERMINAL_FLOOR_SHIFT`. Ground and basement floors
    /// stay at 0.
    /// </summary>
    public override float ZPosition => Floor > 0 ? FloorManager.TERMINAL_FLOOR_SHIFT : 0;

    /// <summary>
    /// Ground and basement floors draw on the "default" sorting layer. Each upper floor gets its
    /// own foundation layer from `Utils`.
    /// </summary>
    public override int SortingLayerID => Floor <= 0 ? SortingLayer.NameToID("default") : SortingLayer.NameToID(Utils.GetFoundationLayer(Floor));

    public Sprite Sprite => SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(Quality);

    public Material Material => SingletonNonDestroy<DataPlaceholderMaterials>.Instance.wallTile;

    public TerminalFloor(Vector3 position, bool isPlanned, byte quality) : base(position, isPlanned)
    {
        Quality = quality;
        // While a save is loading, the person-grid update is skipped here. Tiles created after
        // loading completes apply it at once.
        if (SaveLoadGameDataController.loadComplete)
            UpdateTile();

        TileBuilderManager.Instance.CreateRoofBuilder(TiledObjectsManager.GetCenterPosition(position), ZPosition, Floor);
        TiledObjectsManager.terminalCount++;
    }

    public override bool ShouldShowOnFloor(int floor)
    {
        return Floor == floor;
    }

    public override void UpdateTile()
    {
        // Planned tiles leave the person node untouched. Only built tiles mark the cell as inside.
        if (!IsPlanned && GridManager.TryGetPersonNodeFromPosition(Position, out Nodes.PersonNode personNode))
        {
            // Only `GlobalZone` is turned into `OpenZone`. A cell that already has any other
            // generic zone keeps it.
            if(personNode.GenericZoneType == Enums.GenericZoneType.GlobalZone)
                personNode.GenericZoneType = Enums.GenericZoneType.OpenZone;
            personNode.isInside = true;
        }
    }

    public override void Remove()
    {
        base.Remove();

        if (Floor > 0)
        {
            // This picks the other upper level to check. A floor-1 tile looks at z=2, and any
            // other upper tile looks at z=1. If no terminal floor remains there, the ground node
            // at z=0 loses `hasTerminalAbove`.
            Vector3 floor1Pos = Floor == 1 ? Utils.SetZ(Position, 2) : Utils.SetZ(Position, 1);
            if (!Singleton<TiledObjectsManager>.Instance.ContainsTileable(floor1Pos, TileType) && GridManager.TryGetPersonNodeFromPosition(Utils.SetZ(Position, 0), out Nodes.PersonNode personNodeFloor0))
                personNodeFloor0.hasTerminalAbove = false;
        }

        if (GridManager.TryGetGridReferenceFromPosition(Position, out GridReference gridReference))
        {
            // Cleanliness is reset to 1 and the cell no longer counts as inside.
            gridReference.personNode.cleanliness = 1;
            gridReference.personNode.isInside = false;

            var objects = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromGridReference<PlaceableObject>(gridReference);
            for (int i = 0; i < objects.Count; i++)
            {
                // Queue points stay on the cell. Every other placeable object there is demolished.
                if (objects[i] is QueuePointModel)
                    continue;

                Singleton<DemolitionController>.Instance.DemolishObject(objects[i]);
            }
        }

        // The wall sharing this cell sits on W layer 1, so it is removed together with the floor.
        Singleton<TiledObjectsManager>.Instance.RemoveTileable(Utils.SetW(Position, 1), Enums.TileType.Wall);

        if (Singleton<ConstructionController>.Instance.simulateConstruction)
        {
            // In simulated construction, a pending non-physical order at the wall's position is
            // reported as complete.
            var cod = Singleton<ConstructionController>.Instance.constructionData.GetNonPhysicalOrderByObjectPosition(Utils.SetW(Position, 1));
            if (cod != null)
                Singleton<ConstructionController>.Instance.ReportOperationCompletion(cod);
        }

        TileBuilderManager.Instance.RemoveRoofBuilder(TiledObjectsManager.GetCenterPosition(Position));

        // Each setter returns a bool. Only when it is true are the merged zone tiles of the
        // matching kinds scheduled to merge again.
        bool securityZone = SingletonNonDestroy<GridController>.Instance.SetGenericZoneTypeAtPosition(Position, Enums.GenericZoneType.GlobalZone);
        bool specificZone = SingletonNonDestroy<GridController>.Instance.SetSpecificZoneTypeAtPosition(Position, Enums.SpecificZoneType.None);

        if (securityZone)
            TileMerger.SetSchedueledMergeStatus(Enums.TileType.SecureZone, true);
        if (specificZone)
        {
            TileMerger.SetSchedueledMergeStatus(Enums.TileType.InternationalZone, true);
            TileMerger.SetSchedueledMergeStatus(Enums.TileType.StaffZone, true);
        }

        TiledObjectsManager.terminalCount--.ClampMin(0);
    }

    public override bool CompareVariations(ITileable other)
    {
        // Floors merge only when, besides type and planned state, their quality and floor level
        // also match.
        return base.CompareVariations(other) && other.Quality == Quality && other.Floor == Floor;
    }
}
