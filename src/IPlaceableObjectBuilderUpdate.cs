/*
 * Refreshes builders across the span between two 2D positions.
 */
using UnityEngine;

public interface IPlaceableObjectBuilderUpdate
{
    void UpdateBuilders(Vector2 startPos, Vector2 endPos);
}
