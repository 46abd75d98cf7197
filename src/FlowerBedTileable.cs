/*
 * Acts as the placeable tool that lays flower bed tiles, one position each. IsLegalPosition
 * accepts a footprint only after three checks in order. AddTileToGrid turns each accepted position
 * into a FlowerBed tile that carries the tool's planned state and quality. The three offered
 * variations differ only in quality, and SetVariation picks the matching preview sprite.
 */
using UnityEngine;

public class FlowerBedTileable : PlaceableOutside, ITileSource
{
    public Enums.TileType TileType
    {
        get { return Enums.TileType.FlowerBed; }
    }

    public Vector3[] GetBorderPositions(Vector3 position)
    {
        // Each tile covers only its own position, so the border is that single point.
        return new Vector3[] { position };
    }

    public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
    {
        bool legalPosition = true;

        // Any object on the covered tiles other than environment terrain makes the spot illegal.
        var allObjectsOnTiles = GridController.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(positionArray);
        for (int i = 0; i < allObjectsOnTiles.Count; i++)
        {
            if (!(allObjectsOnTiles[i] is EnvironmentTerrainObject))
            {
                helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.10");
                legalPosition = false;
                break;
            }
        }

        if (legalPosition)
        {
            int wrongTileCount;
            // Tile checks run only after the object check passed, so each message describes
            // its own failure.
            legalPosition = this.IsLegalTiles(positionArray, out wrongTileCount, true, 0);
            if (!legalPosition)
            {
                helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.11");
            }
        }

        if (legalPosition)
        {
            // World-position checks run last and set their own helper text.
            return this.IsLegalWorldPosition(positionArray, ref helperText);
        }
        else
        {
            return false;
        }
    }

    public void AddTileToGrid(Vector4 position)
    {
        // The position is rounded to whole units and its w component is dropped.
        TiledObjectsManager.Instance.AddTileable(new FlowerBed((Vector3)position.RoundVectorToInt(), IsPlanned, this.Quality));
    }

    public override Variation[] GetVariations()
    {
        // Low, medium and high quality map to red-and-yellow, white and pink; all three are small
        // with variation index 0.
        return new Variation[]
        {
            new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, DataPlaceholderItems.Instance.flowerIcon, LocalizationManager.GetLocalizedValue("generic.key.red-and-yellow")),
            new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, DataPlaceholderItems.Instance.flowerIcon, LocalizationManager.GetLocalizedValue("generic.key.white")),
            new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.High, 0, DataPlaceholderItems.Instance.flowerIcon, LocalizationManager.GetLocalizedValue("generic.key.pink"))
        };
    }

    public override void SetVariation(Enums.ThreeStepScale sizeType, Enums.QualityType qualityType, int variationIndex, bool invokedAtPlacement)
    {
        base.SetVariation(sizeType, qualityType, variationIndex, invokedAtPlacement);
        // objectQuality cast to int indexes the placeable sprite array, so that array needs an
        // entry for every quality in use.
        this.descriptionSpriteOverrider = DataPlaceholderStructures.Instance.flowerBedPlaceableSprites[(int)this.objectQuality];
    }
}
