/// <summary>
/// Reattaches a trailer and raises node occupation for a trailer type.
/// </summary>
public interface ITrailerParent
{
    void ReattachTrailer(TrailerController trailer);
    void IncreaseNodeOccupation(Enums.TrailerType trailerType);
}
