/*
 * Tile data for staff and international zones: tile type, sprite, colour from the matching room
 * type, and draw order set one step above generic zones. Two tiles count as the same variation
 * only when both are specific zones of the same type.
 */
using UnityEngine;

namespace Nodes
{
    public class SpecificZoneNode : ZoneNode, ITileable
    {
        public Enums.SpecificZoneType specificZoneType;
        
        #region ITileable implementation

        /// <summary>
        /// Anything other than StaffZone reports the international tile type.
        /// </summary>
        public Enums.TileType TileType => specificZoneType == Enums.SpecificZoneType.StaffZone
            ? Enums.TileType.StaffZone
            : Enums.TileType.InternationalZone;

        /// <summary>
        /// Sorts at 2 on upper floors and 1 on the ground, one above GenericZoneNode's 1 and 0 on
        /// the same floor.
        /// </summary>
        public int SortingOrder => Floor > 0
            ? 2 // offset
            : 1;

        public Sprite Sprite => SingletonNonDestroy<DataPlaceholder>.Instance.specificZoneSprite;

        public Color Color 
        {
            get
            {
                // Colours come from the staff room and international room colours at the zone
                // opacity setting; any other type is opaque white.
                return specificZoneType switch
                {
                    Enums.SpecificZoneType.StaffZone =>
                        SingletonNonDestroy<DataPlaceholderColors>.Instance.GetRoomColorByTypeAndOpacity(
                            Enums.RoomType.StaffRoom, GameSettingManager.ZoneOpacity),
                    Enums.SpecificZoneType.InternationalZone =>
                        SingletonNonDestroy<DataPlaceholderColors>.Instance.GetRoomColorByTypeAndOpacity(
                            Enums.RoomType.InternationalRoom, GameSettingManager.ZoneOpacity),
                    _ => Color.white
                };
            }
        }

        /// <summary>
        /// A non-specific zone or a null argument is never the same variation.
        /// </summary>
        public bool CompareVariations(ITileable other)
        {
            if (other is SpecificZoneNode otherCasted)
            {
                return otherCasted.specificZoneType == specificZoneType;
            }

            return false;
        }

        #endregion
    }
}
