/*
 * Holds inspector-assigned sprites, textures and prefabs for vehicles and maps a vehicle type,
 * subtype and variation index to the matching asset. The two random-index methods draw an index
 * from the same arrays that the lookup methods later read, so a stored index picks the same sprite
 * again on later lookups. Lookups bound the index by each array's own length, so one index can
 * serve both the chassis and the windows arrays. The class only reads its serialized fields and
 * never changes them. Combinations it does not handle return null, and the prefab lookup also
 * prints a warning.
 */
using i64 = System.Int64;
using u64 = System.UInt64;
using u8 = System.Byte;
using Unity.Mathematics;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DataPlaceholderVehicles : SingletonNonDestroy<DataPlaceholderVehicles>
{
    //--------------------------------
    [Header("Chassie sprites")]
    public Sprite[] personCarChassieSprites;
    public Sprite[] busChassieSprites;
    public Sprite[] serviceTruckChassieSprites;
    public Sprite[] smallFuelTruckChassieSprites;
    public Sprite[] trailerTruckChassieSprites;
    /// <summary>
    /// A single sprite with no variations, returned as the chassis for a DeliveryTruck with the
    /// HazardousHauler subtype whatever the variation index.
    /// </summary>
    public Sprite garbageTruckSprite;

    [Header("Window sprites")]
    public Sprite[] personCarWindowsSprites;
    public Sprite[] busWindowsSprites;
    public Sprite[] serviceTruckWindowsSprites;
    public Sprite[] smallFuelTruckWindowsSprites;
    public Sprite[] trailerTruckWindowsSprites;

    [Header("Other sprites")]
    public Sprite[] rampAgentDummySpirtes;
    /// <summary>
    /// GetSuperSoakerSprite reads element 0 for the stowed state and element 1 for the deployed
    /// state, so this array needs at least two entries.
    /// </summary>
    public Sprite[] superSoakerSprites;
    public Sprite[] baggageCartTrailerSprites;
    public Sprite[] ULDCartTrailerSprites;
    /// <summary>
    /// Load sprites for the DeliveryTruck/HazardousHauler pair, picked through
    /// Utils.RandomItemInCollection on each call rather than by a stored index.
    /// </summary>
    public Sprite[] garbageTruckEmptyLoadSprites;
    public Sprite[] garbageTruckFullLoadSprites;
    //--------------------------------
    [Header("Vehicle attachment objects")]
    public GameObject dummyBaggageULD;
    public GameObject trailerLink;
    public GameObject aircraftEngineSmoke;
    //--------------------------------
    [Header("Vehicle textures")]
    public Texture2D roadTexture1;
    public Texture2D roadTexture2;
    public Texture2D roadTexture3;
    public Texture2D serviceTexture1;
    public Texture2D serviceTexture2;
    public Texture2D serviceTexture3;
    public Texture2D serviceTexture4;
    //------------------------------
    [Header("Vehicle UI Prefabs")]
    public GameObject personCarPrefab;
    public GameObject miniBusPrefab;
    
	[Space]
	public GameObject fuelTruckCheapPrefab;
	public GameObject fuelTruckExluPrefab;
	
	[Space]
	public GameObject trailerTruckCheapPrefab;
	public GameObject trailerTruckExcluPrefab;
	
	[Space]
	public GameObject serviceTruckRoofPrefab;
	public GameObject serviceTruckNoRoofPrefab;
    public GameObject serviceTruckSmallPrefab;
	
	[Space]
    public GameObject serviceCarPrefab;
    public GameObject airsideShuttleBusPrefab;
    
	[Space]
    public GameObject airportPoliceCarPrefab;
    public GameObject ambulancePrefab;
    public GameObject fireTruckPrefab;

	[Space]
    public GameObject pushbackTruckPrefab;
    public GameObject largePushbackTruckPrefab;
	
	[Space]
	public GameObject beltLoaderTruckPrefab;
    public GameObject largeBeltLoaderTruckPrefab;
	
	[Space]
    public GameObject stairTruckPrefab;
    public GameObject cateringTruckPrefab;
    public GameObject deicingTruckPrefab;
    public GameObject aircraftCabinCleaningTruck;
    //------------------------------
    public GameObject GetVehiclePrefab(Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType = Enums.VehicleSubType.Unspecified, int variationIndex = 0)
    {
        // Fuel and service trucks are chosen by subtype and variation index, and every other
        // handled type maps to a single prefab. Types not listed, such as Bus or
        // ContractorShuttle, print a warning and return null.
        switch (vehicleType)
        {
            case Enums.VehicleType.PersonCar:
				return personCarPrefab;
            case Enums.VehicleType.MiniBus:
                return miniBusPrefab;
                
            case Enums.VehicleType.FuelTruck:
            case Enums.VehicleType.FuelTruckAvgas100LL:
            case Enums.VehicleType.FuelTruckJetA1:
            case Enums.VehicleType.FluidSupplyTruck:

				// Four fuel-related types share the same two prefab pairs. Unspecified picks the
				// tank truck and Trailer picks the trailer truck, and within each pair index 0
				// gives the first prefab while any other value, negative ones included, gives the
				// second.
				switch(vehicleSubType)
				{
					case Enums.VehicleSubType.Unspecified:
						if(variationIndex == 0)
						{
							return fuelTruckCheapPrefab;
						} else
						{
							return fuelTruckExluPrefab;
						}
					case Enums.VehicleSubType.Trailer:
						if(variationIndex == 0)
						{
							return trailerTruckCheapPrefab;
						} else
						{
							return trailerTruckExcluPrefab;
						}

                    // Subtypes other than Unspecified and Trailer reach here, for example
                    // HazardousHauler paired with FuelTruckJetA1.
                    default:
                        print("WARNING: An incorrect vehicle combination was requested!");
                        return null;
				}
				

			case Enums.VehicleType.ServiceTruck:
				// Index 0 gives the roofed truck and 1 the roofless one. Every other value falls
				// to the small truck, so 2, 7 and -1 all return serviceTruckSmallPrefab.
				if(variationIndex == 0)
				{
					return serviceTruckRoofPrefab;
				} else if(variationIndex == 1)
				{
					return serviceTruckNoRoofPrefab;
				} else
				{
					return serviceTruckSmallPrefab;
				}

			case Enums.VehicleType.ServiceCar:
                return serviceCarPrefab;

			case Enums.VehicleType.AirportPoliceCar:
                return airportPoliceCarPrefab;
            case Enums.VehicleType.Ambulance:
                return ambulancePrefab;
            case Enums.VehicleType.FireTruck:
                return fireTruckPrefab;

			case Enums.VehicleType.PushbackTruck:
                return pushbackTruckPrefab;
            case Enums.VehicleType.LargePushbackTruck:
                return largePushbackTruckPrefab;
			
			case Enums.VehicleType.BeltLoaderTruck:
			    return beltLoaderTruckPrefab;
			case Enums.VehicleType.LargeBeltLoaderTruck:
			    return largeBeltLoaderTruckPrefab;
			
			case Enums.VehicleType.StairTruck:
                return stairTruckPrefab;

			case Enums.VehicleType.AirsideShuttleBus:
				return airsideShuttleBusPrefab;

			case Enums.VehicleType.CateringTruck:
                return cateringTruckPrefab;
            case Enums.VehicleType.DeicingTruck:
                return deicingTruckPrefab;
            case Enums.VehicleType.AircraftCabinCleaningTruck:
                return aircraftCabinCleaningTruck;

            default:
                print("WARNING: An incorrect vehicle type was requested! " + vehicleType);
                return null;
        }
    }
    //-----------------------------------
    public Texture2D GetPersonCarTextureByVariation(int variationIndex)
    {
        // Indices 0 to 3 give roadTexture1 and 4 to 6 give roadTexture2. Any other value, such as
        // -1 or 7, falls through the switch to roadTexture1.
        switch (variationIndex)
        {
            case 0:
            case 1:
            case 2:
            case 3:
                return roadTexture1;

            case 4:
            case 5:
            case 6:
                return roadTexture2;
        }

        return roadTexture1;
    }
    //-------------------------------------
    public int GetRandomSpriteIndexByVehicleType(Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType)
	{
		// Returns an index into the same chassis array that GetVehicleSpriteByVariationIndex reads
		// for that type. Types with no case, including plain FuelTruck, return 0, as do fuel types
		// with a subtype other than Unspecified or Trailer; 0 is also a valid drawn index, so the
		// caller cannot tell the cases apart.
		switch (vehicleType)
		{
			case Enums.VehicleType.PersonCar:
				return Utils.RandomIndexInCollection(personCarChassieSprites);
			case Enums.VehicleType.Bus:
				return Utils.RandomIndexInCollection(busChassieSprites);

			case Enums.VehicleType.ServiceTruck:
				return Utils.RandomIndexInCollection(serviceTruckChassieSprites);

			case Enums.VehicleType.FuelTruckAvgas100LL:
			case Enums.VehicleType.FuelTruckJetA1:
			case Enums.VehicleType.FluidSupplyTruck:
				switch (vehicleSubType)
				{
					case Enums.VehicleSubType.Unspecified:
						return Utils.RandomIndexInCollection(smallFuelTruckChassieSprites);
					case Enums.VehicleSubType.Trailer:
						return Utils.RandomIndexInCollection(trailerTruckChassieSprites);
				}
				break;
		}

		return 0;
	}
    //-------------------------------------
    public Sprite GetVehicleSpriteByVariationIndex(Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType, Enums.VehicleSpriteType vehicleSpriteType, int variationIndex = 0)
	{
		// Sprite types other than Chassie and Windowws, and unhandled type and subtype pairs,
		// break out to the final null.
		switch (vehicleSpriteType)
		{
			case Enums.VehicleSpriteType.Chassie:
				switch (vehicleType)
                {
					// Only the HazardousHauler subtype of DeliveryTruck has a chassis sprite here;
					// other subtypes break to null.
					case Enums.VehicleType.DeliveryTruck:
						if(vehicleSubType == Enums.VehicleSubType.HazardousHauler)
						{
							return garbageTruckSprite;
						}
						break;

					case Enums.VehicleType.PersonCar:
						// Each array lookup passes 0 and Length - 1 as the bounds to Utils.Clamp,
						// so the stored index is checked against this array's own length.
						return personCarChassieSprites[Utils.Clamp(variationIndex, 0, personCarChassieSprites.Length - 1)];
					case Enums.VehicleType.Bus:
					// ContractorShuttle reuses the bus chassis, but it has no window case below,
					// so its window lookup returns null.
					case Enums.VehicleType.ContractorShuttle:
						return busChassieSprites[Utils.Clamp(variationIndex, 0, busChassieSprites.Length - 1)];

					case Enums.VehicleType.ServiceTruck:
						return serviceTruckChassieSprites[Utils.Clamp(variationIndex, 0, serviceTruckChassieSprites.Length - 1)];

					case Enums.VehicleType.FuelTruckAvgas100LL:
					case Enums.VehicleType.FuelTruckJetA1:
					case Enums.VehicleType.FluidSupplyTruck:
						switch (vehicleSubType)
                        {
							case Enums.VehicleSubType.Unspecified:
								return smallFuelTruckChassieSprites[Utils.Clamp(variationIndex, 0, smallFuelTruckChassieSprites.Length - 1)];
							case Enums.VehicleSubType.Trailer:
								return trailerTruckChassieSprites[Utils.Clamp(variationIndex, 0, trailerTruckChassieSprites.Length - 1)];
						}
						break;
				}
				break;

			case Enums.VehicleSpriteType.Windowws:
				switch (vehicleType)
				{
					case Enums.VehicleType.PersonCar:
						return personCarWindowsSprites[Utils.Clamp(variationIndex, 0, personCarWindowsSprites.Length - 1)];
					case Enums.VehicleType.Bus:
						return busWindowsSprites[Utils.Clamp(variationIndex, 0, busWindowsSprites.Length - 1)];

					case Enums.VehicleType.ServiceTruck:
						return serviceTruckWindowsSprites[Utils.Clamp(variationIndex, 0, serviceTruckWindowsSprites.Length - 1)];

					case Enums.VehicleType.FuelTruckAvgas100LL:
					case Enums.VehicleType.FuelTruckJetA1:
					case Enums.VehicleType.FluidSupplyTruck:
						switch (vehicleSubType)
						{
							case Enums.VehicleSubType.Unspecified:
								return smallFuelTruckWindowsSprites[Utils.Clamp(variationIndex, 0, smallFuelTruckWindowsSprites.Length - 1)];
							case Enums.VehicleSubType.Trailer:
								return trailerTruckWindowsSprites[Utils.Clamp(variationIndex, 0, trailerTruckWindowsSprites.Length - 1)];
						}
						break;
				}
				break;
		}

		return null;
    }
    //-------------------------------------
    public Sprite GetBaggageCartSprite(Enums.TrailerType trailerType, int index)
    {
		if (trailerType == Enums.TrailerType.BaggageCart)
        {
			// Only an upper bound of Length - 1 is passed to Utils.ClampMax here, unlike the
			// two-sided Utils.Clamp used for vehicle sprites.
			return baggageCartTrailerSprites[Utils.ClampMax(index, baggageCartTrailerSprites.Length - 1)];
		} else if (trailerType == Enums.TrailerType.ULDCart)
        {
			// ULD carts use their own array, so an index drawn by
			// GetRandomBaggageTrailerSpriteIndex is bounded here by the ULD array's length
			// instead.
			return ULDCartTrailerSprites[Utils.ClampMax(index, ULDCartTrailerSprites.Length - 1)];
		}

		return null;
    }
    //-------------------------------------
    public Sprite GetOperatorSprite(Enums.PersonType personType, int operatorSpriteIndex)
    {
		switch (personType)
        {
			case Enums.PersonType.Employee:
				// The operator index is used without bounds, so a value outside the array throws
				// IndexOutOfRangeException; person types other than Employee get null.
				return rampAgentDummySpirtes[operatorSpriteIndex];

			default:
				return null;
        }
    }
    //-------------------------------------
    public Sprite GetSuperSoakerSprite(bool asDeployed)
    {
		// False reads element 0 and true reads element 1.
		if(!asDeployed)
        {
			return superSoakerSprites[0];
        } else
        {
			return superSoakerSprites[1];
        }
    }
    //-------------------------------------
    public int GetRandomBaggageTrailerSpriteIndex()
    {
		// Draws from the baggage cart array only, matching the BaggageCart branch of
		// GetBaggageCartSprite.
		return Utils.RandomIndexInCollection(baggageCartTrailerSprites);
	}
    //-------------------------------------
	public Sprite GetVehicleGoodsLoadSprite(Enums.VehicleType vehicleType, Enums.VehicleSubType vehicleSubType, bool haulIsFull)
    {
		// Only the DeliveryTruck and HazardousHauler pair has load sprites; every other pair
		// returns null. No index is stored, so two calls with the same arguments may return
		// different sprites.
		if(vehicleType == Enums.VehicleType.DeliveryTruck && vehicleSubType == Enums.VehicleSubType.HazardousHauler)
        {
			if(!haulIsFull)
            {
				return Utils.RandomItemInCollection(garbageTruckEmptyLoadSprites);

			} else
            {
				return Utils.RandomItemInCollection(garbageTruckFullLoadSprites);

			}
		}

		return null;
	}
}
