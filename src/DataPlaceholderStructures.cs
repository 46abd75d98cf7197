/*
 * Holds the sprites and prefabs that airport structures are drawn with, covering taxiways,
 * runways, walls, ponds, fences, light poles, stands, helipads and icons, and maps combinations of
 * size, foundation, quality and piece shape onto them. The public fields take their assets from
 * the Unity Inspector. The Get methods are lookups over those fields: each walks nested switches
 * and if-chains over its enum or number arguments and returns one field, a fallback field, or null
 * when no branch matches. Most results depend only on the arguments and the assigned fields.
 * GetStandSprite also reads DLCManager.OwnsVintageDLC, and the waste depot lookup picks at random.
 */
using UnityEngine;

/// <summary>
/// Every field below starts as null and is filled from the Inspector. A field left empty there
/// makes the matching lookup return null even when its branch is reached.
/// </summary>
public class DataPlaceholderStructures : SingletonNonDestroy<DataPlaceholderStructures>
{
  /// <summary>
  /// [Space] and [Header] only group fields in the Inspector and have no effect at runtime.
  /// </summary>
  [Space][Header("Taxiway Sprites")]
  public GameObject taxiwayFoundation = null;
  [Space]
  public GameObject taxiwayMarkingEdge = null;
  public GameObject taxiwayMarkingInnerCorner = null;
  public GameObject taxiwayMarkingOuterCorner = null;
  [Space]
  public GameObject taxiwayMarkingEdgeConcrete = null;
  public GameObject taxiwayMarkingInnerCornerConcrete = null;
  public GameObject taxiwayMarkingOuterCornerConcrete = null;
  [Space]
  public GameObject taxiwayLengthSmall = null;
  public GameObject taxiwayLengthMedium = null;
  public GameObject taxiwayLengthLarge = null;
  public GameObject taxiwayClosed = null;
  public GameObject taxiwayArrivalOnly = null;
  public GameObject taxiwayDepartureOnly = null;
  [Space]
  public GameObject taxiwayBuilderPrefab = null;

  [Space]
  public Sprite taxiwayMarkingCenter = null;
  public Sprite taxiwayMarkingCenterTurn = null;
  public Sprite taxiwayMarkingCenterTTurn = null;
  public Sprite taxiwayMarkingCenterXTurn = null;
  public Sprite taxiwayMarkingCenterEnd = null;

  [Space]
  public Sprite taxiwayMarkingCenterConcrete = null;
  public Sprite taxiwayMarkingCenterTurnConcrete = null;
  public Sprite taxiwayMarkingCenterTTurnConcrete = null;
  public Sprite taxiwayMarkingCenterXTurnConcrete = null;
  public Sprite taxiwayMarkingCenterEndConcrete = null;

  [Space]
  public Sprite taxiwayMarkingCenterGrass = null;
  public Sprite taxiwayMarkingCenterTurnGrass = null;
  public Sprite taxiwayMarkingCenterTTurnGrass = null;
  public Sprite taxiwayMarkingCenterXTurnGrass = null;
  public Sprite taxiwayMarkingCenterEndGrass = null;

  [Space, Header("Asphalt and Concrete Diagonals")]
  public Sprite taxiwayMarkingCenterDiagonal = null;
  public Sprite taxiwayMarkingSingleDiagonal = null;
  public Sprite taxiwayMarkingDiagonal = null;
  public Sprite taxiwayMarkingTwoDiagonal = null;
  public Sprite taxiwayMarkingThreeDiagonal = null;
  public Sprite taxiwayMarkingDiagonalT = null;
  public Sprite taxiwayMarkingSpecialT = null;
  public Sprite taxiwayMarkingStraightCorner = null;
  public Sprite taxiwayMarkingStraightCornerFlipped = null;

  [Space, Header("Grass diagonals")]
  public Sprite taxiwayMarkingCenterDiagonalGrass = null;
  public Sprite taxiwayMarkingSingleDiagonalGrass = null;
  public Sprite taxiwayMarkingDiagonalGrass = null;
  public Sprite taxiwayMarkingTwoDiagonalGrass = null;
  public Sprite taxiwayMarkingThreeDiagonalGrass = null;
  public Sprite taxiwayMarkingDiagonalTGrass = null;
  public Sprite taxiwayMarkingSpecialTGrass = null;
  public Sprite taxiwayMarkingStraightCornerGrass = null;
  public Sprite taxiwayMarkingStraightCornerFlippedGrass = null;

  [Space]
  public Sprite holdingPointAsphalt = null;
  public Sprite holdingPointNoEntry = null;
  
