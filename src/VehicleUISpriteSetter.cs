/*
 * Sets the look of a vehicle's UI images: the tint of all colourable parts, the airport logo
 * sprite, the company logo colour and the fuel icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class VehicleUISpriteSetter : MonoBehaviour
{
    public Image[] colorableParts;

    public Image airportLogo;

    public Image companyLogo;

    public Image fuelDrop;

    /// <summary>
    /// Setters for optional images do nothing when that image is not assigned.
    /// </summary>
    public Sprite AirportLogo
    {
        set
        {
            if (airportLogo != null)
            {
                airportLogo.sprite = value;
            }
        }
    }

    public Color CompanyColor
    {
        set
        {
            if (companyLogo != null)
            {
                companyLogo.color = value;
            }
        }
    }

    public void SetColor(Color color)
    {
        for (int i = 0; i < colorableParts.Length; i++)
        {
            colorableParts[i].color = color;
        }
    }

    public void SetFuelType(Enums.FuelType fuelType)
    {
        if (fuelDrop != null)
        {
            // Avgas100LL gets the AVGAS 100LL icon; every other fuel type gets the Jet A-1 icon.
            fuelDrop.sprite = fuelType == Enums.FuelType.Avgas100LL ? SingletonNonDestroy<DataPlaceholder>.Instance.AVGAS100LLLargeIcon : SingletonNonDestroy<DataPlaceholder>.Instance.JetA1LargeIcon;
        }
    }

    /// <summary>
    /// Centres the object on its parent and applies a uniform scale, 1 by default.
    /// </summary>
    public void SetTransform(float scale = 1f)
    {
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one * scale;
    }
}
