/*
 * Holds the inspector-assigned sprite sets for placeable items and maps an item type, size,
 * quality and variation index to one sprite, returning null when no branch matches.
 * GetItemVariationSprite and GetItemBaseSprite walk the same nested switches over separate arrays,
 * and both index those arrays directly with the caller's variationIndex. Logotype items go to
 * GetLogotypeFromBusinessName, which picks from the rendered airport logo, the active airline and
 * franchise list, or the stickers list that LoadStickers fills on first need from two Stickers
 * folders on disk. The other methods are fixed lookup tables: builder-piece sprites for counter
 * tops and hedges, and a wear rate, dirt rate and filth type for each interaction item group.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Holds no runtime state apart from the stickers list; every other field is set in the inspector
/// and only read by the lookup methods below.
/// </summary>
public class DataPlaceholderItems : SingletonNonDestroy<DataPlaceholderItems>
{
    /// <summary>
    /// The arrays below are indexed directly by variationIndex in the lookup methods, so an array's
    /// length sets the valid variation indices for that item, size and quality. An index at or past
    /// the end, or below zero, throws instead of returning null. The headers only group the fields
    /// in the inspector.
    /// </summary>
    [Space]
    [Header("Furniture sprites")]
 
    [Header("Chair sprites")]
    public Sprite[] lowQualityChairSprites;

    [Header("----------------")]
    public Sprite[] mediumQualityChairSprites;

    [Header("----------------")]
    public Sprite[] highQualityChairSprites;

    [Space]
    [Header("Table sprites")]
    public Sprite[] lowQualitySmallTableSprites;

    [Space]
    public Sprite[] mediumQualitySmallTableSprites;

    [Space]
    public Sprite[] highQualitySmallTableSprites;

    [Header("----------------")]
    public Sprite[] lowQualityMediumTableSprites;

    [Space]
    public Sprite[] mediumQualityMediumTableSprites;

    [Space]
    public Sprite[] highQualityMediumTableSprites;

    [Header("----------------")]
    public Sprite[] lowQualityLargeTableSprites;

    [Space]
    public Sprite[] mediumQualityLargeTableSprites;

    [Space]
    public Sprite[] highQualityLargeTableSprites;


    [Space]
    [Header("Armchair sprites")]
    public Sprite[] lowQualityArmchairSprites;

    [Header("----------------")]
    public Sprite[] mediumQualityArmchairSprites;

    [Header("----------------")]
    public Sprite[] highQualityArmchairSprites;


    [Space]
    [Header("Sofa sprites")]
    public Sprite[] lowQualitySofaSprites;

    [Header("----------------")]
    public Sprite[] mediumQualitySofaSprites;

    [Header("----------------")]
    public Sprite[] highQualitySofaSprites;

    [Space]
    [Header("Bench sprites")]
    public Sprite[] lowQualityBenchSprites;

    [Header("----------------")]
    public Sprite[] mediumQualityBenchSprites;

    [Header("----------------")]
    public Sprite[] highQualityBenchSprites;


    [Space]
    [Header("Plant sprites")]

    public Sprite[] lowQualitySmallPlantSprites;
    /// <summary>
    /// Base layer for low quality small plants, read by GetItemBaseSprite with the same
    /// variationIndex that reads lowQualitySmallPlantSprites, so the two arrays should stay the
    /// same length. Medium and high quality plants have no base array.
    /// </summary>
    public Sprite[] lowQualitySmallPlantBaseSprites;

    [Space]
    public Sprite[] mediumQualitySmallPlantSprites;

    [Space]
    public Sprite[] highQualitySmallPlantSprites;

    [Header("----------------")]
    public Sprite[] lowQualityMediumPlantSprites;

    [Space]
    public Sprite[] mediumQualityMediumPlantSprites;

    [Space]
    public Sprite[] highQualityMediumPlantSprites;

    [Header("----------------")]
    public Sprite[] lowQualityLargePlantSprites;

    [Space]
    public Sprite[] mediumQualityLargePlantSprites;

    [Space]
    public Sprite[] highQualityLargePlantSprites;

    /// <summary>
    /// Only medium and high quality small bus shelters have sprites; a low quality small shelter,
    /// or any medium or large shelter, resolves to null.
    /// </summary>
    [Space]
    [Header("Bus Sheler sprites")]
    public Sprite[] mediumQualitySmallBusShelterSprites;

    [Header("----------------")]
    public Sprite[] highQualitySmallBusShelterSprites;

    [Space]
    [Header("Shelf sprites")]
    public Sprite[] lowQualitySmallShelfSprites;
    /// <summary>
    /// Each small shelf quality has a variation array and a matching base array, both read with one
    /// variationIndex, so each pair should have the same length.
    /// </summary>
    public Sprite[] lowQualitySmallShelfBaseSprites;

    [Space]
    public Sprite[] mediumQualitySmallShelfSprites;
    public Sprite[] mediumQualitySmallShelfBaseSprites;

    [Space]
    public Sprite[] highQualitySmallShelfSprites;
    public Sprite[] highQualitySmallShelfBaseSprites;

    [Header("----------------")]
    public Sprite[] lowQualityMediumShelfSprites;

    /// <summary>
    /// Serve the small medium quality ModularSofa: the variation lookup reads
    /// cornerCafeSeatingSprites and the base lookup reads cornerCafeSeatingCoverSprites at the same
    /// index.
    /// </summary>
    [Header("----------------")]
    public Sprite[] cornerCafeSeatingSprites;
    public Sprite[] cornerCafeSeatingCoverSprites;

    /// <summary>
    /// Food counters are chosen by size alone: Small reads the small array, Medium the medium
    /// array, and quality is ignored.
    /// </summary>
    [Header("----------------")]
    public Sprite[] smallFoodCounterSprites;
    public Sprite[] mediumFoodCounterSprites;

    [Space]
    [Header("----------------")]
    public Sprite[] vendingMachineSprites;


    /// <summary>
    /// Read by size rather than variation: element 0 for Small and element 1 for Medium, so the
    /// array needs at least two entries.
    /// </summary>
    [Space]
    [Header("AOTY Statue sprites")]
    public Sprite[] airportOfTheYearStatueSprites;
    
    /// <summary>
    /// Only the Small size reads this array, indexed by variationIndex.
    /// </summary>
    [Header("----------------")]
    [Space]
    [Header("Statue sprites")]
    public Sprite[] statueSprites;
    
    /// <summary>
    /// GetGenericPieceTypeByItem maps the CounterTop piece types onto these sprites; its Straight
    /// case returns straightCounterSprite, not the rotated one.
    /// </summary>
    [Header("----------------")]
    [Space]
    [Header("Counter Top sprites")]
    public Sprite straightCounterSprite;
    public Sprite straightRotatedCounterSprite;
    public Sprite turnCounterSprite;
    public Sprite tTurnCounterSprite;
    public Sprite xTurnCounterSprite;
    public Sprite endCounterSprite;
    public Sprite dEndCounterSprite;

    [Space]
    [Header("Buffet sprites")]
    public Sprite buffetEmptySprite;
    public Sprite[] buffetFullSprites;

    /// <summary>
    /// Hedge pieces map one to one from builder piece types in GetGenericPieceTypeByItem, with Turn
    /// giving hedgeCornerSprite and the Full and Center types giving the remaining fields.
    /// </summary>
    [Space]
    [Header("Hedge sprites")]
    public Sprite hedgeStraightSprite;
    public Sprite hedgeStraightRotatedSprite;
    public Sprite hedgeCornerSprite;
    public Sprite hedgeTTurnSprite;
    public Sprite hedgeXTurnSprite;
    public Sprite hedgeEndSprite;
    public Sprite hedgeDEndSprite;
    public Sprite centerHedgeSprite;
    public Sprite fullInnerHedgeSprite;
    public Sprite fullTTurnHedgeSprite;
    public Sprite fullOuterHedgeSprite;
    public Sprite fullStraightHedgeSprite;
    public Sprite fullCornerStraightHedgeSprite;
    public Sprite fullCornerStraightFlipHedgeSprite;
    public Sprite fullDiagonalHedgeSprite;
    public Sprite fullThreePointHedgeSprite;

    [Space]
    [Header("Item icons")]
    public Sprite chairIcon;
    public Sprite armchairIcon;
    public Sprite cafeSeatingIcon;
    public Sprite tableIcon;
    public Sprite sofaIcon;
    public Sprite benchIcon;
    public Sprite gateSeatingIcon;
    public Sprite smallPlantIcon;
    public Sprite mediumPlantIcon;
    public Sprite largePlantIcon;
    public Sprite busShelterIcon;
    public Sprite smallDoorIcon;
    public Sprite mediumDoorIcon;
    public Sprite largeDoorIcon;
    public Sprite smallWindowIcon;
    public Sprite mediumWindowIcon;
    public Sprite largeWindowIcon;
    public Sprite informationDeskIcon;
    public Sprite boardingDeskIcon;
    public Sprite checkinDeskIcon;
    public Sprite cafeCounterIcon;
    public Sprite foodCounterIcon;
    public Sprite drinkCounterIcon;
    public Sprite smallStandIcon;
    public Sprite mediumStandIcon;
    public Sprite smallShelfIcon;
    public Sprite mediumShelfIcon;
    public Sprite largeShelfIcon;
    public Sprite smallSecurityCheckpointIcon;
    public Sprite mediumSecurityCheckpointIcon;
    public Sprite largeSecurityCheckpointIcon;
    public Sprite holidayTreeIcon;
    public Sprite decorationSprite;
    public Sprite statueIcon;
    public Sprite stairIcon;
    public Sprite walkalatorIcon;
    public Sprite flowerIcon;
    public Sprite stoveIcon;
    public Sprite vendingMachineIcon;
    public Sprite passportDeskIcon;

    [Space]
    [Header("Conveyor belts")]
    public Sprite conveyorBelt;
    public Sprite conveyorBeltColored;
    public Sprite conveyorBeltEscalatorUp;
    public Sprite conveyorBeltEscalatorDown;
    public Sprite conveyorBeltTiltTray;
    public Sprite conveyorBeltHighSpeed;
    public Sprite conveyorBeltHighSpeedEscalatorUp;
    public Sprite conveyorBeltHighSpeedEscalatorDown;
    public Sprite conveyorBeltEscalatorUpSprite;
    public Sprite conveyorBeltEscalatorDownSprite;

    [Space] public Sprite modularSofaPlaceableNormal;
    public Sprite modularSofaPlaceableAlternative;

    /// <summary>
    /// Filled by LoadStickers, with entries from the save folder first and custom entries after
    /// them, so a sticker's variation index depends on that load order. GetLogotypeFromBusinessName
    /// reloads it whenever it is null or empty.
    /// </summary>
    public List<Sticker> stickers;

    /// <summary>
    /// Returns the base sprite that pairs with a variation sprite, using the same nested switch as
    /// GetItemVariationSprite. Only five combinations return a sprite: low quality small plants,
    /// each quality of small shelf, and medium quality small ModularSofa. Every other input,
    /// including item types with no case here such as Bench, falls through to the warning and
    /// returns null. The index is not bounds-checked.
    /// </summary>
    public Sprite GetItemBaseSprite(Enums.ItemType itemType, Enums.ThreeStepScale sizeType,
        Enums.QualityType qualityType, int variationIndex)
    {
        switch (itemType)
        {
            case Enums.ItemType.Chair:
                switch (qualityType)
                {
                    case Enums.QualityType.Low:
                        break;
                    case Enums.QualityType.Medium:
                        break;
                    case Enums.QualityType.High:
                        break;
                }

                break;
            case Enums.ItemType.Table:
                switch (sizeType)
                {
                    case Enums.ThreeStepScale.Small:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                break;
                            case Enums.QualityType.Medium:
                                break;
                            case Enums.QualityType.High:
                                break;
                        }

                        break;
                    case Enums.ThreeStepScale.Medium:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                break;
                            case Enums.QualityType.Medium:
                                break;
                            case Enums.QualityType.High:
                                break;
                        }

                        break;
                    case Enums.ThreeStepScale.Large:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                break;
                            case Enums.QualityType.Medium:
                                break;
                            case Enums.QualityType.High:
                                break;
                        }
                        break;
                }

                break;
            case Enums.ItemType.Armchair:
                switch (qualityType)
                {
                    case Enums.QualityType.Low:
                        break;
                    case Enums.QualityType.Medium:
                        break;
                    case Enums.QualityType.High:
                        break;
                }

                break;
            case Enums.ItemType.Sofa:
                switch (qualityType)
                {
                    case Enums.QualityType.Low:
                        break;
                    case Enums.QualityType.Medium:
                        break;
                    case Enums.QualityType.High:
                        break;
                }

                break;
            case Enums.ItemType.Plant:
                switch (sizeType)
                {
                    case Enums.ThreeStepScale.Small:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                // The only plant combination with a base layer; the medium and
                                // high branches break and reach the warning.
                                return lowQualitySmallPlantBaseSprites[variationIndex];
                            case Enums.QualityType.Medium:
                                break;
                            case Enums.QualityType.High:
                                break;
                        }

                        break;
                    case Enums.ThreeStepScale.Medium:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                break;
                            case Enums.QualityType.Medium:
                                break;
                            case Enums.QualityType.High:
                                break;
                        }

                        break;
                    case Enums.ThreeStepScale.Large:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                break;
                            case Enums.QualityType.Medium:
                                break;
                            case Enums.QualityType.High:
                                break;
                        }
                        break;
                }
                break;
            
            case Enums.ItemType.BusShelter:
                switch (sizeType)
                {
                    case Enums.ThreeStepScale.Medium:
                        break;
                    case Enums.ThreeStepScale.Large:
                        break;
                    case Enums.ThreeStepScale.Small:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                break;
                            case Enums.QualityType.Medium:
                                break;
                            case Enums.QualityType.High:
                                break;
                        }
                        break;
                }
                break;
            
            case Enums.ItemType.Shelf:
                switch (sizeType)
                {
                    case Enums.ThreeStepScale.Medium:
                        break;
                    case Enums.ThreeStepScale.Large:
                        break;
                    case Enums.ThreeStepScale.Small:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                // The same variationIndex picks the shelf base and, in
                                // GetItemVariationSprite, the shelf top, so the two lookups stay
                                // aligned.
                                return lowQualitySmallShelfBaseSprites[variationIndex];
                            case Enums.QualityType.Medium:
                                return mediumQualitySmallShelfBaseSprites[variationIndex];
                            case Enums.QualityType.High:
                                return highQualitySmallShelfBaseSprites[variationIndex];
                        }
                        break;
                }
                break;
            
            case Enums.ItemType.ModularSofa:
                switch (sizeType)
                {
                    case Enums.ThreeStepScale.Medium:
                        break;
                    case Enums.ThreeStepScale.Large:
                        break;
                    case Enums.ThreeStepScale.Small:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                break;
                            case Enums.QualityType.Medium:
                                // The cover for medium quality small modular seating; low and high
                                // quality return null from this method even though
                                // GetItemVariationSprite gives a sprite for High.
                                return cornerCafeSeatingCoverSprites[variationIndex];
                            case Enums.QualityType.High:
                                break;
                        }
                        break;
                }
                break;
        }

        // Reached by every branch that does not return. print writes through the normal Unity log,
        // so this message is an info entry and not a warning or error.
        print("WARNING: A null base sprite for an item was returned! Item type: " + itemType.ToString() +
              ", item size: " + sizeType.ToString() + ", item quality: " + qualityType.ToString() + ", variation index: " + variationIndex);

        return null;
    }


    /// <summary>
    /// Returns the main sprite for an item. Chairs, armchairs, sofas and benches select by quality
    /// only and ignore sizeType; tables and plants select by size and then quality. Food counters,
    /// statues and the award statue select by size, and logotypes go to
    /// GetLogotypeFromBusinessName. For example, a Medium size, High quality Table with index 2
    /// returns highQualityMediumTableSprites[2]. Combinations with no sprite return null without
    /// any log.
    /// </summary>
    public Sprite GetItemVariationSprite(Enums.ItemType itemType, Enums.ThreeStepScale sizeType,
        Enums.QualityType qualityType, int variationIndex)
    {
        switch (itemType)
        {
            case Enums.ItemType.Chair:
                switch (qualityType)
                {
                    case Enums.QualityType.Low:
                        // sizeType is never looked at for chairs, so every size of chair shares
                        // these three arrays.
                        return lowQualityChairSprites[variationIndex];
                    case Enums.QualityType.Medium:
                        return mediumQualityChairSprites[variationIndex];
                    case Enums.QualityType.High:
                        return highQualityChairSprites[variationIndex];
                }

                break;
            case Enums.ItemType.Table:
                switch (sizeType)
                {
                    case Enums.ThreeStepScale.Small:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                return lowQualitySmallTableSprites[variationIndex];
                            case Enums.QualityType.Medium:
                                return mediumQualitySmallTableSprites[variationIndex];
                            case Enums.QualityType.High:
                                return highQualitySmallTableSprites[variationIndex];
                        }

                        break;
                    case Enums.ThreeStepScale.Medium:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                return lowQualityMediumTableSprites[variationIndex];
                            case Enums.QualityType.Medium:
                                return mediumQualityMediumTableSprites[variationIndex];
                            case Enums.QualityType.High:
                                return highQualityMediumTableSprites[variationIndex];
                        }

                        break;
                    case Enums.ThreeStepScale.Large:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                return lowQualityLargeTableSprites[variationIndex];
                            case Enums.QualityType.Medium:
                                return mediumQualityLargeTableSprites[variationIndex];
                            case Enums.QualityType.High:
                                return highQualityLargeTableSprites[variationIndex];
                        }

                        break;
                }

                break;
            case Enums.ItemType.Armchair:
                switch (qualityType)
                {
                    case Enums.QualityType.Low:
                        return lowQualityArmchairSprites[variationIndex];
                    case Enums.QualityType.Medium:
                        return mediumQualityArmchairSprites[variationIndex];
                    case Enums.QualityType.High:
                        return highQualityArmchairSprites[variationIndex];
                }

                break;
            case Enums.ItemType.Sofa:
                switch (qualityType)
                {
                    case Enums.QualityType.Low:
                        return lowQualitySofaSprites[variationIndex];
                    case Enums.QualityType.Medium:
                        return mediumQualitySofaSprites[variationIndex];
                    case Enums.QualityType.High:
                        return highQualitySofaSprites[variationIndex];
                }

                break;
            case Enums.ItemType.Bench:
                switch (qualityType)
                {
                    case Enums.QualityType.Low:
                        return lowQualityBenchSprites[variationIndex];
                    case Enums.QualityType.Medium:
                        return mediumQualityBenchSprites[variationIndex];
                    case Enums.QualityType.High:
                        return highQualityBenchSprites[variationIndex];
                }

                break;
            case Enums.ItemType.Plant:
                switch (sizeType)
                {
                    case Enums.ThreeStepScale.Small:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                return lowQualitySmallPlantSprites[variationIndex];
                            case Enums.QualityType.Medium:
                                return mediumQualitySmallPlantSprites[variationIndex];
                            case Enums.QualityType.High:
                                return highQualitySmallPlantSprites[variationIndex];
                        }

                        break;
                    case Enums.ThreeStepScale.Medium:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                return lowQualityMediumPlantSprites[variationIndex];
                            case Enums.QualityType.Medium:
                                return mediumQualityMediumPlantSprites[variationIndex];
                            case Enums.QualityType.High:
                                return highQualityMediumPlantSprites[variationIndex];
                        }

                        break;
                    case Enums.ThreeStepScale.Large:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                return lowQualityLargePlantSprites[variationIndex];
                            case Enums.QualityType.Medium:
                                return mediumQualityLargePlantSprites[variationIndex];
                            case Enums.QualityType.High:
                                return highQualityLargePlantSprites[variationIndex];
                        }

                        break;
                }

                break;
            // sizeType is ignored for all three logotype sizes. Unlike the array branches, an
            // index at or past the available entries does not throw here but falls back to the
            // airport logo.
            case Enums.ItemType.SmallLogotype:
            case Enums.ItemType.MediumLogotype:
            case Enums.ItemType.LargeLogotype:
                // Uses the same lookup as GetLogotypeFromBusinessName. Low gives the rendered
                // airport logo, Medium indexes airlines then franchises, and other qualities give
                // a sticker.
                return GetLogotypeFromBusinessName(qualityType, variationIndex, out _);
            
            // Only the Small size has sprites, and only for Medium and High quality; the Low case
            // breaks to the null return.
            case Enums.ItemType.BusShelter:
                switch (sizeType)
                {
                    case Enums.ThreeStepScale.Medium:
                        break;
                    case Enums.ThreeStepScale.Large:
                        break;
                    case Enums.ThreeStepScale.Small:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                break;
                            case Enums.QualityType.Medium:
                                return mediumQualitySmallBusShelterSprites[variationIndex];
                            case Enums.QualityType.High:
                                return highQualitySmallBusShelterSprites[variationIndex];
                        }

                        break;
                }
                break;
            
            case Enums.ItemType.Shelf:
                switch (sizeType)
                {
                    case Enums.ThreeStepScale.Medium:
                        break;
                    case Enums.ThreeStepScale.Large:
                        break;
                    case Enums.ThreeStepScale.Small:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                return lowQualitySmallShelfSprites[variationIndex];
                            case Enums.QualityType.Medium:
                                return mediumQualitySmallShelfSprites[variationIndex];
                            case Enums.QualityType.High:
                                return highQualitySmallShelfSprites[variationIndex];
                        }

                        break;
                }
                break;
            
            case Enums.ItemType.ModularSofa:
                switch (sizeType)
                {
                    case Enums.ThreeStepScale.Medium:
                        break;
                    case Enums.ThreeStepScale.Large:
                        break;
                    case Enums.ThreeStepScale.Small:
                        switch (qualityType)
                        {
                            case Enums.QualityType.Low:
                                break;
                            case Enums.QualityType.Medium:
                                return cornerCafeSeatingSprites[variationIndex];
                            case Enums.QualityType.High:
                                // High quality small modular seating reuses the armchair array, so
                                // its valid indices are bounded by highQualityArmchairSprites.
                                return highQualityArmchairSprites[variationIndex];
                        }

                        break;
                }
                break;
            
            // Quality is ignored for food counters, and the Large size breaks to a null return.
            case Enums.ItemType.FoodCounter:
                switch (sizeType)
                {
                    case Enums.ThreeStepScale.Medium:
                        return mediumFoodCounterSprites[variationIndex];
                    case Enums.ThreeStepScale.Large:
                        break;
                    case Enums.ThreeStepScale.Small:
                        return smallFoodCounterSprites[variationIndex];
                }
                break;
            // variationIndex is ignored: Small always gives element 0, Medium element 1, and Large
            // returns null.
            case Enums.ItemType.AirportOfTheYearStatue:
                switch (sizeType)
                {
                    case Enums.ThreeStepScale.Small:
                        return airportOfTheYearStatueSprites[0];
                    case Enums.ThreeStepScale.Medium:
                        return airportOfTheYearStatueSprites[1];
                }
                break;
            // Only the Small statue size resolves; Medium and Large return null.
            case Enums.ItemType.Statue:
                switch (sizeType)
                {
                    case Enums.ThreeStepScale.Small:
                        return statueSprites[variationIndex];
                }
                break;
        }

        // Reached silently by every unmatched combination and by any item type without a case,
        // such as Hedge or CounterTop, which use GetGenericPieceTypeByItem instead.
        return null;
    }


    /// <summary>
    /// Resolves a logotype by quality and index and reports the chosen business or sticker name
    /// through name. Low gives the rendered airport logo, Medium indexes active airlines and then
    /// active franchises, and every other quality indexes the sticker list. Any index at or past
    /// the end of its list also gives the airport logo, and name is set to an empty string on every
    /// fallback path.
    /// </summary>
    public Sprite GetLogotypeFromBusinessName(Enums.QualityType qualityType, int variationIndex, out string name)
    {
        if (qualityType == Enums.QualityType.Low) //if the quality level is low, return the empty logotype sprite
        {
            name = "";
            return DataPlaceholder.Instance.GetRenderedAirportLogo();
        }
        
        if (qualityType == Enums.QualityType.Medium) //if the quality level is medium, return the business logotype sprite
        {
            // Rebuilt on every call from the currently active businesses, with airlines before
            // franchises. Indices therefore move when businesses become active or inactive: with 3
            // airlines and 2 franchises, index 3 is the first franchise, and dropping one airline
            // makes index 3 the second franchise.
            List<BusinessModel> businessList = new List<BusinessModel>();
            businessList.AddRange(BusinessController.Instance.GetListOfActiveBusinessesByType<AirlineModel>());
            businessList.AddRange(BusinessController.Instance.GetListOfActiveBusinessesByType<FranchiseModel>());
            
            // Only the upper bound is checked. With 5 businesses, index 5 or higher falls back to
            // the airport logo, while a negative index is passed to the list and throws.
            if (variationIndex >= businessList.Count)
            {
                name = "";
                return DataPlaceholder.Instance.GetRenderedAirportLogo();
            }

            name = businessList[variationIndex].businessName;
            return businessList[variationIndex].BusinessLogo;
        }
        
        // Loads on first use. If both sticker folders hold no PNG files, the list stays empty, so
        // every later call loads again.
        if(stickers == null || stickers.Count == 0) //If the stickers are not loaded yet, load it
            LoadStickers();
        
        // Reached by every quality other than Low and Medium. As above, only the upper bound is
        // checked, so the index must not be negative.
        if (variationIndex >= stickers.Count) //if the sticker count is outside the array bounds
        {
            name = "";
            return DataPlaceholder.Instance.GetRenderedAirportLogo();
        }
        name = stickers[variationIndex].name;
        return stickers[variationIndex].sprite;
    }

    /// <summary>
    /// Returns null for every sprite passed in.
    /// </summary>
    public Sprite GetSpecificShadowSpriteByVariationSprite(Sprite sprite)
    {
        return null;
    }

    /// <summary>
    /// Maps a builder piece type to a sprite for counter tops and hedges only; any other item type,
    /// or a piece type with no case for that item, returns null.
    /// </summary>
    public Sprite GetGenericPieceTypeByItem(Enums.BuilderPieceType pieceType, Enums.ItemType itemType)
    {
        switch (itemType)
        {
            // Counter tops cover only the six basic piece types; Center and all Full piece types
            // fall through to null, while hedges handle all of them.
            case Enums.ItemType.CounterTop:
                switch (pieceType)
                {
                    case Enums.BuilderPieceType.Straight:
                        return straightCounterSprite;
                    case Enums.BuilderPieceType.Turn:
                        return turnCounterSprite;
                    case Enums.BuilderPieceType.TTurn:
                        return tTurnCounterSprite;
                    case Enums.BuilderPieceType.XTurn:
                        return xTurnCounterSprite;
                    case Enums.BuilderPieceType.End:
                        return endCounterSprite;
                    case Enums.BuilderPieceType.DoubleEnd:
                        return dEndCounterSprite;
                }

                break;

            case Enums.ItemType.Hedge:
                switch (pieceType)
                {
                    case Enums.BuilderPieceType.Straight:
                        return hedgeStraightSprite;
                    case Enums.BuilderPieceType.Turn:
                        return hedgeCornerSprite;
                    case Enums.BuilderPieceType.TTurn:
                        return hedgeTTurnSprite;
                    case Enums.BuilderPieceType.XTurn:
                        return hedgeXTurnSprite;
                    case Enums.BuilderPieceType.End:
                        return hedgeEndSprite;
                    case Enums.BuilderPieceType.DoubleEnd:
                        return hedgeDEndSprite;
                    case Enums.BuilderPieceType.Center:
                        return centerHedgeSprite;
                    case Enums.BuilderPieceType.FullInnerTurn:
                        return fullInnerHedgeSprite;
                    case Enums.BuilderPieceType.FullTTurn:
                        return fullTTurnHedgeSprite;
                    case Enums.BuilderPieceType.FullOuterTurn:
                        return fullOuterHedgeSprite;
                    case Enums.BuilderPieceType.FullStraight:
                        return fullStraightHedgeSprite;
                    case Enums.BuilderPieceType.FullCornerStraight:
                        return fullCornerStraightHedgeSprite;
                    case Enums.BuilderPieceType.FullCornerStraightFlipped:
                        return fullCornerStraightFlipHedgeSprite;
                    case Enums.BuilderPieceType.FullDiagonal:
                        return fullDiagonalHedgeSprite;
                    case Enums.BuilderPieceType.FullThreePoint:
                        return fullThreePointHedgeSprite;
                }

                break;
        }

        return null;
    }

    /// <summary>
    /// Returns a fixed wear rate for each interaction group, with no other state involved. Relief
    /// and wash items wear fastest at 0.01, ten times the 0.001 of seats, conveyor belts and
    /// information displays. Desks wear at 0.0005, trash and food items at 0.0001, and any other
    /// group returns 0.
    /// </summary>
    public float GetInteractionItemConditionReductionRate(Enums.InteractionItemGroup interactionItemGroup)
    {
        switch (interactionItemGroup)
        {
            case Enums.InteractionItemGroup.Seats:
                return 0.001f;
            case Enums.InteractionItemGroup.ReliefItems:
            case Enums.InteractionItemGroup.WashItems:
                return 0.01f;
            case Enums.InteractionItemGroup.ConveyorBelts:
            case Enums.InteractionItemGroup.InformationDisplays:
                return 0.001f;
            case Enums.InteractionItemGroup.TrashItems:
            case Enums.InteractionItemGroup.FoodItems:
                return 0.0001f;
            case Enums.InteractionItemGroup.Desks:
            case Enums.InteractionItemGroup.InformationDesks:
                return 0.0005f;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Returns a fixed dirt rate for each interaction group. Relief, wash and trash items get 0.05,
    /// which is 12.5 times the 0.004 of seats, and desks get 0.001. Groups not listed return 0, so
    /// conveyor belts lose condition at 0.001 but never lose cleanliness.
    /// </summary>
    public float GetInteractionItemCleanlinessReductionRate(Enums.InteractionItemGroup interactionItemGroup)
    {
        switch (interactionItemGroup)
        {
            case Enums.InteractionItemGroup.Seats:
                return 0.004f;
            case Enums.InteractionItemGroup.ReliefItems:
            case Enums.InteractionItemGroup.WashItems:
            case Enums.InteractionItemGroup.TrashItems:
                return 0.05f;
            case Enums.InteractionItemGroup.Desks:
            case Enums.InteractionItemGroup.InformationDesks:
                return 0.001f;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Chooses the kind of filth an interaction group produces: dust for seats and both desk
    /// groups, fluids for relief items, water for wash items, and trash for trash items.
    /// </summary>
    public Enums.FilthTileType GetInteractionItemFilthTileType(Enums.InteractionItemGroup interactionItemGroup)
    {
        switch (interactionItemGroup)
        {
            case Enums.InteractionItemGroup.Seats:
            case Enums.InteractionItemGroup.Desks:
            case Enums.InteractionItemGroup.InformationDesks:
                return Enums.FilthTileType.Dust;
            case Enums.InteractionItemGroup.ReliefItems:
                return Enums.FilthTileType.HumanBodyFluids;
            case Enums.InteractionItemGroup.WashItems:
                return Enums.FilthTileType.Water;
            case Enums.InteractionItemGroup.TrashItems:
                return Enums.FilthTileType.Trash;
            // Any other group, such as food items or conveyor belts, is also given the body fluid
            // type.
            default:
                return Enums.FilthTileType.HumanBodyFluids;
        }
    }

    /// <summary>
    /// Rebuilds the stickers list from two folders, first the Stickers folder under the save path,
    /// read only if it exists, then the Stickers folder under the persistent data path, which is
    /// created if missing. Each PNG becomes one Sticker named after its file. Directory.GetFiles
    /// does not guarantee any order, so a sticker's index can differ between machines or runs.
    /// </summary>
    public void LoadStickers()
    {
        try
        {
            // The list is replaced before any disk access, so a previous load is discarded and a
            // failure part way leaves only the stickers added before the exception.
            stickers = new List<Sticker>();
            var stickerFolderPath = Path.Combine(SaveLoadGameDataController.Instance.savePath, "Stickers");

            // A missing save folder is skipped quietly, and loading moves on to the custom folder.
            if (Directory.Exists(stickerFolderPath))
            {
                var stickerFiles = Directory.GetFiles(stickerFolderPath, "*.png");

                foreach (var stickerFile in stickerFiles)
                {
                    var tempSprite = Utils.LoadImage(stickerFile, 100, true, false, true);
                    // The name is the file name with every ".png" removed, so "Star.png" becomes
                    // "Star" and "Star.png.png" also becomes "Star".
                    var tempName = new FileInfo(stickerFile).Name.Replace(".png", "");

                    stickers.Add(new Sticker
                    {
                        name = tempName,
                        sprite = tempSprite
                    });
                }
            }

            // Custom stickers load
            var customStickersPath = Path.Combine(Application.persistentDataPath, "Stickers");
            // Creating the folder first keeps GetFiles from being called on a missing path; custom
            // stickers are added after the save-folder ones, so their indices start at the
            // save-folder count.
            Utils.CreateFolderIfNotExist(customStickersPath);
            var customStickerFiles = Directory.GetFiles(customStickersPath, "*.png");
            foreach (var stickerFile in customStickerFiles)
            {
                var tempSprite = Utils.LoadImage(stickerFile, 100, true, false, true);
                var tempName = new FileInfo(stickerFile).Name.Replace(".png", "");

                stickers.Add(new Sticker
                {
                    name = tempName,
                    sprite = tempSprite
                });
            }
            
        }
        catch (Exception e)
        {
            // Any exception from either folder is logged and swallowed, so callers get a possibly
            // empty or partial list and GetLogotypeFromBusinessName falls back to the airport logo
            // for indices past its end.
            Debug.LogError("[DataPlaceholderItems.cs]: An error occured during stickers loading! " + e +
                           "\nStacktrace: " + e.StackTrace);
        }
    }
}
