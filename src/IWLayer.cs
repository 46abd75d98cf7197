public interface IWLayer
{
    /// <summary>
    /// The wall layer: 0 for floor-level tiles and structures, 1 for walls.
    /// </summary>
    int WLayer { get; }
}
