/// <summary>
/// Special-minute observer that stores the index its subscription returned.
/// </summary>
public interface IObserverSpecialMinute
{
    int MinuteIndex { get; set; }

    void NotifySpecialMinute();
}
