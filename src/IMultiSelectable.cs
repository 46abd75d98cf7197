/*
 * Clickable object that can be grouped with compatible others and highlighted.
 */
using UnityEngine;

public interface IMultiSelectable : IGameWorldClickHandler
{
    bool IsMultiCompatible(IMultiSelectable other);
    void HighlightSelected(bool status);
}
