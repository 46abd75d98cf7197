/*
 * Central lookup for rendering assets: it holds sprites, materials and meshes assigned in the
 * Unity inspector for floors, runways, roads, roofs, water and vehicles, and turns game enums or
 * numeric codes into the matching asset. The getters are plain switches over these fields and
 * return null wherever a field is unassigned or a case is not covered. Road sprites go one step
 * further, through a RoadPieceWrapper that searches its BuilderTile array by piece type. Each
 * BuilderTile builds its own Material from its texture and shaderType the first time that material
 * is read, then reuses it.
 */
using UnityEngine;

public class DataPlaceholderMaterials : SingletonNonDestroy<DataPlaceholderMaterials>
{
    [Header("Tiles")]

    public Sprite[] tiledFloors;
    public Sprite[] hardFloors;
    public Sprite[] woodenFloors;
    public Sprite[] softFloors;

    [Space]
    public Sprite concreteSpriteVintage;
    public Sprite concreteSpriteVintageNoBanner;
    public Sprite concreteSprite;
    public Sprite concreteSpriteDLCBanner;
    public Sprite asphaltSprite;
    public Sprite asphaltSpriteDLCBanner;
    public Sprite grassSprite;
    public Sprite grassSpriteDLCBanner;

    [Space]
    public Sprite sideWalkTile;

    [Space]
    public Material allFloors;
    public Material mediumStandAsphalt;

    [Space]
    public Material concreteTile;
    public Material asphaltTile;

    [Space]
    public Material serviceRoadGrassMaterial;
    public Material serviceRoadMaterial;
    public Material publicRoadMaterial;

    [Header("Runway ramp")]
    public Mesh RunwayExitOneEdgeMedium;
    public Mesh RunwayExitTwoEdgeMedium;

    [Space]
    public Material runwayExitAsphalt;
    public Material runwayExitConcrete;

    [Space]
    public Material runwayFastExitAsphalt;
    public Material runwayFastExitConcrete;

    [Header("Generic")]
    public Material nonLitMateral;
    public Material generalDiffuseMaterial;
    public Material externalSpritesMaterial;
    public Material spriteDefault;
    public Material spriteOutline;
    public Material wallTile;
    public Material temperateWaterTile;
    public Material iceTile;
    public Material tropicalWaterTile;
    public Material desertWaterTile;

    [Space]
    public Material tearTexture;
    public Material tearTextureTransparent;

    [Space]
    public Material vehicleCombiner;
    public Material vehicleCombinerDiffuse;
    public Material vehicleCombinerNonLit;

    /// <summary>
    /// This is read through EnvironmentController's singleton on every access rather than stored
    /// here, so it always reflects the water material that controller currently holds.
    /// </summary>
    public Material CurrentWaterTileMaterial => Singleton<EnvironmentController>.Instance.currentWaterMaterial;

    [Header("Road")]
    public RoadPieceWrapper roadNormalAsphaltPieces;
    public RoadPieceWrapper roadNormalConcretePieces;

    [Space]
    public RoadPieceWrapper roadServiceConcretePieces;
    public RoadPieceWrapper roadServiceAsphaltPieces;
    public RoadPieceWrapper roadServiceGrassPieces;

    [Header("Roof")]
    public Material roofWithDetail;
    public Material roofNormal;
    public Material roofEdge;
    public Material roofTurn;
    public Material roofCorner;

    [Header("Other")]
    public Material heatHaze;

    [Header("UI")]
    public Material directionArrow;
    /// <summary>
    /// Picks which shader BuilderTile.Material uses when it first creates a tile's material.
    /// </summary>
    public enum ShaderType
    {
        Diffuse,
        Cutout,
        Unlit
    }

    /// <summary>
    /// The tens digit of the index picks the category (0-9 hard, 10-19 tiled, 20-29 soft, 30-39
    /// wooden) and the remainder picks within that array, bounded by Utils.Clamp to 0..Length-1.
    /// For example, 17 becomes tiledFloors[Utils.Clamp(7, 0, tiledFloors.Length - 1)]. Negative
    /// values fall into the hard-floor branch, and any value of 40 or more, other than 255 and 999,
    /// returns hardFloors[0].
    /// </summary>
    public Sprite GetFloorSprite(int index)
    {
        // These two codes are checked first because both are 40 or more and would otherwise get
        // hardFloors[0]; they mean no floor sprite.
        if (index == 255 || index == 999)
        {
            return null;
        }
        else if (index < 10)
        {
            return hardFloors[Utils.Clamp(index, 0, hardFloors.Length - 1)];
        }
        else if (index < 20)
        {
            return tiledFloors[Utils.Clamp(index - 10, 0, tiledFloors.Length - 1)];
        }
        else if (index < 30)
        {
            return softFloors[Utils.Clamp(index - 20, 0, softFloors.Length - 1)];
        }
        else if (index < 40)
        {
            return woodenFloors[Utils.Clamp(index - 30, 0, woodenFloors.Length - 1)];
        }
        else
        {
            return hardFloors[0];
        }


    }

