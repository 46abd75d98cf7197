/*
 * Darkens the attached Image once on Start by subtracting the shared transparent compensation
 * color from its color, component by component.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof (Image))]
public class ColorCompensator : MonoBehaviour
{
  private Image image;

  private void Start()
  {
    this.image = this.GetComponent<Image>();
    this.image.color -= SingletonNonDestroy<DataPlaceholderColors>.Instance.CompensationColorTransparent;
  }
}