  [Space]
  public GameObject grassTaxiwayMarkingEdge = null;

  [Space, Header("Runway Entrys")]
  public Sprite runwayExitAsphalt = null;
  public Sprite runwayExitConcrete = null;
  [Space]
  public Sprite runwayFastExitAsphalt = null;
  public Sprite runwayFastExitConcrete = null;
  [Space]
  public Sprite runwayExitAsphaltLarge = null;
  public Sprite runwayExitConcreteLarge = null;
  [Space]
  public Sprite runwayFastExitAsphaltLarge = null;
  public Sprite runwayFastExitConcreteLarge = null;

  [Space]
  public GameObject mediumGrassEntranceSpritesNormal = null;
  public GameObject mediumTarmacEntranceSpritesNormal = null;
  public GameObject mediumTarmacEntranceLights = null;

  [Header("Approach Lights")]
  public GameObject runwayApproachLightSmall = null;
  public GameObject runwayApproachLightLarge = null;

  [Space]
  public Sprite runwayMiddleSmallGrass = null;
  public Sprite runwayEndSmallGrass = null;
  
  [Space]
  public Sprite runwayMiddleSmallConcrete = null;
  public Sprite runwayMiddleSmallAsphalt = null;

  [Space]
  public Sprite runwayEndSmallConcrete = null;
  public Sprite runwayEndSmallAsphalt = null;

  [Space]
  public Sprite runwayAimsSmallConcrete = null;
  public Sprite runwayAimsSmallAsphalt = null;

  [Space]
  public Sprite runwayMiddleLargeConcrete = null;
  public Sprite runwayMiddleLargeAsphalt = null;

  [Space]
  public Sprite runwayEndLargeConcrete = null;
  public Sprite runwayEndLargeAsphalt = null;

  [Space]
  public Sprite runwayAimsALargeConcrete = null;
  public Sprite runwayAimsALargeAsphalt = null;

  [Space]
  public Sprite runwayAimsBLargeConcrete = null;
  public Sprite runwayAimsBLargeAsphalt = null;

  [Space, Header("Wall Sprites")]
  public Sprite straightWallSprite = null;
  public Sprite straightWallRotatedSprite = null;
  public Sprite turnWallSprite = null;
  public Sprite tTurnWallSprite = null;
  public Sprite xTurnWallSprite = null;
  public Sprite endWallSprite = null;
  public Sprite doubleEndWallSprite = null;
  public Sprite centerWallSprite = null;
  public Sprite fullInnerWallSprite = null;
  public Sprite fullTTurnWallSprite = null;
  public Sprite fullOuterWallSprite = null;
  public Sprite fullStraightWallSprite = null;
  public Sprite fullCornerStraightWallSprite = null;
  public Sprite fullCornerStraightFlipWallSprite = null;
  public Sprite fullDiagonalWallSprite = null;
  public Sprite fullThreePointWallSprite = null;

  [Space, Header("Wall Sprites")]
  public Sprite straightPondSprite = null;
  public Sprite straightPondRotatedSprite = null;
  public Sprite turnPondSprite = null;
  public Sprite tTurnPondSprite = null;
  public Sprite xTurnPondSprite = null;
  public Sprite endPondSprite = null;
  public Sprite doubleEndPondSprite = null;
  public Sprite centerPondSprite = null;
  public Sprite fullInnerPondSprite = null;
  public Sprite fullTTurnPondSprite = null;
  public Sprite fullOuterPondSprite = null;
  public Sprite fullStraightPondSprite = null;
  public Sprite fullCornerStraightPondSprite = null;
  public Sprite fullCornerStraightFlipPondSprite = null;
  public Sprite fullDiagonalPondSprite = null;
  public Sprite fullThreePointPondSprite = null;

  [Space, Header("Fence Sprites")]
  public Sprite straightFenceSprite = null;
  public Sprite straightFenceRotatedSprite = null;
  public Sprite turnFenceSprite = null;
  public Sprite tTurnFenceSprite = null;
  public Sprite xTurnFenceSprite = null;
  public Sprite endFenceSprite = null;
  public Sprite doubleEndFenceSprite = null;

  [Space, Header("Light Pole Sprites")]
  public Sprite smallLowLightPoleSprite = null;
  public Sprite mediumLowLightPoleSprite = null;
  public Sprite smallMediumLightPoleSprite = null;
  public Sprite largeMediumLightPoleSprite = null;
  /// <summary>
  /// The entry is chosen by indexing this array with the variation index for large high-quality
  /// poles. The shadow lookup reads entries 0 and 1, so the array needs at least two entries once
  /// those comparisons are reached.
  /// </summary>
  public Sprite[] largeHighLightPoleSprites = null;

