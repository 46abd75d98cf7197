/*
 * Defines the placeable taxiway structure. IsLegalPosition decides where a taxiway may go.
 * GetVariations offers grass and asphalt, plus concrete once unlocked. The chosen quality is
 * stored in objectQuality; Foundation is derived from it, and Foundation picks the preview sprite.
 * Placed positions become TaxiwayTile entries in the tiled-objects manager. After a change,
 * UpdateBuilders refreshes the taxiway builders and nodes, then the center builders of
 * taxiway-node structures.
 */
using System.Collections.Generic;
using UnityEngine;
using static Enums;

public class TaxiwayModel : PlaceableStructure, IPlaceableObjectBuilderUpdate, ITileSource
{
    public TileType TileType => TileType.Taxiway;

    public FoundationType Foundation => Utils.GetFoundationByQuality(objectQuality);

    /// <summary>
    /// Foundation is computed from objectQuality, so this interface member has nothing to store.
    /// </summary>
    public void SetFoundationType(FoundationType foundationType) { }

    public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
    {
        bool isLegalPosition = true;
        // Each object under the footprint must be terrain, a service road or a taxiway node. The
        // first other object makes the position illegal and stops the scan; an empty list leaves
        // it legal.
        List<PlaceableObject> placeables = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(positionArray);
        for (int i = 0; i < placeables.Count; i++)
        {
            if (placeables[i] is EnvironmentTerrainObject || placeables[i] is PlaceableRoad road && road.roadType == RoadType.ServiceRoad || placeables[i] is TaxiwayNodeModel)
            {
                isLegalPosition = true;

                continue;
            }

            isLegalPosition = false;

            break;
        }

        if (isLegalPosition)
        {
             // The tile check runs only after the object check passes; its out value is discarded.
             isLegalPosition = IsLegalTiles(positionArray, out _, true);
        }

        if (isLegalPosition)
        {
            // The world-position check writes its own helper text.
            return IsLegalWorldPosition(positionArray, ref helperText);
        }

        // A failed object or tile check reports the localized message keyed under PlaceableRoad.
        helperText = LocalizationManager.GetLocalizedValue("PlaceableRoad.cs.key.1");

        return isLegalPosition;
    }

    public void UpdateBuilders(Vector2 startPos, Vector2 endPos)
    {
        TaxiwayController taxiwayController = Singleton<TaxiwayController>.Instance;

        // Builders are refreshed before nodes, then the center builders of taxiway-node structures
        // are rebuilt.
        taxiwayController.UpdateAllTaxiwayBuilders();
        taxiwayController.UpdateAllTaxiwayNodes();

        BuildingController buildingController = Singleton<BuildingController>.Instance;

        buildingController.UpdateBuilderByType<TaxiwayCenterBuilder, PlaceableStructure>(buildingController.GetDynamicArrayOfSpecificStructureType(StructureType.TaxiwayNode));
    }

    public override Variation[] GetVariations()
    {
        // Low quality maps to grass (index 0) and medium to asphalt (index 1); both are offered
        // unconditionally.
        List<Variation> variations = new List<Variation>
        {
            new Variation(ThreeStepScale.Small, QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.grassSprite, LocalizationManager.GetLocalizedValue("generic.key.grass")),
            new Variation(ThreeStepScale.Small, QualityType.Medium, 1, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.asphaltSprite, LocalizationManager.GetLocalizedValue("generic.key.asphalt"))
        };

        Variation concreteVariation = new Variation(ThreeStepScale.Small, QualityType.High, 2, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.concreteSprite,
           LocalizationManager.GetLocalizedValue("generic.key.concrete"));

        // Concrete is appended only when progression unlocks it, so the array has two or three
        // entries.
        if (Singleton<ProgressionManager>.Instance.IsStructureUnlocked(structureType, concreteVariation))
        {
            variations.Add(concreteVariation);
        }

        return variations.ToArray();
    }

    public override void SetVariation(ThreeStepScale sizeType, QualityType qualityType, int variationIndex, bool invokedAtPlacement)
    {
        objectQuality = qualityType;

        Sprite foundationTileSprite;

        // Grass uses the grass sprite directly; any other foundation asks the materials store for
        // its tile sprite.
        if (Foundation == FoundationType.Grass)
        {
            foundationTileSprite = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.grassSprite;
        }
        else
        {
            foundationTileSprite = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetTileSprite(Foundation);
        }

        transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = foundationTileSprite;
    }

    public void AddTileToGrid(Vector4 position)
    {
        // The TaxiwayTile constructor spawns its own builder object and increments the shared
        // taxiway counter.
        Singleton<TiledObjectsManager>.Instance.AddTileable(new TaxiwayTile(position, IsPlanned, Quality));
    }

    public Vector3[] GetBorderPositions(Vector3 position)
    {
        // Border positions cover the full grid square for this structure's snap size.
        return TiledObjectsManager.GetFullGridPositions(position, (int)snapSize);
    }
}
