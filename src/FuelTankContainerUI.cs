/*
 * Holds one tank row's name and level text fields and level slider, which FuelDepotUI fills in.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FuelTankContainerUI : MonoBehaviour
{
    public TextMeshProUGUI tankNameText;
    public TextMeshProUGUI totalCapacityLitersText;
    public TextMeshProUGUI currentFuelLevelPercentageText;
    public Slider fuelLevelSlider;
}
