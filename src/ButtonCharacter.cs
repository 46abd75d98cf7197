/*
 * Styles the attached Button once on Awake: keyboard or controller navigation is turned off, then
 * its state colors come either from a color block chosen by the color enum or from the shared
 * button palette in DataPlaceholderColors.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (Button))]
public class ButtonCharacter : MonoBehaviour
{
  public bool setColor;
  public Enums.Colors color;

  private void Awake()
  {
    Button component = this.GetComponent<Button>();
    component.navigation = new UnityEngine.UI.Navigation()
    {
      mode = UnityEngine.UI.Navigation.Mode.None
    };
    if (this.setColor)
    {
      component.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(this.color, true);
      // The graphic is set to white so the enum-based tints are shown without being mixed with the
      // graphic's own color.
      component.targetGraphic.color = Color.white;
    }
    else
    {
      // Subtracts the compensation RGB from the graphic's color; alpha 0 in the subtracted color
      // leaves transparency unchanged.
      if (SingletonNonDestroy<DataPlaceholderColors>.Instance.compensateButtonColors)
        component.targetGraphic.color -= new Color(SingletonNonDestroy<DataPlaceholderColors>.Instance.CompensationColor.r, SingletonNonDestroy<DataPlaceholderColors>.Instance.CompensationColor.g, SingletonNonDestroy<DataPlaceholderColors>.Instance.CompensationColor.b, 0.0f);
      // ColorBlock is a struct, so it is copied, edited and assigned back for the change to take
      // effect.
      ColorBlock colors = component.colors;
      colors.normalColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.buttonNormalColor;
      colors.highlightedColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.buttonHighlightedColor;
      colors.pressedColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.buttonPressedColor;
      colors.disabledColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.buttonDisabledColor;
      component.colors = colors;
    }
  }
}
