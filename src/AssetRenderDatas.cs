/*
 * Collects per-instance transforms, colors and a type value for one mesh and material pair into
 * fixed-size AssetRenderData blocks taken from a caller-supplied pool. AddMatrixes always writes
 * into the last block and fetches a fresh one once that block reaches Utils.maxInstancesPerBatch,
 * so every block except the last is full. Clear hands every block back through the return delegate
 * and then empties the list.
 */
using System;
using System.Runtime.CompilerServices;

using UnityEngine;

/// <summary>
/// An object pool that holds asset render datas, which are arrays with a constant size
/// </summary>
public class AssetRenderBatch
{
    public Mesh mesh;
    public Material material;
    /// <summary>
    /// Blocks in fill order; only the last entry is ever written to.
    /// </summary>
    public DynamicNoRemoveArray<AssetRenderData> renderDatas;

    private Func<AssetRenderData> getPoolObject;
    private Action<AssetRenderData> returnPoolObject;

    public AssetRenderBatch(Mesh mesh, Material material, Func<AssetRenderData> getPoolObject, Action<AssetRenderData> returnPoolObject)
    {
        this.mesh = mesh;
        this.material = material;
        this.getPoolObject = getPoolObject;
        this.returnPoolObject = returnPoolObject;

        renderDatas = new DynamicNoRemoveArray<AssetRenderData>(2);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void AddMatrixes(ref Vector3 position, ref Quaternion rotation, ref Vector3 scale, ref Vector4 color, float type = 0)
    {
        // After construction or Clear the list is empty, so a block is fetched first; otherwise
        // array[Length - 1] would read index -1.
        if (renderDatas.Length == 0)
            renderDatas.Add(getPoolObject.Invoke());

        AssetRenderData currentData = renderDatas.array[renderDatas.Length - 1];

        // A full block is left as it is. With a limit of N, the (N+1)th call fetches a second
        // block and writes the new instance there.
        if (currentData.Length == Utils.maxInstancesPerBatch)
        {
            currentData = getPoolObject.Invoke();
            currentData.Add(ref color, ref position, ref rotation, ref scale, type);
            renderDatas.Add(currentData);
        }
        else
        {
            currentData.Add(ref color, ref position, ref rotation, ref scale, type);
        }
    }

    /// <summary>
    /// Returns all render datas to the object pool
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Clear()
    {
        for (int i = 0, length = renderDatas.Length; i < length; i++)
            returnPoolObject.Invoke(renderDatas.array[i]);

        renderDatas.Clear();
    }
}

public class AssetRenderData : RenderData
{
    public readonly Vector4[] colors = new Vector4[Utils.maxInstancesPerBatch];

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Add(ref Vector4 color, ref Vector3 position, ref Quaternion rotation, ref Vector3 scale, float type)
    {
        // Color is stored at the current Length before the inherited Add runs, so it is indexed by
        // the count as it stood when this call began.
        colors[Length] = color;
        Add(ref position, ref rotation, ref scale, type);
    }
}
