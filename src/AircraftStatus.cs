/// <summary>
/// Distances handed to the vehicle controllers' CantProceedWithAction checks. A vehicle still
/// travelling to its aircraft counts as arrived within 40 units, the distance the other service
/// vehicles pass for their stand.
/// </summary>
public static class AircraftStatus
{
    public const int TravellingToDestination = 40;
}
