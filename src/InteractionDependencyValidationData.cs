/// <summary>
/// Holds a flag, false by default, and a message for an interaction dependency problem.
/// </summary>
public class InteractionDependencyValidationData
{
    public bool interactionDependencyIssueFound = false;
    public string interactionDependencyIssueMessage;
}
