/// <summary>
/// Outcome of a console command: whether it succeeded and the message to print.
/// </summary>
public struct LogEntryExecutionResponse
{
    public bool executionResult;
    public string executionMessage;

    public LogEntryExecutionResponse(bool executionResult, string executionMessage)
    {
        this.executionResult = executionResult;
        this.executionMessage = executionMessage;
    }
}