  [Space]
  public Sprite smallLightPoleShadow = null;
  public Sprite largeLightPoleShadow = null;

  [Space, Header("Generic Structure Sprites")]
  public Sprite [] smallWasteDepotSideBays = null;
  public Sprite [] largeWasteDepotSideBays = null;

  public Sprite[] flowerBedSprites = null;
  public Sprite[] flowerBedPlaceableSprites = null;
  public Sprite[] terrainObjectSprites = null;

  [Space, Header("Structure Icons")]
  public Sprite smallATCTowerIcon = null;
  public Sprite largeATCTowerIcon = null;

  [Space, Header("Stands Icons")]
  public Sprite largeStandAsphalt = null;
  public Sprite largeStandConcrete = null;
  public Sprite largeStandConcreteRemote = null;
  public Sprite largeStandAsphaltRemote = null;

  [Space]
  public Sprite mediumStandAsphalt = null;
  public Sprite mediumStandConcrete = null;
  /// <summary>
  /// Returned only for medium stands with variation index 3, and only while
  /// DLCManager.OwnsVintageDLC is true.
  /// </summary>
  public Sprite mediumStandVintage = null;
  public Sprite mediumRemoteStandAsphalt = null;
  public Sprite mediumRemoteStandConcrete = null;

  [Space]
  public Sprite smallStandAsphalt = null;
  public Sprite smallStandConcrete = null;
  public Sprite smallStandGrass = null;
  public Sprite smallStandPlaceableGrass = null;

  [Space, Header("Helipads Icons")]
  public Sprite smallHelipadAsphalt = null;
  public Sprite smallHelipadConcrete = null;
  public Sprite smallHelipadGrass = null;
  public Sprite smallHelipadGrassOverride = null;

  [Space]
  public Sprite mediumHelipadConcrete = null;
  public Sprite mediumHelipadAsphalt = null;

  [Space, Header("Other Structures Icons")]
  public Sprite radarTowerIcon = null;

  [Space]
  public Sprite lightPoleIcon = null;
  public Sprite floodLightIcon = null;

  [Space]
  public Sprite publicRoadTunnelUp = null;
  public Sprite publicRoadTunnelDown = null;
  public Sprite serviceRoadTunnelUp = null;
  public Sprite serviceRoadTunnelDown = null;

  [Space]
  public Sprite serviceRoadGrassPlaceable = null;

  [Space]
  public Sprite crosswalk = null;

  [Space]
  public Sprite airportDecorationIcon = null;

  [Space]
  public Sprite [] roofDetails = null;

  [Space]
  public Sprite sidewalk = null;

  [Space]
  public Sprite smallWeatherStationIcon = null;
  public Sprite largeWeatherStationIcon = null;

  [Space]
  public Sprite treeIcon = null;
  public Sprite rockIcon = null;
  
  [Space, Header("Runway Placeable")]
  public Sprite smallGrassRunwayPlaceable = null;
  public Sprite smallConcreteRunwayPlaceable = null;
  public Sprite smallAsphaltRunwayPlaceable = null;

  [Space]
  public Sprite mediumConcreteRunwayPlaceable = null;
  public Sprite mediumAsphaltRunwayPlaceable = null;
  
  [Space]
  public Sprite largeConcreteRunwayPlaceable = null;
  public Sprite largeAsphaltRunwayPlaceable = null;

  [Space, Header("Runway Placeable")]
  public GameObject roofPrefab = null;

