/// <summary>
/// Operate callback, paired with ISubjectOnOperate.
/// </summary>
public interface IObserverOnOperate
{
    void NotifyOnOperate();
}
