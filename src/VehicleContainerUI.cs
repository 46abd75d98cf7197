using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents a visual representation of a VehicleController object. Made to be dynamically instantiated and customized through code.
/// </summary>
public class VehicleContainerUI : MonoBehaviour
{
    #region MEMBERS
    public Transform vehicleSpriteTransform;
    public TextMeshProUGUI typeText;
    public TextMeshProUGUI healthPercentageText;
    #endregion

    /// <summary>
    /// Sets up the functionality and visualization of the vehicle container.
    /// </summary>
    /// <param name="type">Vehicle type to match its vehicle image.</param>
    /// <param name="vehicle">Vehicle to set up.</param>
    public void SetContainer(Enums.VehicleType type, VehicleController vehicle)
    {
        // Set vehicle type and status.
        typeText.text = LocalizationManager.GetGenericKeyFromEnum(type, true);

        // When the quantity is hidden, the text is cleared so a reused container does not keep
        // stale text.
        if (vehicle.showQuantityInContainer)
        {
            // Loaded goods quantity over capacity.
            healthPercentageText.text = $"{vehicle.HauledGoodsTypeString}: {vehicle.CurrentQuantityLoadedGoods.ToString("N0")}" +
                $"/{vehicle.vehicleModel.maxQuantityLoadedGoods.ToString("N0")}";
            healthPercentageText.color = DataPlaceholderColors.Instance.orange;
        }
        else
        {
            healthPercentageText.text = "";
        }


        // Set button function to open the object panel of this vehicle.
        transform.GetComponent<Button>().onClick.AddListener(() =>
        {
            ObjectPanelUI.Instance.LoadPanel(vehicle);
        });

        // Get and instantiate the associated vehicle sprite.
        VehicleUISpriteSetter vehicleUI = Instantiate(DataPlaceholderVehicles.Instance.GetVehiclePrefab(type, vehicle.vehicleModel.vehicleSubType,
            vehicle.vehicleModel.variationIndex), vehicleSpriteTransform).GetComponent<VehicleUISpriteSetter>();

        // Scales the instantiated sprite down to 0.45 so it fits the card.
        vehicleUI.SetTransform(0.45f);
        vehicleUI.SetColor(vehicle.vehicleModel.vehicleColor);
        vehicleUI.AirportLogo = DataPlaceholder.Instance.GetAirportLogo();
        // A clear company color keeps airline branding off vehicles, which only carry the airport
        // logo.
        vehicleUI.CompanyColor = Color.clear;

        if (type == Enums.VehicleType.FuelTruck ||
            type == Enums.VehicleType.FuelTruckJetA1 ||
            type == Enums.VehicleType.FuelTruckAvgas100LL)
        {
            // The cast with "as" gives null when the vehicle is not a FuelTruckController, so any
            // fuel truck type must be backed by that controller.
            FuelTruckController fuelTruck = vehicle as FuelTruckController;
            vehicleUI.SetFuelType(fuelTruck.FuelTruckModel.hauledFuelType);
        }
    }
}