  /// <summary>
  /// Picks a stand sprite by size first, then by the remote flag, then by foundation. A size
  /// outside the three cases reaches the final return of smallStandConcrete.
  /// </summary>
  public Sprite GetStandSprite(
    Enums.ThreeStepScale size,  
    Enums.FoundationType foundationType, 
    bool isRemote,
    int variationIndex)
  {
    switch(size)
    {
      // Small stands ignore isRemote and variationIndex. Grass has a stand sprite only at this
      // size, and any foundation other than asphalt, concrete or grass falls back to concrete.
      case Enums.ThreeStepScale.Small:
        if(foundationType == Enums.FoundationType.Asphalt)
        {
          return smallStandAsphalt;
        }
        else if (foundationType == Enums.FoundationType.Concrete)
        {
          return smallStandConcrete;
        }
        else if (foundationType == Enums.FoundationType.Grass)
        {
          return smallStandGrass;
        }
        else
        {
          return smallStandConcrete;
        }

      case Enums.ThreeStepScale.Medium:
        // The vintage check comes before the remote and foundation checks, so variation 3
        // overrides both. For example, a remote asphalt medium stand with variationIndex 3 gets
        // mediumStandVintage when the DLC is owned and mediumStandConcrete when it is not.
        if(variationIndex == 3)
        {
          if(DLCManager.OwnsVintageDLC)
          {
            return mediumStandVintage;
          }
          else
          {
            return mediumStandConcrete;
          }
        }

        if(isRemote)
        {
          if(foundationType == Enums.FoundationType.Asphalt)
          {
            return mediumRemoteStandAsphalt;
          }
          else if (foundationType == Enums.FoundationType.Concrete)
          {
            return mediumRemoteStandConcrete;
          }
          else
          {
            // A medium stand on grass, or on any foundation other than asphalt or concrete, has no
            // medium sprite and drops to the small concrete stand. The non-remote branch below
            // does the same.
            return smallStandConcrete;
          }
        }
        else
        {
          if(foundationType == Enums.FoundationType.Asphalt)
          {
            return mediumStandAsphalt;
          }
          else if (foundationType == Enums.FoundationType.Concrete)
          {
            return mediumStandConcrete;
          }
          else
          {
            return smallStandConcrete;
          }
        }

      // Large stands ignore variationIndex. As with medium stands, foundations other than asphalt
      // and concrete fall back to smallStandConcrete.
      case Enums.ThreeStepScale.Large:
        if(isRemote)
        {
          if(foundationType == Enums.FoundationType.Asphalt)
          {
            return largeStandAsphaltRemote;
          }
          else if (foundationType == Enums.FoundationType.Concrete)
          {
            return largeStandConcreteRemote;
          }
          else
          {
            return smallStandConcrete;
          }
        }
        else
        {
          if(foundationType == Enums.FoundationType.Asphalt)
          {
            return largeStandAsphalt;
          }
          else if (foundationType == Enums.FoundationType.Concrete)
          {
            return largeStandConcrete;
          }
          else
          {
            return smallStandConcrete;
          }
        }
    }

    // Reached only when size matches none of the cases above, because every branch inside those
    // cases returns.
    return smallStandConcrete;
  }

  /// <summary>
  /// Follows the same pattern as GetStandSprite but without remote or variation handling. Large
  /// size has no case and falls through to the final smallHelipadConcrete return.
  /// </summary>
  public Sprite GetHelipadSprite(
    Enums.ThreeStepScale size,
    Enums.FoundationType foundationType)
  {
    switch(size)
    {
      case Enums.ThreeStepScale.Small:
        if(foundationType == Enums.FoundationType.Asphalt)
        {
          return smallHelipadAsphalt;
        }
        else if (foundationType == Enums.FoundationType.Concrete)
        {
          return smallHelipadConcrete;
        }
        else if (foundationType == Enums.FoundationType.Grass)
        {
          return smallHelipadGrass;
        }
        else
        {
          return smallHelipadConcrete;
        }

      case Enums.ThreeStepScale.Medium:
        // Medium helipads exist only for concrete and asphalt. Grass and any other foundation get
        // the small concrete pad.
        if (foundationType == Enums.FoundationType.Concrete)
        {
          return mediumHelipadConcrete;
        }
        else if (foundationType == Enums.FoundationType.Asphalt)
        {
          return mediumHelipadAsphalt;
        }
        else
        {
          return smallHelipadConcrete;
        }
    }

    return smallHelipadConcrete;
  }

  /// <summary>
  /// rotation is only compared with 0. A rotation of 0 gives the unrotated straight sprite, and any
  /// other value, such as 90 or 1, gives the rotated one. Any structure type other than
  /// TerminalWall and Fence gets the pond pair.
  /// </summary>
  public Sprite GetRotatedStraightPiece(int rotation, Enums.StructureType structureType)
  {
    if (structureType == Enums.StructureType.TerminalWall)
    {
      return rotation == 0 ? straightWallSprite : straightWallRotatedSprite;
    }
    else if(structureType == Enums.StructureType.Fence)
    {
      return rotation == 0 ? straightFenceSprite : straightFenceRotatedSprite;
    }
    else
    {
      return rotation == 0 ? straightPondSprite : straightPondRotatedSprite;
    }
  }

