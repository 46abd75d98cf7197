/*
 * Runs the airport's vehicle purchasing. At startup it builds a catalog of product definitions,
 * one attempt per ProcureableProductType, each with localized text, prerequisite checks, operating
 * cost and delivery time, and then starts a coroutine that polls pending orders. ProcureProduct
 * records an order in the shared procurementData, stamps order and arrival times from the game's
 * continuous clock, and charges the fixed cost. On each poll, every ordered entry whose arrival
 * time has passed gets a second coroutine that spawns its vehicles one by one through
 * TrafficController, and the entry is marked delivered. The catalog holds static definitions,
 * while procurementData holds per-type order state that the data lookup creates on demand; orders
 * and cost lookups need the catalog, so InitializeProcurementSystem must run first.
 */
using static Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene-wide singleton. Other code reaches it through
/// Singleton&lt;ProcurementController&gt;.Instance, the same way this class reaches TimeController,
/// EconomyController and AirportController.
/// </summary>
public class ProcurementController : Singleton<ProcurementController>
{
	/// <summary>
	/// Shape of a parameterless yes/no check, matching the AirportController methods such as
	/// HasConnectedVehicleCheckpoint that are passed into each PrerequisiteContainer.
	/// </summary>
	public delegate bool Prerequisite();

	/// <summary>
	/// Per-type order state: ordered flag, quantity, order and arrival time strings, and procured
	/// flag. Entries are appended on demand by GetProcureableProductDataByProcureableProductType
	/// rather than created up front.
	/// </summary>
	public ProcurementData procurementData = new ProcurementData();

	/// <summary>
	/// Catalog of product definitions filled by GenerateStarterProcureableProducts. Lookups return
	/// the first entry whose type matches.
	/// </summary>
	public List<ProcureableProduct> allAvailableProcureableProducts = new List<ProcureableProduct>();

	/// <summary>
	/// Call once at startup. The catalog must exist before ProcureProduct or any cost lookup, and
	/// each extra call appends another full set of products and starts another polling coroutine.
	/// </summary>
	public void InitializeProcurementSystem()
	{
		GenerateStarterProcureableProducts();
		// The poller runs for as long as this component can run coroutines, so it stops if the
		// component's GameObject is disabled or destroyed.
		StartCoroutine(UpdateProcureableOrderProgression());
	}

	private void GenerateStarterProcureableProducts()
	{
		// Enum.GetValues yields every value of the enum sorted by numeric value, so the catalog is
		// built in that order.
		List<ProcureableProductType> list = Enum.GetValues(typeof(ProcureableProductType)).Cast<ProcureableProductType>().ToList();
		for (int i = 0; i < list.Count; i++)
		{
			GenerateProcureable(list[i]);
		}
	}

	/// <summary>
	/// Places an order for orderedQuantity units of one product type. Example: a product with a
	/// 45-minute delivery time ordered at 10:00 on the game clock gets arrival 10:45, and quantity
	/// 3 makes three PayForProcurements calls of FixedCost each. Quantity 0 still marks the type as
	/// ordered but charges nothing and later spawns nothing.
	/// </summary>
	public void ProcureProduct(ProcureableProductType procureableProductType, int orderedQuantity)
	{
		// The catalog entry supplies deliveryTime here and FixedCost below, so the type must
		// already be in allAvailableProcureableProducts.
		ProcureableProduct procureableProductByProcureableProductType = GetProcureableProductByProcureableProductType(procureableProductType);
		// With the sandbox DisableConstructionSimulation flag the delay is a zero TimeSpan, so
		// arrival equals order time and the poller delivers on its next pass. Both times are
		// stored as strings through Utils so they fit in procurementData.
		SetProcureableProductAsOrdered(procureableProductType, orderedQuantity, Utils.GetStringFromDateTime(Singleton<TimeController>.Instance.GetCurrentContinuousTime()), Utils.GetStringFromDateTime(Singleton<TimeController>.Instance.GetCurrentContinuousTime().Add((!GameDataController.Sandbox.DisableConstructionSimulation) ? procureableProductByProcureableProductType.deliveryTime : new TimeSpan(0L))));
		// Charged as one payment per unit rather than as a single multiplied sum.
		for (int i = 0; i < orderedQuantity; i++)
		{
			Singleton<EconomyController>.Instance.PayForProcurements(procureableProductByProcureableProductType.FixedCost);
		}
	}

