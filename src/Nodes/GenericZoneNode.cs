/*
 * Tile data for generic zones: sprite, tile type, colour and draw order, plus a variation check
 * that treats two generic zone tiles as alike only when their zone types match.
 */
using UnityEngine;

namespace Nodes
{
    public class GenericZoneNode : ZoneNode, ITileable
    {
        public Enums.GenericZoneType genericZoneType;
        
        #region ITileable implementation

        /// <summary>
        /// Upper floors draw one order above the ground floor.
        /// </summary>
        public int SortingOrder => Floor > 0
            ? 1 // offset
            : 0;

        /// <summary>
        /// Reported as SecureZone whatever genericZoneType holds.
        /// </summary>
        public Enums.TileType TileType => Enums.TileType.SecureZone;

        public Sprite Sprite => SingletonNonDestroy<DataPlaceholder>.Instance.genericZoneSprite;

        public Color Color 
        {
            get
            {
                // Only SecureZone gets the secure colour at the configured zone opacity; every
                // other type is opaque white.
                return genericZoneType switch
                {
                    Enums.GenericZoneType.SecureZone => SingletonNonDestroy<DataPlaceholderColors>.Instance.secureColor.Opacity(GameSettingManager.ZoneOpacity),
                    _ => Color.white
                };
            }
        }

        /// <summary>
        /// Any other tile class, including a null argument, counts as a different variation.
        /// </summary>
        public bool CompareVariations(ITileable other)
        {
            if (other is GenericZoneNode otherCasted)
            {
                return otherCasted.genericZoneType == genericZoneType;
            }

            return false;
        }

        #endregion
    }
}
