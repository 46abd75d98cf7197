/*
 * Read-only view of a delivery vehicle's type, subtype and whether it is leaving the airport.
 */
using static Enums;

public interface IDeliveryVehicle
{
    VehicleType VehicleType { get; }
    VehicleSubType VehicleSubType { get; }
    bool IsLeavingAirport { get; }
}