	/// <summary>
	/// Polls forever, once per Utils.oneSecondWait. Each ordered entry whose arrival time has been
	/// reached, meaning zero or fewer remaining minutes, goes to ActivateProcureable and is then
	/// marked delivered. Example: arrival 10:45 with the clock at 10:44:30 leaves 0.5 minutes, so
	/// nothing happens; from 10:45 on, delivery starts.
	/// </summary>
	private IEnumerator UpdateProcureableOrderProgression()
	{
		while (true)
		{
			for (int i = 0; i < procurementData.allProducts.Count; i++)
			{
				if (procurementData.allProducts[i].isOrdered)
				{
					// Arrival is parsed back from its stored string on every pass. The difference
					// turns negative once the clock has passed it, for example after a large jump
					// in time, and that still counts as due.
					TimeSpan timeSpan = Utils.GetDateTimeFromString(procurementData.allProducts[i].arrivalDateTimeString) - Singleton<TimeController>.Instance.GetCurrentContinuousTime();
					if (timeSpan.TotalMinutes <= 0.0)
					{
						// StartCoroutine runs ActivateProcureable up to its first yield right
						// away, so the first vehicle spawns before the entry is marked delivered.
						// The coroutine keeps a reference to this same data object and reads its
						// orderedQuantity on each pass.
						StartCoroutine(ActivateProcureable(procurementData.allProducts[i]));
						// Clearing isOrdered here stops the next poll from triggering the same
						// delivery again; orderedQuantity is left for the spawning coroutine.
						SetProcureableProductAsDelivered(procurementData.allProducts[i].type);
					}
				}
			}
			// This wait sets how often arrivals are checked, so a delivery starts up to one wait
			// after its arrival time.
			yield return Utils.oneSecondWait;
		}
	}

