/// <summary>
/// Pairs an agent with a candidate job task and a distance value, plus a backlog flag that the
/// constructor starts as false.
/// </summary>
public struct ClosestJobTaskPair
{
    public ClosestJobTaskPair(IJobTaskAgent jobTaskAgent, JobTaskModel jobTask, float distance)
    {
        this.jobTaskAgent = jobTaskAgent;
        this.jobTask = jobTask;
        this.distance = distance;
        this.addedToBacklog = false;
    }
    public IJobTaskAgent jobTaskAgent;
    public JobTaskModel jobTask;
    public float distance;
    public bool addedToBacklog;
}
