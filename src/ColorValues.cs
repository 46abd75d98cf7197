/*
 * Names the channels of a color in both RGBA and hue-saturation-value form.
 */
using UnityEngine;

public enum ColorValues
{
    R, G, B, A, Hue, Saturation, Value
}
