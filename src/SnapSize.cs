/// <summary>
/// Values of PlaceableObject.SnapSize, the grid step an object snaps to under the mouse. Small
/// objects snap to every cell.
/// </summary>
public static class SnapSize
{
    public const float Small = 1f;
}
