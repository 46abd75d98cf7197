/// <summary>
/// Gives access to an object's attached queue and its reference ID.
/// </summary>
public interface IQueueableObject
{
    QueueController GetAttachedQueue();
    string GetReferenceID();
}
