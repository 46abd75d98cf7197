/*
 * One swatch in a color preset row: SetColor fills it with an opaque color and records its slot
 * index. A left click applies the swatch's color through ColorPresets, a right click replaces it
 * with the color ColorPresets currently holds and saves it to the slot, and other buttons are
 * ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ColorPreset : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
  private Image presetImage;
  private int index;

  private void Awake() => this.presetImage = this.transform.GetComponent<Image>();

  public void SetColor(Color color, int index)
  {
    this.presetImage.color = new Color(color.r, color.g, color.b, 1f);
    this.index = index;
  }

  public Color GetColor() => this.presetImage.color;

  public void OnPointerClick(PointerEventData eventData)
  {
    if (eventData.button != PointerEventData.InputButton.Left)
    {
      if (eventData.button != PointerEventData.InputButton.Right)
        return;
      this.presetImage.color = ColorPresets.Instance.GetColor();
      ColorPresets.Instance.SaveColor(this.index, this.presetImage.color);
    }
    else
      ColorPresets.Instance.SetColor(this.presetImage.color);
  }
}
