/*
 * Holds art assets assigned in the inspector inside a persistent singleton, and maps game values
 * onto them. The static lookups read arrays through Instance and pick sprites by fixed position,
 * switching on an enum or a product-name string, and return null when nothing matches. Random
 * pickers choose bag model sets by bag count, delivery contents by threat level and tear sprites
 * by size, all through the Utils random helpers. Two airport logo sprites are kept apart, each
 * with its own setter and getter. The spawning helpers build a new GameObject on every call and
 * hand it to the caller.
 */
using UnityEngine;

public class DataPlaceholder : SingletonNonDestroy<DataPlaceholder>
{
	[Header("Generic Game Attributes")]
	public Texture2D[] normalCursors;
	public Texture2D[] bulldozerCursor;
	public Texture2D[] paintBrushCursor;
	public Texture2D[] templateToolCursor;
	public Texture2D[] terminalToolCursor;
	public Texture2D[] addPatrolCursor;
	public Texture2D[] removePatrolCursor;
	public Texture2D[] editPatrolCursor;
	public Texture2D[] investigateCursor;
	public Texture2D[] personCursor;
	public Texture2D[] aircraftCursor;
	public Texture2D[] assetCursor;
	public Texture2D[] vehicleCursor;
	public Texture2D[] buildPlannedCursor;
	[Space]
	public Sprite genericSquare;
	public Sprite genericCircle;

	[Header("Generic Placement Smoke Materials")]
	public Material paricleNonLitMateral;
	public Material particleGeneralDiffuseMaterial;

	[Header("Airport Logos")]
	public Sprite renderedAirportLogo;
	/// <summary>
	/// Private and changed only through SetAirportLogo. It is separate from renderedAirportLogo,
	/// which the inspector can also set.
	/// </summary>
	private Sprite airportLogo;

	[Header("Airline Logos")]
	public Sprite gaLogo;

	[Header("Procureable Product Sprites")]
	public Sprite[] procureableProductSprites;

	[Header("Weather Icons")]
	public Sprite[] weatherIconSprites;

	[Header("Season Icons")]
	public Sprite winterSeasonIcon;
	public Sprite springSeasonIcon;
	public Sprite summerSeasonIcon;
	public Sprite autumnSeasonIcon;

	[Header("Contract Icons")]
	public Sprite AVGAS100LLIcon;
	public Sprite JetA1Icon;
	public Sprite AVGAS100LLLargeIcon;
	public Sprite JetA1LargeIcon;

	[Header("Other Icons")]
	public Sprite questionMarkIcon;

	[Header("Smiley Icons")]
	public Sprite[] smileyIconSprites;

	[Header("Job Task Icons")]
	public Sprite[] jobTaskTypeSprites;

	[Header("Conveyor Belt Sprites")]
	public Color[] bagColors;

	[Header("Default Business Product Sprites")]
	public Sprite[] defaultBusinessProductSprites;

	[Header("Product Interaction Effet Prefab")]
	public GameObject productInteractionEffectPrefab;

	[Header("Contractor Colors & Sprites")]
	public Sprite constructionOverlaySprite;
	public Sprite deconstructionOverlaySprite;
	public Sprite planningOverlaySprite;
	[Space]
	public Color constructionOverlayTextLabelColor;

	[Header("Environment Terrain Object")]
	public Color[] palmTerrainObjectColors;
	public Color[] rockTerrainObjectColors;

	[Header("Tile Sprites")]
	public Sprite[] queueSprite;
	public Sprite[] filthTiles;
	public Sprite[] damageTiles;
	public Sprite[] waterTiles;

	[Header("Tear Sprites")]
	public Sprite[] smallStandTear;
	public Sprite[] mediumStandTear;

	[Header("Trash Sprites")]
	public Sprite[] trash;

	[Header("Runway Letters")]
	public Sprite runwayLetter09;
	public Sprite runwayLetter18;
	public Sprite runwayLetter27;
	public Sprite runwayLetter36;
	public Sprite runwayLetterL;
	public Sprite runwayLetterR;
	public Sprite runwayLetterC;

	[Header("Zone Sprites")]
	public Sprite specificZoneSprite;
	public Sprite genericZoneSprite;
	public Sprite terminalZoneSprite;
	
	[Header("Room Sprites")]
	public Sprite roomSprite;

	[Header("Conveyor Belt Sprites")]
	public Sprite turnConveyorBeltSprite;
	public Sprite straightConveyorBeltSprite;
	public Sprite endConveyorBeltSprite;
	public Sprite doubleEndConveyorBeltSprite;
	[Space]
	public Sprite turnConveyorBeltBaseSprite;
	public Sprite straightConveyorBeltBaseSprite;
	public Sprite endConveyorBeltBaseSprite;
	public Sprite doubleEndConveyorBeltBaseSprite;
	[Space]
	public Sprite turnConveyorBeltHighSpeedBaseSprite;
	public Sprite straightConveyorBeltHighSpeedBaseSprite;

