/*
 * Snappable, planable tile source that adds tiles to a grid and reports border positions.
 */
using UnityEngine;

public interface ITileSource : ISnapable, ITileType, IPlanable, IWLayer, IQuality
{
    bool ShouldBuild { get; }

    void AddTileToGrid(Vector4 position);

    Vector3[] GetBorderPositions(Vector3 position);
}
