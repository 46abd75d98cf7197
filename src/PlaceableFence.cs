/*
 * Places fence tiles: AddTileToGrid adds a FenceTile at the rounded position carrying the planned
 * flag, and any builder update refreshes every fence, ignoring the given start and end points.
 */
using UnityEngine;

public class PlaceableFence : PlaceableStructure, ITileSource, ISnapable, ITileType, IPlanable, IWLayer, IQuality, IPlaceableObjectBuilderUpdate {

    public Enums.TileType TileType { get { return Enums.TileType.Fence; } }

	public void UpdateBuilders(Vector2 startPos, Vector2 endPos) {
        Singleton<TileBuilderManager>.Instance.UpdateAllFences();
    }

    public void AddTileToGrid(Vector4 position)
    {
        Singleton<TiledObjectsManager>.Instance.AddTileable(new FenceTile(position.RoundVectorToInt(), IsPlanned));
    }

    public Vector3[] GetBorderPositions(Vector3 position)
    {
        // Returns the position with W set to this fence's WLayer.
        return new Vector3[] { position.SetW(WLayer) };
    }
}
