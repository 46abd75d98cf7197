/*
 * An outdoor structure, such as a street or flood light, whose build cost comes from its size and
 * whose running cost, for lights, depends on the light controller. Lights join the economy
 * controller's operation-cost list when built or when placed from saved data, and leave it on
 * removal. Placement rejects overlapping structures of the same type, fences, tunnels under flood
 * lights, failed tile checks and some underground spots.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaceableOutside : PlaceableStructure, IVariation
{
    /// <summary>
    /// When true, the object is a light: its running cost follows GetLightOperationCost and it is
    /// added to and removed from the economy controller's operation-cost list.
    /// </summary>
    public bool isLight = false;

    public override float ObjectCost
    {
        get
        {
            // Small costs 10, Medium 20 and Large 30; any other size value falls through to the
            // base cost.
            switch (objectSize)
            {
                case (Enums.ThreeStepScale.Small):
                    return 10;
                case (Enums.ThreeStepScale.Medium):
                    return 20;
                case (Enums.ThreeStepScale.Large):
                    return 30;
            }

            return base.ObjectCost;
        }
    }

    public override float OperationsCost
    {
        get
        {
            if (isLight)
            {
                return GetLightOperationCost();
            }

            return base.OperationsCost;
        }
    }

    public override Variation[] GetVariations()
    {
        // Street lights offer five size and quality pairs and flood lights three, all with index
        // 0; any other structure type gets an empty array.
        if (structureType == Enums.StructureType.StreetLight)
        {
            return new Variation[] {
               new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderStructures>.Instance.lightPoleIcon, LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.0")),
               new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderStructures>.Instance.lightPoleIcon, LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.0")),
               new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Low, 0, SingletonNonDestroy<DataPlaceholderStructures>.Instance.lightPoleIcon, LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.2")),
               new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderStructures>.Instance.lightPoleIcon, LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.2")),
               new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.High, 0, SingletonNonDestroy<DataPlaceholderStructures>.Instance.lightPoleIcon, LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.4"))
            };
        }

        if (structureType == Enums.StructureType.FloodLight)
        {
            return new Variation[] {
               new Variation(Enums.ThreeStepScale.Medium, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderStructures>.Instance.floodLightIcon, LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.6")),
               new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.Medium, 0, SingletonNonDestroy<DataPlaceholderStructures>.Instance.floodLightIcon, LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.7")),
               new Variation(Enums.ThreeStepScale.Large, Enums.QualityType.High, 0, SingletonNonDestroy<DataPlaceholderStructures>.Instance.floodLightIcon, LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.8"))
            };
        }
        return new Variation[0];
    }

    public override void SetVariation(Enums.ThreeStepScale sizeType, Enums.QualityType qualityType, int variationIndex, bool invokedAtPlacement)
    {
        if (this.structureType == Enums.StructureType.StreetLight)
        {
            // Reads the object's current size and quality, not the passed ones; a Large, High
            // street light gets a 0.65 description size modifier before the base call.
            if (this.objectQuality == Enums.QualityType.High && this.objectSize == Enums.ThreeStepScale.Large)
            {
                descriptionSizeModifier = 0.65f;
            }
        }


        base.SetVariation(sizeType, qualityType, variationIndex, invokedAtPlacement);
    }

    public override void ChangeToPlaced(bool setFolder)
    {
        base.ChangeToPlaced(setFolder);
        // Lights join the operation-cost list here only when spawned from saved data;
        // ChangeToBuilt adds every light once it is built.
        if (spawnFromSerializable && isLight)
        {
            Singleton<EconomyController>.Instance.AddToOperationCostables(this);
        }
    }

    public override void ChangeToBuilt(bool activateOnBuild)
    {
        base.ChangeToBuilt(activateOnBuild);
        if (isLight)
        {
            Singleton<EconomyController>.Instance.AddToOperationCostables(this);
        }
    }

    public override void Remove()
    {
        // Takes the light out of the list that ChangeToPlaced and ChangeToBuilt add it to, before
        // the base removal runs.
        if (isLight)
        {
            Singleton<EconomyController>.Instance.RemoveFromOperationCostable(this);
        }
        base.Remove();
    }

    public override bool IsLegalPosition(Vector3[] positionArray, ref string helperText)
    {
        bool isLegal = true;
        List<PlaceableObject> allPlaceablesInArea = SingletonNonDestroy<GridController>.Instance.GetListOfAllObjectsFromVectors<PlaceableObject>(positionArray);

        int helperCount;
        //check if we are not placing outside underground, only if there are no structures already, because there might already exist structure there.
        if (FloorManager.currentFloor < 0 && allPlaceablesInArea.Count == 0)
        {
            //check if tiles beneath it are legal tiles
            nonLegalTiles = new Enums.TileType[1] { Enums.TileType.Sidewalk };
            // Below ground with nothing already in the area, sidewalk is the non-legal tile type,
            // and a true result here rejects the spot at once with its own helper text.
            if (IsLegalTiles(positionArray, out helperCount, false, 0))
            {
                helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.10");
                return false;
            }
        }

        for (int i = 0; i < allPlaceablesInArea.Count; i++)
        {
            if (allPlaceablesInArea[i] is PlaceableStructure)
            {
                PlaceableStructure structure = (PlaceableStructure)allPlaceablesInArea[i];

                // Any structure of the same type, any fence, or a world entrance tunnel under a
                // flood light makes the spot illegal and stops the scan.
                if (structure.structureType == structureType || structure.structureType == Enums.StructureType.Fence || (structureType == Enums.StructureType.FloodLight && structure.structureType == Enums.StructureType.WorldEntranceTunnel))
                {
                    helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.10");
                    isLegal = false;
                    break;
                }

            }
        }

        if (isLegal == true)
        {
            // Before this tile check, nonLegalTiles becomes a one-element array holding the enum's
            // default value.
            nonLegalTiles = new Enums.TileType[1];

            isLegal = IsLegalTiles(positionArray, out helperCount, true, 0);
            if (!isLegal)
            {
                helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.9");
            }
        }

        if (isLegal == true)
        {
            // Only positions passing both checks reach IsLegalWorldPosition, whose result is
            // returned.
            return IsLegalWorldPosition(positionArray, ref helperText);
        }
        else
        {
            // A rejection from the structure scan or the tile check ends here, and this helper
            // text overwrites the one set above.
            helperText = LocalizationManager.GetLocalizedValue("PlaceableOutside.cs.key.11");
            return false;
        }
    }

    public override void ShowHide(int floor)
    {
        base.ShowHide(floor);
        Nodes.PersonNode node = GridManager.GetPersonNodeFromPosition(FloorPosition);
        // Where a terminal sits above this tile, the sprite shows only while the viewed floor
        // equals the object's floor, so an object on floor 0 is hidden while floor 1 is viewed.
        if (node != null && node.hasTerminalAbove)
        {
            Utils.AttemptEnableDisableGameObject(spriteTransform.gameObject, floor == Floor);
        }
    }

    private float GetLightOperationCost()
    {
        // While the light controller reports that airport lights should be off, a light costs
        // nothing to run; otherwise it costs the base operating cost.
        if (Singleton<LightController>.Instance.AirportStructureLightsShouldBeTurnedOn(-1) == false)
        {
            return 0;
        }
        return base.OperationsCost;
    }
}
