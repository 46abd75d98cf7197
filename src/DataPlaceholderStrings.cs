/// <summary>
/// Fixed strings shared by scripts, next to the other DataPlaceholder holders. Tags must match the
/// tags defined in the project's tag list.
/// </summary>
public static class DataPlaceholderStrings
{
    /// <summary>
    /// A selected UI object with this tag does not count as the pointer being over interactable UI.
    /// </summary>
    public const string uiNonInteractableTag = "UINonInteractable";
}
