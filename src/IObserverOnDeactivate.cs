/// <summary>
/// Deactivation callback, paired with ISubjectOnDeactivate.
/// </summary>
public interface IObserverOnDeactivate
{
    void NotifyOnDeactivate();
}
