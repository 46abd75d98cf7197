/// <summary>
/// Panel with display and animation flags plus initialize, show-hide and update calls.
/// </summary>
public interface IDropDownPanel
{
    bool IsDisplayed { get; set; }
    bool IsAnimating { get; set; }

    void UpdatePanel();
    void ShowHidePanel(bool value);
    void InitializePanel();
}