  /// <summary>
  /// Maps a builder piece shape and a structure type to a sprite. Unlike GetRotatedStraightPiece,
  /// this method tests Pond explicitly, so any other structure type breaks out of its case and
  /// reaches the final null.
  /// </summary>
  public Sprite GetGenericPieceTypeByStructure(Enums.BuilderPieceType pieceType, Enums.StructureType structureType)
  {
    switch (pieceType)
    {
      case Enums.BuilderPieceType.Straight:
        if(structureType == Enums.StructureType.TerminalWall)
        {
          return straightWallSprite;
        }
        else if (structureType == Enums.StructureType.Fence)
        {
          return straightFenceSprite;
        }
        else if(structureType == Enums.StructureType.Pond)
        {
          return straightPondSprite;
        }
        break;

      case Enums.BuilderPieceType.Turn:
        if(structureType == Enums.StructureType.TerminalWall)
        {
          return turnWallSprite;
        }
        else if (structureType == Enums.StructureType.Fence)
        {
          return turnFenceSprite;
        }
        else if(structureType == Enums.StructureType.Pond)
        {
          return turnPondSprite;
        }
        break;

      case Enums.BuilderPieceType.TTurn:
        if(structureType == Enums.StructureType.TerminalWall)
        {
          return tTurnWallSprite;
        }
        else if (structureType == Enums.StructureType.Fence)
        {
          return tTurnFenceSprite;
        }
        else if(structureType == Enums.StructureType.Pond)
        {
          return tTurnPondSprite;
        }
        break;

      case Enums.BuilderPieceType.XTurn:
        if(structureType == Enums.StructureType.TerminalWall)
        {
          return xTurnWallSprite;
        }
        else if (structureType == Enums.StructureType.Fence)
        {
          return xTurnFenceSprite;
        }
        else if(structureType == Enums.StructureType.Pond)
        {
          return xTurnPondSprite;
        }
        break;
      
      case Enums.BuilderPieceType.End:
        if(structureType == Enums.StructureType.TerminalWall)
        {
          return endWallSprite;
        }
        else if (structureType == Enums.StructureType.Fence)
        {
          return endFenceSprite;
        }
        else if(structureType == Enums.StructureType.Pond)
        {
          return endPondSprite;
        }
        break;

      case Enums.BuilderPieceType.DoubleEnd:
        if(structureType == Enums.StructureType.TerminalWall)
        {
          return doubleEndWallSprite;
        }
        else if (structureType == Enums.StructureType.Fence)
        {
          return doubleEndFenceSprite;
        }
        else if(structureType == Enums.StructureType.Pond)
        {
          return doubleEndPondSprite;
        }
        break;

      // From Center onward there are no fence sprites, so Fence returns null for these shapes.
      case Enums.BuilderPieceType.Center:
        if(structureType == Enums.StructureType.TerminalWall)
        {
          return centerWallSprite;
        }
        else if(structureType == Enums.StructureType.Pond)
        {
          return centerPondSprite;
        }
        break;

      case Enums.BuilderPieceType.FullInnerTurn:
        if(structureType == Enums.StructureType.TerminalWall)
        {
          return fullInnerWallSprite;
        }
        else if(structureType == Enums.StructureType.Pond)
        {
          return fullInnerPondSprite;
        }
        break;

      case Enums.BuilderPieceType.FullTTurn:
        if(structureType == Enums.StructureType.TerminalWall)
        {
          return fullTTurnWallSprite;
        }
        else if(structureType == Enums.StructureType.Pond)
        {
          return fullTTurnPondSprite;
        }
        break;

      case Enums.BuilderPieceType.FullOuterTurn:
        if(structureType == Enums.StructureType.TerminalWall)
        {
          return fullOuterWallSprite;
        }
        else if(structureType == Enums.StructureType.Pond)
        {
          return fullOuterPondSprite;
        }
        break;

      case Enums.BuilderPieceType.FullStraight:
        if(structureType == Enums.StructureType.TerminalWall)
        {
          return fullStraightWallSprite;
        }
        else if(structureType == Enums.StructureType.Pond)
        {
          return fullStraightPondSprite;
        }
        break;

      case Enums.BuilderPieceType.FullCornerStraight:
        if(structureType == Enums.StructureType.TerminalWall)
        {
          return fullCornerStraightWallSprite;
        }
        else if(structureType == Enums.StructureType.Pond)
        {
          return fullCornerStraightPondSprite;
        }
        break;

      case Enums.BuilderPieceType.FullCornerStraightFlipped:
        if(structureType == Enums.StructureType.TerminalWall)
        {
          return fullCornerStraightFlipWallSprite;
        }
        else if(structureType == Enums.StructureType.Pond)
        {
          return fullCornerStraightFlipPondSprite;
        }
        break;

      case Enums.BuilderPieceType.FullDiagonal:
        if(structureType == Enums.StructureType.TerminalWall)
        {
          return fullDiagonalWallSprite;
        }
        else if(structureType == Enums.StructureType.Pond)
        {
          return fullDiagonalPondSprite;
        }
        break;

      case Enums.BuilderPieceType.FullThreePoint:
        if(structureType == Enums.StructureType.TerminalWall)
        {
          return fullThreePointWallSprite;
        }
        else if(structureType == Enums.StructureType.Pond)
        {
          return fullThreePointPondSprite;
        }
        break;
    }

    // Also reached for piece types that have no case here, such as SingleTTurn, which only
    // GetTaxiwayCenterPiece handles.
    return null;
  }

