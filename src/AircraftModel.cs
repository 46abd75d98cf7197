/*
 * Holds one aircraft's data. Specifications and movement tuning set in the inspector are plain
 * fields, while saveable state lives in an AircraftModelSerialized that most properties read and
 * write straight through. Several setters clamp their input, and several getters turn stored
 * amounts into fractions from 0 to 1. Initialize derives the reference and the weight-class
 * tuning. RestoreAircraftFromSerializer swaps in saved state before calling Initialize, so the
 * saved referenceID is kept. SetAircraftForSerializer copies the transform, type, speed and
 * reference into the serialized object before saving.
 */
using System;
using UnityEngine;

[Serializable]
public class AircraftModel {
	[Space]
	[Header("Aircraft data")]
	public string aircraftType;

	[Space]
	public string regNbr = "";
	public string modelNbr = "";
	public string manufacturer = "";

	public bool isHelicopter;
	public Enums.AircraftEngineType aircraftEngineType;
	public Enums.ThreeStepScale weightClass;

	[Space]
	public Enums.FlightType operatingType = Enums.FlightType.Commercial;

	[Space]
	public int rangeKM;
	public int speedKMh;

	[Space]
	public int seatRows;
	public int maxPax;
 
	/// <summary>
	/// These properties store nothing themselves; every value lives in modelSerialized, which must
	/// be non-null before any of them is used.
	/// </summary>
	public float EngineFirePercentage { get { return modelSerialized.engineFirePercentage; } set { modelSerialized.engineFirePercentage = value; } }
	public float ServiceCondition { get { return modelSerialized.serviceCondition; } set { modelSerialized.serviceCondition = value; } }
	public float OperationCondition { get { return modelSerialized.operationCondition; } set { modelSerialized.operationCondition = value; } }
	public string HangarReferenceID { get { return modelSerialized.hangarReferenceID; } set { modelSerialized.hangarReferenceID = value; } }
	public int BrokenEngineIndex { get { return modelSerialized.brokenEngineIndex; } set { modelSerialized.brokenEngineIndex = value; } }
	public bool IsTotaled { get { return modelSerialized.isTotaled; } set { modelSerialized.isTotaled = value; } }
	/// <summary>
	/// Clamped to 0 to 1 whatever CalculatePercentage returns, so an overfull or empty tank still
	/// gives a value in range.
	/// </summary>
	public float CurrentFuelTankLoadPercentage { get { return Mathf.Clamp(Utils.CalculatePercentage(CurrentFuelTankLevelLiters, fuelTankCapacityLiters), 0f, 1f); } }
	public float CurrentFuelTankLevelLiters { 
		get { return modelSerialized.currentFuelTankLevelLiters; } 
		// Writes are clamped to the range 0 to fuelTankCapacityLiters: overfilling stops at
		// capacity and negative values become 0.
		set { modelSerialized.currentFuelTankLevelLiters = Mathf.Clamp(value, 0, fuelTankCapacityLiters); } }
	public float CurrentCateringMealsStoredPercentage {
		get { return Mathf.Clamp(Utils.CalculatePercentage(CurrentCateringMealsStored, MaxPax), 0f, 1f); }
	}
	public float CurrentCateringMealsStored {
		get { return modelSerialized.currentCateringMealsStored; }
		// Catering and waste are capped by MaxPax, which is the scaled passenger count, not the
		// raw maxPax.
		set { modelSerialized.currentCateringMealsStored = Mathf.Clamp(value, 0, MaxPax); }
	}
	public float CurrentWasteStoredPercentage {
		get { return Mathf.Clamp(Utils.CalculatePercentage(CurrentWasteStored, MaxPax), 0f, 1f); }
	}
	public int CurrentWasteStored {
		get { return modelSerialized.currentWasteStored; }
		set { modelSerialized.currentWasteStored = Mathf.Clamp(value, 0, MaxPax); }
	}
	public float GlycolCoveragePercentage { get { return modelSerialized.glycolCoveragePercentage; } set { modelSerialized.glycolCoveragePercentage = value; } }
	public float IceBuildupPercentage { get { return modelSerialized.iceBuildupPercentage; } set { modelSerialized.iceBuildupPercentage = value; } }
	public string DeicingStandReferenceID { get { return modelSerialized.deicingStandReferenceID; } set { modelSerialized.deicingStandReferenceID = value; } }