	/// <summary>
	/// Builds one catalog entry from a fixed per-type table: localized title and description, the
	/// projects in completeProjectToDisplay, prerequisite checks paired with localized labels,
	/// operating cost from EconomyController and delivery time. The last argument to
	/// GetVehicleOperationCost matches the variationIndex that SpawnProcureable gives the spawned
	/// vehicle: 0 for Old fuel models, 1 for Modern, and 0, 1, 2 for the three service trucks. A
	/// type with no case keeps only its type.
	/// </summary>
	private void GenerateProcureable(ProcureableProductType productType)
	{
		ProcureableProduct procureableProduct = new ProcureableProduct();
		procureableProduct.type = productType;
		switch (productType)
		{
		case ProcureableProductType.SmallOldAvgas100LLFuelTruck:
			// The title is the model name followed by the fuel name in parentheses via
			// Utils.ToParentheses. The description template takes the fuel name as its variable.
			procureableProduct.title = LocalizationManager.GetLocalizedValue("FuelTruckModel.cs.key.1") + Utils.ToParentheses(LocalizationManager.GetLocalizedValue("generic.key.avgas100ll"));
			procureableProduct.description = LocalizationManager.GetLocalizedValueVariables("vehicle-description.key.fjord-fuel-truck", LocalizationManager.GetLocalizedValue("generic.key.avgas100ll"));
			// Created with no initializer, so its single element is the default value of
			// SpecificProjectType, unlike the JetA1 variant below, which names JetA1Fuel.
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1];
			// Every case in this table includes HasConnectedVehicleCheckpoint. HasPrerequisite
			// requires all entries and stops at the first one that fails, in array order.
			procureableProduct.prerequisite = new PrerequisiteContainer[2]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.FuelTruckAvgas100LL, VehicleSubType.Unspecified, 0);
			// TimeSpan(hours, minutes, seconds): 0, 45, 0 is 45 minutes, which ProcureProduct adds
			// to the continuous-clock order time.
			procureableProduct.deliveryTime = new TimeSpan(0, 45, 0);
			break;
		case ProcureableProductType.SmallOldJetA1FuelTruck:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("FuelTruckModel.cs.key.1") + Utils.ToParentheses(LocalizationManager.GetLocalizedValue("generic.key.jet-a1"));
			procureableProduct.description = LocalizationManager.GetLocalizedValueVariables("vehicle-description.key.fjord-fuel-truck", LocalizationManager.GetLocalizedValue("generic.key.jet-a1"));
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.JetA1Fuel
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[2]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.FuelTruckJetA1, VehicleSubType.Unspecified, 0);
			procureableProduct.deliveryTime = new TimeSpan(0, 45, 0);
			break;
		case ProcureableProductType.SmallModernAvgas100LLFuelTruck:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("FuelTruckModel.cs.key.2") + Utils.ToParentheses(LocalizationManager.GetLocalizedValue("generic.key.avgas100ll"));
			procureableProduct.description = LocalizationManager.GetLocalizedValueVariables("vehicle-description.key.maverick-fuel-truck", LocalizationManager.GetLocalizedValue("generic.key.avgas100ll"));
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.MaverickFuelTrucks
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[2]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.FuelTruckAvgas100LL, VehicleSubType.Unspecified, 1);
			procureableProduct.deliveryTime = new TimeSpan(1, 0, 0);
			break;
		case ProcureableProductType.SmallModernJetA1FuelTruck:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("FuelTruckModel.cs.key.2") + Utils.ToParentheses(LocalizationManager.GetLocalizedValue("generic.key.jet-a1"));
			procureableProduct.description = LocalizationManager.GetLocalizedValueVariables("vehicle-description.key.maverick-fuel-truck", LocalizationManager.GetLocalizedValue("generic.key.jet-a1"));
			// Modern JetA1 trucks list both the model project and the fuel project, combining what
			// the two single-project variants above show.
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[2]
			{
				SpecificProjectType.MaverickFuelTrucks,
				SpecificProjectType.JetA1Fuel
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[2]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.FuelTruckJetA1, VehicleSubType.Unspecified, 1);
			procureableProduct.deliveryTime = new TimeSpan(1, 0, 0);
			break;
		case ProcureableProductType.OldAvgas100LLFuelTrailerTruck:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("FuelTruckModel.cs.key.4") + Utils.ToParentheses(LocalizationManager.GetLocalizedValue("generic.key.avgas100ll"));
			procureableProduct.description = LocalizationManager.GetLocalizedValueVariables("vehicle-description.key.fjord-trailer-truck", LocalizationManager.GetLocalizedValue("generic.key.avgas100ll"));
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.FjordTrailerTrucks
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[2]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			// Trailer models pass VehicleSubType.Trailer to the cost lookup, matching the subtype
			// SpawnProcureable sets on the spawned trailer truck.
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.FuelTruckAvgas100LL, VehicleSubType.Trailer, 0);
			procureableProduct.deliveryTime = new TimeSpan(1, 30, 0);
			break;
		case ProcureableProductType.OldJetA1FuelTrailerTruck:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("FuelTruckModel.cs.key.4") + Utils.ToParentheses(LocalizationManager.GetLocalizedValue("generic.key.jet-a1"));
			procureableProduct.description = LocalizationManager.GetLocalizedValueVariables("vehicle-description.key.fjord-trailer-truck", LocalizationManager.GetLocalizedValue("generic.key.jet-a1"));
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[2]
			{
				SpecificProjectType.FjordTrailerTrucks,
				SpecificProjectType.JetA1Fuel
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[2]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.FuelTruckJetA1, VehicleSubType.Trailer, 0);
			procureableProduct.deliveryTime = new TimeSpan(1, 30, 0);
			break;
		case ProcureableProductType.ModernAvgas100LLFuelTailerTruck:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("FuelTruckModel.cs.key.5") + Utils.ToParentheses(LocalizationManager.GetLocalizedValue("generic.key.avgas100ll"));
			procureableProduct.description = LocalizationManager.GetLocalizedValueVariables("vehicle-description.key.maverick-trailer-truck", LocalizationManager.GetLocalizedValue("generic.key.avgas100ll"));
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.MaverickTrailerTrucks
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[2]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.FuelTruckAvgas100LL, VehicleSubType.Trailer, 1);
			procureableProduct.deliveryTime = new TimeSpan(1, 45, 0);
			break;
		case ProcureableProductType.ModernJetA1FuelTrailerTruck:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("FuelTruckModel.cs.key.5") + Utils.ToParentheses(LocalizationManager.GetLocalizedValue("generic.key.jet-a1"));
			procureableProduct.description = LocalizationManager.GetLocalizedValueVariables("vehicle-description.key.maverick-trailer-truck", LocalizationManager.GetLocalizedValue("generic.key.jet-a1"));
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[2]
			{
				SpecificProjectType.MaverickTrailerTrucks,
				SpecificProjectType.JetA1Fuel
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[2]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.FuelTruckJetA1, VehicleSubType.Trailer, 1);
			// At two hours this is the longest delivery time in the table.
			procureableProduct.deliveryTime = new TimeSpan(2, 0, 0);
			break;
		case ProcureableProductType.LargeServiceTruckRoof:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.56");
			procureableProduct.description = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.57");
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.BaggageHandling
			};
			// Baggage-handling vehicles add a third check, HasCompletedBaggageHandlingProject,
			// placed first so HasPrerequisite evaluates it before the others.
			procureableProduct.prerequisite = new PrerequisiteContainer[3]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasCompletedBaggageHandlingProject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.60")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.ServiceTruck, VehicleSubType.Unspecified, 0);
			procureableProduct.deliveryTime = new TimeSpan(0, 30, 0);
			break;
		case ProcureableProductType.LargeServiceTruckRoofless:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.63");
			procureableProduct.description = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.64");
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.BaggageHandling
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[3]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasCompletedBaggageHandlingProject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.60")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			// Same vehicle type as the roofed truck. Only the variation index separates the three
			// service-truck costs: 0 for roofed, 1 here, 2 for the small roofless truck.
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.ServiceTruck, VehicleSubType.Unspecified, 1);
			procureableProduct.deliveryTime = new TimeSpan(0, 30, 0);
			break;
		case ProcureableProductType.SmallServiceTruckRoofless:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.70");
			procureableProduct.description = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.71");
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.BaggageHandling
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[3]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasCompletedBaggageHandlingProject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.60")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.ServiceTruck, VehicleSubType.Unspecified, 2);
			procureableProduct.deliveryTime = new TimeSpan(0, 20, 0);
			break;
		case ProcureableProductType.ServiceCar:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.77");
			procureableProduct.description = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.78");
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.RemoteStand
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[2]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.ServiceCar, VehicleSubType.Unspecified, 0);
			// Fifteen minutes, the shortest delivery time in this table.
			procureableProduct.deliveryTime = new TimeSpan(0, 15, 0);
			break;
		case ProcureableProductType.AirportPoliceCar:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("generic.key.airport-police-car");
			procureableProduct.description = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.2");
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.EmergencyUnits
			};
			// Emergency vehicles replace the parking-object check with their station: a police
			// station here, and the emergency response station for the ambulance and fire truck.
			procureableProduct.prerequisite = new PrerequisiteContainer[2]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasPoliceStation, LocalizationManager.GetLocalizedValue("generic.key.airport-police-station"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.AirportPoliceCar, VehicleSubType.Unspecified, 0);
			procureableProduct.deliveryTime = new TimeSpan(0, 30, 0);
			break;
		case ProcureableProductType.Ambulance:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("generic.key.ambulance");
			procureableProduct.description = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.3");
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.EmergencyUnits
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[2]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasEmergencyResponseStation, LocalizationManager.GetLocalizedValue("generic.key.emergency-response-station"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.Ambulance, VehicleSubType.Unspecified, 0);
			procureableProduct.deliveryTime = new TimeSpan(0, 45, 0);
			break;
		case ProcureableProductType.FireTruck:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("generic.key.fire-truck");
			procureableProduct.description = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.7");
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.EmergencyUnits
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[2]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasEmergencyResponseStation, LocalizationManager.GetLocalizedValue("generic.key.emergency-response-station"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.FireTruck, VehicleSubType.Unspecified, 0);
			procureableProduct.deliveryTime = new TimeSpan(1, 0, 0);
			break;
		case ProcureableProductType.PushbackTruck:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.83");
			procureableProduct.description = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.84");
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.MediumAircraft
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[2]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.PushbackTruck, VehicleSubType.Unspecified, 0);
			procureableProduct.deliveryTime = new TimeSpan(0, 30, 0);
			break;
		case ProcureableProductType.LargePushbackTruck:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.10");
			procureableProduct.description = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.12");
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.LargeAircraft
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[2]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.LargePushbackTruck, VehicleSubType.Unspecified, 0);
			procureableProduct.deliveryTime = new TimeSpan(0, 45, 0);
			break;
		case ProcureableProductType.BeltLoaderTruck:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.89");
			procureableProduct.description = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.90");
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.BeltLoader
			};
			// LargeBeltLoaderTruck below has the same three checks but lists LargeAircraft as its
			// project.
			procureableProduct.prerequisite = new PrerequisiteContainer[3]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasCompletedBaggageHandlingProject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.60")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.BeltLoaderTruck, VehicleSubType.Unspecified, 0);
			procureableProduct.deliveryTime = new TimeSpan(0, 30, 0);
			break;
		case ProcureableProductType.LargeBeltLoaderTruck:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.0");
			procureableProduct.description = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.1");
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.LargeAircraft
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[3]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasCompletedBaggageHandlingProject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.60")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.LargeBeltLoaderTruck, VehicleSubType.Unspecified, 0);
			procureableProduct.deliveryTime = new TimeSpan(1, 0, 0);
			break;
		case ProcureableProductType.StairTruck:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.96");
			procureableProduct.description = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.97");
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.MediumAircraft
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[2]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.StairTruck, VehicleSubType.Unspecified, 0);
			procureableProduct.deliveryTime = new TimeSpan(0, 20, 0);
			break;
		case ProcureableProductType.AirsideShuttleBus:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.102");
			procureableProduct.description = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.103");
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.RemoteStand
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[2]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.AirsideShuttleBus, VehicleSubType.Unspecified, 0);
			procureableProduct.deliveryTime = new TimeSpan(0, 45, 0);
			break;
		case ProcureableProductType.CateringTruck:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("generic.key.catering-truck");
			procureableProduct.description = LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.catering-truck-description");
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.Catering
			};
			// Catering, de-icing and cabin-cleaning trucks add their supply depot as a third
			// check, after the vehicle checkpoint and parking checks.
			procureableProduct.prerequisite = new PrerequisiteContainer[3]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasCateringDepot, LocalizationManager.GetLocalizedValue("object-name.key.catering-depot"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.CateringTruck, VehicleSubType.Unspecified, 0);
			procureableProduct.deliveryTime = new TimeSpan(0, 50, 0);
			break;
		case ProcureableProductType.DeicingTruck:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("generic.key.de-icing-truck");
			procureableProduct.description = LocalizationManager.GetLocalizedValue("generic.key.de-icing-truck-description");
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.Deicing
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[3]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasDeicingFluidDepot, LocalizationManager.GetLocalizedValue("object-name.key.de-icing-fluid-depot"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.DeicingTruck, VehicleSubType.Unspecified, 0);
			procureableProduct.deliveryTime = new TimeSpan(1, 0, 0);
			break;
		case ProcureableProductType.AircraftCabinCleaningTruck:
			procureableProduct.title = LocalizationManager.GetLocalizedValue("generic.key.aircraft-cabin-cleaning-truck");
			procureableProduct.description = LocalizationManager.GetLocalizedValue("generic.key.aircraft-cabin-cleaning-truck-description");
			procureableProduct.completeProjectToDisplay = new SpecificProjectType[1]
			{
				SpecificProjectType.Cleaning
			};
			procureableProduct.prerequisite = new PrerequisiteContainer[3]
			{
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedVehicleCheckpoint, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.5")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasConnectedParkingObject, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.6")),
				new PrerequisiteContainer(Singleton<AirportController>.Instance.HasWasteDepot, LocalizationManager.GetLocalizedValue("object-name.key.waste-depot"))
			};
			procureableProduct.operatingCost = Singleton<EconomyController>.Instance.GetVehicleOperationCost(VehicleType.AircraftCabinCleaningTruck, VehicleSubType.Unspecified, 0);
			procureableProduct.deliveryTime = new TimeSpan(0, 45, 0);
			break;
		}
		// A product whose applicationToActivateAt is set and fails
		// ApplicationVersionHandler.VersionsMatchOrAreInferior is left out of the catalog, so
		// GetProcureableProductByProcureableProductType returns null for its type. This method
		// never assigns that field, so the result depends on the value ProcureableProduct starts
		// with.
		if (procureableProduct.applicationToActivateAt != null && !Singleton<ApplicationVersionHandler>.Instance.VersionsMatchOrAreInferior(procureableProduct.applicationToActivateAt))
		{
			return;
		}
		allAvailableProcureableProducts.Add(procureableProduct);
	}

	/// <summary>
	/// Spawns product.orderedQuantity vehicles, one per Utils.fiveSecondWait, with the first
	/// spawned at once. For quantity 3 the spawns come after zero, one and two waits, and a last
	/// wait then ends the coroutine. Quantity 0 spawns nothing.
	/// </summary>
	private IEnumerator ActivateProcureable(ProcureableProductData product)
	{
		for (int i = 0; i < product.orderedQuantity; i++)
		{
			SpawnProcureable(product.type);
			yield return Utils.fiveSecondWait;
		}
	}

	/// <summary>
	/// Creates one airport-owned vehicle for a product type. TrafficController builds the
	/// GameObject and the type's controller is initialized and configured; shared steps then mark
	/// ownership, apply the default color, queue the vehicle and raise a NewProcurement
	/// notification. A type with no case leaves the controller null, and nothing is spawned or
	/// announced.
	/// </summary>
	private void SpawnProcureable(ProcureableProductType productType)
	{
		ServiceVehicleController serviceVehicleController = null;
		switch (productType)
		{
		case ProcureableProductType.SmallOldAvgas100LLFuelTruck:
		case ProcureableProductType.SmallOldJetA1FuelTruck:
		case ProcureableProductType.SmallModernAvgas100LLFuelTruck:
		case ProcureableProductType.SmallModernJetA1FuelTruck:
		{
			// All four small fuel trucks spawn from the generic VehicleType.FuelTruck. The
			// fuel-specific type and hauled fuel are written onto the model afterwards.
			FuelTruckController fuelTruck = Singleton<TrafficController>.Instance.SpawnVehicleGameObject(VehicleType.FuelTruck).GetComponent<FuelTruckController>();
			fuelTruck.Initialize();
			if (productType == ProcureableProductType.SmallOldAvgas100LLFuelTruck || productType == ProcureableProductType.SmallModernAvgas100LLFuelTruck)
			{
				// vehicleType is set after Initialize and before the shared steps at the end, so
				// the default color is looked up for FuelTruckAvgas100LL rather than the generic
				// fuel truck type. The cast expects the model to be a FuelTruckModel.
				fuelTruck.vehicleModel.vehicleType = VehicleType.FuelTruckAvgas100LL;
				(fuelTruck.vehicleModel as FuelTruckModel).hauledFuelType = FuelType.Avgas100LL;
			}
			else if (productType == ProcureableProductType.SmallOldJetA1FuelTruck || productType == ProcureableProductType.SmallModernJetA1FuelTruck)
			{
				fuelTruck.vehicleModel.vehicleType = VehicleType.FuelTruckJetA1;
				(fuelTruck.vehicleModel as FuelTruckModel).hauledFuelType = FuelType.JetA1;
			}
			// Variation 0 is Old and 1 is Modern, the same indices GenerateProcureable and
			// GetPurchasingCostByVehicleType use for these products.
			if (productType == ProcureableProductType.SmallOldAvgas100LLFuelTruck || productType == ProcureableProductType.SmallOldJetA1FuelTruck)
			{
				fuelTruck.vehicleModel.variationIndex = 0;
			}
			else if (productType == ProcureableProductType.SmallModernAvgas100LLFuelTruck || productType == ProcureableProductType.SmallModernJetA1FuelTruck)
			{
				fuelTruck.vehicleModel.variationIndex = 1;
			}
			serviceVehicleController = fuelTruck;
			break;
		}
		case ProcureableProductType.OldAvgas100LLFuelTrailerTruck:
		case ProcureableProductType.OldJetA1FuelTrailerTruck:
		case ProcureableProductType.ModernAvgas100LLFuelTailerTruck:
		case ProcureableProductType.ModernJetA1FuelTrailerTruck:
		{
			// The Trailer subtype is passed to the spawn call and also written to the model after
			// Initialize.
			FuelTruckController fuelTrailerTruck = Singleton<TrafficController>.Instance.SpawnVehicleGameObject(VehicleType.FuelTruck, VehicleSubType.Trailer).GetComponent<FuelTruckController>();
			fuelTrailerTruck.Initialize();
			fuelTrailerTruck.vehicleModel.vehicleSubType = VehicleSubType.Trailer;
			if (productType == ProcureableProductType.OldAvgas100LLFuelTrailerTruck || productType == ProcureableProductType.ModernAvgas100LLFuelTailerTruck)
			{
				fuelTrailerTruck.vehicleModel.vehicleType = VehicleType.FuelTruckAvgas100LL;
				(fuelTrailerTruck.vehicleModel as FuelTruckModel).hauledFuelType = FuelType.Avgas100LL;
			}
			else if (productType == ProcureableProductType.OldJetA1FuelTrailerTruck || productType == ProcureableProductType.ModernJetA1FuelTrailerTruck)
			{
				fuelTrailerTruck.vehicleModel.vehicleType = VehicleType.FuelTruckJetA1;
				(fuelTrailerTruck.vehicleModel as FuelTruckModel).hauledFuelType = FuelType.JetA1;
			}
			if (productType == ProcureableProductType.OldAvgas100LLFuelTrailerTruck || productType == ProcureableProductType.OldJetA1FuelTrailerTruck)
			{
				fuelTrailerTruck.vehicleModel.variationIndex = 0;
			}
			else if (productType == ProcureableProductType.ModernAvgas100LLFuelTailerTruck || productType == ProcureableProductType.ModernJetA1FuelTrailerTruck)
			{
				fuelTrailerTruck.vehicleModel.variationIndex = 1;
			}
			serviceVehicleController = fuelTrailerTruck;
			break;
		}
		case ProcureableProductType.LargeServiceTruckRoof:
		case ProcureableProductType.LargeServiceTruckRoofless:
		case ProcureableProductType.SmallServiceTruckRoofless:
		{
			ServiceTruckController serviceTruck = Singleton<TrafficController>.Instance.SpawnVehicleGameObject(VehicleType.ServiceTruck).GetComponent<ServiceTruckController>();
			serviceTruck.Initialize();
			// Variations 0, 1 and 2 follow the same order ConvertFromVehicleType uses to map
			// ServiceTruck indices back to product types.
			switch (productType)
			{
			case ProcureableProductType.LargeServiceTruckRoof:
				serviceTruck.vehicleModel.variationIndex = 0;
				break;
			case ProcureableProductType.LargeServiceTruckRoofless:
				serviceTruck.vehicleModel.variationIndex = 1;
				break;
			case ProcureableProductType.SmallServiceTruckRoofless:
				serviceTruck.vehicleModel.variationIndex = 2;
				break;
			}
			serviceVehicleController = serviceTruck;
			break;
		}
		case ProcureableProductType.ServiceCar:
		{
			ServiceCarController serviceCar = Singleton<TrafficController>.Instance.SpawnVehicleGameObject(VehicleType.ServiceCar).GetComponent<ServiceCarController>();
			serviceCar.Initialize();
			serviceVehicleController = serviceCar;
			break;
		}
		case ProcureableProductType.AirportPoliceCar:
		{
			AirportPoliceCarController policeCar = Singleton<TrafficController>.Instance.SpawnVehicleGameObject(VehicleType.AirportPoliceCar).GetComponent<AirportPoliceCarController>();
			policeCar.Initialize();
			serviceVehicleController = policeCar;
			break;
		}
		case ProcureableProductType.Ambulance:
		{
			AmbulanceController ambulance = Singleton<TrafficController>.Instance.SpawnVehicleGameObject(VehicleType.Ambulance).GetComponent<AmbulanceController>();
			ambulance.Initialize();
			serviceVehicleController = ambulance;
			break;
		}
		case ProcureableProductType.FireTruck:
		{
			FireTruckController fireTruck = Singleton<TrafficController>.Instance.SpawnVehicleGameObject(VehicleType.FireTruck).GetComponent<FireTruckController>();
			fireTruck.Initialize();
			serviceVehicleController = fireTruck;
			break;
		}
		case ProcureableProductType.PushbackTruck:
		case ProcureableProductType.LargePushbackTruck:
		{
			// The only other type that reaches this case is LargePushbackTruck, so the inverted
			// test picks the large vehicle type for it.
			PushbackTruckController pushbackTruck = Singleton<TrafficController>.Instance.SpawnVehicleGameObject((productType != ProcureableProductType.PushbackTruck) ? VehicleType.LargePushbackTruck : VehicleType.PushbackTruck).GetComponent<PushbackTruckController>();
			pushbackTruck.Initialize();
			serviceVehicleController = pushbackTruck;
			break;
		}
		case ProcureableProductType.BeltLoaderTruck:
		case ProcureableProductType.LargeBeltLoaderTruck:
		{
			BeltLoaderTruckController beltLoaderTruck = Singleton<TrafficController>.Instance.SpawnVehicleGameObject((productType != ProcureableProductType.BeltLoaderTruck) ? VehicleType.LargeBeltLoaderTruck : VehicleType.BeltLoaderTruck).GetComponent<BeltLoaderTruckController>();
			beltLoaderTruck.Initialize();
			serviceVehicleController = beltLoaderTruck;
			break;
		}
		case ProcureableProductType.StairTruck:
		{
			StairTruckController stairTruck = Singleton<TrafficController>.Instance.SpawnVehicleGameObject(VehicleType.StairTruck).GetComponent<StairTruckController>();
			stairTruck.Initialize();
			serviceVehicleController = stairTruck;
			break;
		}
		case ProcureableProductType.AirsideShuttleBus:
		{
			AirsideShuttleBusController shuttleBus = Singleton<TrafficController>.Instance.SpawnVehicleGameObject(VehicleType.AirsideShuttleBus).GetComponent<AirsideShuttleBusController>();
			shuttleBus.Initialize();
			serviceVehicleController = shuttleBus;
			break;
		}
		case ProcureableProductType.CateringTruck:
		{
			CateringTruckController cateringTruck = Singleton<TrafficController>.Instance.SpawnVehicleGameObject(VehicleType.CateringTruck).GetComponent<CateringTruckController>();
			cateringTruck.Initialize();
			serviceVehicleController = cateringTruck;
			break;
		}
		case ProcureableProductType.DeicingTruck:
		{
			DeicingTruckController deicingTruck = Singleton<TrafficController>.Instance.SpawnVehicleGameObject(VehicleType.DeicingTruck).GetComponent<DeicingTruckController>();
			deicingTruck.Initialize();
			serviceVehicleController = deicingTruck;
			break;
		}
		case ProcureableProductType.AircraftCabinCleaningTruck:
		{
			AircraftCabinCleaningTruckController cabinCleaningTruck = Singleton<TrafficController>.Instance.SpawnVehicleGameObject(VehicleType.AircraftCabinCleaningTruck).GetComponent<AircraftCabinCleaningTruckController>();
			cabinCleaningTruck.Initialize();
			serviceVehicleController = cabinCleaningTruck;
			break;
		}
		}
		// Null only for a product type without a case above.
		if (serviceVehicleController != null)
		{
			// The vehicle is marked as the airport's own before it enters TrafficController's
			// spawn queue.
			serviceVehicleController.vehicleModel.isOwnedByAirport = true;
			// The color lookup uses the model's vehicleType, which for fuel trucks is the
			// fuel-specific type set above.
			serviceVehicleController.ColorObject(SingletonNonDestroy<DataPlaceholderColors>.Instance.GetDefaultVehicleColor(serviceVehicleController.vehicleModel.vehicleType));
			Singleton<TrafficController>.Instance.AddVehicleToSpawnQueue(serviceVehicleController, true);
			// The notification is placed at the vehicle's FloorPosition and carries its
			// ReferenceBytes and the controller itself, tying it to this specific vehicle.
			Singleton<NotificationController>.Instance.SpawnNotification(NotificationType.NewProcurement, serviceVehicleController.FloorPosition, false, serviceVehicleController.ReferenceBytes, LocalizationManager.GetLocalizedValue("ProcurementController.cs.key.176"), NotificationOnClickAction.None, false, serviceVehicleController);
		}
	}

	/// <summary>
	/// Linear search that returns the first catalog entry of the type, or null when there is none,
	/// for example before InitializeProcurementSystem or for a product dropped by the version
	/// check.
	/// </summary>
	public ProcureableProduct GetProcureableProductByProcureableProductType(ProcureableProductType type)
	{
		for (int i = 0; i < allAvailableProcureableProducts.Count; i++)
		{
			if (allAvailableProcureableProducts[i].type == type)
			{
				return allAvailableProcureableProducts[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Get-or-create: if no entry of the type exists, a new ProcureableProductData is appended
	/// before the search. This means read-only callers such as IsOrdered and the date getters also
	/// grow procurementData.allProducts. If a type has duplicate entries, the first one is
	/// returned.
	/// </summary>
	public ProcureableProductData GetProcureableProductDataByProcureableProductType(ProcureableProductType procurementProductType)
	{
		bool productExists = false;
		for (int i = 0; i < procurementData.allProducts.Count; i++)
		{
			if (procurementData.allProducts[i].type == procurementProductType)
			{
				productExists = true;
			}
		}
		if (!productExists)
		{
			procurementData.allProducts.Add(new ProcureableProductData(procurementProductType));
		}
		for (int j = 0; j < procurementData.allProducts.Count; j++)
		{
			if (procurementData.allProducts[j].type == procurementProductType)
			{
				return procurementData.allProducts[j];
			}
		}
		return null;
	}

	/// <summary>
	/// True only if every prerequisite check returns true, stopping at the first false; an empty
	/// array gives true. The checks are evaluated fresh on each call.
	/// </summary>
	public bool HasPrerequisite(ProcureableProduct procureableProduct)
	{
		for (int i = 0; i < procureableProduct.prerequisite.Length; i++)
		{
			if (!procureableProduct.prerequisite[i].prerequisite())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The lookup creates a missing entry, so for a type never ordered the result comes from that
	/// new entry's isOrdered.
	/// </summary>
	public bool IsOrdered(ProcureableProductType procurementProductType)
	{
		ProcureableProductData procureableProductDataByProcureableProductType = GetProcureableProductDataByProcureableProductType(procurementProductType);
		if (procureableProductDataByProcureableProductType != null)
		{
			return procureableProductDataByProcureableProductType.isOrdered;
		}
		return false;
	}

	/// <summary>
	/// Meaningful only while the type is ordered, because SetProcureableProductAsDelivered clears
	/// both stored strings.
	/// </summary>
	public DateTime GetProcureableProductArrivalDate(ProcureableProductType procurementProductType)
	{
		return Utils.GetDateTimeFromString(GetProcureableProductDataByProcureableProductType(procurementProductType).arrivalDateTimeString);
	}

	/// <summary>
	/// Same caveat as the arrival date. ProcureProduct stores this time from the continuous clock
	/// when the order is placed.
	/// </summary>
	public DateTime GetProcureableProductOrderDate(ProcureableProductType procurementProductType)
	{
		return Utils.GetDateTimeFromString(GetProcureableProductDataByProcureableProductType(procurementProductType).orderDateTimeString);
	}

	/// <summary>
	/// Purchase price of one unit for a vehicle type and variation, read from the catalog's
	/// FixedCost. Fuel truck types resolve here only to the small models: (FuelTruckJetA1, 1) gives
	/// SmallModernJetA1FuelTruck's cost, and any index other than 0 or 1 returns 0.
	/// </summary>
	public float GetPurchasingCostByVehicleType(VehicleType vehicleType, int variationIndex)
	{
		switch (vehicleType)
		{
		case VehicleType.FuelTruckAvgas100LL:
			if (variationIndex == 0)
			{
				return GetProcureableProductByProcureableProductType(ProcureableProductType.SmallOldAvgas100LLFuelTruck).FixedCost;
			}
			if (variationIndex == 1)
			{
				return GetProcureableProductByProcureableProductType(ProcureableProductType.SmallModernAvgas100LLFuelTruck).FixedCost;
			}
			return 0f;
		case VehicleType.FuelTruckJetA1:
			if (variationIndex == 0)
			{
				return GetProcureableProductByProcureableProductType(ProcureableProductType.SmallOldJetA1FuelTruck).FixedCost;
			}
			if (variationIndex == 1)
			{
				return GetProcureableProductByProcureableProductType(ProcureableProductType.SmallModernJetA1FuelTruck).FixedCost;
			}
			return 0f;
		default:
			// Other types go through ConvertFromVehicleType. Types it has no case for, such as
			// Ambulance or FireTruck, fall back to ServiceCar and so return the ServiceCar cost.
			// The catalog must hold an entry for the converted type.
			return GetProcureableProductByProcureableProductType(ConvertFromVehicleType(vehicleType, variationIndex)).FixedCost;
		}
	}

	/// <summary>
	/// Overwrites the entry instead of adding to it. Ordering 2 and then 3 before delivery leaves
	/// orderedQuantity at 3 with the later dates, while ProcureProduct has charged for all 5.
	/// </summary>
	public void SetProcureableProductAsOrdered(ProcureableProductType procurementProductType, int orderedQuantity, string orderDateTimeString, string arrivalDateTimeString)
	{
		ProcureableProductData procureableProductDataByProcureableProductType = GetProcureableProductDataByProcureableProductType(procurementProductType);
		procureableProductDataByProcureableProductType.isOrdered = true;
		procureableProductDataByProcureableProductType.orderedQuantity = orderedQuantity;
		procureableProductDataByProcureableProductType.orderDateTimeString = orderDateTimeString;
		procureableProductDataByProcureableProductType.arrivalDateTimeString = arrivalDateTimeString;
	}

	/// <summary>
	/// isProcured stays true from the first delivery onward. orderedQuantity is kept because the
	/// spawning coroutine started just before this call still reads it.
	/// </summary>
	public void SetProcureableProductAsDelivered(ProcureableProductType procurementProductType)
	{
		ProcureableProductData procureableProductDataByProcureableProductType = GetProcureableProductDataByProcureableProductType(procurementProductType);
		procureableProductDataByProcureableProductType.isProcured = true;
		procureableProductDataByProcureableProductType.isOrdered = false;
		procureableProductDataByProcureableProductType.orderDateTimeString = "";
		procureableProductDataByProcureableProductType.arrivalDateTimeString = "";
	}

	/// <summary>
	/// Maps a vehicle type and variation index back to a product type. ServiceTruck uses the index:
	/// 0 is the roofed large truck, 1 the roofless large truck, and anything else, such as 2 or 5,
	/// the small roofless truck. Types without a case, including the fuel trucks and emergency
	/// vehicles, return ServiceCar.
	/// </summary>
	public ProcureableProductType ConvertFromVehicleType(VehicleType vehicleType, int index)
	{
		switch (vehicleType)
		{
		case VehicleType.ServiceTruck:
			if (index == 0)
			{
				return ProcureableProductType.LargeServiceTruckRoof;
			}
			if (index == 1)
			{
				return ProcureableProductType.LargeServiceTruckRoofless;
			}
			return ProcureableProductType.SmallServiceTruckRoofless;
		case VehicleType.BeltLoaderTruck:
			return ProcureableProductType.BeltLoaderTruck;
		case VehicleType.LargeBeltLoaderTruck:
			return ProcureableProductType.LargeBeltLoaderTruck;
		case VehicleType.PushbackTruck:
			return ProcureableProductType.PushbackTruck;
		case VehicleType.LargePushbackTruck:
			return ProcureableProductType.LargePushbackTruck;
		case VehicleType.StairTruck:
			return ProcureableProductType.StairTruck;
		case VehicleType.AirsideShuttleBus:
			return ProcureableProductType.AirsideShuttleBus;
		case VehicleType.ServiceCar:
			return ProcureableProductType.ServiceCar;
		case VehicleType.CateringTruck:
			return ProcureableProductType.CateringTruck;
		case VehicleType.AircraftCabinCleaningTruck:
			return ProcureableProductType.AircraftCabinCleaningTruck;
		default:
			return ProcureableProductType.ServiceCar;
		}
	}
}
