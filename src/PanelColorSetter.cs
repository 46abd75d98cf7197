/*
 * Colors the attached Image once in Awake from the shared palette, chosen by panelType or, for
 * custom, by the customColor enum, with opacity from transparency, then removes this component.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (Image))]
public class PanelColorSetter : MonoBehaviour
{
  /// <summary>
  /// Percent opacity: 100 is fully opaque; 50 is divided by 100 and passed to Utils.Opacity as 0.5.
  /// </summary>
  [Range(0.0f, 100f)]
  public int transparency = 100;
  public PanelColorSetter.PanelType panelType;
  public Enums.Colors customColor;

  private void Awake()
  {
    Color color = Color.white;
    // custom is handled here, so the switch below has no case for it; an unmatched value keeps
    // white.
    if (this.panelType == PanelColorSetter.PanelType.custom)
    {
      color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBasedOnEnum(this.customColor);
    }
    else
    {
      switch (this.panelType)
      {
        case PanelColorSetter.PanelType.background:
          color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelLightColor;
          break;
        case PanelColorSetter.PanelType.lightGray:
          color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelLightGray;
          break;
        case PanelColorSetter.PanelType.gray:
          color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelGray;
          break;
        case PanelColorSetter.PanelType.darkGray:
          color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelDarkGray;
          break;
        case PanelColorSetter.PanelType.white:
          color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelWhite;
          break;
        case PanelColorSetter.PanelType.veryDarkGray:
          color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelVeryDarkGray;
          break;
      }
    }
    this.GetComponent<Image>().color = Utils.Opacity(color, (float) this.transparency / 100f);
    // Destroys only this component, not the GameObject, so later field changes have no effect on
    // the color.
    Object.Destroy(this);
  }

  public enum PanelType
  {
    background,
    lightGray,
    gray,
    darkGray,
    white,
    veryDarkGray,
    custom,
  }
}
