/*
 * Registers each tile with TileRenderManager's AddBuildableTile as soon as it is constructed,
 * after storing its position, build status and snap size.
 */
using UnityEngine;

public class BuildableTile : IBuildable, ISnapable
{
    public Vector4 Position { get; set; }
    public byte BuildStatus { get; set; }
    public float SnapSize { get; set; }

    public BuildableTile(Vector4 position, byte buildStatus, float snapSize)
    {
        Position = position;
        BuildStatus = buildStatus;
        SnapSize = snapSize;

        Singleton<TileRenderManager>.Instance.AddBuildableTile(this);
    }
}
