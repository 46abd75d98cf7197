/*
 * Draws every asset that the airport controller reports, once per frame in LateUpdate, by one of
 * three routes. With instancing on, visible bags go to the GPU through DrawMeshInstancedIndirect.
 * They are either packed into one 64-byte record per instance (RenderSingleDataBuffers) or split
 * across four Vector4 buffers (RenderBuffers). Bags on a trailer and non-bag assets are sorted by
 * container type and isInside flag into four AssetRenderBatch objects, which DrawSingleBatch turns
 * into DrawMeshInstanced calls. With renderOneByOne, each asset gets its own Graphics.DrawMesh
 * instead. Awake builds the batches, the shared pool, the argument array and placeholder compute
 * buffers, which the per-frame code releases and replaces.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Rendering;

public class AssetRenderManager : MonoBehaviour
{
    /// <summary>
    /// Chooses how RenderBuffers sizes its staging arrays each frame. AlwaysNew allocates fresh
    /// arrays of instanceCount. ResizeExisting passes the existing ones through Array.Resize, which
    /// keeps contents and leaves an array as it is when its length already matches.
    /// </summary>
    public enum ArraySetting
    {
        AlwaysNew = 0,
        ResizeExisting = 1, 
    }

    /// <summary>
    /// Chooses the staging store in RenderSingleDataBuffers. Dynamic clears a DynamicNoRemoveArray
    /// and appends to it each frame. Normal writes by index into a plain array kept at
    /// instanceCount length.
    /// </summary>
    public enum ArrayType
    {
        Dynamic = 0, 
        Normal = 1
    }
    
    /// <summary>
    /// Each array holds the single batch created in Awake; DrawBatch still loops over the whole
    /// array. nonLitBatches receives assets whose model isInside, batches receives the rest.
    /// </summary>
    AssetRenderBatch[] nonLitBatches;
    AssetRenderBatch[] batches;
    
    /// <summary>
    /// Batches for delivery boxes, tools, roll containers, meal carts and trash bags, split by the
    /// same isInside flag; both draw toolMesh.
    /// </summary>
    AssetRenderBatch toolsNonLit;
    AssetRenderBatch toolsLit;

    /// <summary>
    /// The instanced materials are used only by the indirect bag paths, which bind per-instance
    /// buffers on them by name. instancedMaterialNonLit takes inside bags and instancedMaterialLit
    /// takes the rest. The second pair feeds the asset batches and the immediate mode.
    /// </summary>
    public Material instancedMaterialNonLit, instancedMaterialLit;
    public Material material, materialNonLit;
    
    [Space]
    public Material toolsMaterialLit;
    public Material toolsMaterialNonLit;
    
    [Space]
    public Mesh assetMesh;
    public Mesh toolMesh;

    /// <summary>
    /// Per-frame counters. assetCount counts assets queued into the matrix batches, and a value of
    /// zero makes LateUpdate skip all batch drawing. The other two hold how many inside and outside
    /// bags the indirect paths drew.
    /// </summary>
    public int assetCount;
    public int assetInstancedCount;
    public int assetInstancedDiffusedCount;

    [Space]
    [Header("Settings")]
    public ArraySetting arraySetting = ArraySetting.ResizeExisting;
    public ArrayType arrayType = ArrayType.Normal;
    /// <summary>
    /// When true, the indirect paths size their per-frame compute buffers to the total asset count
    /// rather than to the number of bags drawn; the drawn count still comes from args[1].
    /// </summary>
    public bool passMaxInstancedCount = true;
    public bool shadowRendering = false;
    public bool renderAsInstancing = true;
    public bool useSingleBuffer = true;
    public bool useCulling = true;
    /// <summary>
    /// Awake sets this to the negation of Utils.CanRenderInstanced and sets renderAsInstancing to
    /// its result; both remain editable afterwards.
    /// </summary>
    public bool renderOneByOne = false;
    /// <summary>
    /// Read only by RenderSingleDataBuffers. When one of these is false, that path drops the
    /// matching bags entirely, while RenderBuffers ignores both flags.
    /// </summary>
    public bool renderUnlit = true;
    public bool renderLit = true;
    /// <summary>
    /// Copy of renderAsInstancing made in Update, readable without a reference to this component.
    /// </summary>
    public static bool renderUsingInstancingStatic;
    private readonly int subMesh = 0;
    private readonly int layer = 0;

    /// <summary>
    /// Pool of AssetRenderData chunks that all four batches share through the get and return
    /// delegates passed in Awake. Because the field is static, another instance's Awake would
    /// replace it.
    /// </summary>
    public static SimplePoolHandler<AssetRenderData> renderPool;
    
    /// <summary>
    /// Assigned at the start of each LateUpdate and indexed by both buffer passes, which therefore
    /// must run after that assignment.
    /// </summary>
    DynamicSimpleArray<AssetController> assets;
    MaterialPropertyBlock mpb;

    /// <summary>
    /// Scratch matrices reused by every DrawSingleBatch call; their count caps how many instances
    /// one AssetRenderData chunk can hand to a draw.
    /// </summary>
    private readonly Matrix4x4[] matrices = new Matrix4x4[Utils.maxInstancesPerBatch];

    private Camera mainCamera;
    /// <summary>
    /// Scratch values reused across loop iterations; RenderBuffers also writes md.
    /// </summary>
    private Matrix4x4 assetMatrix;
    
    private AssetModel assetModel;
    private AssetController assetController;
    private MoveData md;

    public int instanceCount;
    public int subMeshIndex;
    /// <summary>
    /// Bounds passed to every DrawMeshInstancedIndirect call, which has no per-instance bounds.
    /// Unity culls the whole indirect draw against this box, centred at the origin and 1000 by 1000
    /// by 10 in size.
    /// </summary>
    public Bounds bound = new Bounds(Vector3.zero, new Vector3(1000, 1000, 10));

    /// <summary>
    /// Indirect argument block in the layout DrawMeshInstancedIndirect reads: index count, instance
    /// count, start index, base vertex and start instance. Slots 0, 2 and 3 are set once in Awake
    /// and slot 4 stays zero. Slot 1 is rewritten before every upload, and both argument buffers
    /// are filled from this one array, so each SetData must follow its own args[1] write.
    /// </summary>
    readonly uint[] args = new uint[5];

    /// <summary>
    /// Buffers for outside bags. The draw paths replace them with freshly sized buffers each frame;
    /// the ones created in Awake hold a single element.
    /// </summary>
    private ComputeBuffer argsBufferDiffuse;
    private ComputeBuffer renderBufferDiffuse;
    private ComputeBuffer positionBufferDiffuse;
    private ComputeBuffer rotationBufferDiffuse;
    private ComputeBuffer scaleBufferDiffuse;
    private ComputeBuffer colorBufferDiffuse;

    /// <summary>
    /// Per-instance record for the single-buffer path: four Vector4 fields, 16 floats or 64 bytes,
    /// matching renderBuffer's stride. Spare components carry extra values: position.w, scale.y and
    /// scale.w hold targetOffset x, y and z, and color.w holds textureType, so moveData.scale.y is
    /// never sent.
    /// </summary>
    struct RenderBufferData
    {
        public Vector4 position;
        public Vector4 rotation;
        public Vector4 scale;
        public Vector4 color;
    }

    /// <summary>
    /// Normal-mode staging for RenderSingleDataBuffers. Entries beyond the current frame's counter
    /// can still hold older records, but they are never uploaded because SetData is bounded by the
    /// counter.
    /// </summary>
    private RenderBufferData[] renderBufferDataDiffuse = new RenderBufferData[0];
    private DynamicNoRemoveArray<RenderBufferData> renderBufferDataDiffuseDynamic; 
    
    /// <summary>
    /// Staging for RenderBuffers, filled by SetPositions with the same packing as RenderBufferData;
    /// DrawData uploads each array whole.
    /// </summary>
    private Vector4[] positionsDiffuse = new Vector4[0];
    private Vector4[] rotationsDiffuse = new Vector4[0];
    private Vector4[] scalesDiffuse = new Vector4[0];
    private Vector4[] colorsDiffuse = new Vector4[0];
    
    private ComputeBuffer argsBuffer;
    private ComputeBuffer renderBuffer;
    private ComputeBuffer positionBuffer;
    private ComputeBuffer rotationBuffer;
    private ComputeBuffer scaleBuffer;
    private ComputeBuffer colorBuffer;
    
    private RenderBufferData[] renderBufferData = new RenderBufferData[0];
    private DynamicNoRemoveArray<RenderBufferData> renderBufferDataDynamic; 

    private Vector4[] positions = new Vector4[0];
    private Vector4[] rotations = new Vector4[0];
    private Vector4[] scales = new Vector4[0];
    private Vector4[] colors = new Vector4[0];

    private void Awake()
    {
        mpb = new MaterialPropertyBlock();

        batches = new AssetRenderBatch[1];
        nonLitBatches = new AssetRenderBatch[1];
        
        // The four batches below all draw chunks from this one pool through its get and return
        // methods.
        renderPool = new SimplePoolHandler<AssetRenderData>(4, 1, true);

        toolsLit = new AssetRenderBatch(toolMesh, toolsMaterialLit, renderPool.GetPoolObject, renderPool.ReturnPoolObject);
        toolsNonLit = new AssetRenderBatch(toolMesh, toolsMaterialNonLit, renderPool.GetPoolObject, renderPool.ReturnPoolObject);

        batches[0] = new AssetRenderBatch(assetMesh, material, renderPool.GetPoolObject, renderPool.ReturnPoolObject);
        nonLitBatches[0] = new AssetRenderBatch(assetMesh, materialNonLit, renderPool.GetPoolObject, renderPool.ReturnPoolObject);

        mainCamera = CameraController.Instance.mainCamera;

        material.enableInstancing = true;
        materialNonLit.enableInstancing = true;
        toolsMaterialLit.enableInstancing = true;
        toolsMaterialNonLit.enableInstancing = true;
        
        // This result decides the mode. Each material's instancing flag ends up equal to it,
        // renderAsInstancing takes it and renderOneByOne its negation, so by default exactly one
        // drawing mode is active.
        var canRenderInstanced = Utils.CanRenderInstanced();
        this.renderOneByOne = !canRenderInstanced;
        
        material.enableInstancing = canRenderInstanced;
        materialNonLit.enableInstancing = canRenderInstanced;
        toolsMaterialLit.enableInstancing = canRenderInstanced;
        toolsMaterialNonLit.enableInstancing = canRenderInstanced;

        this.renderAsInstancing = canRenderInstanced;

        // One element of five uints, 20 bytes, per argument buffer.
        this.argsBuffer = new ComputeBuffer(1, args.Length * 4, ComputeBufferType.IndirectArguments);
        this.argsBufferDiffuse = new ComputeBuffer(1, args.Length * 4, ComputeBufferType.IndirectArguments);

        // Taken from subMeshIndex, which defaults to 0. Only assetMesh is described here, so the
        // indirect paths always draw assetMesh.
        this.args[0] = this.assetMesh.GetIndexCount(this.subMeshIndex);
        this.args[2] = this.assetMesh.GetIndexStart(this.subMeshIndex);
        this.args[3] = this.assetMesh.GetBaseVertex(this.subMeshIndex);

        // One-element placeholders, so the first frame's Release calls and ReleaseAll have objects
        // to act on. The draw paths replace them before any indirect draw.
        this.renderBuffer = new ComputeBuffer(1, 16 * sizeof(float));
        this.positionBuffer = new ComputeBuffer(1, 4 * sizeof(float));
        this.colorBuffer = new ComputeBuffer(1, 4 * sizeof(float));
        this.rotationBuffer = new ComputeBuffer(1, 4 * sizeof(float));
        this.scaleBuffer = new ComputeBuffer(1, 4 * sizeof(float));

        this.renderBufferDiffuse = new ComputeBuffer(1, 16 * sizeof(float));
        this.positionBufferDiffuse = new ComputeBuffer(1, 4 * sizeof(float));
        this.colorBufferDiffuse = new ComputeBuffer(1, 4 * sizeof(float));
        this.rotationBufferDiffuse = new ComputeBuffer(1, 4 * sizeof(float));
        this.scaleBufferDiffuse = new ComputeBuffer(1, 4 * sizeof(float));
        
        this.renderBufferDataDiffuse = new RenderBufferData[0];
        // 64 is the starting capacity of each dynamic store.
        this.renderBufferDataDiffuseDynamic = new DynamicNoRemoveArray<RenderBufferData>(64);
        
        positions = new Vector4[0];
        rotations = new Vector4[0];
        scales = new Vector4[0];
        colors = new Vector4[0];
        
        this.renderBufferData = new RenderBufferData[0];
        this.renderBufferDataDynamic = new DynamicNoRemoveArray<RenderBufferData>(64);
        
        this.positionsDiffuse = new Vector4[0];
        this.rotationsDiffuse = new Vector4[0];
        this.scalesDiffuse = new Vector4[0];
        this.colorsDiffuse = new Vector4[0];
    }

    private void Update()
    {
        // Update runs before LateUpdate each frame, so this copy already matches the mode used for
        // drawing.
        renderUsingInstancingStatic = renderAsInstancing;
    } 
    
    private void LateUpdate()
    {
        // instanceCount is the total of all assets, bags or not. It sizes the staging arrays and,
        // with passMaxInstancedCount, the compute buffers.
        assets = AirportController.Instance.GetAllAssetsDynamic();
        this.instanceCount = assets.Length;
        // Reset before the bag pass because that pass queues trailer bags through SetAssetToBatch,
        // which increments this counter; the final check below depends on those counts.
        this.assetCount = 0;

        if (renderAsInstancing)
        {
            if (useSingleBuffer)
            {
                RenderSingleDataBuffers(this.instanceCount);
            }
            else
            {
                RenderBuffers(this.instanceCount);
            }
        }

        for (var i = 0; i < assets.Length; i++)
        {
            assetController = assets.array[i];
            assetModel = assetController.AssetModel;

            // With instancing on, the buffer pass above has already handled every bag, either
            // drawn indirectly or queued because it is on a trailer, so drawing it here would
            // duplicate it.
            if (renderAsInstancing && assetController is BagController)
            {
                continue;
            }
            
            if (!assetModel.shouldRender)
            {
                continue;
            }

            md = assetController.moveData;
            
            // Culling tests only the asset's position, through GenericMoveCamera.IsViewedByCamera.
            if (useCulling && !GenericMoveCamera.IsViewedByCamera(md.position))
            {
                continue;
            }

            // Immediate mode gives each visible asset its own DrawMesh call with one-element
            // arrays in the shared property block. Nothing is queued and assetCount is not
            // touched.
            if (renderOneByOne)
            {
                // _DetailType is reset to 0 here so tool-style containers, which never set it, do
                // not inherit the previous asset's value.
                this.mpb.SetVectorArray("_Color", new Vector4[] { assetModel.assetColor });
                this.mpb.SetFloatArray("_DetailType", new float[] { 0 });
                
                Utils.CreateMatrix(md.position, md.rotation, md.scale, out assetMatrix);

                // Container types missing from both case lists draw nothing in this mode.
                switch (assetModel.containerType)
                {
                    case Enums.DeliveryContainerType.Unspecified:
                    case Enums.DeliveryContainerType.Seat:
                    case Enums.DeliveryContainerType.CarryOnBaggage:
                    case Enums.DeliveryContainerType.CheckedInBaggage:
                    case Enums.DeliveryContainerType.LiquidStorageTank:
                    case Enums.DeliveryContainerType.ShoppingBag:
                    {
                        this.mpb.SetFloatArray("_DetailType", new float[] { assetModel.textureType });
                        
                        if (assetModel.isInside)
                        {
                            // Inside assets use the non-lit material and outside assets the lit
                            // one; every path uses the same split.
                            Graphics.DrawMesh(nonLitBatches[0].mesh, assetMatrix, materialNonLit, layer, mainCamera, subMesh, mpb);
                        }
                        else
                        {
                            Graphics.DrawMesh(batches[0].mesh, assetMatrix, material, layer, mainCamera, subMesh, mpb);
                        }
                        break;
                    }
                    case Enums.DeliveryContainerType.DeliveryBox:
                    case Enums.DeliveryContainerType.Tool:
                    case Enums.DeliveryContainerType.RollContainer:
                    case Enums.DeliveryContainerType.MealCart:
                    case Enums.DeliveryContainerType.TrashBag:
                    {
                        if (assetModel.isInside)
                        {
                            Graphics.DrawMesh(toolsNonLit.mesh, assetMatrix, toolsMaterialNonLit, layer, mainCamera, subMesh, mpb);
                        }
                        else
                        {
                            Graphics.DrawMesh(toolsLit.mesh, assetMatrix, toolsMaterialLit, layer, mainCamera, subMesh, mpb);
                        }
                        break;
                    }
                }

                continue;
            }

            // Counted before the switch, so a type that matches no case still raises assetCount
            // and keeps the batch draw below from being skipped.
            this.assetCount++;
            
            switch (assetModel.containerType)
            {
                case Enums.DeliveryContainerType.Unspecified:
                case Enums.DeliveryContainerType.Seat:
                case Enums.DeliveryContainerType.CarryOnBaggage:
                case Enums.DeliveryContainerType.CheckedInBaggage:
                case Enums.DeliveryContainerType.LiquidStorageTank:
                case Enums.DeliveryContainerType.ShoppingBag:
                {
                    if (assetModel.isInside)
                    {
                        // Asset-style containers pass textureType as the last value, while
                        // tool-style containers below pass assetIndex.
                        nonLitBatches[0].AddMatrixes(ref md.position, ref md.rotation, ref md.scale, ref assetModel.assetColor, assetModel.textureType);
                    }
                    else
                    {
                        batches[0].AddMatrixes(ref md.position, ref md.rotation, ref md.scale, ref assetModel.assetColor, assetModel.textureType);
                    }
                    break;
                }
                case Enums.DeliveryContainerType.DeliveryBox:
                case Enums.DeliveryContainerType.RollContainer:
                case Enums.DeliveryContainerType.MealCart:
                case Enums.DeliveryContainerType.TrashBag:
                {
                    if (assetModel.isInside)
                    {
                        toolsNonLit.AddMatrixes(ref md.position, ref md.rotation, ref md.scale, ref assetModel.assetColor, assetModel.assetIndex);
                    }
                    else
                    {
                        toolsLit.AddMatrixes(ref md.position, ref md.rotation, ref md.scale, ref assetModel.assetColor, assetModel.assetIndex);
                    }
                    break;
                }
                // Tools are handled separately so the development console can enlarge them. With
                // enlargeTools on, the scale is multiplied by five in a temporary, for example 0.2
                // on each axis becomes 1, and md.scale is left unchanged.
                case Enums.DeliveryContainerType.Tool:
                {
                    if (DevelopmentConsoleController.enlargeTools)
                    {
                        var tempVector = md.scale * 5f;
                        if (assetModel.isInside)
                        {
                            toolsNonLit.AddMatrixes(ref md.position, ref md.rotation, ref tempVector, ref assetModel.assetColor, assetModel.assetIndex);
                        }
                        else
                        {
                            toolsLit.AddMatrixes(ref md.position, ref md.rotation, ref tempVector, ref assetModel.assetColor, assetModel.assetIndex);
                        }
                    }
                    else
                    {
                        if (assetModel.isInside)
                        {
                            toolsNonLit.AddMatrixes(ref md.position, ref md.rotation, ref md.scale, ref assetModel.assetColor, assetModel.assetIndex);
                        }
                        else
                        {
                            toolsLit.AddMatrixes(ref md.position, ref md.rotation, ref md.scale, ref assetModel.assetColor, assetModel.assetIndex);
                        }
                    }
                    break;
                }
            }
        }

        // Batch drawing is skipped in immediate mode and when nothing was queued this frame.
        // Otherwise each of the four batches is drawn and then cleared.
        if (renderOneByOne || this.assetCount == 0)
        {
            return;
        }

        DrawBatch(nonLitBatches);
        DrawBatch(batches);
        DrawSingleBatch(toolsNonLit);
        DrawSingleBatch(toolsLit);
    }

    /// <summary>
    /// Queues one asset into the batch for its container type and isInside flag, after the same
    /// position culling used in LateUpdate, and counts it in assetCount. The buffer passes call it
    /// for bags on a trailer, which therefore go through the matrix batches. Here Tool shares the
    /// tool case with no enlargement, and unlisted types are counted but not queued.
    /// </summary>
    void SetAssetToBatch(AssetController assetController)
    {
        var md = assetController.moveData;
        var model = assetController.AssetModel;

        if (useCulling && !GenericMoveCamera.IsViewedByCamera(md.position))
        {
            return;
        }

        this.assetCount++;
            
        switch (model.containerType)
        {
            case Enums.DeliveryContainerType.Unspecified:
            case Enums.DeliveryContainerType.Seat:
            case Enums.DeliveryContainerType.CarryOnBaggage:
            case Enums.DeliveryContainerType.CheckedInBaggage:
            case Enums.DeliveryContainerType.LiquidStorageTank:
            case Enums.DeliveryContainerType.ShoppingBag:
            {
                if (model.isInside)
                {
                    nonLitBatches[0].AddMatrixes(ref md.position, ref md.rotation, ref md.scale, ref model.assetColor, model.textureType);
                }
                else
                {
                    batches[0].AddMatrixes(ref md.position, ref md.rotation, ref md.scale, ref model.assetColor, model.textureType);
                }
                break;
            }
            case Enums.DeliveryContainerType.DeliveryBox:
            case Enums.DeliveryContainerType.Tool:
            case Enums.DeliveryContainerType.RollContainer:
            case Enums.DeliveryContainerType.MealCart:
            case Enums.DeliveryContainerType.TrashBag:
            {
                if (model.isInside)
                {
                    toolsNonLit.AddMatrixes(ref md.position, ref md.rotation, ref md.scale, ref model.assetColor, model.assetIndex);
                }
                else
                {
                    toolsLit.AddMatrixes(ref md.position, ref md.rotation, ref md.scale, ref model.assetColor, model.assetIndex);
                }
                break;
            }
            default:
            {
                return;
            }
        }
    }

    /// <summary>
    /// Single-buffer bag pass. Visible bags not on a trailer are packed into RenderBufferData
    /// records, inside bags into one store and outside bags into another. Each non-empty store is
    /// uploaded to a new compute buffer and drawn with one DrawMeshInstancedIndirect call. Non-bags
    /// are left to LateUpdate.
    /// </summary>
    private void RenderSingleDataBuffers(int instanceCount)
    {
        // Last frame's buffers are released first because both fields are reassigned to new
        // buffers below whenever there is anything to draw.
        this.renderBufferDiffuse.Release();
        this.renderBuffer.Release();

        if (arrayType == ArrayType.Dynamic)
        {
            // Dynamic stores are emptied even when instanceCount is zero, so no stale records
            // carry over.
            this.renderBufferDataDynamic.Clear();
            this.renderBufferDataDiffuseDynamic.Clear();
        }
        
        if (instanceCount > 0)
        {
            if (arrayType == ArrayType.Normal)
            {
                // Sizing to instanceCount guarantees room, since each asset adds at most one
                // record. For example, 120 assets with 40 inside bags fill indices 0 to 39 of a
                // 120-long array.
                if (instanceCount != this.renderBufferData.Length)
                {
                    Array.Resize(ref this.renderBufferData, instanceCount);
                }
                if (instanceCount != this.renderBufferDataDiffuse.Length)
                {
                    Array.Resize(ref this.renderBufferDataDiffuse, instanceCount);
                }
            }
            
            var counter = 0;
            var diffuseCounter = 0;

            for (var i = 0; i < instanceCount; i++)
            {
                var asset = assets.array[i];
                
                if (!asset.AssetModel.shouldRender)
                {
                    continue;
                }

                if (!(asset is BagController)) 
                { 
                    continue; 
                }

                var bag = (BagController) asset;

                // Trailer bags are queued before the culling below because SetAssetToBatch does
                // its own culling.
                if (bag.AssetModel.isOnTrailer)
                {
                    SetAssetToBatch(bag);
                    continue;
                }
                
                if (useCulling && !GenericMoveCamera.IsViewedByCamera(bag.moveData.position))
                {
                    continue;
                }
                
                // An inside bag is dropped when renderUnlit is false, because the else-if branch
                // accepts only outside bags.
                if (bag.AssetModel.isInside && renderUnlit)
                {
                    if (arrayType == ArrayType.Dynamic)
                    {
                        var data = new RenderBufferData();
                        
                        data.position.x = bag.moveData.position.x;
                        data.position.y = bag.moveData.position.y;
                        data.position.z = bag.moveData.position.z;
                        data.position.w = bag.targetOffset.x;
                        
                        data.rotation.x = bag.moveData.rotation.x;
                        data.rotation.y = bag.moveData.rotation.y;
                        data.rotation.z = bag.moveData.rotation.z;
                        data.rotation.w = bag.moveData.rotation.w;
                        
                        data.scale.x = bag.moveData.scale.x;
                        data.scale.y = bag.targetOffset.y;
                        data.scale.z = bag.moveData.scale.z;
                        data.scale.w = bag.targetOffset.z;
                        
                        data.color.x = bag.AssetModel.assetColor.x;
                        data.color.y = bag.AssetModel.assetColor.y;
                        data.color.z = bag.AssetModel.assetColor.z;
                        data.color.w = bag.AssetModel.textureType;
                        
                        renderBufferDataDynamic.Add(data);
                    }
                    else
                    {
                        this.renderBufferData[counter].position.x = bag.moveData.position.x;
                        this.renderBufferData[counter].position.y = bag.moveData.position.y;
                        this.renderBufferData[counter].position.z = bag.moveData.position.z;
                        this.renderBufferData[counter].position.w = bag.targetOffset.x;
                        
                        this.renderBufferData[counter].rotation.x = bag.moveData.rotation.x;
                        this.renderBufferData[counter].rotation.y = bag.moveData.rotation.y;
                        this.renderBufferData[counter].rotation.z = bag.moveData.rotation.z;
                        this.renderBufferData[counter].rotation.w = bag.moveData.rotation.w;
                        
                        this.renderBufferData[counter].scale.x = bag.moveData.scale.x;
                        this.renderBufferData[counter].scale.y = bag.targetOffset.y;
                        this.renderBufferData[counter].scale.z = bag.moveData.scale.z;
                        this.renderBufferData[counter].scale.w = bag.targetOffset.z;
                        
                        this.renderBufferData[counter].color.x = bag.AssetModel.assetColor.x;
                        this.renderBufferData[counter].color.y = bag.AssetModel.assetColor.y;
                        this.renderBufferData[counter].color.z = bag.AssetModel.assetColor.z;
                        this.renderBufferData[counter].color.w = bag.AssetModel.textureType;
                    }

                    // counter also advances in Dynamic mode, so it always equals the dynamic
                    // store's Length and sets the draw count in both modes.
                    counter++;
                }
                else if (!bag.AssetModel.isInside && renderLit)
                {
                    if (arrayType == ArrayType.Dynamic)
                    {
                        var data = new RenderBufferData();
                        
                        data.position.x = bag.moveData.position.x;
                        data.position.y = bag.moveData.position.y;
                        data.position.z = bag.moveData.position.z;
                        data.position.w = bag.targetOffset.x;
                        
                        data.rotation.x = bag.moveData.rotation.x;
                        data.rotation.y = bag.moveData.rotation.y;
                        data.rotation.z = bag.moveData.rotation.z;
                        data.rotation.w = bag.moveData.rotation.w;
                        
                        data.scale.x = bag.moveData.scale.x;
                        data.scale.y = bag.targetOffset.y;
                        data.scale.z = bag.moveData.scale.z;
                        data.scale.w = bag.targetOffset.z;
                        
                        data.color.x = bag.AssetModel.assetColor.x;
                        data.color.y = bag.AssetModel.assetColor.y;
                        data.color.z = bag.AssetModel.assetColor.z;
                        data.color.w = bag.AssetModel.textureType;
                        
                        renderBufferDataDiffuseDynamic.Add(data);
                    }
                    else
                    {
                        this.renderBufferDataDiffuse[diffuseCounter].position.x = bag.moveData.position.x;
                        this.renderBufferDataDiffuse[diffuseCounter].position.y = bag.moveData.position.y;
                        this.renderBufferDataDiffuse[diffuseCounter].position.z = bag.moveData.position.z;
                        this.renderBufferDataDiffuse[diffuseCounter].position.w = bag.targetOffset.x;

                        this.renderBufferDataDiffuse[diffuseCounter].rotation.x = bag.moveData.rotation.x;
                        this.renderBufferDataDiffuse[diffuseCounter].rotation.y = bag.moveData.rotation.y;
                        this.renderBufferDataDiffuse[diffuseCounter].rotation.z = bag.moveData.rotation.z;
                        this.renderBufferDataDiffuse[diffuseCounter].rotation.w = bag.moveData.rotation.w;

                        this.renderBufferDataDiffuse[diffuseCounter].scale.x = bag.moveData.scale.x;
                        this.renderBufferDataDiffuse[diffuseCounter].scale.y = bag.targetOffset.y;
                        this.renderBufferDataDiffuse[diffuseCounter].scale.z = bag.moveData.scale.z;
                        this.renderBufferDataDiffuse[diffuseCounter].scale.w = bag.targetOffset.z;

                        this.renderBufferDataDiffuse[diffuseCounter].color.x = bag.AssetModel.assetColor.x;
                        this.renderBufferDataDiffuse[diffuseCounter].color.y = bag.AssetModel.assetColor.y;
                        this.renderBufferDataDiffuse[diffuseCounter].color.z = bag.AssetModel.assetColor.z;
                        this.renderBufferDataDiffuse[diffuseCounter].color.w = bag.AssetModel.textureType;
                    }

                    diffuseCounter++;
                }
            }

            // These locals shadow the material field and refer to the instanced materials, not to
            // the batch materials.
            var material = this.instancedMaterialNonLit;
            var materialLit = this.instancedMaterialLit;

            if (counter > 0)
            {
                // This is the only place the buffer is allocated, so its size must cover the whole
                // upload. In Normal mode SetData sends only the first counter entries of the
                // array.
                this.renderBuffer = new ComputeBuffer(passMaxInstancedCount ? instanceCount : counter, 16 * sizeof(float));
                if (arrayType == ArrayType.Dynamic)
                {
                    // Uploads from the store's backing array, bounded by its Length, which equals
                    // counter.
                    this.renderBuffer.SetData(renderBufferDataDynamic.array, 0, 0, renderBufferDataDynamic.Length);
                }
                else
                {
                    this.renderBuffer.SetData(this.renderBufferData, 0, 0, counter);
                }
                material.SetBuffer("renderBufferData", this.renderBuffer);
                // args[1] is the number of records uploaded. With passMaxInstancedCount, 120
                // assets and 40 inside bags give a 120-element buffer but only 40 drawn instances.
                this.args[1] = (uint) counter;
                this.argsBuffer.SetData(args);
                Graphics.DrawMeshInstancedIndirect(this.assetMesh, subMeshIndex, material, bound,
                    this.argsBuffer, 0, mpb, ShadowCastingMode.Off, false);
            }

            if (diffuseCounter > 0)
            {
                // The lit side repeats the same steps with its own buffer and argument buffer. The
                // shared args[1] is overwritten with diffuseCounter before this upload.
                this.renderBufferDiffuse = new ComputeBuffer(passMaxInstancedCount ? instanceCount : diffuseCounter, 16 * sizeof(float));
                if (arrayType == ArrayType.Dynamic)
                {
                    this.renderBufferDiffuse.SetData(renderBufferDataDiffuseDynamic.array, 0, 0, renderBufferDataDiffuseDynamic.Length);
                }
                else
                {
                    this.renderBufferDiffuse.SetData(this.renderBufferDataDiffuse, 0, 0, diffuseCounter);
                }
                materialLit.SetBuffer("renderBufferData", this.renderBufferDiffuse);
                this.args[1] = (uint) diffuseCounter;
                this.argsBufferDiffuse.SetData(args);
                Graphics.DrawMeshInstancedIndirect(this.assetMesh, subMeshIndex, materialLit, bound,
                    this.argsBufferDiffuse, 0, mpb, ShadowCastingMode.Off, false);
            }

            // Published for inspection; these values stay zero for bags skipped by culling,
            // trailers or the render flags.
            this.assetInstancedCount = counter;
            this.assetInstancedDiffusedCount = diffuseCounter;
        }
        else
        {
            // With no assets, both buffers stay released and no indirect draw is issued.
            this.assetInstancedCount = 0;
            this.assetInstancedDiffusedCount = 0;
        }

    }

    void OnApplicationQuit()
    {
        ReleaseAll();
    }

    private void OnDestroy()
    {
        ReleaseAll();
    }

    /// <summary>
    /// Disposes each compute buffer field, whichever buffer the field currently holds after the
    /// per-frame replacements. It is reached from both OnApplicationQuit and OnDestroy.
    /// </summary>
    public void ReleaseAll()
    {
        // Release gracefully.
        this.renderBufferDiffuse.Dispose();
        this.renderBuffer.Dispose();
        argsBuffer.Dispose();

        this.argsBufferDiffuse.Dispose();

        this.renderBuffer.Dispose();
        this.positionBuffer.Dispose();
        this.colorBuffer.Dispose();
        this.rotationBuffer.Dispose();
        this.scaleBuffer.Dispose();
        this.renderBufferDiffuse.Dispose();
        this.positionBufferDiffuse.Dispose();
        this.colorBufferDiffuse.Dispose();
        this.rotationBufferDiffuse.Dispose();
        this.scaleBufferDiffuse.Dispose();
    }


    /// <summary>
    /// Four-buffer bag pass. It selects bags the same way as RenderSingleDataBuffers, but each
    /// instance is split into position, rotation, scale and color arrays, which DrawData uploads
    /// into four compute buffers per material. Unlike the single-buffer pass, it ignores renderLit
    /// and renderUnlit.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void RenderBuffers(int instanceCount)
    {
        // Releases last frame's four buffers on each side; DrawData creates replacements and
        // stores them back into these same fields.
        ReleaseBuffer(this.positionBuffer, this.rotationBuffer, this.scaleBuffer, this.colorBuffer);
        ReleaseBuffer(this.positionBufferDiffuse, this.rotationBufferDiffuse, this.scaleBufferDiffuse, this.colorBufferDiffuse);

        if (instanceCount > 0)
        {
            // Both settings leave every array exactly instanceCount long. DrawData relies on this
            // when it sizes buffers to instanceCount and uploads whole arrays.
            if (arraySetting == ArraySetting.AlwaysNew)
            {
                this.positions = new Vector4[instanceCount];
                this.rotations = new Vector4[instanceCount];
                this.scales = new Vector4[instanceCount];
                this.colors = new Vector4[instanceCount];
                
                this.positionsDiffuse = new Vector4[instanceCount];
                this.rotationsDiffuse = new Vector4[instanceCount];
                this.scalesDiffuse = new Vector4[instanceCount];
                this.colorsDiffuse = new Vector4[instanceCount];
            }
            else
            {
                Array.Resize(ref this.positions, instanceCount);
                Array.Resize(ref this.rotations, instanceCount);
                Array.Resize(ref this.scales, instanceCount);
                Array.Resize(ref this.colors, instanceCount);
                
                Array.Resize(ref this.positionsDiffuse, instanceCount);
                Array.Resize(ref this.rotationsDiffuse, instanceCount);
                Array.Resize(ref this.scalesDiffuse, instanceCount);
                Array.Resize(ref this.colorsDiffuse, instanceCount);
            }

            var counter = 0;
            var diffuseCounter = 0;

            for (var i = 0; i < instanceCount; i++)
            {
                var asset = assets.array[i];
                
                if (!asset.AssetModel.shouldRender)
                {
                    continue;
                }

                if (!(asset is BagController)) 
                { 
                    continue; 
                }

                var bag = (BagController) asset;

                if (bag.AssetModel.isOnTrailer)
                {
                    SetAssetToBatch(bag);
                    continue;
                }
                
                // Stored in the md field and passed to SetPositions, which reads position,
                // rotation and scale from it.
                this.md = bag.moveData;

                if (useCulling && !GenericMoveCamera.IsViewedByCamera(this.md.position))
                {
                    continue;
                }

                // Every visible bag that is not on a trailer lands on exactly one side, chosen by
                // isInside.
                if (bag.AssetModel.isInside)
                {
                    SetPositions(counter, ref this.positions, ref this.rotations, ref this.scales, ref this.colors, this.md, bag);
                    counter++;
                }
                else if (!bag.AssetModel.isInside)
                {
                    SetPositions(diffuseCounter, ref this.positionsDiffuse, ref this.rotationsDiffuse, ref this.scalesDiffuse, ref this.colorsDiffuse, this.md, bag);
                    diffuseCounter++;
                }
            }

            // A side with no bags issues no draw and keeps its released buffers until ReleaseAll.
            if (counter > 0)
            {
                DrawData(counter, ref this.positions, ref this.rotations, ref this.scales, ref this.colors,
                    this.positionBuffer, this.rotationBuffer, this.scaleBuffer, this.colorBuffer, this.argsBuffer, this.instancedMaterialNonLit);
            }
            
            if (diffuseCounter > 0)
            {
                DrawData(diffuseCounter, ref this.positionsDiffuse, ref this.rotationsDiffuse, ref this.scalesDiffuse, ref this.colorsDiffuse,
                    this.positionBufferDiffuse, this.rotationBufferDiffuse, this.scaleBufferDiffuse, this.colorBufferDiffuse, this.argsBufferDiffuse, this.instancedMaterialLit);
            }

            this.assetInstancedCount = counter;
            this.assetInstancedDiffusedCount = diffuseCounter;
        }
        else
        {
            this.assetInstancedCount = 0;
            this.assetInstancedDiffusedCount = 0;
        }
    }

    /// <summary>
    /// Writes one instance at index counter of the four arrays, with the same packing as
    /// RenderBufferData: targetOffset x, y and z go into position.w, scale.y and scale.w, and
    /// textureType into color.w. The index must be below the array length, which holds because the
    /// arrays are kept at instanceCount.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    void SetPositions(int counter, ref Vector4[] positions, ref Vector4[] rotations, ref Vector4[] scales, ref Vector4[] colors, MoveData md, BagController bag)
    {
        positions[counter].x = md.position.x;
        positions[counter].y = md.position.y;
        positions[counter].z = md.position.z;
        positions[counter].w = bag.targetOffset.x;

        rotations[counter].x = md.rotation.x;
        rotations[counter].y = md.rotation.y;
        rotations[counter].z = md.rotation.z;
        rotations[counter].w = md.rotation.w;

        scales[counter].x = md.scale.x;
        scales[counter].y = bag.targetOffset.y;
        scales[counter].z = md.scale.z;
        scales[counter].w = bag.targetOffset.z;

        colors[counter].x = bag.AssetModel.assetColor.x;
        colors[counter].y = bag.AssetModel.assetColor.y;
        colors[counter].z = bag.AssetModel.assetColor.z;
        colors[counter].w = bag.AssetModel.textureType;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    void ReleaseBuffer(ComputeBuffer positionBuffer, ComputeBuffer rotationBuffer, ComputeBuffer scaleBuffer, ComputeBuffer colorBuffer)
    {
        positionBuffer.Release();
        rotationBuffer.Release();
        scaleBuffer.Release();
        colorBuffer.Release();
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    void DrawData(int counter, ref Vector4[] positions, ref Vector4[] rotations, ref Vector4[] scales, ref Vector4[] colors,
        ComputeBuffer positionBuffer, ComputeBuffer rotationBuffer, ComputeBuffer scaleBuffer, ComputeBuffer colorBuffer,
        ComputeBuffer argsBuffer, Material material)
    {
        // With passMaxInstancedCount, each buffer gets instanceCount elements, the same length as
        // the arrays, so whole-array uploads fit. Otherwise the arrays are first trimmed to
        // counter; because they are passed by ref, the fields themselves shrink, and RenderBuffers
        // grows them again next frame. For example, 120 assets with 40 inside bags give
        // 120-element buffers in the first case and 40-element buffers in the second.
        if (passMaxInstancedCount)
        {
            positionBuffer = new ComputeBuffer(instanceCount, 4 * sizeof(float));
            rotationBuffer = new ComputeBuffer(instanceCount, 4 * sizeof(float));
            scaleBuffer = new ComputeBuffer(instanceCount, 4 * sizeof(float));
            colorBuffer = new ComputeBuffer(instanceCount, 4 * sizeof(float));
        }
        else
        {
            Array.Resize(ref positions, counter);
            Array.Resize(ref rotations, counter);
            Array.Resize(ref scales, counter);
            Array.Resize(ref colors, counter);

            positionBuffer = new ComputeBuffer(counter, 4 * sizeof(float));
            rotationBuffer = new ComputeBuffer(counter, 4 * sizeof(float));
            scaleBuffer = new ComputeBuffer(counter, 4 * sizeof(float));
            colorBuffer = new ComputeBuffer(counter, 4 * sizeof(float));
        }

        // The argument buffer identifies the side being drawn, so the new buffers go into the
        // fields that ReleaseBuffer and ReleaseAll free later.
        if (ReferenceEquals(argsBuffer, this.argsBuffer))
        {
            this.positionBuffer = positionBuffer;
            this.rotationBuffer = rotationBuffer;
            this.scaleBuffer = scaleBuffer;
            this.colorBuffer = colorBuffer;
        }
        else
        {
            this.positionBufferDiffuse = positionBuffer;
            this.rotationBufferDiffuse = rotationBuffer;
            this.scaleBufferDiffuse = scaleBuffer;
            this.colorBufferDiffuse = colorBuffer;
        }

        positionBuffer.SetData(positions);
        material.SetBuffer("positionBuffer", positionBuffer);

        rotationBuffer.SetData(rotations);
        material.SetBuffer("rotationBuffer", rotationBuffer);

        scaleBuffer.SetData(scales);
        material.SetBuffer("scaleBuffer", scaleBuffer);

        colorBuffer.SetData(colors);
        material.SetBuffer("colorBuffer", colorBuffer);

        // Written just before this side's upload because both sides share one args array.
        args[1] = (uint) counter;
        argsBuffer.SetData(args);
        Graphics.DrawMeshInstancedIndirect(this.assetMesh, subMeshIndex, material, bound, argsBuffer, 0, mpb, ShadowCastingMode.Off, false);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    void DrawBatch(AssetRenderBatch[] renderBatches)
    {
        for (int i = 0; i < renderBatches.Length; i++)
        {
            DrawSingleBatch(renderBatches[i]);
        }
    }
    
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    void DrawSingleBatch(AssetRenderBatch batch)
    {
        {
            AssetRenderData renderData;
            for (int h = 0; h < batch.renderDatas.Length; h++)
            {
                renderData = batch.renderDatas.array[h];
            
                this.mpb.SetVectorArray("_Color", renderData.colors);
                this.mpb.SetFloatArray("_DetailType", renderData.types);

                for (int i = 0; i < renderData.Length; i++)
                {
                    Utils.CreateMatrix(renderData.position[i], renderData.rotation[i], renderData.scale[i], out this.matrices[i]);
                }
                
                // When shadowRendering is true, DrawMeshInstanced uses its default shadow casting
                // and receiving; when false, both casting and receiving are off.
                if (shadowRendering)
                    Graphics.DrawMeshInstanced(batch.mesh, 0, batch.material, this.matrices, renderData.Length, this.mpb);
                else
                    Graphics.DrawMeshInstanced(batch.mesh, 0, batch.material, this.matrices, renderData.Length, this.mpb, ShadowCastingMode.Off, false);
            }   
        }

        // Cleared only after every chunk has been drawn, since the loop reads renderDatas; the
        // next LateUpdate then queues into it again.
        batch.Clear();
    }
}
