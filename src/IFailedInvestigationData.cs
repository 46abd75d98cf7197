/// <summary>
/// Exposes the failed-activity data attached to an investigation.
/// </summary>
public interface IFailedInvestigationData
{
    FailedActivityData FailedActivityData { get; }
}