  public Sprite GetStructureBaseSprite(
    Enums.StructureType structureType, 
    Enums.ThreeStepScale sizeType, 
    Enums.QualityType qualityType, 
    int variationIndex = -1)
  {
    print("WARNING: A null base sprite for a structure was returned! Structure type: " + structureType.ToString() + ", structure size: " + sizeType.ToString() + ", structure quality: " + qualityType.ToString() + ", variation index: " + variationIndex);

    return null;
  }

  /// <summary>
  /// Only StreetLight has sprites here, and every other structure type reaches the final null. Each
  /// size supports only some qualities: small supports Low and Medium, medium supports Low, and
  /// large supports Medium and High. Any other pairing returns null.
  /// </summary>
  public Sprite GetStructureVariationSprite(
    Enums.StructureType structureType, 
    Enums.ThreeStepScale sizeType, 
    Enums.QualityType qualityType, 
    int variationIndex = -1)
  {
    switch(structureType)
    {
      case Enums.StructureType.StreetLight:
        switch(sizeType)
        {
          case Enums.ThreeStepScale.Small:
            switch(qualityType)
            {
              case Enums.QualityType.Low:
                return smallLowLightPoleSprite;
              case Enums.QualityType.Medium:
                return smallMediumLightPoleSprite;
              default:
                return null;
            }

          case Enums.ThreeStepScale.Medium:
            switch(qualityType)
            {
              case Enums.QualityType.Low:
                return mediumLowLightPoleSprite;
              default:
                return null;
            }

          case Enums.ThreeStepScale.Large:
            switch(qualityType)
            {
              case Enums.QualityType.Medium:
                return largeMediumLightPoleSprite;
              case Enums.QualityType.High:
                // variationIndex indexes the array directly, so a large high-quality request must
                // pass an index within the array's bounds. The -1 default does not serve this
                // case.
                return largeHighLightPoleSprites[variationIndex];
              default:
                return null;
            }

          default:
            return null;
        }
    }

    return null;
  }

  /// <summary>
  /// Maps a sprite returned by GetStructureVariationSprite back to a shadow size using
  /// UnityEngine.Object equality against the pole fields. For example, largeMediumLightPoleSprite
  /// gives largeLightPoleShadow. A sprite that matches none of the six comparisons returns null.
  /// </summary>
  public Sprite GetSpecificShadowSpriteByVariationSprite(Sprite sprite)
  {
    if(sprite == smallLowLightPoleSprite || sprite == smallMediumLightPoleSprite || sprite == largeHighLightPoleSprites[0])
    {
      return smallLightPoleShadow;
    }
    else if (sprite == mediumLowLightPoleSprite || sprite == largeMediumLightPoleSprite || sprite == largeHighLightPoleSprites[1])
    {
      return largeLightPoleShadow;
    }

    return null;
  }

  /// <summary>
  /// Returns an edge prefab, not a sprite. CornerEdge maps to the outer corner and TurnEdge to the
  /// inner corner. Grass or any other foundation, and any builder type other than these three,
  /// return null.
  /// </summary>
  public GameObject GetTaxiwayEdge(
    Enums.FoundationType foundationType, 
    Enums.TaxiwayBuilderType taxiwayBuilderType)
  {
    switch(foundationType)
    {
      case Enums.FoundationType.Asphalt:
        if(taxiwayBuilderType == Enums.TaxiwayBuilderType.StraightEdge)
        {
          return taxiwayMarkingEdge;
        }
        else if(taxiwayBuilderType == Enums.TaxiwayBuilderType.CornerEdge)
        {
          return taxiwayMarkingOuterCorner;
        }
        else if(taxiwayBuilderType == Enums.TaxiwayBuilderType.TurnEdge)
        {
          return taxiwayMarkingInnerCorner;
        }
        break;

      case Enums.FoundationType.Concrete:
        if(taxiwayBuilderType == Enums.TaxiwayBuilderType.StraightEdge)
        {
          return taxiwayMarkingEdgeConcrete;
        }
        else if(taxiwayBuilderType == Enums.TaxiwayBuilderType.CornerEdge)
        {
          return taxiwayMarkingOuterCornerConcrete;
        }
        else if(taxiwayBuilderType == Enums.TaxiwayBuilderType.TurnEdge)
        {
          return taxiwayMarkingInnerCornerConcrete;
        }
        break;
    }

    return null;
  }

