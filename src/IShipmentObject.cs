/// <summary>
/// Asks whether an incoming shipment is still wanted.
/// </summary>
public interface IShipmentObject
{
    bool IsIncomingShipmentStillDesired();
}
