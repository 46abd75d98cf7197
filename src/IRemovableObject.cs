/// <summary>
/// Removal call plus a check whether demolition is allowed.
/// </summary>
public interface IRemovableObject
{
    void Remove();
    bool CanDemolish();
}
