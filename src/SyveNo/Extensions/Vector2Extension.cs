/*
 * Rotates a 2D vector counter-clockwise by degrees with the standard rotation matrix.
 */
using UnityEngine;

namespace SyveNo.Extensions
{
    public static class Vector2Extension
    {
        public static Vector2 Rotate(this Vector2 v, float degrees)
        {
            float sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
            float cos = Mathf.Cos(degrees * Mathf.Deg2Rad);
            
            // Saved because v.x is overwritten before v.y is computed.
            float tx = v.x;
            float ty = v.y;
            v.x = (cos * tx) - (sin * ty);
            v.y = (sin * tx) + (cos * ty);
            return v;
        }
    }
}