	[Header("Conveyor Belt Scanner Type Sign Sprites")]
	public Sprite[] conveyorBeltScanningTypeSprites;

	[Header("Arrow Direction Sprites")]
	public Sprite smallArrowDirectionStraight;
	public Sprite smallArrowDirectionCurved;

	[Header("Vehicle Chassie Colors")]
	public Color[] vehicleChassieColors;

	[Header("UI Chassie Colors")]
	public Sprite readEmailIcon;
	public Sprite unreadEmailIcon;

	[Header("Other")]
	public GameObject dragPlaceholder;
	public GameObject christmasHat;
	public GameObject variationsButton;
	public GameObject heatHazeEffect;
	/// <summary>
	/// Returned by GetCustomNightWindows: the concorde window for the exact string CONCORDE, and
	/// the tu144 window for every other type.
	/// </summary>
	public GameObject concordeNightWindow;
	public GameObject tu144NightWindow;
	public RuntimeAnimatorController buildButtonController;
	public Font[] fonts;

	/// <summary>
	/// Only five contraband types have a sign, the same five that make up threat level 2 in
	/// GetListOfContentTypeByThreatLevel. Any other content, such as Clothes, returns null, so
	/// callers must handle a missing sign.
	/// </summary>
	public static Sprite GetScanningSignByContent(Enums.DeliveryContentType contentType)
	{
		switch(contentType)
		{
			case Enums.DeliveryContentType.Organics:
				return Instance.conveyorBeltScanningTypeSprites[0];
			case Enums.DeliveryContentType.Guns:
				return Instance.conveyorBeltScanningTypeSprites[1];
			case Enums.DeliveryContentType.Explosives:
				return Instance.conveyorBeltScanningTypeSprites[2];
			case Enums.DeliveryContentType.Drugs:
				return Instance.conveyorBeltScanningTypeSprites[3];
			case Enums.DeliveryContentType.Money:
				return Instance.conveyorBeltScanningTypeSprites[4];
			default:
				return null;
		}
	}

	/// <summary>
	/// Always creates a new GameObject named SpriteGameObject, which the caller then owns. Only a
	/// PlaceableStructure that is not a PlaceableItem and has type SideWalk gets the concrete
	/// sprite from DataPlaceholderMaterials. Every other object comes back with an empty
	/// SpriteRenderer.
	/// </summary>
	public static GameObject GetDisplayableSpriteGameObjectByPlaceableObject(PlaceableObject placeableObject)
	{
		SpriteRenderer spriteRenderer = new GameObject("SpriteGameObject").AddComponent<SpriteRenderer>();

		if(!(placeableObject is PlaceableItem) && placeableObject is PlaceableStructure)
		{
			Enums.StructureType structureType = (placeableObject as PlaceableStructure).structureType;

			switch(structureType)
			{
				case Enums.StructureType.SideWalk:
					spriteRenderer.sprite = DataPlaceholderMaterials.Instance.concreteSprite;
					break;
				default:
					break;
			}
		}

		return spriteRenderer.gameObject;
	}

