/// <summary>
/// Marks placeable objects whose size is set by dragging.
/// </summary>
public interface ISizeable
{
}
