/*
 * Panel exposing its transform and display state, with initialize, show-hide and update calls.
 */
using UnityEngine;

public interface IPanel
{
    Transform transform { get; }
    bool IsDisplayed { get; }

    void InitializePanel();
    void ShowHidePanel(bool value);
    void UpdatePanel();
}