  /// <summary>
  /// The first five shapes have one sprite per foundation, and any foundation other than asphalt
  /// and concrete gets the grass sprite. The diagonal shapes use only the grass flag, so asphalt
  /// and concrete share one sprite. For example, FullOuterTurn on concrete returns
  /// taxiwayMarkingTwoDiagonal, the same sprite as on asphalt.
  /// </summary>
  public Sprite GetTaxiwayCenterPiece(
    Enums.BuilderPieceType builderPiece, 
    Enums.FoundationType foundation)
  {
    // Used only by the diagonal cases below. The cases for the first five shapes test foundation
    // directly instead.
    var grass = foundation == Enums.FoundationType.Grass;
    switch(builderPiece)
    {
      
      case Enums.BuilderPieceType.Straight:
        if(foundation == Enums.FoundationType.Asphalt)
        {
          return taxiwayMarkingCenter;
        }
        else if(foundation == Enums.FoundationType.Concrete)
        {
          return taxiwayMarkingCenterConcrete;
        }
        else
        {
          return taxiwayMarkingCenterGrass;
        }

      case Enums.BuilderPieceType.Turn:
        if(foundation == Enums.FoundationType.Asphalt)
        {
          return taxiwayMarkingCenterTurn;
        }
        else if (foundation == Enums.FoundationType.Concrete)
        {
          return taxiwayMarkingCenterTurnConcrete;
        }
        else
        {
          return taxiwayMarkingCenterTurnGrass;
        }

      case Enums.BuilderPieceType.TTurn:
        if(foundation == Enums.FoundationType.Asphalt)
        {
          return taxiwayMarkingCenterTTurn;
        }
        else if (foundation == Enums.FoundationType.Concrete)
        {
          return taxiwayMarkingCenterTTurnConcrete;
        }
        else
        {
          return taxiwayMarkingCenterTTurnGrass;
        }

      case Enums.BuilderPieceType.XTurn:
        if(foundation == Enums.FoundationType.Asphalt)
        {
          return taxiwayMarkingCenterXTurn;
        }
        else if (foundation == Enums.FoundationType.Concrete)
        {
          return taxiwayMarkingCenterXTurnConcrete;
        }
        else
        {
          return taxiwayMarkingCenterXTurnGrass;
        }

      case Enums.BuilderPieceType.End:
        if(foundation == Enums.FoundationType.Asphalt)
        {
          return taxiwayMarkingCenterEnd;
        }
        else if (foundation == Enums.FoundationType.Concrete)
        {
          return taxiwayMarkingCenterEndConcrete;
        }
        else
        {
          return taxiwayMarkingCenterEndGrass;
        }
      
      case Enums.BuilderPieceType.Center:
        return grass ? taxiwayMarkingCenterDiagonalGrass : taxiwayMarkingCenterDiagonal;

      case Enums.BuilderPieceType.FullInnerTurn:
        return grass ? taxiwayMarkingSingleDiagonalGrass : taxiwayMarkingSingleDiagonal;

      case Enums.BuilderPieceType.FullDiagonal:
        return grass ? taxiwayMarkingDiagonalGrass : taxiwayMarkingDiagonal;

      case Enums.BuilderPieceType.FullOuterTurn:
        return grass ? taxiwayMarkingTwoDiagonalGrass : taxiwayMarkingTwoDiagonal;

      case Enums.BuilderPieceType.FullThreePoint:
        return grass ? taxiwayMarkingThreeDiagonalGrass : taxiwayMarkingThreeDiagonal;
      
      case Enums.BuilderPieceType.FullTTurn:
        return grass ? taxiwayMarkingDiagonalTGrass : taxiwayMarkingDiagonalT;
      
      case Enums.BuilderPieceType.SingleTTurn:
        return grass ? taxiwayMarkingSpecialTGrass : taxiwayMarkingSpecialT;

      case Enums.BuilderPieceType.FullCornerStraight:
        return grass ? taxiwayMarkingStraightCornerGrass : taxiwayMarkingStraightCorner;

      case Enums.BuilderPieceType.FullCornerStraightFlipped:
        return grass ? taxiwayMarkingStraightCornerFlippedGrass : taxiwayMarkingStraightCornerFlipped;
    }

    // Reached for shapes that have no case here, such as DoubleEnd.
    return null;
  }

