/// <summary>
/// Inoperate callback, paired with ISubjectOnInoperate.
/// </summary>
public interface IObserverOnInoperate
{
    void NotifyOnInoperate();
}
