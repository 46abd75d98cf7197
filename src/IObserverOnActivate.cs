/// <summary>
/// Activation callback, paired with ISubjectOnActivate.
/// </summary>
public interface IObserverOnActivate
{
    void NotifyOnActivate();
}
