/*
 * Draws instanceCount copies of one mesh with a single GPU-instanced indirect call per frame,
 * feeding per-instance position, colour and tile data through three float4 structured buffers that
 * are bound to both materials. Awake fills the CPU arrays with random values, uploads them and
 * builds the indirect argument buffer. Update shifts every instance slightly in x and y,
 * re-uploads positions and draws; with debugMode on it also releases, recreates, refills and
 * rebinds all four buffers every frame. Unity runs Awake before OnEnable, so on the first enable
 * the buffers already exist and the null checks skip creation.
 */
using System.Diagnostics;
using UnityEngine;

public class MaterialTilingTest : MonoBehaviour
{
    /// <summary>
    /// Culling box for the whole indirect draw, a 100-unit cube at the origin; Unity culls the draw
    /// as a unit against it, not instance by instance.
    /// </summary>
    Bounds bound = new Bounds(Vector3.zero, new Vector3(100f, 100f, 100f));
    public float distance = 50f;
    public int maxTiles = 100;
    public float scale = 2f;
    /// <summary>
    /// Layout DrawMeshInstancedIndirect reads: index count per instance, instance count, start
    /// index, base vertex, start instance; the last slot stays 0.
    /// </summary>
    uint[] args = new uint[5] { 0, 0, 0, 0, 0 };

    public bool debugMode = true;

    private void Awake()
    {
        Stopwatch sw = Stopwatch.StartNew();
        // One element of 5 × 4 = 20 bytes; the DrawIndirect type is required for a buffer passed
        // as draw arguments.
        argsBuffer = new ComputeBuffer(1, args.Length * sizeof(uint), ComputeBufferType.DrawIndirect);
        // Stride 16 bytes matches one Vector4 per instance, so the array length must equal
        // instanceCount.
        positionBuffer = new ComputeBuffer(instanceCount, 4 * sizeof(float));
        colorBuffer = new ComputeBuffer(instanceCount, 4 * sizeof(float));
        tileBuffer = new ComputeBuffer(instanceCount, 4 * sizeof(float));

        // CPU copies are kept because Update rewrites positions each frame, and debug mode
        // re-uploads all three arrays.
        positions = new Vector4[instanceCount];
        colors = new Vector4[instanceCount];
        tiles = new Vector4[instanceCount];

        for (int i = 0; i < instanceCount; i++)
        {
            Vector3 position = Utils.RandomRangeVector(distance, distance, 0);
            int tilesX = Utils.RandomRangeI(1, maxTiles);
            int tilesY = Utils.RandomRangeI(1, maxTiles);
            float sc = Utils.RandomRangeF(3, scale);
            // x and y give the position, z is fixed at -0.01 and w carries the per-instance scale
            // from Utils.RandomRangeF(3, scale).
            positions[i] = new Vector4(position.x, position.y, -0.01f, sc);
            // Random RGB, with an integer from Utils.RandomRangeI(0, 4) stored as a float in w.
            colors[i] = new Vector4(Utils.RandomRangeF(0f, 1f), Utils.RandomRangeF(0f, 1f), Utils.RandomRangeF(0f, 1f), Utils.RandomRangeI(0, 4));
            // x and y are tile counts drawn between 1 and maxTiles, z comes from
            // Utils.RandomRangeI(0, 365), and w is 0.
            tiles[i] = new Vector4(tilesX, tilesY, Utils.RandomRangeI(0, 365), 0);
        }
        positionBuffer.SetData(positions);
        // Binding the same buffer to both materials lets useDiffuse switch the draw material
        // without rebinding.
        material.SetBuffer("positionBuffer", positionBuffer);
        materialDiffuse.SetBuffer("positionBuffer", positionBuffer);
        colorBuffer.SetData(colors);
        material.SetBuffer("colorBuffer", colorBuffer);
        materialDiffuse.SetBuffer("colorBuffer", colorBuffer);
        tileBuffer.SetData(tiles);
        material.SetBuffer("tileBuffer", tileBuffer);
        materialDiffuse.SetBuffer("tileBuffer", tileBuffer);
        // Argument values come from the chosen submesh, so subMeshIndex must exist on mesh.
        args[0] = mesh.GetIndexCount(subMeshIndex);
        args[1] = (uint)instanceCount;
        args[2] = mesh.GetIndexStart(subMeshIndex);
        args[3] = mesh.GetBaseVertex(subMeshIndex);
        argsBuffer.SetData(args);
        print("Time: " + sw.Elapsed.TotalMilliseconds + "ms");
    }