  /// <summary>
  /// Utils.RandomItemInCollection makes the choice, so repeated calls with the same size can return
  /// different sprites.
  /// </summary>
  public Sprite GetRandomWasteDepotSideBaySprite(Enums.ThreeStepScale spriteTypeSize)
  {
    switch(spriteTypeSize)
    {
      case Enums.ThreeStepScale.Small:
        return Utils.RandomItemInCollection(smallWasteDepotSideBays);

      case Enums.ThreeStepScale.Large:
        return Utils.RandomItemInCollection(largeWasteDepotSideBays);

      default:
        return null;
    }
  }

  /// <summary>
  /// Small and Medium runways share the small sprites. For Large runways, type 2 selects aiming
  /// marks A and type 3 selects aiming marks B.
  /// </summary>
  public Sprite GetRunwayPiece(
    Enums.ThreeStepScale runwaySize,
    Enums.FoundationType foundation,
    int type)
  {
    switch(runwaySize)
    {
      case Enums.ThreeStepScale.Small:
      case Enums.ThreeStepScale.Medium:
        switch (foundation)
        {
          // Grass runways have no aiming-mark sprite, so type 2 on grass returns null.
          case Enums.FoundationType.Grass:
            switch (type)
            {
              case 0:
                return runwayMiddleSmallGrass;

              case 1:
                return runwayEndSmallGrass;

              default:
                return null;
            }

          case Enums.FoundationType.Asphalt:
            switch (type)
            {
              case 0:
                return runwayMiddleSmallAsphalt;

              case 1:
                return runwayEndSmallAsphalt;

              case 2:
                return runwayAimsSmallAsphalt;

              default:
                return null;
            }

          // Concrete, and any foundation other than grass and asphalt, uses the concrete set.
          default:
            switch (type)
            {
              case 0:
                return runwayMiddleSmallConcrete;

              case 1:
                return runwayEndSmallConcrete;

              case 2:
                return runwayAimsSmallConcrete;

              default:
                return null;
            }
        }

      case Enums.ThreeStepScale.Large:
        // Large runways have no grass set, so grass takes the concrete branch. A type outside 0 to
        // 3 matches no inner case, reaches the break and then the final null. For example,
        // GetRunwayPiece(Large, Asphalt, 4) returns null.
        if (foundation == Enums.FoundationType.Asphalt)
        {
          switch(type)
          {
            case 0:
              return runwayMiddleLargeAsphalt;

            case 1:
              return runwayEndLargeAsphalt;

            case 2:
              return runwayAimsALargeAsphalt;

            case 3:
              return runwayAimsBLargeAsphalt;
          }
        }
        else
        {
          switch(type)
          {
            case 0:
              return runwayMiddleLargeConcrete;

            case 1:
              return runwayEndLargeConcrete;

            case 2:
              return runwayAimsALargeConcrete;

            case 3:
              return runwayAimsBLargeConcrete;
          }
        }
        break;
    }

    return null;
  }

  /// <summary>
  /// Only Medium and Large sizes have exit sprites, so Small returns null. Quality, not foundation,
  /// picks the surface: Medium quality gives asphalt, and any other quality gives concrete.
  /// Variation 0 gives the normal exit and any other value gives the fast exit. For example, (High,
  /// Large, 1) returns runwayFastExitConcreteLarge.
  /// </summary>
  public Sprite GetRunwayExitSprite(
    Enums.QualityType quality, 
    Enums.ThreeStepScale size, 
    int variation)
  {
    switch(size)
    {
      case Enums.ThreeStepScale.Medium:
        if (quality == Enums.QualityType.Medium)
        {
          return variation == 0 ? runwayExitAsphalt : runwayFastExitAsphalt;
        }
        else
        {
          return variation == 0 ? runwayExitConcrete : runwayFastExitConcrete;
        }

      case Enums.ThreeStepScale.Large:
        if (quality == Enums.QualityType.Medium)
        {
          return variation == 0 ? runwayExitAsphaltLarge : runwayFastExitAsphaltLarge;
        }
        else
        {
          return variation == 0 ? runwayExitConcreteLarge : runwayFastExitConcreteLarge;
        }
    }

    return null;
  }

  /// <summary>
  /// Only the sidewalk grid id has a sprite here. Every other id returns null.
  /// </summary>
  public Sprite GetTileableSprite(byte id)
  {
    if(id == GridData.SideWalk.Id)
    {
      return sidewalk;
    }

    return null;
  }
}
