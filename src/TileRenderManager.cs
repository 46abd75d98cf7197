/*
 * Shows pooled sprite markers over tiles: planning or demolition markers for buildables, and flat
 * overlay squares for tileables, all taken from one shared sprite pool. Each shown marker is
 * stored in a dictionary keyed by its tile position. That key blocks duplicates and lets removal,
 * conversion and recolouring find the marker by position. Buildable markers take their floor
 * number from the position's z and get their visibility through FloorManager subscription, while
 * overlay markers are enabled at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using static Enums;
using System;

public class TileRenderManager : Singleton<TileRenderManager>
{
    public void AddBuildableTile(IBuildable buildable) {
        // The flag only gates adding; removing, converting and recolouring still work on markers
        // already shown.
        if (!renderBuildables) {
            return;
        }
        // A position already shown, or an empty pool, leaves everything unchanged, so each
        // position has at most one buildable marker.
        if (displayedBuildables.ContainsKey(buildable.Position) ||
            !spritePool.TryGetPoolObject(false, out SpriteRenderObject spriteRenderObject)) {
            return;
        }
        // Floor comes from Position.z: z=1.0 gives floor 1, and z=-1.0 gives a negative floor. The
        // transform position is computed separately via Utils.SetZ.
        spriteRenderObject.Floor = (int)buildable.Position.z;
        spriteRenderObject.transform.position = Utils.SetZ(buildable.Position, FloorManager.currentFloor == 2 ? -0.11f : 0);
        spriteRenderObject.transform.localScale = Vector3.one * buildable.SnapSize;
        spriteRenderObject.isPlanned = buildable.BuildStatus == Enums.ConstructionType.Planned;
        spriteRenderObject.Sprite = spriteRenderObject.isPlanned ? 
                                    SingletonNonDestroy<DataPlaceholder>.Instance.planningOverlaySprite : 
                                    SingletonNonDestroy<DataPlaceholder>.Instance.deconstructionOverlaySprite;
        spriteRenderObject.Position = buildable.Position;
        // SetVisualRulesForSpriteRenderer needs Floor and Position, which are set just above. The
        // branch below repeats its decision and adds the material change.
        SetVisualRulesForSpriteRenderer(spriteRenderObject);
        spriteRenderObject.spriteRenderer.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.generalDiffuseMaterial;
        // A marker on a tile that already holds a floor or wall uses the non-lit material and
        // shows only on its own floor. Other markers on non-negative floors get showOnUpperFloors,
        // and markers on negative floors never do.
        if (spriteRenderObject.Floor >= 0 && 
            (Singleton<TiledObjectsManager>.Instance.ContainsTileable(buildable.Position.RoundVectorToInt(), TileType.Floor) ||
            Singleton<TiledObjectsManager>.Instance.ContainsTileable(buildable.Position.RoundVectorToInt(), TileType.Wall))) {
            spriteRenderObject.spriteRenderer.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.nonLitMateral;
            spriteRenderObject.showOnUpperFloors = false;
        }
        else if (spriteRenderObject.Floor >= 0) {
            spriteRenderObject.showOnUpperFloors = true;
        }
        else {
            spriteRenderObject.showOnUpperFloors = false;
        }
        if (buildable.BuildStatus == Enums.ConstructionType.ToDemolish) {
            spriteRenderObject.Color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
        }
        else {
            spriteRenderObject.Color = Color.white;
        }
        // Must be set before Launch, which reads it to choose between FloorManager subscription
        // and direct enabling.
        spriteRenderObject.hasFloorDisplayRules = true;
        spriteRenderObject.Launch();
        displayedBuildables.Add(buildable.Position, spriteRenderObject);
    }
    public void RemoveBuildableTile(IBuildable buildable) {
        if (!displayedBuildables.TryGetValue(buildable.Position, out SpriteRenderObject spriteRenderObject)) {
            return;
        }
        // Only a position present in the dictionary yields an object, so removing the same
        // position a second time does nothing.
        spritePool.ReturnPoolObject(spriteRenderObject);
        displayedBuildables.Remove(buildable.Position);
    }
    public void RemoveBuildableTile(Vector4 position) {
        if (!displayedBuildables.TryGetValue(position, out SpriteRenderObject spriteRenderObject)) {
            return;
        }
        spritePool.ReturnPoolObject(spriteRenderObject);
        displayedBuildables.Remove(position);
    }
    private void Awake() {
        // Builds the single template handed to the pool: a disabled renderer on the Grid sorting
        // layer with order -1, plus a SpriteRenderObject that points at it.
        GameObject CreateSpriteObjectTemplate(Transform parent) {
            GameObject spriteObject = new GameObject("Sprite");
            spriteObject.transform.SetParent(parent);
            SpriteRenderer spriteRenderer = spriteObject.AddComponent<SpriteRenderer>();
            spriteRenderer.sortingLayerName = "Grid";
            spriteRenderer.sortingOrder = -1;
            spriteRenderer.material = SingletonNonDestroy<DataPlaceholderMaterials>.Instance.nonLitMateral;
            spriteRenderer.enabled = false;
            SpriteRenderObject spriteRenderObject = spriteObject.AddComponent<SpriteRenderObject>();
            spriteRenderObject.spriteRenderer = spriteRenderer;
            return spriteObject;
        }
        base.Awake();
        spritePool = new PoolHandler<SpriteRenderObject>(CreateSpriteObjectTemplate(transform), transform);
    }
    /// <summary>
    /// Turns a shown marker into a white demolition marker and clears isPlanned. Positions that are
    /// not shown are ignored.
    /// </summary>
    public void ConvertBuildableTile(Vector4 position) {
        if(!displayedBuildables.TryGetValue(position, out SpriteRenderObject spriteRender)) {
            return;
        }
        spriteRender.Sprite = SingletonNonDestroy<DataPlaceholder>.Instance.deconstructionOverlaySprite;
        spriteRender.Color = Color.white;
        spriteRender.isPlanned = false;
    }
    /// <summary>
    /// The condition runs before the lookup, so it is invoked even for buildables that have no
    /// marker.
    /// </summary>
    public void ColorBuildableTile(IBuildable buildable, Color color, Func<IBuildable, bool> condition) {
        if (!condition.Invoke(buildable) || 
            !displayedBuildables.TryGetValue(buildable.Position, out SpriteRenderObject spriteRender)) {
            return;
        }
        spriteRender.Color = color;
    }
    /// <summary>
    /// Recomputes only showOnUpperFloors for every shown buildable marker. Material and colour stay
    /// as they were set when the marker was added.
    /// </summary>
    public void VaildateAllBuildableTiles() {
        List<SpriteRenderObject> buildables = displayedBuildables.Values.ToList();
        for(int i=0; i < buildables.Count; i++) {
            SetVisualRulesForSpriteRenderer(buildables[i]);
        }
    }
    private void SetVisualRulesForSpriteRenderer(SpriteRenderObject spriteRender) {
        if(spriteRender.Floor >= 0 && 
            (Singleton<TiledObjectsManager>.Instance.ContainsTileable(spriteRender.Position.RoundVectorToInt(), TileType.Floor) ||
            Singleton<TiledObjectsManager>.Instance.ContainsTileable(spriteRender.Position.RoundVectorToInt(), TileType.Wall))) {
            spriteRender.showOnUpperFloors = false;
        }
        else if(spriteRender.Floor >= 0) {
            spriteRender.showOnUpperFloors = true;
        }
        else {
            spriteRender.showOnUpperFloors = false;
        }
    }
    public bool renderBuildables = true;
    public bool renderOverlays = true;
    private readonly Dictionary<Vector4, SpriteRenderObject> displayedBuildables = new Dictionary<Vector4, SpriteRenderObject>();
    private readonly Dictionary<Vector4, SpriteRenderObject> displayedOverlays = new Dictionary<Vector4, SpriteRenderObject>();
    private PoolHandler<SpriteRenderObject> spritePool;
    private void AddOverlayTile(ITileable tileable) {
        if (displayedOverlays.ContainsKey(tileable.Position) ||
            !spritePool.TryGetPoolObject(false, out SpriteRenderObject spriteRenderObject)) {
            return;
        }
        spriteRenderObject.transform.position = Utils.SetZ(tileable.Position, 0);
        // Overlay markers are placed at z 0, ignore floor rules and are enabled directly by
        // Launch.
        spriteRenderObject.transform.localScale = Vector3.one * tileable.SnapSize * 2.04f;
        spriteRenderObject.Sprite = SingletonNonDestroy<DataPlaceholder>.Instance.genericSquare;
        spriteRenderObject.Color = SingletonNonDestroy<DataPlaceholderColors>.Instance.NotLegalOverlayColor;
        spriteRenderObject.hasFloorDisplayRules = false;
        spriteRenderObject.Position = tileable.Position;
        spriteRenderObject.Launch();
        displayedOverlays.Add(tileable.Position, spriteRenderObject);
    }
    private void RemoveOverlayTile(Vector4 position) {
        if (!displayedOverlays.TryGetValue(position, out SpriteRenderObject spriteRenderObject)) {
            return;
        }
        spritePool.ReturnPoolObject(spriteRenderObject);
        displayedOverlays.Remove(position);
    }
    public void AddOverlays(List<ITileable> tileables) {
        if (!renderOverlays) {
            return;
        }
        for(int i = 0; i < tileables.Count; i++) {
            AddOverlayTile(tileables[i]);
        }
    }
    public void ClearAllOverlays() {
        // Keys are copied first because RemoveOverlayTile removes entries, and removing from a
        // Dictionary while enumerating it throws.
        List<Vector4> keys = displayedOverlays.Keys.ToList();
        for (int i = 0; i < keys.Count; i++) {
            RemoveOverlayTile(keys[i]);
        }
    }
    /// <summary>
    /// Pooled marker component. Initialize and Reset hide it, Launch shows it or subscribes it to
    /// FloorManager, and floorManagerIndex records the handle returned by that subscription.
    /// </summary>
    internal class SpriteRenderObject : MonoBehaviour, IPoolableObject, IMultipleFloorObject, IFloor, IMultipleFloorToggler, IIndexable, IShowOnFloor {
        public SpriteRenderer spriteRenderer;
        public IndexWrapper floorManagerIndex;

        public ObjectPoolType ObjectPoolType => ObjectPoolType.Unspecified;
        public int Floor { get; set; }
        public Vector4 Position { get; set; }
        public bool showOnUpperFloors;
        public bool isPlanned;
        public bool hasFloorDisplayRules = false;
        /// <summary>
        /// Write-only properties that forward straight to the renderer.
        /// </summary>
        public Sprite Sprite { 
            set => spriteRenderer.sprite = value; 
        }
        public Color Color {
            set => spriteRenderer.color = value;
        }
        public void Initialize() { 
            Reset();
        }
        public void Launch() {
            if (hasFloorDisplayRules) {
                floorManagerIndex = FloorManager.Subscribe(this);
            }
            else {
                spriteRenderer.enabled = true;
            }
        }
        public void Reset() {
            // hasFloorDisplayRules must still hold the value it had at Launch; otherwise a
            // subscription is left behind or an unset index is unsubscribed. Initialize runs this
            // with the default false.
            if (hasFloorDisplayRules) {
                FloorManager.UnSubscribe(floorManagerIndex);
            }
            spriteRenderer.enabled = false;
        }
        public bool ShouldShowOnFloor(int floor) {
            // For Floor 1, showOnUpperFloors makes the marker show on floors 0, 1, 2 and above but
            // not on -1. Without it, the marker shows only on floor 1.
            return showOnUpperFloors ? floor >= 0 : Floor == floor;
        }
        public void ShowHide(int floor) {
            spriteRenderer.enabled = ShouldShowOnFloor(floor);
        }

        /// <summary>
        /// Updates the stored index only when the id matches the array this object was subscribed
        /// into, which keeps the index valid for UnSubscribe.
        /// </summary>
        public void SwapIndex(Guid arrayHashCode, int newIndex) {
            if (floorManagerIndex.ArrayID == arrayHashCode) {
                floorManagerIndex.Index = newIndex;
            }
        }
    }
}
