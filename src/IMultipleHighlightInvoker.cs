/// <summary>
/// Highlights and unhighlights the objects it interacts with.
/// </summary>
public interface IMultipleHighlightInvoker
{
    void HighlightInteractors();
    void UnhighlightInteractors();
}
