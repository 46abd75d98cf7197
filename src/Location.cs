/// <summary>
/// Area numbers taken by AirportController's per-area counters, the same numbers the statistics
/// panels page through. Terminal areas count from 1; Unspecified = 0 counts every area together.
/// </summary>
public static class Location
{
    public const int Unspecified = 0;
}
