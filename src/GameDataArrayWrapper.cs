/*
 * Gathers the whole game data save into one serializable object: one data object for each game
 * controller, plus lists of shipments, incidents, terminals, businesses, flights and job tasks. It
 * has no methods; its content is reached only through its public fields.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Save file content of the game data (GameData.json): businesses, flights, job tasks, terminals
/// and the data of the game's controllers.
/// </summary>
[Serializable]
public class GameDataArrayWrapper
{
    /// <summary>
    /// These single data objects have no initial value and stay null until assigned; only the lists
    /// are created with the wrapper, empty.
    /// </summary>
    public PlayerSessionProfileData playerSessionProfileData;
    public AirportData airportData;
    public CameraData cameraData;
    public EconomyData economyData;
    public StatisticData statisticData;
    public AirportRatingData airportRatingData;
    public ProcurementData procurementData;
    public JobTaskData jobTaskData;
    public EmailData emailData;
    public SerializedClimateData climateData;
    public WorldTimeData worldTimeData;
    public ConstructionSimulationData constructionSimulationData;
    public List<Shipment> shipments = new List<Shipment>();
    public List<Incident> incidents = new List<Incident>();
    public List<TerminalData> terminalData = new List<TerminalData>();

    /// <summary>
    /// Businesses are kept in one list per business model type.
    /// </summary>
    public List<ContractorModel> contractorBusinesses = new List<ContractorModel>();
    public List<AviationFuelSupplierModel> aviationFuelSupplierBusinesses = new List<AviationFuelSupplierModel>();
    public List<CateringFoodSupplierModel> cateringFoodSupplierBusinesses = new List<CateringFoodSupplierModel>();
    public List<DeicingFluidSupplierModel> deicingFluidSupplierBusinesses = new List<DeicingFluidSupplierModel>();
    public List<AirlineModel> airlineBusinesses = new List<AirlineModel>();
    public List<FranchiseModel> franchiseBusinesses = new List<FranchiseModel>();
    public List<BankModel> bankBusinesses = new List<BankModel>();
    public List<NegotiationPoint> globalNegotiationPoints = new List<NegotiationPoint>();

    /// <summary>
    /// Flights are split by model type the same way.
    /// </summary>
    public List<CommercialFlightModel> commercialFlights = new List<CommercialFlightModel>();
    public List<GeneralFlightModel> generalFlights = new List<GeneralFlightModel>();
    public List<TestFlightModel> testFlights = new List<TestFlightModel>();

    /// <summary>
    /// Job tasks under way, held apart for employees and for vehicles.
    /// </summary>
    public List<JobTaskModelEmployee> currentJobTasksEmployee = new List<JobTaskModelEmployee>();
    public List<JobTaskModelVehicle> currentJobTasksVehicle = new List<JobTaskModelVehicle>();
}