	/// <summary>
	/// Scales maxPax by the game's passenger modifier and truncates the result. For example, 180
	/// seats with a modifier of 0.5 gives 90, and with 0.33 gives 59 because 59.4 is cut down.
	/// </summary>
	public int MaxPax { get { return (int)(maxPax * GameSettingManager.PassengerModifierValue); } }
	public string FlightRefID { get { return modelSerialized.flightRefID; } set { modelSerialized.flightRefID = value; } } 
	public string ReferenceID { get { return reference.referenceID; } }
	public byte[] ReferenceBytes { get { return reference.referenceBytes; } }
	public string AssignedRunwayRefID { get { return modelSerialized.assignedRunwayRefID; } set { modelSerialized.assignedRunwayRefID = value; } }
	public Enums.FuelType fuelType;
	public Enums.FuelType FuelType {
		get {
			// Commercial aircraft always report their configured fuel. Other flight types report
			// it only when realistic GA fuel is enabled and otherwise report Avgas100LL.
			if(operatingType == Enums.FlightType.Commercial || GameSettingManager.UseRealisticGAFuel) {
				return fuelType;
			} else {
				return Enums.FuelType.Avgas100LL;
			}
		} 
	}

	/// <summary>
	/// Negative cargo counts are raised to 0; the int.MaxValue upper bound leaves positive values
	/// unchanged.
	/// </summary>
	public int LoadedCargo { get { return modelSerialized.loadedCargo; } set { modelSerialized.loadedCargo = Mathf.Clamp(value, 0, int.MaxValue); } }
	public int UnloadedCargo { get { return modelSerialized.unloadedCargo; } set { modelSerialized.unloadedCargo = Mathf.Clamp(value, 0, int.MaxValue); } }

	public Enums.AircraftAction AircraftAction { get { return modelSerialized.aircraftAction; } set { modelSerialized.aircraftAction = value; } }
	public Enums.TravelDirection TravelDirection { get { return modelSerialized.travelDirection; } set { modelSerialized.travelDirection = value; } }
	public bool HasInitiatedLanding { get { return modelSerialized.hasInitiatedLanding; } set { modelSerialized.hasInitiatedLanding = value; } }

	/// <summary>
	/// Upper bound for CurrentFuelTankLevelLiters; a capacity of zero clamps every fuel write to 0.
	/// </summary>
	public float fuelTankCapacityLiters;

	[Space]
	[Header("Movement data")]
	public float turnSpeed = 3f;
	public float velocitySpeed;
	public bool isFlying;
	public bool touchDown;
	public bool hasLanded;
	public bool readyForPushBack;
	public bool readyForTaxi;
	public bool hasBeenDeiced; 
	public bool hasAttemptedDeicing;
	public bool hasDeparted; 
	public bool shouldBeVisible = true;
	[Space]
	[Header("Aircraft movement")]
	[HideInInspector]
	public float flyingSpeed; 
	[HideInInspector]
	public float taxiSpeed;
	[HideInInspector]
	public float runwayUseDistance;
	[HideInInspector]
	public float zValue;
	[HideInInspector]
	public float landingLightRange;
	[HideInInspector]
	public float taxiLightRange;
	[HideInInspector]
	public float serviceValue;

	/// <summary>
	/// Set by RestoreAircraftFromSerializer; it makes Initialize rebuild the reference from the
	/// saved ID instead of creating a new one.
	/// </summary>
	public bool spawnFromSerializable;
	public Reference reference;

	[HideInInspector]
	public int lookAheadCount;
	[HideInInspector]
	public int lookBackCount;

	public AircraftModelSerialized modelSerialized;

