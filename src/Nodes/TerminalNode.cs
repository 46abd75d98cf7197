/*
 * Terminal zone tile drawn on the sprite overlay layer at a fixed depth with the default sprite
 * material. It is shown on every floor, and two tiles match when their terminal-number delegates
 * return the same value.
 */
using System;
using UnityEngine;

namespace Nodes
{
    public class TerminalNode : ZoneNode, ITileable
    {
        public Func<int> getTerminalNbr;

        #region ITileable implementation

        public Enums.TileType TileType => Enums.TileType.TerminalZone;

        /// <summary>
        /// Sorts at -99 within the overlay layer, so it draws before items with higher orders
        /// there.
        /// </summary>
        public int SortingOrder => -99;

        public override int SortingLayerID => SortingLayer.NameToID("SpriteOverlay");

        public override float ZPosition => -0.43f;

        public Color Color => SingletonNonDestroy<DataPlaceholderColors>.Instance.terminalColor;

        public Sprite Sprite => SingletonNonDestroy<DataPlaceholder>.Instance.terminalZoneSprite;

        public override Material Material => SingletonNonDestroy<DataPlaceholderMaterials>.Instance.spriteDefault;

        /// <summary>
        /// Requires getTerminalNbr to be set on both tiles and other to be a TerminalNode; the as
        /// cast yields null for anything else.
        /// </summary>
        public bool CompareVariations(ITileable other)
        {
            return getTerminalNbr.Invoke() == (other as TerminalNode).getTerminalNbr.Invoke();
        }

        #endregion
        /// <summary>
        /// Overrides the floor check so terminal tiles appear on all floors.
        /// </summary>
        public override bool ShouldShowOnFloor(int floor)
        {
            return true;
        }
    }
}
