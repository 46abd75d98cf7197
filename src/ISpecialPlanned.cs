/// <summary>
/// Checks a planned object's legality, possibly writing text through the ref string, and converts
/// it from planned.
/// </summary>
public interface ISpecialPlanned
{
    bool IsPlannedLegal(ref string helperText);
    void ChangeFromPlanned();
}
