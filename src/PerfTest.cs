/*
 * Draws a large number of randomly placed instances each frame. Awake creates length assets;
 * Update adds every asset's transform, colour and type index to an AssetRenderBatch, then draws
 * the batch with Graphics.DrawMeshInstanced and clears it.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using Unity.Mathematics;
using UnityEngine.UI;

public class PerfTest : MonoBehaviour
{
    public bool useMateralA = true;

    public Text text;

    public Mesh mesh;

    public Material materialA;
    public Material materialB;

    AssetRenderBatch renderBatch;
    TestAsset[] assets;

    public int length = 10000;
    public float distance = 100;

    public Vector2 scale;

    /// <summary>
    /// Pool that supplies AssetRenderData chunks to the batch through its get and return delegates.
    /// </summary>
    public static SimplePoolHandler<AssetRenderData> renderPool;

    /// <summary>
    /// Reused matrix buffer sized to Utils.maxInstancesPerBatch; each chunk's transforms are
    /// rebuilt into it before drawing.
    /// </summary>
    private readonly Matrix4x4[] matrices = new Matrix4x4[Utils.maxInstancesPerBatch];
    MaterialPropertyBlock mpb;

    private void Awake()
    {
        mpb = new MaterialPropertyBlock();

        renderPool = new SimplePoolHandler<AssetRenderData>(4, 1, true);

        renderBatch = new AssetRenderBatch(
            mesh,
            useMateralA ? materialA : materialB,
            renderPool.GetPoolObject, renderPool.ReturnPoolObject
            );

        assets = new TestAsset[length];

        for (int i = 0; i < length; i++)
        {
            // Positions fall in a square of side 2 × distance centred on the origin at z 0;
            // colours are random and opaque, and index comes from Utils.RandomRangeI(0, 7).
            assets[i] = new TestAsset()
            {
                moveData = new MoveData()
                {
                    Position = new Vector3(Utils.RandomRangeF(-distance, distance), Utils.RandomRangeF(-distance, distance), 0),
                    scale = scale,
                    rotation = Quaternion.identity,
                },
                color = new Vector4(Utils.RandomRangeF(0f, 1f), Utils.RandomRangeF(0f, 1f), Utils.RandomRangeF(0f, 1f), 1f),
                index = Utils.RandomRangeI(0, 7),
            };

        }

    }

    void Update()
    {
        // Read every frame, so toggling useMateralA at runtime swaps the material.
        renderBatch.material = useMateralA ? materialA : materialB;

        for (int j = 0; j < assets.Length; j++)
        {
            var asset = assets[j];
            var moveData = asset.moveData;

            // The batch is filled from scratch every frame, and DrawSingleBatch clears it
            // afterwards.
            renderBatch.AddMatrixes(ref moveData.position, ref moveData.rotation, ref moveData.scale, ref asset.color, asset.index);
        }

        DrawSingleBatch(renderBatch);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    void DrawSingleBatch(AssetRenderBatch batch)
    {
        for (int i = 0; i < batch.renderDatas.Length; i++)
        {
            AssetRenderData ard = batch.renderDatas.array[i];

            // Colours and type values go through one property block per chunk, giving each
            // instance its own _Color and _DetailType.
            mpb.SetVectorArray("_Color", ard.colors);
            mpb.SetFloatArray("_DetailType", ard.types);

            for (int j = 0; j < ard.Length; j++)
            {
                Utils.CreateMatrix(ard.position[j], ard.rotation[j], ard.scale[j], out matrices[j]);
            }

            if (forceNoShadowRendering)
            {
                // This overload turns off both shadow casting and shadow receiving and draws on
                // layer 0.
                Graphics.DrawMeshInstanced(batch.mesh, 0, batch.material, matrices, ard.Length, mpb, UnityEngine.Rendering.ShadowCastingMode.Off, false, 0);
            }
            else
            {
                Graphics.DrawMeshInstanced(batch.mesh, 0, batch.material, matrices, ard.Length, mpb);
            }

        }
        // Clearing lets the next frame refill the batch without repeating this frame's instances.
        batch.Clear();
    }

    public bool forceNoShadowRendering;
}
