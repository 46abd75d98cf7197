/// <summary>
/// Placement callback, paired with ISubjectOnPlaced.
/// </summary>
public interface IObserverOnPlaced
{
    void NotifyOnPlaced();
}