    /// <summary>
    /// Only Asphalt and Concrete have a runway sprite; Grass and any other foundation get null.
    /// </summary>
    public Sprite GetRunwaySprite(Enums.FoundationType foundationType)
    {
        switch (foundationType)
        {
            case Enums.FoundationType.Asphalt:
                return asphaltSprite;
            case Enums.FoundationType.Concrete:
                return concreteSprite;
            default:
                break;
        }
        return null;
    }

    /// <summary>
    /// Grass runways reuse the grass service-road material, and every other runway uses the shared
    /// allFloors material.
    /// </summary>
    public Material GetRunwayMaterial(bool isGrass)
    {
        if (isGrass)
        {
            return serviceRoadGrassMaterial;
        }
        return allFloors;
    }
    /// <summary>
    /// Grass shares the concrete sprite, and any foundation type not listed falls back to asphalt.
    /// </summary>
    public Sprite GetTileSprite(Enums.FoundationType foundationType)
    {
        switch (foundationType)
        {
            case Enums.FoundationType.Grass:
            case Enums.FoundationType.Concrete:
                return concreteSprite;
            case Enums.FoundationType.Asphalt:
                return asphaltSprite;
            default:
                return asphaltSprite;
        }
    }

    /// <summary>
    /// Plain pieces get the detailed roof, and unlisted piece types get roofNormal. The mapping
    /// crosses names: CornerEdge returns roofTurn and TurnEdge returns roofCorner.
    /// </summary>
    public Material GetRoofMaterial(Enums.TaxiwayBuilderType pieceType)
    {
        switch (pieceType)
        {
            case Enums.TaxiwayBuilderType.Plain:
                return roofWithDetail;
            case Enums.TaxiwayBuilderType.StraightEdge:
                return roofEdge;
            case Enums.TaxiwayBuilderType.CornerEdge:
                return roofTurn;
            case Enums.TaxiwayBuilderType.TurnEdge:
                return roofCorner;
            default:
                break;
        }
        return roofNormal;
    }
    /// <summary>
    /// Public roads use the concrete wrapper only for Concrete and the asphalt wrapper for every
    /// other foundation. Service roads have one wrapper each for Concrete, Asphalt and Grass and
    /// return null for anything else, and other road types also return null. The chosen wrapper
    /// must hold a tile for pieceType, because a null from GetTileByPieceType would throw when
    /// .sprite is read.
    /// </summary>
    public Sprite GetRoadSprite(Enums.RoadType roadType, Enums.FoundationType foundationType, Enums.BuilderPieceType pieceType = Enums.BuilderPieceType.Straight)
    {
        switch (roadType)
        {
            case Enums.RoadType.PublicRoad:
                switch (foundationType)
                {
                    case Enums.FoundationType.Concrete:
                        return roadNormalConcretePieces.GetTileByPieceType(pieceType).sprite;
                    default:
                        return roadNormalAsphaltPieces.GetTileByPieceType(pieceType).sprite;
                }

            case Enums.RoadType.ServiceRoad:
                switch (foundationType)
                {
                    case Enums.FoundationType.Concrete:
                        return roadServiceConcretePieces.GetTileByPieceType(pieceType).sprite;
                    case Enums.FoundationType.Asphalt:
                        return roadServiceAsphaltPieces.GetTileByPieceType(pieceType).sprite;
                    case Enums.FoundationType.Grass:
                        return roadServiceGrassPieces.GetTileByPieceType(pieceType).sprite;
                    default:
                        break;
                }
                break;
            default:
                break;
        }
        return null;
    }

    /// <summary>
    /// Public roads always get publicRoadMaterial, whatever the foundation or isInside. For other
    /// road types, indoor roads get the non-lit material, and outdoor ones pick by foundation, with
    /// only Grass getting its own material.
    /// </summary>
    public Material GetRoadMaterial(Enums.RoadType roadType, Enums.FoundationType foundationType, bool isInside)
    {
        switch (roadType)
        {
            case Enums.RoadType.PublicRoad:
                return publicRoadMaterial;
            default:
                if (isInside)
                {
                    return nonLitMateral;
                }
                else
                {
                    switch (foundationType)
                    {
                        case Enums.FoundationType.Grass:
                            return serviceRoadGrassMaterial;
                        default:
                            return serviceRoadMaterial;
                    }
                }
        }
    }

