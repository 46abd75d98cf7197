/*
 * Positioned object that can be tinted and exposes its first colorable sprite and color.
 */
using UnityEngine;

public interface IColorable : IPosition
{
    void ColorObject(Color color);

    Color GetFirstColorableSpriteColor();

    Sprite GetFirstColorableSprite();
}
