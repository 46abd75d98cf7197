/// <summary>
/// Describes an item offered for procurement: its text, prerequisites, running cost, delivery time
/// and activation version. Two switch-based properties use the product type alone to decide which
/// vehicle filter the item appears under and what it costs to buy. HasPrerequisiteForDisplay
/// decides whether the item is visible from its list of projects that must be complete, asking the
/// progression manager about each one.
/// </summary>
public class ProcureableProduct
{
    public string title;

    public Enums.ProcureableProductType type;

    public string description;

    public PrerequisiteContainer[] prerequisite;

    public Enums.SpecificProjectType[] completeProjectToDisplay;

    /// <summary>
    /// Separate from FixedCost, which comes from the type and not from this field.
    /// </summary>
    public float operatingCost;

    /// <summary>
    /// Written fully qualified because the file has no using directive for System.
    /// </summary>
    public System.TimeSpan deliveryTime;

    public ApplicationVersion applicationToActivateAt;

    /// <summary>
    /// Sorts product types into vehicle filters. Pushback, catering, cabin cleaning and deicing
    /// trucks are aircraft service. Every fuel truck variant is fuel. Service and belt loader
    /// trucks are baggage. Stairs, shuttle bus and service car are transit. Police car, ambulance
    /// and fire truck are emergency.
    /// </summary>
    public Enums.VehicleFilter FilterCategory
    {
        get
        {
            switch (type)
            {
                case Enums.ProcureableProductType.PushbackTruck:
                case Enums.ProcureableProductType.LargePushbackTruck:
                case Enums.ProcureableProductType.CateringTruck:
                case Enums.ProcureableProductType.AircraftCabinCleaningTruck:
                case Enums.ProcureableProductType.DeicingTruck:
                    return Enums.VehicleFilter.Aircraft;
                case Enums.ProcureableProductType.SmallOldAvgas100LLFuelTruck:
                case Enums.ProcureableProductType.SmallOldJetA1FuelTruck:
                case Enums.ProcureableProductType.SmallModernAvgas100LLFuelTruck:
                case Enums.ProcureableProductType.SmallModernJetA1FuelTruck:
                case Enums.ProcureableProductType.OldAvgas100LLFuelTrailerTruck:
                case Enums.ProcureableProductType.OldJetA1FuelTrailerTruck:
                case Enums.ProcureableProductType.ModernAvgas100LLFuelTailerTruck:
                case Enums.ProcureableProductType.ModernJetA1FuelTrailerTruck:
                    return Enums.VehicleFilter.Fuel;
                case Enums.ProcureableProductType.SmallServiceTruckRoofless:
                case Enums.ProcureableProductType.LargeServiceTruckRoofless:
                case Enums.ProcureableProductType.LargeServiceTruckRoof:
                case Enums.ProcureableProductType.BeltLoaderTruck:
                case Enums.ProcureableProductType.LargeBeltLoaderTruck:
                    return Enums.VehicleFilter.Baggage;
                case Enums.ProcureableProductType.StairTruck:
                case Enums.ProcureableProductType.AirsideShuttleBus:
                case Enums.ProcureableProductType.ServiceCar:
                    return Enums.VehicleFilter.Transit;
                case Enums.ProcureableProductType.AirportPoliceCar:
                case Enums.ProcureableProductType.Ambulance:
                case Enums.ProcureableProductType.FireTruck:
                    return Enums.VehicleFilter.Emergency;

                // Any other type falls under Aircraft, so every product lands in some filter.
                default:
                    return Enums.VehicleFilter.Aircraft;
            }
        }
    }

    /// <summary>
    /// Purchase price by type, set in code here. Among fuel trucks, modern costs more than old and
    /// Jet A-1 more than Avgas of the same build. For example, small old Avgas is 1500 and small
    /// modern Jet A-1 is 3000.
    /// </summary>
    public float FixedCost
    {
        get
        {
            switch (type)
            {
                case Enums.ProcureableProductType.SmallOldAvgas100LLFuelTruck:
                    return 1500;
                case Enums.ProcureableProductType.SmallOldJetA1FuelTruck:
                    return 2000;
                case Enums.ProcureableProductType.SmallModernAvgas100LLFuelTruck:
                    return 2500;
                case Enums.ProcureableProductType.SmallModernJetA1FuelTruck:
                    return 3000;
                case Enums.ProcureableProductType.OldAvgas100LLFuelTrailerTruck:
                    return 2000;
                case Enums.ProcureableProductType.OldJetA1FuelTrailerTruck:
                    return 2500;
                case Enums.ProcureableProductType.ModernAvgas100LLFuelTailerTruck:
                    return 3000;
                case Enums.ProcureableProductType.ModernJetA1FuelTrailerTruck:
                    return 4000;
                // The roofed large service truck costs less than the roofless one, 1000 against
                // 1200.
                case Enums.ProcureableProductType.LargeServiceTruckRoof:
                    return 1000;
                case Enums.ProcureableProductType.LargeServiceTruckRoofless:
                    return 1200;
                case Enums.ProcureableProductType.SmallServiceTruckRoofless:
                    return 600;
                case Enums.ProcureableProductType.ServiceCar:
                    return 1500;
                case Enums.ProcureableProductType.PushbackTruck:
                    return 3000;
                case Enums.ProcureableProductType.LargePushbackTruck:
                    return 5000;
                case Enums.ProcureableProductType.BeltLoaderTruck:
                    return 2500;
                case Enums.ProcureableProductType.LargeBeltLoaderTruck:
                    return 5000;
                case Enums.ProcureableProductType.StairTruck:
                    return 1500;
                case Enums.ProcureableProductType.AirsideShuttleBus:
                    return 3000;
                case Enums.ProcureableProductType.CateringTruck:
                    return 5000;
                case Enums.ProcureableProductType.DeicingTruck:
                    return 6000;
                case Enums.ProcureableProductType.AircraftCabinCleaningTruck:
                    return 5000;
                case Enums.ProcureableProductType.AirportPoliceCar:
                    return 2000;
                case Enums.ProcureableProductType.Ambulance:
                    return 3500;
                case Enums.ProcureableProductType.FireTruck:
                    return 6000;
                // Types not priced here cost nothing.
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// Checks the first element for two markers before looping. None shows the product at once, and
    /// ProcurementAlwaysHide hides it. Otherwise every listed project must be complete, and one
    /// incomplete project hides the product. Expects at least one element, since index 0 is read
    /// unconditionally.
    /// </summary>
    public bool HasPrerequisiteForDisplay()
    {
        if (completeProjectToDisplay[0] == Enums.SpecificProjectType.None)        //Default value is 0 and will be set if element is not specified - required for initial boost in application version (Updates Data-Driven_Procurement)
        {
            return true;
        }

        // Honoured only in the first slot; anywhere else in the array it goes to the completion
        // check like any project.
        if (completeProjectToDisplay[0] == Enums.SpecificProjectType.ProcurementAlwaysHide)
        {
            return false;
        }

        // Stops at the first project the progression manager reports as incomplete.
        for (int i = 0; i < completeProjectToDisplay.Length; i++)
        {
            if (!Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(completeProjectToDisplay[i]))
            {
                return false;
            }
        }

        return true;
    }
}