    /// <summary>
    /// A lit request returns externalSpritesMaterial when forceDeffered is set, or when useSetting
    /// is true and GameSettingManager.ExteriorEdgeSmooth is off. Otherwise it returns
    /// generalDiffuseMaterial, so useSetting false with forceDeffered false always gives the
    /// diffuse material. An unlit request ignores both flags.
    /// </summary>
    public Material GetLitNonLitMateral(bool shouldBeLit, bool forceDeffered = false, bool useSetting = true)
    {
        if (shouldBeLit)
        {
            if (forceDeffered || (useSetting && !GameSettingManager.ExteriorEdgeSmooth))
            {
                return externalSpritesMaterial;
            }
            else
            {
                return generalDiffuseMaterial;
            }
        }
        else
        {
            return nonLitMateral;
        }
    }

    /// <summary>
    /// Medium quality maps to the asphalt materials and every other quality to concrete. A
    /// variation of 0 picks the normal exit, and any other value, negative included, picks the fast
    /// exit.
    /// </summary>
    public Material GetRunwayExitMaterial(Enums.QualityType quality, int variation)
    {
        if (quality == Enums.QualityType.Medium)
        {
            if (variation == 0)
                return runwayExitAsphalt;
            else
                return runwayFastExitAsphalt;
        }
        else
        {
            if (variation == 0)
                return runwayExitConcrete;
            else
                return runwayFastExitConcrete;
        }
    }
}

/// <summary>
/// Serializable set of builder tiles for one road type and foundation combination, configured per
/// field on DataPlaceholderMaterials.
/// </summary>
[System.Serializable]
public class RoadPieceWrapper
{
    public Enums.RoadType roadType;
    public Enums.FoundationType foundation;
    /// <summary>
    /// Sized to 16 slots, which the constructor fills one per piece type.
    /// </summary>
    public BuilderTile[] builderTiles = new BuilderTile[16];

    public RoadPieceWrapper()
    {
        for (int i = 0; i < builderTiles.Length; i++)
        {
            // Slot i gets the i-th declared value of BuilderPieceType, so slot order follows the
            // enum's declaration order. If the enum has fewer than 16 values, GetValue throws
            // IndexOutOfRangeException.
            builderTiles[i] = new BuilderTile((Enums.BuilderPieceType)System.Enum.GetValues(typeof(Enums.BuilderPieceType)).GetValue(i));
        }
    }


    /// <summary>
    /// Linear search that returns the first tile with a matching pieceType, or null if none
    /// matches.
    /// </summary>
    public BuilderTile GetTileByPieceType(Enums.BuilderPieceType pieceType)
    {
        for (int i = 0; i < builderTiles.Length; i++)
        {
            if (builderTiles[i].pieceType == pieceType)
            {
                return builderTiles[i];
            }
        }
        return null;
    }
}

/// <summary>
/// One road piece: its sprite for 2D use and a texture that backs a lazily created material.
/// </summary>
[System.Serializable]
public class BuilderTile
{
    public Enums.BuilderPieceType pieceType;
    public Texture2D texture;
    public Sprite sprite;

    /// <summary>
    /// Cache for the Material property; it stays null until the first read creates it.
    /// </summary>
    private Material material;
    public Material Material
    {
        get
        {
            if (material == null)
            {
                switch (shaderType)
                {
                    case DataPlaceholderMaterials.ShaderType.Cutout:
                        // Cutout tiles use the custom surface shader with the _ALPHATEST_ON
                        // keyword, _Mode 1 and a _Cutoff of 0.18 set for alpha testing.
                        material = new Material(Shader.Find("Custom/SurfaceShader"))
                        {
                            mainTexture = texture
                        };
                        material.EnableKeyword("_ALPHATEST_ON");
                        material.SetFloat("_Mode", 1f);
                        material.SetFloat("_Cutoff", 0.18f);
                        break;
                    case DataPlaceholderMaterials.ShaderType.Diffuse:

                        material = new Material(Shader.Find("Legacy Shaders/Diffuse"))
                        {
                            mainTexture = texture
                        };
                        break;
                    case DataPlaceholderMaterials.ShaderType.Unlit:
                        // Queue 3010 is past Unity's Transparent queue (3000), so these unlit
                        // tiles draw after standard transparent geometry.
                        material = new Material(Shader.Find("Unlit/Texture"))
                        {
                            mainTexture = texture,
                            renderQueue = 3010
                        };
                        break;
                    default:
                        break;
                }

            }

            return material;
        }
    }


    /// <summary>
    /// This is only read while the cached material is still null, so changing it after the first
    /// Material read has no effect.
    /// </summary>
    public DataPlaceholderMaterials.ShaderType shaderType;

    /// <summary>
    /// Only pieceType is set here. texture and sprite stay null until serialized data fills them,
    /// and shaderType defaults to Diffuse, its first enum value.
    /// </summary>
    public BuilderTile(Enums.BuilderPieceType pieceType)
    {
        this.pieceType = pieceType;
    }
}