	/// <summary>
	/// Names must match exactly, including case, and the indices do not follow the order of the
	/// cases. For example, Headphone Low gives 15 while Medium and High give 21, RedWine Low gives
	/// 19 while Medium and High share 7, and Ring Low and Medium share 22 while High gives 23.
	/// Products such as Chocolate ignore quality. An unknown name, or a quality outside Low, Medium
	/// and High for a product that depends on quality, breaks out of the switch and returns null.
	/// </summary>
	public static Sprite GetDefaultBusinessProductSpriteByProductName(string productType, Enums.QualityType quality)
	{
		switch(productType)
		{
			case ("Cigarette"):
				switch(quality)
				{
					case(Enums.QualityType.Low):
						return Instance.defaultBusinessProductSprites[0];
					case(Enums.QualityType.Medium):
						return Instance.defaultBusinessProductSprites[1];
					case(Enums.QualityType.High):
						return Instance.defaultBusinessProductSprites[2];
				}
				break;
			case ("USBFlashDrive"):
				return Instance.defaultBusinessProductSprites[3];
			case ("ToyAirportVehicle"):
				return Instance.defaultBusinessProductSprites[4];
			case ("Chocolate"):
				return Instance.defaultBusinessProductSprites[5];
			case ("Vodka"):
				return Instance.defaultBusinessProductSprites[6];
			case ("RedWine"):
				if(quality == Enums.QualityType.Low)
				{
					return Instance.defaultBusinessProductSprites[19];
				}
				else if (quality == Enums.QualityType.Medium || quality == Enums.QualityType.High)
				{
					return Instance.defaultBusinessProductSprites[7];
				}
				break;
			case ("WhiteWine"):
				if(quality == Enums.QualityType.Low)
				{
					return Instance.defaultBusinessProductSprites[20];
				}
				else if (quality == Enums.QualityType.Medium || quality == Enums.QualityType.High)
				{
					return Instance.defaultBusinessProductSprites[8];
				}
				break;
			case ("TravelMagazine"):
				return Instance.defaultBusinessProductSprites[9];
			case ("EngineeringMagazine"):
				return Instance.defaultBusinessProductSprites[10];
			case ("GossipMagazine"):
				return Instance.defaultBusinessProductSprites[11];
			case ("Briefcase"):
				switch(quality)
				{
					case(Enums.QualityType.Low):
						return Instance.defaultBusinessProductSprites[12];
					case(Enums.QualityType.Medium):
						return Instance.defaultBusinessProductSprites[13];
					case(Enums.QualityType.High):
						return Instance.defaultBusinessProductSprites[14];
				}
				break;
			case ("Orange"):
				return Instance.defaultBusinessProductSprites[16];
			case ("Apple"):
				return Instance.defaultBusinessProductSprites[17];
			case ("Banana"):
				return Instance.defaultBusinessProductSprites[18];
			case ("Headphone"):
				if(quality == Enums.QualityType.Low)
				{
					return Instance.defaultBusinessProductSprites[15];
				}
				else if (quality == Enums.QualityType.Medium || quality == Enums.QualityType.High)
				{
					return Instance.defaultBusinessProductSprites[21];
				}
				break;
			case ("Ring"):
				if(quality == Enums.QualityType.Low || quality == Enums.QualityType.Medium)
				{
					return Instance.defaultBusinessProductSprites[22];
				}
				else if (quality == Enums.QualityType.High)
				{
					return Instance.defaultBusinessProductSprites[23];
				}
				break;
			case ("Backpack"):
				switch(quality)
				{
					case(Enums.QualityType.Low):
						return Instance.defaultBusinessProductSprites[24];
					case(Enums.QualityType.Medium):
						return Instance.defaultBusinessProductSprites[25];
					case(Enums.QualityType.High):
						return Instance.defaultBusinessProductSprites[26];
				}
				break;
			case ("CabinTrolley"):
				switch(quality)
				{
					case(Enums.QualityType.Low):
						return Instance.defaultBusinessProductSprites[27];
					case(Enums.QualityType.Medium):
						return Instance.defaultBusinessProductSprites[28];
					case(Enums.QualityType.High):
						return Instance.defaultBusinessProductSprites[29];
				}
				break;
			case ("CheckInTrolley"):
				if(quality == Enums.QualityType.Low)
				{
					return Instance.defaultBusinessProductSprites[30];
				}
				else if (quality == Enums.QualityType.Medium || quality == Enums.QualityType.High)
				{
					return Instance.defaultBusinessProductSprites[31];
				}
				break;
		}

		return null;
	}

	/// <summary>
	/// Each call instantiates a new copy of the prefab. The caller is responsible for placing and
	/// destroying it.
	/// </summary>
	public GameObject SpawnProductInteractionEffect()
	{
		return Instantiate(productInteractionEffectPrefab);
	}

	/// <summary>
	/// Presets handed out by GetBagModelSet. bagOption0 is a two-slot array with both slots left at
	/// the enum's default value. The method returns these static arrays themselves, not copies, so
	/// a caller that writes into one changes it for every later call.
	/// </summary>
	private static readonly Enums.BagModelType[] bagOption0 = new Enums.BagModelType[2];
    private static readonly Enums.BagModelType[] bagOption1 = {Enums.BagModelType.RollBag, Enums.BagModelType.Briefcase};
    private static readonly Enums.BagModelType[] bagOption2 = {Enums.BagModelType.RollBag, Enums.BagModelType.Backpack};
    private static readonly Enums.BagModelType[] bagOption3 = {Enums.BagModelType.Briefcase, Enums.BagModelType.Briefcase};
    private static readonly Enums.BagModelType[] bagOption4 = {Enums.BagModelType.Briefcase, Enums.BagModelType.Backpack};
    private static readonly Enums.BagModelType[] bagOption5 = {Enums.BagModelType.RollBag, Enums.BagModelType.Backpack, Enums.BagModelType.Briefcase};
    private static readonly Enums.BagModelType[] bagOption6 = {Enums.BagModelType.RollBag, Enums.BagModelType.Backpack, Enums.BagModelType.RollBag};
    private static readonly Enums.BagModelType[] bagOption7 = {Enums.BagModelType.Briefcase, Enums.BagModelType.Backpack, Enums.BagModelType.Briefcase};

