/*
 * Base data shared by zone tiles: fixed tile settings, a floor read from Position.z, draw layer
 * and depth that change above the ground floor, and a MergedTile parent link. ShouldMerge is true
 * until SetTileParent sets that link and false again only after ResetTile. IndexWrapper records
 * the node's slot in an array identified by a Guid.
 */
using System;
using UnityEngine;

namespace Nodes
{
    public class ZoneNode
    {
        #region ITileable implementation

        public float ObjectCost { get; }
        public float OperationsCost { get; }
        public MergedTile Parent { get; private set; }

        public Vector4 Position { get; set; }

        public byte Quality { get; set; }

        /// <summary>
        /// Upper floors use the layer name from Utils.GetFoundationLayer; the ground floor uses the
        /// Zones layer.
        /// </summary>
        public virtual int SortingLayerID => Floor > 0
            ? SortingLayer.NameToID(Utils.GetFoundationLayer(Floor))
            : SortingLayer.NameToID("Zones");
        public bool IsConstructable => false;

        public bool AffectsArea => false;

        public float SnapSize => 1f;

        public int WLayer => 0;

        public int Rotation => 0;

        public int Layer => LayerMask.NameToLayer(Utils.noLitLayer);

        /// <summary>
        /// Upper floors are shifted by FloorManager.TERMINAL_FLOOR_SHIFT in depth; the ground floor
        /// stays at 0.
        /// </summary>
        public virtual float ZPosition => Floor > 0
            ? FloorManager.TERMINAL_FLOOR_SHIFT
            : 0;

        /// <summary>
        /// Truncated from Position.z; the setter discards writes.
        /// </summary>
        public int Floor
        {
            get => (int) Position.z;
            set { }
        }

        public virtual Material Material => SingletonNonDestroy<DataPlaceholderMaterials>.Instance.nonLitMateral;

        public bool IsPlanned { get; set; }

        public bool ReverseSize => false;

        public bool HasTileParent()
        {
            return Parent != null;
        }

        public void ResetTile()
        {
            Parent = null;
        }

        public void SetTileParent(MergedTile abstractTile)
        {
            Parent = abstractTile;
        }

        public bool ShouldMerge()
        {
            return !HasTileParent();
        }

        public void Remove()
        {
            
        }

        public void UpdateTile()
        {
            
        }

        /// <summary>
        /// Visible only on its own floor unless a subclass overrides this.
        /// </summary>
        public virtual bool ShouldShowOnFloor(int floor)
        {
            return Floor == floor;
        }

        public void ShowHide(int floor)
        {
            
        }

        #endregion

        public IndexWrapper IndexWrapper { get; set; }

        /// <summary>
        /// Updates the index only when the array ID matches. The wrapper is read, changed and
        /// written back, which is needed if IndexWrapper is a struct, because the property getter
        /// returns a copy.
        /// </summary>
        public void SwapIndex(Guid arrayHashCode, int newIndex)
        {
            if (IndexWrapper.ArrayID == arrayHashCode)
            {
                var indexWrapper = IndexWrapper;
                indexWrapper.Index = newIndex;
                IndexWrapper = indexWrapper;
            }
        }
    }
}
