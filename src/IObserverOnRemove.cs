/// <summary>
/// Removal callback, paired with ISubjectOnRemove.
/// </summary>
public interface IObserverOnRemove
{
    void NotifyOnRemove();
}