	/// <summary>
	/// Exactly 1 bag returns a new one-element array holding a random type from bagOption5's three,
	/// e.g. {Backpack}. Exactly 2 maps a random draw of 0 to 4 onto bagOption0 to bagOption4. Every
	/// other count, including 0, negatives and 5, gets a three-bag preset from a draw mapped over 0
	/// to 2, so the result length can differ from numberOfBags.
	/// </summary>
	public static Enums.BagModelType[] GetBagModelSet(int numberOfBags)
	{
		if (numberOfBags == 1)
		{
			return new Enums.BagModelType[] { Utils.RandomItemInCollection<Enums.BagModelType>(bagOption5) };
		}
		if (numberOfBags == 2)
		{
			int num = Utils.RandomRangeI(0f, 4f);
			switch (num)
			{
				case 0:
					return bagOption0;
				case 1:
					return bagOption1;
				case 2:
					return bagOption2;
				case 3:
					return bagOption3;
				case 4:
					return bagOption4;
			}
		}
		else
		{
			switch (Utils.RandomRangeI(0f, 2f))
			{
				case 0:
					return bagOption5;
				case 1:
					return bagOption6;
				case 2:
					return bagOption7;
			}
		}
		// Reached only when the random draw matches no case. Returns a new empty array.
		return new Enums.BagModelType[0];
	}

	/// <summary>
	/// Builds the list for the given level and returns one random entry from it. Levels outside 0
	/// to 2 supply an empty list.
	/// </summary>
	public Enums.DeliveryContentType GetRandomContentTypeByThreatLevel(int threatLevel)
	{
		return Utils.RandomItemInCollection<Enums.DeliveryContentType>(GetListOfContentTypeByThreatLevel(threatLevel));
	}

	/// <summary>
	/// Level 0 holds types such as Clothes and Toys, level 1 types such as Electronics and Spirits,
	/// and level 2 the five types that have scanner signs. A new array is allocated on every call,
	/// and any other level, e.g. 3 or -1, yields an empty array.
	/// </summary>
	private Enums.DeliveryContentType[] GetListOfContentTypeByThreatLevel(int threatLevel)
	{
		switch(threatLevel)
		{
			case(0):
				return new Enums.DeliveryContentType[] {Enums.DeliveryContentType.Clothes, Enums.DeliveryContentType.Souvernirs, Enums.DeliveryContentType.Magazines, Enums.DeliveryContentType.Candy, Enums.DeliveryContentType.Toys, Enums.DeliveryContentType.Toiletries};
			case(1):
				return new Enums.DeliveryContentType[] {Enums.DeliveryContentType.Electronics, Enums.DeliveryContentType.Perfume, Enums.DeliveryContentType.Cigarettes, Enums.DeliveryContentType.Spirits, Enums.DeliveryContentType.Snuff, Enums.DeliveryContentType.Wine};
			case(2):
				return new Enums.DeliveryContentType[] {Enums.DeliveryContentType.Money, Enums.DeliveryContentType.Drugs, Enums.DeliveryContentType.Organics, Enums.DeliveryContentType.Explosives, Enums.DeliveryContentType.Guns};
		}

		return new Enums.DeliveryContentType[0];
	}

	/// <summary>
	/// Stores the private logo only. The rendered logo keeps its current value.
	/// </summary>
	public void SetAirportLogo(Sprite sprite)
	{
		airportLogo = sprite;
	}

	/// <summary>
	/// Overwrites the inspector-assigned renderedAirportLogo at runtime. airportLogo is left as it
	/// is.
	/// </summary>
	public void SetRenderedAirportLogo(Sprite sprite)
	{
		renderedAirportLogo = sprite;
	}

	public Sprite GetAirportLogo()
	{
		return airportLogo;
	}
	public Sprite GetRenderedAirportLogo()
	{
		return renderedAirportLogo;
	}

	/// <summary>
	/// Only Small picks from the small set; every other size, Medium or Large, uses the medium set.
	/// </summary>
	public Sprite GetRandomTearSprite(Enums.ThreeStepScale size)
	{
		switch(size)
		{
			case (Enums.ThreeStepScale.Small):
				return Utils.RandomItemInCollection<Sprite>(smallStandTear);
		}

		return Utils.RandomItemInCollection<Sprite>(mediumStandTear);
	}

	/// <summary>
	/// Compares against the exact, case-sensitive string CONCORDE. Any other value, including a
	/// lowercase name, gets the tu144 window. A null aircraftType throws a NullReferenceException,
	/// because Equals is called on it.
	/// </summary>
	public GameObject GetCustomNightWindows(string aircraftType)
	{
		if(aircraftType.Equals("CONCORDE"))
		{
			return concordeNightWindow;
		}
		else
		{
			return tu144NightWindow;
		}
	}
}
