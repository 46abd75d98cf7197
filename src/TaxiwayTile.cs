/*
 * Represents one placed taxiway grid tile and owns a TaxiwayBuilderTile object spawned under the
 * taxiway controller at the tile's position. Setting Quality keeps the builder's foundation type
 * in step, and Sprite maps medium quality to asphalt and high quality to concrete. Removal
 * demolishes taxiway nodes on the tile, removes the builder and flags the controller to merge
 * taxiway tiles. Construction and removal also adjust a shared taxiway counter.
 */
using System.Collections.Generic;
using UnityEngine;
using static Enums;

public class TaxiwayTile : Tile, ITileable, ISnapable, IFloor, IShowOnFloor, ITileType, IPlanable, IWLayer, ICostable, IOperationCostable, IIndexable, IIndexWrapper
{
    public override TileType TileType => TileType.Taxiway;
    private readonly TaxiwayBuilderTile taxiwayBuilderTile;

    private byte quality;

    public Sprite Sprite
    {
        get
        {
            switch (Quality)
            {
                // Grass not included
                case (byte)QualityType.Medium:
                    return SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSprite;
                case (byte)QualityType.High:
                    return SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSprite;
                default:
                    return null;
            }
        }
    }
    public Material Material => SingletonNonDestroy<DataPlaceholderMaterials>.Instance.allFloors;
    public override float SnapSize => 4;
    public override float ZPosition => 0.002f;
    public override byte Quality
    {
        get => quality;
        set
        {
            quality = value;
            // The setter writes to the builder, so the builder must exist before Quality is first
            // assigned.
            taxiwayBuilderTile.foundationType = Utils.GetFoundationByQuality((QualityType)quality);
        }
    }


    public TaxiwayTile(Vector3 position, bool isPlanned, byte quality) : base(position, isPlanned)
    {
        // The builder is created first because the Quality assignment below depends on it.
        taxiwayBuilderTile = Object.Instantiate(SingletonNonDestroy<DataPlaceholderStructures>.Instance.taxiwayBuilderPrefab, Singleton<TaxiwayController>.Instance.transform).GetComponent<TaxiwayBuilderTile>();
        taxiwayBuilderTile.transform.position = position;
        taxiwayBuilderTile.Initialize((Enums.QualityType)quality);
        Quality = quality;
        TiledObjectsManager.taxiwayCount++;
    }

    public override bool CompareVariations(ITileable other)
    {
        // Tiles of different quality never compare as equal variations.
        return base.CompareVariations(other) && other.Quality == Quality;
    }

    public override void Remove()
    {
        base.Remove();

        // Nodes standing on this tile are demolished, since a node is legal only on taxiway tiles.
        List<TaxiwayNodeModel> taxiwayNodes = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVector<TaxiwayNodeModel>(Position);

        for (int i = 0; i < taxiwayNodes.Count; i++)
        {
            Singleton<DemolitionController>.Instance.DemolishSinglePlaceableObject(taxiwayNodes[i]);
        }

        taxiwayBuilderTile.Remove();
        TaxiwayController.shouldMergeTaxiwayTiles = true;
        Utils.ClampMin(TiledObjectsManager.taxiwayCount--, 0);
    }

    public override void UpdateTile()
    {
        base.UpdateTile();

        // All runway nodes get reset upon save/load when building a taxiway
        if (SaveLoadGameDataController.loadComplete && Singleton<TaxiwayController>.Instance.TryGetNodeAtPosition(Position, out Nodes.TaxiwayNode node) && !Singleton<TiledObjectsManager>.Instance.ContainsBuildable(Position))
        {
            // The node is activated only once loading has finished, a node exists here and no
            // buildable occupies the position.
            node.activated = true;
        }
    }
}
