/*
 * Repaints existing floor tiles rather than creating them: a floor cannot be placed where no Floor
 * tile already exists, and placing it stores its variation index as the quality byte of the tile
 * underneath. GetVariations offers ten patterns each for hard, tiled, soft and wood floors,
 * covering indices 0 to 39, and SetVariation loads the sprite for the chosen index from the same
 * material table. Each repaint raises TiledObjectsManager.floorChanged so other code can see that
 * floor data changed.
 */
using UnityEngine;

public class PlaceableFloor : PlaceableStructure, ITileSource, ISnapable, ITileType, IPlanable, IWLayer, IQuality {

    /// <summary>
    /// Reports Floor as this structure's tile type.
    /// </summary>
    public Enums.TileType TileType { get { return Enums.TileType.Floor; } }

    /// <summary>
    /// Always false for floors, whatever the base class would return.
    /// </summary>
    public override bool ShouldBuild => false;

    /// <summary>
    /// Fixed cost of 2, the same for every variation.
    /// </summary>
    public override float ObjectCost => 2;

    /// <summary>
    /// The returned array depends only on structureType. Each entry passes the same number both as
    /// its third argument and to GetFloorSprite, so its icon is the sprite that SetVariation later
    /// loads for that index.
    /// </summary>
    public override Variation[] GetVariations()
    {
        if (structureType == Enums.StructureType.HardFloor)
        {
            // Hard floors use indices 0 to 9 in order. Several entries share a name key: 0 and 1
            // use key 0, 2 and 3 use key 8, and 5 to 9 use key 9.
            return new Variation[]{
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(0), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.0")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 1, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(1), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.0")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 2, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(2), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.8")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 3, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(3), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.8")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 4, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(4), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.10")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 5, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(5), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.9")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 6, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(6), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.9")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 7, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(7), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.9")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 8, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(8), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.9")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 9, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(9), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.9"))};
        }
        else if(structureType == Enums.StructureType.TiledFloor)
        {
            // Tiled floors cover 10 to 19, each once, in the order 10, 11, 12, 17, 14, 18, 19, 13,
            // 16, 15; the array keeps this order. Indices 18 and 19 use name key 7, and the rest
            // use key 11.
            return new Variation[]{
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 10, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(10), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.11")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 11, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(11), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.11")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 12, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(12), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.11")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 17, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(17), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.11")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 14, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(14), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.11")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 18, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(18), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.7")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 19, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(19), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.7")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 13, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(13), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.11")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 16, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(16), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.11")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 15, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(15), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.11"))};
        }
        else if(structureType == Enums.StructureType.SoftFloor)
        {
            // Soft floors cover 20 to 29, each once, in the order 20, 28, 23, 25, 24, 26, 27, 21,
            // 22, 29, all under name key 15.
            return new Variation[]{
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 20, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(20), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.15")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 28, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(28), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.15")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 23, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(23), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.15")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 25, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(25), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.15")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 24, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(24), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.15")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 26, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(26), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.15")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 27, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(27), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.15")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 21, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(21), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.15")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 22, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(22), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.15")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 29, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(29), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.15"))};
        }
        else if(structureType == Enums.StructureType.WoodFloor)
        {
            // Wood floors cover 30 to 39 in the order 30 to 34, then 37, 38, 35, 39, 36. Indices
            // 31 to 34 each have their own name key, and 30 and 35 to 39 all use key 1.
            return new Variation[]{
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 30, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(30), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.1")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 31, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(31), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.2")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 32, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(32), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.4")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 33, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(33), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.3")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 34, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(34), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.5")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 37, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(37), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.1")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 38, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(38), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.1")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 35, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(35), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.1")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 39, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(39), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.1")),
                new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 36, SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(36), LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.1"))};
        }
        // Any other structure type gets an empty array, so it offers no variations.
        return new Variation[] { };
    }

    /// <summary>
    /// Every position must already hold a Floor tileable. Example: four positions with three floor
    /// tiles counts 3 &lt; 4, so the placement is rejected with the floor helper text; an empty
    /// array counts 0 of 0 and stays legal.
    /// </summary>
    public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText) {
        bool legal = true;

        int legalTiles = 0;
        for (int i = 0; i < positionArray.Length; i++) {
            // Checks only that a tile is present; the tile's current quality plays no part, so
            // repainting a tile with its existing pattern is allowed.
            if (Singleton<TiledObjectsManager>.Instance.ContainsTileable(positionArray[i], Enums.TileType.Floor)) {
                legalTiles++;
            }
        }

        if (legalTiles < positionArray.Length) {
            legal = false;
            helperText = LocalizationManager.GetLocalizedValue("PlaceableFloor.cs.key.16");
        }

        return legal;
    }

    public override void SetVariation(Enums.ThreeStepScale sizeType, Enums.QualityType qualityType, int variationIndex, bool invokedAtPlacement) {
        // The Sprite child's sprite is chosen from variationIndex alone, before the base call; the
        // size and quality arguments play no part in that choice.
        transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.GetFloorSprite(variationIndex);
        base.SetVariation(sizeType, qualityType, variationIndex, invokedAtPlacement);
    }

    /// <summary>
    /// Creates no tiles; it only rewrites the quality byte of a tile already at the position, which
    /// IsLegalPosition requires. A position with no tile is skipped without notice.
    /// </summary>
    public void AddTileToGrid(Vector4 position)
    {
        if(Singleton<TiledObjectsManager>.Instance.TryGetTileable(position, out ITileable t))
        {
            // Stored as a byte; the indices offered above go up to 39, well inside 0 to 255.
            // Example: choosing wood index 37 stores 37.
            t.Quality = (byte)variationIndex;
            // A static flag, raised on each successful repaint.
            TiledObjectsManager.floorChanged = true;
        }
    }

    public Vector3[] GetBorderPositions(Vector3 position)
    {
        // A floor covers only the position it is given, returned unchanged, whereas fences set W
        // on theirs.
        return new Vector3[] { position };
    }
}
