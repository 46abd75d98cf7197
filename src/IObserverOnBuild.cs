/// <summary>
/// Build callback, paired with ISubjectOnBuild.
/// </summary>
public interface IObserverOnBuild
{
    void NotifyOnBuild();
}