	/// <summary>
	/// A fresh aircraft gets a new Reference and full ServiceCondition, while a restored one
	/// rebuilds its Reference from the saved ID and keeps its saved condition. regNbr, isFlying and
	/// taxiSpeed are reset in both cases; regNbr is not among the saved fields, so it is
	/// regenerated.
	/// </summary>
	public void Initialize() {
		if(!spawnFromSerializable) {
			reference = new Reference();
			ServiceCondition = 1f;
		} else {
			reference = new Reference(modelSerialized.referenceID);
		}

		// The registration is a localized prefix followed by a random number drawn with bounds
		// 1000 and 9999.
		regNbr = LocalizationManager.GetLocalizedValue("AircraftModel.cs.key.5") + Utils.RandomRangeI(1000f, 9999f);
		isFlying = true;
		taxiSpeed = 10f;

		// Heavier classes get longer look-ahead and look-back windows, a longer runway distance,
		// longer light ranges and a lower serviceValue. AircraftLightManager.InitializeLights
		// reads landingLightRange and taxiLightRange, so this has to run before it. A class
		// outside these three cases leaves the fields unchanged. Large aircraft use 110 for
		// flyingSpeed even when isHelicopter is set.
		switch (weightClass) {
			case Enums.ThreeStepScale.Small:
				lookAheadCount = 5;
				lookBackCount = 5;
				zValue = -0.07f;
				landingLightRange = 15f;
				taxiLightRange = 10f;
				runwayUseDistance = 175f;
				flyingSpeed = (isHelicopter) ? 20f : 70f;
				serviceValue = 0.05f;
				break;
			case Enums.ThreeStepScale.Medium:
				lookAheadCount = 7;
				lookBackCount = 6;
				zValue = -0.08f;
				landingLightRange = 25f;
				taxiLightRange = 20f;
				runwayUseDistance = 300f;
				flyingSpeed = (isHelicopter) ? 30f : 90f;
				serviceValue = 0.04f;
				break;
			case Enums.ThreeStepScale.Large:
				lookAheadCount = 8;
				lookBackCount = 8;
				zValue = -0.09f;
				landingLightRange = 40f;
				taxiLightRange = 30f;
				runwayUseDistance = 450f;
				flyingSpeed = 110f;
				serviceValue = 0.025f;
				break;
		}
	}

	/// <summary>
	/// Sets the progress flags implied by the current action; for example, TaxiingToRunway sets all
	/// four. Flags are only ever set here, never cleared, and actions not listed leave them
	/// untouched.
	/// </summary>
	public void ChangeActionStatus() {
		switch(AircraftAction) {
			case Enums.AircraftAction.VacateRunway:
			case Enums.AircraftAction.TaxiingToStand:
			case Enums.AircraftAction.Parking:
				touchDown = true;
				hasLanded = true;
				break;
			case Enums.AircraftAction.PushBack:
				touchDown = true;
				hasLanded = true;
				readyForPushBack = true;
				break;
			case Enums.AircraftAction.TaxiingToRunway:
			case Enums.AircraftAction.Takeoff:
				touchDown = true;
				hasLanded = true;
				readyForPushBack = true;
				readyForTaxi = true;
				break;
		}
	}

	/// <summary>
	/// Copies only the values not already written through properties. Call it before the serialized
	/// object is saved so that position, rotation and speed are current.
	/// </summary>
	public void SetAircraftForSerializer(Transform aircraftTransform) {
		modelSerialized.position = aircraftTransform.position;
		modelSerialized.rotation = aircraftTransform.rotation;
		modelSerialized.aircraftType = aircraftType;
		modelSerialized.currentVelocitySpeed = velocitySpeed;
		modelSerialized.referenceID = reference.referenceID;
	}

	/// <summary>
	/// Order matters: modelSerialized and spawnFromSerializable must be set before Initialize so
	/// that it reuses the saved reference ID.
	/// </summary>
	public void RestoreAircraftFromSerializer(AircraftModelSerialized model, Transform aircraftTransform) {
		modelSerialized = model;
		spawnFromSerializable = true;
		aircraftTransform.position = modelSerialized.position;
		aircraftTransform.rotation = modelSerialized.rotation;
		velocitySpeed = modelSerialized.currentVelocitySpeed;
		Initialize();
	}

}

[Serializable]
public class AircraftModelSerialized {
	public Vector3 position;
	public Quaternion rotation;
	public float engineFirePercentage;
	public float currentFuelTankLevelLiters;
	public float currentCateringMealsStored;
	public int currentWasteStored;
	public float serviceCondition;
	public float iceBuildupPercentage;
	public float glycolCoveragePercentage;
	public string aircraftType = "";
	public float operationCondition = 1f;
	public string hangarReferenceID = "";
	public string deicingStandReferenceID = "";
	/// <summary>
	/// Defaults to -1 rather than 0, unlike the other counters here; operationCondition likewise
	/// starts at 1.
	/// </summary>
	public int brokenEngineIndex = -1;
	public bool isTotaled;
	public string flightRefID = "";

	public string referenceID = "";

	public bool hasInitiatedLanding;
	public string assignedRunwayRefID = "";
	public int loadedCargo;
	public int unloadedCargo;
	public int runwayDirectionIndex;
	public Enums.AircraftAction aircraftAction; 
	public Enums.TravelDirection travelDirection;
	public float currentVelocitySpeed;
	public Vector2[] path;
	public int targetIndex;
}

public class VelocitySpeed {
	public float CurrentVelocitySpeed { get; set; }
}
