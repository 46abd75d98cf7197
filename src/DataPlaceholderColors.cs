/*
 * Central color palette held as a persistent singleton, combining a few hard-coded colors with
 * colors set in the inspector. Read-only properties and lookup methods map game enums, numbers and
 * franchise strings onto those fields. Most properties only point at palette fields and are read
 * on each access, so changing a field such as orange also changes every property and lookup that
 * returns it. Awake overwrites the two default button colors with lightGreen and lightRed,
 * whatever the inspector held. Lookups return a fixed fallback color for unmatched input instead
 * of throwing, and the ColorBlock builders package palette shades as Unity Selectable tint sets.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static Enums;

// ReSharper disable once CheckNamespace
public class DataPlaceholderColors : SingletonNonDestroy<DataPlaceholderColors>
{
	[Space]
	public Color white = new Color32(255, 255, 255, 255);

	/// <summary>
	/// White with zero alpha rather than black, so blending or fading toward it changes only
	/// transparency, not brightness.
	/// </summary>
	public Color clear = new Color32(255, 255, 255, 0);
	public Color softBlack = new Color32(50, 50, 50, 255);
	public Color offWhite = new Color32(240, 240, 240, 255);

	[Header("Other"), Space]
	public Color taxiwayYellowColor = new Color32(232, 183, 63, 255);

	public Color portLightColor = new Color32(255, 25, 25, 200);
	public Color starbordLightColor = new Color32(75, 255, 75, 200);
	public Color containerBackground = new Color32(236, 240, 248, 255);
	public Color containerBackgroundHighlight = new Color32(246, 250, 255, 255);
	/// <summary>
	/// Static, so it can be read without the singleton instance; Unity does not serialize static
	/// fields, so it never appears in the inspector.
	/// </summary>
	public static Color assetUndergroundColor = new Color(0.1f, 0.1f, 0.1f, 0.5f);

	#region Panels

	[Header("Panel")]
	public Color panelLightColor;
	public Color panelTone;
	/// <summary>
	/// Unity's Color addition is per channel, includes alpha and is not clamped, so a tone with
	/// nonzero alpha or large channels can push values above 1. Example: (0.9, 0.9, 0.9, 1) plus
	/// (0.05, 0.05, 0, 0) gives (0.95, 0.95, 0.9, 1).
	/// </summary>
	public Color PanelLightColor => panelLightColor + panelTone;
	public Color PanelWhite => offWhite + panelTone;
	public Color PanelLightTransparentColor90 => Utils.Opacity(panelLightColor + panelTone, 0.92f);
	public Color PanelLightTransparentColor70 => Utils.Opacity(panelLightColor + panelTone, 0.70f);
	public Color PanelLightTransparentColor50 => Utils.Opacity(panelLightColor + panelTone, 0.50f);
	public Color PanelLightTransparentColor40 => Utils.Opacity(panelLightColor + panelTone, 0.40f);
	public Color PanelLightGray => lightGray + panelTone;

	public Color PanelGray => gray + panelTone;

	public Color PanelDarkGray => darkGray + panelTone;

	public Color PanelVeryDarkGray => veryDarkGray + panelTone;

	#endregion

	#region UI

	[Space, Header("UI")]
	public Color secureColor;

	public Color airlineLoungeColor;
	public Color shopRoomColor;
	public Color foodRoom;
	public Color bathroomColor;
	public Color staffRoomColor;
	public Color baggageClaimAreaColor;
	public Color selectionCanvasColor;
	public Color terminalColor;

	/// <summary>
	/// Stand size colors are aliases of general palette entries; GetStandColor picks among these
	/// three.
	/// </summary>
	public Color SmallStandUIColor => orange;
	public Color MediumStandUIColor => lightGreen;
	public Color LargeStandUIColor => lightBlue;

	/// <summary>
	/// Category colors used by GetNotificationTypeColor; several share palette entries with other
	/// properties, so editing the palette recolors both.
	/// </summary>
	public Color ATCColor => airportCEOYellow;
	public Color PassengerColor => lightGreen;
	public Color StaffColor => lightBlue;
	public Color ConveyorBeltSystemColor => orange;
	public Color VehiclesColor => magenta;
	public Color IncidentsColor => lightRed;
	public Color BusinessColor => darkGreen;
	public Color OtherColor => darkGray;

	/// <summary>
	/// White minus buttonNormalColor inverts each channel, and the alpha becomes 1 minus the
	/// button's alpha (0 for an opaque button). Passing 1.0 to Utils.Opacity restores a usable
	/// alpha. Example: normal (0.8, 0.8, 0.8, 1) gives (0.2, 0.2, 0.2, 0) before the opacity call.
	/// </summary>
	public Color CompensationColor => Utils.Opacity(Color.white - buttonNormalColor, 1.0f);
	public Color CompensationColorTransparent => Utils.Opacity(CompensationColor, 0.0f);

	#endregion

	#region Button

	[Space, Header("Button")]
	public bool compensateButtonColors = false;

	public Color defaultButtonColorGreen;
	public Color defaultButtonColorRed;
	public Color buttonNormalColor;
	public Color buttonHighlightedColor;
	public Color buttonPressedColor;
	public Color buttonDisabledColor;

	#endregion

	#region WorldMapIcons

	[Space]
	public bool useBlueAsLegal = false;

	public Color defaultPanelColor;
	public Color objectSelectionCollor;
	public Color defaultShadowColor;
	[Space, Header("Filth tile")]
	public Color[] humanBodyFluidsfilthTileColors;
	public Color[] waterFilthTileColors;
	public Color[] dustFilthTileColors;
	public Color[] oilFilthTileColors;

	[Header("Terrain"), Space]
	public Color[] springTerrainColors;
	public Color[] summerTerrainColors;
	public Color[] autumnTerrainColors;
	public Color[] winterTerrainColors;

	/// <summary>
	/// All four overlay colors reuse palette hues at half opacity, so the ground beneath stays
	/// visible.
	/// </summary>
	public Color IsLegalOverlayColor => Utils.Opacity(useBlueAsLegal ? lightBlue : lightGreen, 0.5f);
	public Color NotLegalOverlayColor => Utils.Opacity(lightRed, 0.5f);
	public Color DemolitionOverlayColor => Utils.Opacity(airportCEOYellow, 0.5f);
	public Color SelectionColor => Utils.Opacity(green, 0.5f);

	#endregion

	#region Employee Colors

	[Space, Header("Employee")]
	public Color regularBackgroundColor;

	[Space]
	public Color contractorBackgroundColor;

	public Color executiveBackgroundColor;

	[Space]
	public Color airportStaffColor;

	public Color airportStaffLightColor;

	[Space]
	public Color securtyStaffColor;

	public Color securtyStaffLightColor;
	public Color securityStaffClothingColor;

	[Space]
	public Color rampAgentStaffColor;

	public Color rampAgentStaffLightColor;

	[Space]
	public Color executiveStaffColor;

	public Color executiveStaffLightButtonColor;
	public Color executiveStaffLightColor;
	public Color executiveStaffDarkColor;

	[Space]
	public Color serviceTechnicianColor;

	public Color janitorColor;
	public Color contractorColor;
	public Color franchiseColor;

	[Space, Header("Item")]
	public Color highSpeedBeltTileColor;

	[Space, Header("Fuel")]
	public Color JetA1Color;

	public Color Avgas100llColor;

	[Space, Header("Normal")]
	public Color defaultDataBackgroundColor;

	[Space]
	public Color lightOrange;

	public Color orange;
	public Color darkOrange;

	[Space]
	public Color lightGreen;

	public Color green;
	public Color darkGreen;

	[Space]
	public Color lightRed;

	public Color red;
	public Color darkRed;

	[Space]
	public Color lightBlue;

	public Color blue;
	public Color darkBlue;

	[Space]
	public Color lightMagenta;

	public Color magenta;
	public Color darkMagenta;

	[Space]
	public Color lightAirportCEOYellow;

	public Color airportCEOYellow;
	public Color darkAirportCEOYellow;
	public Color extremeLightGray;
	public Color superLightGray;
	public Color veryLightGray;
	public Color lightGray;
	public Color gray;
	public Color darkGray;
	public Color veryDarkGray;
	public Color superDarkGray;
	public Color transparent;
	public Color runwayAsphaltTear;
	public Color runwayGreenTear;
	public Color[] goodsColor;
	public Color projectGreen;

	/// <summary>
	/// All seven executive roles share executiveStaffColor. Admin is the only role mapped to a
	/// gray. Any role not listed falls back to the same color as PassengerServiceAgent.
	/// </summary>
	public Color GetColorByEmployeeType(EmployeeType employee)
	{
		switch (employee) {
			case EmployeeType.PassengerServiceAgent:
				return airportStaffColor;

			case EmployeeType.RampAgent:
				return rampAgentStaffColor;

			case EmployeeType.SecurityOfficer:
				return securtyStaffColor;

			case EmployeeType.Admin:
				return lightGray;

			case EmployeeType.CEO:
			case EmployeeType.CFO:
			case EmployeeType.CIO:
			case EmployeeType.COO:
			case EmployeeType.HRDirector:
			case EmployeeType.ProcurementDirector:
			case EmployeeType.StrategyDirector:
				return executiveStaffColor;

			case EmployeeType.ServiceTechnician:
				return serviceTechnicianColor;

			case EmployeeType.Janitor:
				return janitorColor;

			case EmployeeType.Contractor:
				return contractorColor;

			case EmployeeType.FranchiseStaff:
				return franchiseColor;

			default:
				return airportStaffColor;
		}
	}

	#endregion

	#region Vehicle Colors

	/// <summary>
	/// Several vehicle types share a color. For example, service truck, belt loaders and stair
	/// truck all use airportCEOYellow. Unlisted types get white.
	/// </summary>
	public Color GetColorByVehicleType(VehicleType vehicle)
	{
		switch (vehicle) {
			case VehicleType.FuelTruckAvgas100LL:
				return lightRed;

			case VehicleType.FuelTruckJetA1:
				return softBlack;

			case VehicleType.ServiceTruck:
				return airportCEOYellow;

			case VehicleType.ServiceCar:
				return white;

			case VehicleType.PushbackTruck:
			case VehicleType.LargePushbackTruck:
				return taxiwayYellowColor;

			case VehicleType.AirsideShuttleBus:
				return white;

			case VehicleType.BeltLoaderTruck:
			case VehicleType.LargeBeltLoaderTruck:
				return airportCEOYellow;

			case VehicleType.StairTruck:
				return airportCEOYellow;

			case VehicleType.AirportPoliceCar:
				return lightBlue;

			case VehicleType.Ambulance:
				return taxiwayYellowColor;

			case VehicleType.FireTruck:
				return darkRed;

			case VehicleType.CateringTruck:
				return lightGray;

			case VehicleType.DeicingTruck:
				return white;

			case VehicleType.AircraftCabinCleaningTruck:
				return softBlack;

			default:
				return white;
		}
	}

	/// <summary>
	/// Only the police car and fire truck differ from white here, while GetColorByVehicleType gives
	/// most types their own color.
	/// </summary>
	public Color GetDefaultVehicleColor(VehicleType vehicle)
	{
		switch (vehicle) {
			case VehicleType.AirportPoliceCar:
				return lightBlue;

			case VehicleType.FireTruck:
				return darkRed;

			default:
				return white;
		}
	}

	#endregion

	#region Other Colors by human enums, like roomtype, etc.

	/// <summary>
	/// Only contractors and executives get their own background; every other role, and any
	/// unmatched value, gets regularBackgroundColor.
	/// </summary>
	public Color GetBackgroundColorByEmployeeType(EmployeeType employee)
	{
		switch (employee) {
			case EmployeeType.Contractor:
				return contractorBackgroundColor;

			case EmployeeType.CEO:
			case EmployeeType.HRDirector:
			case EmployeeType.ProcurementDirector:
			case EmployeeType.StrategyDirector:
			case EmployeeType.CFO:
			case EmployeeType.CIO:
			case EmployeeType.COO:
				return executiveBackgroundColor;

			default:
				return regularBackgroundColor;
		}
	}

	/// <summary>
	/// Roles without a light variant, such as Admin, Janitor or Contractor, fall back to
	/// airportStaffLightColor.
	/// </summary>
	public Color GetLightColorByEmployeeType(EmployeeType employee)
	{
		switch (employee) {
			case EmployeeType.PassengerServiceAgent:
				return airportStaffLightColor;

			case EmployeeType.RampAgent:
				return rampAgentStaffLightColor;

			case EmployeeType.SecurityOfficer:
				return securtyStaffLightColor;

			case EmployeeType.CEO:
			case EmployeeType.CFO:
			case EmployeeType.CIO:
			case EmployeeType.COO:
			case EmployeeType.HRDirector:
			case EmployeeType.ProcurementDirector:
			case EmployeeType.StrategyDirector:
				return executiveStaffLightColor;

			default:
				return airportStaffLightColor;
		}
	}

	/// <summary>
	/// Bands are closed on the upper end: 0.5 gives lightRed, 0.7 orange, 1.2 green and 2.0
	/// darkGreen. NaN matches no relational pattern, so it lands in the discard arm and yields
	/// darkGreen.
	/// </summary>
	public Color GetSkillColor(float skill)
	{
		return skill switch
		{
			<= 0.5f => lightRed,
			> 0.5f and <= 0.9f => orange,
			> 0.9f and <= 1.5f => green,
			_ => darkGreen
		};
	}

	/// <summary>
	/// Unlisted room types return opaque Color.white and ignore the opacity argument.
	/// </summary>
	public Color GetRoomColorByTypeAndOpacity(RoomType roomType, float opacity = 1.0f)
	{
		switch (roomType) {
			case RoomType.AirlineLounge:
				return Utils.Opacity(airlineLoungeColor, opacity);
			case RoomType.Bathroom:
				return Utils.Opacity(bathroomColor, opacity);
			case RoomType.ShopRoom:
				return Utils.Opacity(shopRoomColor, opacity);
			case RoomType.FoodRoom:
				return Utils.Opacity(foodRoom, opacity);
			case RoomType.StaffRoom:
				return Utils.Opacity(staffRoomColor, opacity);
			case RoomType.BaggageClaimArea:
				return Utils.Opacity(baggageClaimAreaColor, opacity);
			case RoomType.InternationalRoom:
				return Utils.Opacity(lightBlue, opacity);
			default:
				return Color.white;
		}
	}

	/// <summary>
	/// Compares the string with the value CustomEnums.FranchiseType returns for each enum name. A
	/// null franchiseType throws, because Equals is called on it. Cafe, restaurant and bar all
	/// share foodRoom. Anything else returns opaque white and ignores opacity.
	/// </summary>
	public Color GetFranchiseColorByTypeAndOpacity(string franchiseType, float opacity)
	{
		if (franchiseType.Equals(CustomEnums.FranchiseType(FranchiseType.Shop.ToString()))) {
			return Utils.Opacity(shopRoomColor, opacity);
		}
		if (franchiseType.Equals(CustomEnums.FranchiseType(FranchiseType.Cafe.ToString())) ||
			franchiseType.Equals(CustomEnums.FranchiseType(FranchiseType.Restaurant.ToString())) ||
			franchiseType.Equals(CustomEnums.FranchiseType(FranchiseType.Bar.ToString()))) {
			return Utils.Opacity(foodRoom, opacity);
		}
		return Color.white;
	}

	/// <summary>
	/// Zero and NaN both fail the two relational arms, so they get softBlack.
	/// </summary>
	public Color GetDarkColorBasedOnValue(float value) => value switch
	{
		> 0.0f => darkGreen,
		< 0.0f => darkRed,
		_ => softBlack
	};
	/// <summary>
	/// reverse swaps which sign is good: with reverse, -3 gives green and 3 gives red. Zero, and
	/// NaN, which fails both comparisons, give softBlack in either mode.
	/// </summary>
	public Color GetColorBasedOnValue(float value, bool reverse = false)
	{
		if (reverse) {
			if (value < 0.0f) {
				return green;
			}
			if (value > 0.0f) {
				return red;
			}
			return softBlack;
		}
		if (value > 0.0f) {
			return green;
		}
		if (value < 0.0f) {
			return red;
		}
		return softBlack;
	}

	/// <summary>
	/// Both thresholds are exclusive, so exactly 0.45 and exactly 0.25 are orange. Example: 0.5 is
	/// green, 0.3 orange, 0.2 red. NaN also ends up orange.
	/// </summary>
	public Color GetColorBasedOnSatisfactionValue(float value) => value switch
	{
		> 0.45f => green,
		< 0.25f => red,
		_ => orange
	};

	/// <summary>
	/// Same bands as the satisfaction method, but with light green and red; the middle band stays
	/// the regular orange.
	/// </summary>
	public Color GetLightColorBasedOnSatisfactionValue(float value) => value switch
	{
		> 0.45f => lightGreen,
		< 0.25f => lightRed,
		_ => orange
	};

	/// <summary>
	/// 0.66 itself is green and 0.33 itself is orange. NaN fails both tests and falls through to
	/// red.
	/// </summary>
	public Color GetLightColorBasedOnRatingValue(float value) => value switch
	{
		>= 0.66f => green,
		< 0.66f and >= 0.33f => orange,
		_ => red
	};

	/// <summary>
	/// center.x is the lower bound and center.y the upper bound, both exclusive for the band below
	/// them. With center (0.3, 0.7), 0.2 gives red, 0.5 orange and 0.7 green; greenIsHigh false
	/// swaps red and green. If x is greater than y, the orange band is empty.
	/// </summary>
	public Color GetColorCustomRange(float value, Vector2 center, bool greenIsHigh = true)
	{
		if (greenIsHigh) {
			if (value < center.x) {
				return red;
			}
			if (value < center.y) {
				return orange;
			}
			return green;
		}
		if (value < center.x) {
			return green;
		}
		if (value < center.y) {
			return orange;
		}
		return red;
	}

	/// <summary>
	/// Same banding as the overload above, but each band's color is resolved through
	/// GetColorBasedOnEnum, so an unmatched enum value yields Color.clear for that band.
	/// </summary>
	public Color GetColorCustomRange(float value, Vector2 center, Colors defaultColor, Colors middleColor, Colors highColor)
	{
		if (value < center.x) {
			return GetColorBasedOnEnum(defaultColor);
		}
		if (value < center.y) {
			return GetColorBasedOnEnum(middleColor);
		}
		return GetColorBasedOnEnum(highColor);
	}

	/// <summary>
	/// Order matters. An exact 1.0 is checked first, so it is lightGreen even when showRed is set.
	/// Otherwise showRed overrides everything. Example: 0.5 without showRed is orange, while 0,
	/// negatives and values above 1 get defaultDataBackgroundColor.
	/// </summary>
	public Color GetColorBasedOnPercentValue(float value, bool showRed)
	{
		if (value == 1.0f) {
			return lightGreen;
		}
		if (showRed) {
			return lightRed;
		}
		if (value > 0 && value < 1.0f) {
			return orange;
		}
		return defaultDataBackgroundColor;
	}

	/// <summary>
	/// Colors.white maps to offWhite, not pure white, and executiveGold maps to
	/// executiveStaffColor. Unlisted values return Color.clear, which draws as invisible.
	/// </summary>
	public Color GetColorBasedOnEnum(Colors color)
	{
		switch (color) {
			case Colors.lightRed:
				return lightRed;
			case Colors.red:
				return red;
			case Colors.darkRed:
				return darkRed;
			case Colors.lightGreen:
				return lightGreen;
			case Colors.green:
				return green;
			case Colors.DarkGreen:
				return darkGreen;
			case Colors.lightBlue:
				return lightBlue;
			case Colors.blue:
				return blue;
			case Colors.DarkBlue:
				return darkBlue;
			case Colors.orange:
				return orange;
			case Colors.airportCEOYellow:
				return airportCEOYellow;
			case Colors.magenta:
				return magenta;
			case Colors.executiveGold:
				return executiveStaffColor;
			case Colors.white:
				return offWhite;
			case Colors.superLightGray:
				return superLightGray;
			case Colors.veryLightGray:
				return veryLightGray;
			case Colors.lightGray:
				return lightGray;
			case Colors.gray:
				return gray;
			case Colors.darkGray:
				return darkGray;
			case Colors.veryDarkGray:
				return veryDarkGray;
			case Colors.superDarkGray:
				return superDarkGray;
			case Colors.softBlack:
				return softBlack;
			default:
				return Color.clear;
		}
	}

	/// <summary>
	/// Runs the base singleton setup before copying the palette greens and reds, so the default
	/// button colors track lightGreen and lightRed rather than their inspector values.
	/// </summary>
	private void Awake()
	{
		base.Awake();
		defaultButtonColorGreen = lightGreen;
		defaultButtonColorRed = lightRed;
	}

	/// <summary>
	/// The button shades step from veryLightGray through lightGray to gray as it moves from normal
	/// to highlighted to pressed; the disabled tint comes from Unity's default block.
	/// </summary>
	public ColorBlock GetColorBlockForBuildButton() => new ColorBlock
	{
		normalColor = veryLightGray,
		selectedColor = veryLightGray,
		highlightedColor = lightGray,
		pressedColor = gray,
		disabledColor = ColorBlock.defaultColorBlock.disabledColor,
		colorMultiplier = 1.0f
	};

	/// <summary>
	/// Light, normal and dark variants of a hue collapse to one block: the normal shade when idle,
	/// the light shade when highlighted and the dark shade when pressed. useDisabled only affects
	/// orange, which keeps its own color when disabled if useDisabled is false. airportCEOYellow
	/// uses a half-opacity dark yellow when disabled. All grays share one darkGray block, and
	/// unmatched values get Unity's default block.
	/// </summary>
	public ColorBlock GetColorBlockBasedOnEnum(Colors color, bool useDisabled = true)
	{
		switch (color) {
			case Colors.lightRed:
			case Colors.red:
			case Colors.darkRed:
				return new ColorBlock
				{
					normalColor = red,
					selectedColor = red,
					highlightedColor = lightRed,
					pressedColor = darkRed,
					disabledColor = ColorBlock.defaultColorBlock.disabledColor,
					colorMultiplier = 1.0f
				};
			case Colors.lightGreen:
			case Colors.green:
			case Colors.DarkGreen:
				return new ColorBlock
				{
					normalColor = green,
					selectedColor = green,
					highlightedColor = lightGreen,
					pressedColor = darkGreen,
					disabledColor = ColorBlock.defaultColorBlock.disabledColor,
					colorMultiplier = 1.0f
				};
			case Colors.lightBlue:
			case Colors.blue:
			case Colors.DarkBlue:
				return new ColorBlock
				{
					normalColor = blue,
					selectedColor = blue,
					highlightedColor = lightBlue,
					pressedColor = darkBlue,
					disabledColor = ColorBlock.defaultColorBlock.disabledColor,
					colorMultiplier = 1.0f
				};
			case Colors.orange:
				return new ColorBlock
				{
					normalColor = orange,
					selectedColor = orange,
					highlightedColor = lightOrange,
					pressedColor = darkOrange,
					disabledColor = useDisabled ? ColorBlock.defaultColorBlock.disabledColor : orange,
					colorMultiplier = 1.0f
				};
			case Colors.magenta:
				return new ColorBlock
				{
					normalColor = magenta,
					selectedColor = magenta,
					highlightedColor = lightMagenta,
					pressedColor = darkMagenta,
					disabledColor = ColorBlock.defaultColorBlock.disabledColor,
					colorMultiplier = 1.0f
				};
			case Colors.airportCEOYellow:
				return new ColorBlock
				{
					normalColor = airportCEOYellow,
					selectedColor = airportCEOYellow,
					highlightedColor = lightAirportCEOYellow,
					pressedColor = darkAirportCEOYellow,
					disabledColor = Utils.Opacity(darkAirportCEOYellow, 0.5f),
					colorMultiplier = 1.0f
				};
			case Colors.softBlack:
				return new ColorBlock
				{
					normalColor = softBlack,
					selectedColor = softBlack,
					highlightedColor = superDarkGray,
					pressedColor = Color.black,
					disabledColor = ColorBlock.defaultColorBlock.disabledColor,
					colorMultiplier = 1.0f
				};
			case Colors.executiveGold:
				return new ColorBlock
				{
					normalColor = executiveStaffColor,
					selectedColor = executiveStaffColor,
					highlightedColor = executiveStaffLightButtonColor,
					pressedColor = executiveStaffDarkColor,
					disabledColor = ColorBlock.defaultColorBlock.disabledColor,
					colorMultiplier = 1.0f
				};
			case Colors.superLightGray:
			case Colors.veryLightGray:
			case Colors.lightGray:
			case Colors.gray:
			case Colors.darkGray:
			case Colors.veryDarkGray:
			case Colors.superDarkGray:
				return new ColorBlock
				{
					normalColor = darkGray,
					selectedColor = darkGray,
					highlightedColor = gray,
					pressedColor = veryDarkGray,
					disabledColor = ColorBlock.defaultColorBlock.disabledColor,
					colorMultiplier = 1.0f
				};
			case Colors.white:
				return new ColorBlock
				{
					normalColor = superLightGray,
					selectedColor = superLightGray,
					highlightedColor = extremeLightGray,
					pressedColor = veryLightGray,
					disabledColor = ColorBlock.defaultColorBlock.disabledColor,
					colorMultiplier = 1.0f
				};

			default:
				return ColorBlock.defaultColorBlock;
		}
	}

	#endregion

	#region FlightStatusColors

	/// <summary>
	/// Only the status's severity is read: from Low to Critical the colors run lightGreen,
	/// airportCEOYellow, orange, lightRed, and any other severity gets white.
	/// </summary>
	public Color GetGenericStatusColor(FlightStatus status)
	{
		switch (status.statusSeverity) {
			case MessageSeverity.Low:
				return lightGreen;

			case MessageSeverity.Medium:
				return airportCEOYellow;

			case MessageSeverity.High:
				return orange;

			case MessageSeverity.Critical:
				return lightRed;

			default:
				return Color.white;
		}
	}

	#endregion

	#region StandColors

	/// <summary>
	/// Unknown sizes are treated as small.
	/// </summary>
	public Color GetStandColor(ThreeStepScale standSize)
	{
		switch (standSize) {
			case ThreeStepScale.Small:
				return SmallStandUIColor;

			case ThreeStepScale.Medium:
				return MediumStandUIColor;

			case ThreeStepScale.Large:
				return LargeStandUIColor;

			default:
				return SmallStandUIColor;
		}
	}

	#endregion

	#region NotificationTypeColors

	/// <summary>
	/// Unmatched categories get offWhite instead of a palette hue.
	/// </summary>
	public Color GetNotificationTypeColor(NotificationCategory category)
	{
		switch (category) {
			case NotificationCategory.ATC:
				return ATCColor;

			case NotificationCategory.Passenger:
				return PassengerColor;

			case NotificationCategory.Staff:
				return StaffColor;

			case NotificationCategory.ConveyorBeltSystem:
				return ConveyorBeltSystemColor;

			case NotificationCategory.Vehicles:
				return VehiclesColor;

			case NotificationCategory.Incidents:
				return IncidentsColor;

			case NotificationCategory.Business:
				return BusinessColor;

			case NotificationCategory.Other:
				return OtherColor;

			default:
				return offWhite;
		}
	}

	/// <summary>
	/// Other is the only category given an offWhite icon, set against the darkGray that OtherColor
	/// returns. Every other category, and any unmatched value, gets softBlack.
	/// </summary>
	public Color GetNotificationTypeIconColor(NotificationCategory category)
	{
		switch (category) {
			case NotificationCategory.ATC:
			case NotificationCategory.Passenger:
			case NotificationCategory.Staff:
			case NotificationCategory.ConveyorBeltSystem:
			case NotificationCategory.Vehicles:
			case NotificationCategory.Incidents:
			case NotificationCategory.Business:
				return softBlack;

			case NotificationCategory.Other:
				return offWhite;

			default:
				return softBlack;
		}
	}

	#endregion

	/// <summary>
	/// Only the fire truck and police car get a color here, and they use red and blue, unlike the
	/// darkRed and lightBlue that GetDefaultVehicleColor returns for them. Everything else gets
	/// white.
	/// </summary>
	public Color GetVehicleStartColor(VehicleType vehicleType)
	{
		switch (vehicleType)
		{
			case VehicleType.FireTruck:
				return red;

			case VehicleType.AirportPoliceCar:
				return blue;
		}

		return Color.white;
	}
}
