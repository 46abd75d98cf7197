/// <summary>
/// Read-write current page index.
/// </summary>
public interface IPageShifter
{
    int CurrentPage { get; set; }
}
