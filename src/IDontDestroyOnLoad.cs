/// <summary>
/// Declares a single reset hook for returning to the main menu.
/// </summary>
public interface IDontDestroyOnLoad
{
    void ResetForMainMenu();
}