    private void Update()
    {
        if (debugMode)
        {
            // Debug mode throws away the GPU buffers; each one is released before its field is
            // replaced, and the new buffers must be filled and rebound below before the draw call.
            argsBuffer.Release();
            positionBuffer.Release();
            colorBuffer.Release();
            tileBuffer.Release();
            argsBuffer = new ComputeBuffer(1, args.Length * sizeof(uint), ComputeBufferType.DrawIndirect);
            positionBuffer = new ComputeBuffer(instanceCount, 4 * sizeof(float));
            colorBuffer = new ComputeBuffer(instanceCount, 4 * sizeof(float));
            tileBuffer = new ComputeBuffer(instanceCount, 4 * sizeof(float));
        }

        for (int i = 0; i < instanceCount; ++i)
        {
            // Every instance moves 0.0001 units in x and y per frame, about 0.006 per second at 60
            // fps, with z and scale unchanged.
            Vector4 position = new Vector4(positions[i].x + 0.0001f, positions[i].y + 0.0001f, positions[i].z, positions[i].w);
            positions[i] = position;

        }
        // The whole array is uploaded each frame, instanceCount × 16 bytes, which is 16 000 bytes
        // for 1000 instances.
        positionBuffer.SetData(positions);
        // Rebinding is needed in debug mode because positionBuffer was just recreated.
        material.SetBuffer("positionBuffer", positionBuffer);
        materialDiffuse.SetBuffer("positionBuffer", positionBuffer);
        if (debugMode)
        {

            colorBuffer.SetData(colors);
            material.SetBuffer("colorBuffer", colorBuffer);
            materialDiffuse.SetBuffer("colorBuffer", colorBuffer);
            tileBuffer.SetData(tiles);
            material.SetBuffer("tileBuffer", tileBuffer);
            materialDiffuse.SetBuffer("tileBuffer", tileBuffer);
            args[0] = mesh.GetIndexCount(subMeshIndex);
            args[1] = (uint)instanceCount;
            args[2] = mesh.GetIndexStart(subMeshIndex);
            args[3] = mesh.GetBaseVertex(subMeshIndex);
            argsBuffer.SetData(args);
        }
        // Draws after all uploads so this frame's data is used; the argument buffer supplies the
        // instance count.
        Graphics.DrawMeshInstancedIndirect(mesh, subMeshIndex, useDiffuse ? materialDiffuse : material, bound, argsBuffer);
    }

    void OnEnable()
    {
        // Only recreates what OnDisable released, refilling it from the kept CPU arrays.
        if (positionBuffer == null)
        {
            positionBuffer = new ComputeBuffer(instanceCount, 4 * sizeof(float));
            positionBuffer.SetData(positions);
        }
        if (argsBuffer == null)
        {
            argsBuffer = new ComputeBuffer(1, args.Length * sizeof(uint), ComputeBufferType.DrawIndirect);
            argsBuffer.SetData(args);
        }
    }

    void OnDisable()
    {
        // Frees GPU memory on disable; setting the fields to null lets OnEnable tell that they
        // need recreating.
        if (positionBuffer != null)
            positionBuffer.Release();
        positionBuffer = null;

        if (argsBuffer != null)
            argsBuffer.Release();
        argsBuffer = null;
    }

    public UnityEngine.UI.Text text;

    public Mesh mesh;
    public Material material;
    public Material materialDiffuse;
    public bool useDiffuse = false;
    public int instanceCount = 1000;
    public int subMeshIndex = 0;

    ComputeBuffer positionBuffer;
    ComputeBuffer colorBuffer;
    ComputeBuffer tileBuffer;
    ComputeBuffer argsBuffer;

    float fps;
    Vector4[] positions;
    Vector4[] colors;
    Vector4[] tiles;
}
