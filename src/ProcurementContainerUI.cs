/*
 * Fills one catalogue card for a procureable product and lets the player order it.
 * InitializeContainer caches the card's widgets and wires the order button and a quantity counter.
 * It must run before SetContainerValues, which writes the title, description, cost, delivery time
 * and prerequisites, spawns a vehicle preview and calls UpdateContainer. UpdateContainer reads
 * ProcurementController and TimeController to show either an order in progress with its completion
 * and time left, or an available order button. OrderProduct checks prerequisites and funds for
 * currentAmount units before placing the order and refreshing the card.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProcurementContainerUI : MonoBehaviour
{
    /// <summary>
    /// Quantity to order; the counter writes it through UpdateAmount, and OrderProduct multiplies
    /// it into the cost check.
    /// </summary>
    int currentAmount = 1;

    /// <summary>
    /// Product shown by this card; SetContainerValues sets it and every later refresh and order
    /// reads it.
    /// </summary>
    public ProcureableProduct procurement;

    Transform physicalProductSpriteTransform;

    Button orderButton;
    TextMeshProUGUI orderButtonText;

    TextMeshProUGUI titleText;
    TextMeshProUGUI infoText;
    TextMeshProUGUI costValueText;
    TextMeshProUGUI deliveryTimeLengthValueText;
    TextMeshProUGUI requirementsValueText;
    TextMeshProUGUI statusText;
    Slider completionSlider;

    public void InitializeContainer()
    {
        titleText = transform.Find("TitleText").GetComponent<TextMeshProUGUI>();
        physicalProductSpriteTransform = transform.Find("ProductImage/PhysicalProductSpriteTransform");
        orderButton = transform.Find("OrderButton").GetComponent<Button>();
        orderButtonText = transform.Find("OrderButton").Find("Text").GetComponent<TextMeshProUGUI>();

        infoText = transform.Find("InfoText").GetComponent<TextMeshProUGUI>();
        costValueText = transform.Find("CostValueText").GetComponent<TextMeshProUGUI>();
        deliveryTimeLengthValueText = transform.Find("DeliveryTimeLengthValueText").GetComponent<TextMeshProUGUI>();
        requirementsValueText = transform.Find("RequirementsValueText").GetComponent<TextMeshProUGUI>();
        completionSlider = transform.Find("CompletionSlider").GetComponent<Slider>();
        statusText = completionSlider.transform.Find("StatusText").GetComponent<TextMeshProUGUI>();

        // The completion fill colour is set once here; UpdateContainer only shows or hides the
        // fill.
        completionSlider.fillRect.GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;

        orderButton.onClick.AddListener(delegate { OrderProduct(); });

        // The counter instance is not stored; UpdateAmount is passed for both of its callbacks, so
        // each change it reports lands in currentAmount.
        new GenericCounter(transform.Find("Counter"), 1, 1, 10, UpdateAmount, UpdateAmount, false);
    }

    public void SetContainerValues(ProcureableProduct procurement)
    {
        this.procurement = procurement;
        titleText.text = procurement.title;
        infoText.text = procurement.description;
        // Cost reads as the fixed cost, " + ", the operating cost and "/" followed by the
        // localized hour text, which is filled with an empty string instead of a number.
        costValueText.text = Utils.GetCurrencyFormat(procurement.FixedCost, "C0") + " + " + Utils.GetCurrencyFormat(procurement.operatingCost, "C0") + "/" + LocalizationManager.GetLocalizedValueVariables("generic.key.hour", new string[] { "" });

        SpawnProductSpriteCopy();

        // A FormatException raised while building the localized delivery text falls back to
        // TimeSpan's own string form.
        try
        {
            deliveryTimeLengthValueText.text = GetFormattedHourMinutes(procurement.deliveryTime.Hours, procurement.deliveryTime.Minutes);
        }
        catch(System.FormatException)
        {
            deliveryTimeLengthValueText.text = procurement.deliveryTime.ToString();
        }
        
        // Each prerequisite name goes through Utils.ConvertEnumStringToReadableString and is
        // followed by ", ", and then the last two characters are removed, so two names give "A, B,
        // " and end as "A, B". The clamps keep the Remove arguments within the builder's length,
        // and an empty list shows a localized text instead.
        StringBuilder requirementsText = new StringBuilder();
        if (procurement.prerequisite.Length != 0)
        {
            for (int i = 0; i < procurement.prerequisite.Length; i++)
            {
                requirementsText.Append(Utils.ConvertEnumStringToReadableString(procurement.prerequisite[i].name) + ", ");
            }
            requirementsText.Remove(Utils.Clamp(requirementsText.Length - 2, 0, requirementsText.Length), Utils.Clamp(2, 0, requirementsText.Length));
        }
        else
        {
            requirementsText.Append(LocalizationManager.GetLocalizedValue("ConveyorBeltModel.cs.key.12"));
        }

        requirementsValueText.text = requirementsText.ToString();

        UpdateContainer();
    }

    /// <summary>
    /// Builds "hours, minutes" from localized singular or plural forms and leaves out a zero part:
    /// (2, 30) gives the plural hour and plural minute texts joined by ", ", (1, 0) gives only the
    /// singular hour, and (0, 0) gives an empty string. Callers pass TimeSpan.Hours and Minutes,
    /// which leave out whole days, so 26 hours reads as 2.
    /// </summary>
    string GetFormattedHourMinutes(int hours, int minutes)
    {
        string hourLocalised = hours == 0 ? "" : hours > 1 ? LocalizationManager.GetLocalizedValueVariables("generic.key.plural-hour", new string[] { hours.ToString() }) : LocalizationManager.GetLocalizedValueVariables("generic.key.hour", new string[] { hours.ToString() });
        string minuteLocalised = minutes == 0 ? "" : minutes > 1 ? LocalizationManager.GetLocalizedValueVariables("generic.key.minute-plural", new string[] { minutes.ToString() }) : LocalizationManager.GetLocalizedValueVariables("generic.key.minute", new string[] { minutes.ToString() });
        return (hours > 0 && minutes > 0) ? $"{hourLocalised}, {minuteLocalised}" : $"{hourLocalised}{minuteLocalised}";
    }

    public void UpdateContainer()
    {
        // While the product is ordered, the button is locked and orange. The slider shows elapsed
        // time over delivery time times 100, so an order placed one hour ago with a four hour
        // delivery gives 25.
        if (Singleton<ProcurementController>.Instance.IsOrdered(procurement.type))
        {
            orderButton.interactable = false;
            orderButtonText.text = LocalizationManager.GetLocalizedValue("ProcurementContainerUI.cs.key.22");
            orderButton.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(Enums.Colors.orange, false);
            System.DateTime currentTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
            // Time left is the arrival date minus now, and passed time is now minus the order
            // date, both measured on the continuous game clock.
            System.TimeSpan arrivalTime = Singleton<ProcurementController>.Instance.GetProcureableProductArrivalDate(procurement.type) - currentTime;
            System.TimeSpan passedTime = currentTime - Singleton<ProcurementController>.Instance.GetProcureableProductOrderDate(procurement.type);
            float value = (float)passedTime.TotalSeconds / ((float)procurement.deliveryTime.TotalSeconds) * 100;
            completionSlider.value = value;

            statusText.text = LocalizationManager.GetLocalizedValue("generic.key.time-left") + ": " + GetFormattedHourMinutes(arrivalTime.Hours, arrivalTime.Minutes);
            ToggleFill(true);
        }
        else
        {
            // When the product is not ordered, the button is re-enabled in green, the status shows
            // a localized text, and the progress fill is hidden and reset to zero.
            orderButton.interactable = true;
            orderButton.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(Enums.Colors.green, true);
            orderButtonText.text = LocalizationManager.GetLocalizedValue("ProcurementContainerUI.cs.key.28");
            statusText.text = LocalizationManager.GetLocalizedValue("ProcurementContainerUI.cs.key.29");
            ToggleFill(false);
            completionSlider.value = 0;
        }
    }

    /// <summary>
    /// Shows or hides the slider's fill object through Utils.AttemptEnableDisableGameObject.
    /// </summary>
    void ToggleFill(bool value)
    {
        Utils.AttemptEnableDisableGameObject(completionSlider.fillRect.gameObject, value);
    }

    /// <summary>
    /// Maps the product type to a vehicle type, an optional trailer sub type, a fuel type and a
    /// variant number that together select the preview prefab; types not listed keep Unspecified
    /// values and variant 0.
    /// </summary>
    void SpawnProductSpriteCopy()
    {
        int number = 0;

        Enums.VehicleSubType vehicleSubType = Enums.VehicleSubType.Unspecified;
        Enums.VehicleType arrivalVehicleType = Enums.VehicleType.Unspecified;
        Enums.FuelType fuelType = Enums.FuelType.Unspecified;

        switch (procurement.type)
        {
            case Enums.ProcureableProductType.SmallOldAvgas100LLFuelTruck:
                arrivalVehicleType = Enums.VehicleType.FuelTruck;
                fuelType = Enums.FuelType.Avgas100LL;
                break;
            case Enums.ProcureableProductType.SmallOldJetA1FuelTruck:
                arrivalVehicleType = Enums.VehicleType.FuelTruck;
                fuelType = Enums.FuelType.JetA1;
                break;
            case Enums.ProcureableProductType.SmallModernAvgas100LLFuelTruck:
                arrivalVehicleType = Enums.VehicleType.FuelTruck;
                fuelType = Enums.FuelType.Avgas100LL;
                number = 1;
                break;
            case Enums.ProcureableProductType.SmallModernJetA1FuelTruck:
                arrivalVehicleType = Enums.VehicleType.FuelTruck;
                fuelType = Enums.FuelType.JetA1;
                number = 1;
                break;
            case Enums.ProcureableProductType.OldAvgas100LLFuelTrailerTruck:
                arrivalVehicleType = Enums.VehicleType.FuelTruck;
                vehicleSubType = Enums.VehicleSubType.Trailer;
                fuelType = Enums.FuelType.Avgas100LL;
                break;
            case Enums.ProcureableProductType.OldJetA1FuelTrailerTruck:
                arrivalVehicleType = Enums.VehicleType.FuelTruck;
                vehicleSubType = Enums.VehicleSubType.Trailer;
                fuelType = Enums.FuelType.JetA1;
                break;
            case Enums.ProcureableProductType.ModernAvgas100LLFuelTailerTruck:
                arrivalVehicleType = Enums.VehicleType.FuelTruck;
                vehicleSubType = Enums.VehicleSubType.Trailer;
                fuelType = Enums.FuelType.Avgas100LL;
                number = 1;
                break;
            case Enums.ProcureableProductType.ModernJetA1FuelTrailerTruck:
                arrivalVehicleType = Enums.VehicleType.FuelTruck;
                vehicleSubType = Enums.VehicleSubType.Trailer;
                fuelType = Enums.FuelType.JetA1;
                number = 1;
                break;
            case Enums.ProcureableProductType.LargeServiceTruckRoof:
                arrivalVehicleType = Enums.VehicleType.ServiceTruck;
                number = 0;
                break;
            case Enums.ProcureableProductType.LargeServiceTruckRoofless:
                arrivalVehicleType = Enums.VehicleType.ServiceTruck;
                number = 1;
                break;
            case Enums.ProcureableProductType.SmallServiceTruckRoofless:
                arrivalVehicleType = Enums.VehicleType.ServiceTruck;
                number = 2;
                break;
            case Enums.ProcureableProductType.ServiceCar:
                arrivalVehicleType = Enums.VehicleType.ServiceCar;
                break;
            case Enums.ProcureableProductType.AirportPoliceCar:
                arrivalVehicleType = Enums.VehicleType.AirportPoliceCar;
                break;
            case Enums.ProcureableProductType.Ambulance:
                arrivalVehicleType = Enums.VehicleType.Ambulance;
                break;
            case Enums.ProcureableProductType.FireTruck:
                arrivalVehicleType = Enums.VehicleType.FireTruck;
                break;
            case Enums.ProcureableProductType.PushbackTruck:
                arrivalVehicleType = Enums.VehicleType.PushbackTruck;
                break;
            case Enums.ProcureableProductType.LargePushbackTruck:
                arrivalVehicleType = Enums.VehicleType.LargePushbackTruck;
                break;
            case Enums.ProcureableProductType.BeltLoaderTruck:
                arrivalVehicleType = Enums.VehicleType.BeltLoaderTruck;
                break;
            case Enums.ProcureableProductType.LargeBeltLoaderTruck:
                arrivalVehicleType = Enums.VehicleType.LargeBeltLoaderTruck;
                break;
            case Enums.ProcureableProductType.StairTruck:
                arrivalVehicleType = Enums.VehicleType.StairTruck;
                break;
            case Enums.ProcureableProductType.AirsideShuttleBus:
                arrivalVehicleType = Enums.VehicleType.AirsideShuttleBus;
                break;
            case Enums.ProcureableProductType.CateringTruck:
                arrivalVehicleType = Enums.VehicleType.CateringTruck;
                break;
            case Enums.ProcureableProductType.DeicingTruck:
                arrivalVehicleType = Enums.VehicleType.DeicingTruck;
                break;
            case Enums.ProcureableProductType.AircraftCabinCleaningTruck:
                arrivalVehicleType = Enums.VehicleType.AircraftCabinCleaningTruck;
                break;
        }

        // The prefab is instantiated under the product image transform, passed 0.9 through
        // SetTransform, given the vehicle type's start colour and the airport logo, and left with
        // a clear company colour.
        GameObject spriteSpawned = Instantiate(SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetVehiclePrefab(arrivalVehicleType, vehicleSubType, number), physicalProductSpriteTransform);
        VehicleUISpriteSetter spawnedSprite = spriteSpawned.GetComponent<VehicleUISpriteSetter>();
        spawnedSprite.SetTransform(0.9f);
        spawnedSprite.SetColor(SingletonNonDestroy<DataPlaceholderColors>.Instance.GetVehicleStartColor(arrivalVehicleType));
        spawnedSprite.AirportLogo = SingletonNonDestroy<DataPlaceholder>.Instance.GetAirportLogo();
        spawnedSprite.CompanyColor = Color.clear;
        // The fuel type is applied only for fuel truck vehicle types, so other previews never
        // receive it.
        switch (arrivalVehicleType)
        {
            case Enums.VehicleType.FuelTruck:
            case Enums.VehicleType.FuelTruckJetA1:
            case Enums.VehicleType.FuelTruckAvgas100LL:
                spawnedSprite.SetFuelType(fuelType);
                break;
        }
    }

    /// <summary>
    /// Checks prerequisites first and funds second; each failure shows a dialog and returns before
    /// any order is placed.
    /// </summary>
    void OrderProduct()
    {
        bool hasPrerequisite = ProcurementController.Instance.HasPrerequisite(procurement);
        if (!hasPrerequisite)
        {
            // The message lists every prerequisite of the product, not only the missing ones,
            // separated by ", " and ending with ".", as in "A, B.".
            string missingPrerequisiteText = "";
            int prerequisiteCount = procurement.prerequisite.Length;

            for (int i = 0; i < prerequisiteCount; i++)
            {
                if (i < prerequisiteCount - 1)
                {
                    missingPrerequisiteText += procurement.prerequisite[i].name + ", ";
                }
                else
                {
                    missingPrerequisiteText += procurement.prerequisite[i].name + ".";
                }
            }

            DialogPanel.Instance.ShowMessagePanel($"{LocalizationManager.GetLocalizedValue("ProcurementContainerUI.cs.key.36")} {missingPrerequisiteText}", false, TextAlignmentOptions.Center);
            return;
        }

        // Affordability covers only the fixed cost times the quantity, so 5,000 times 3 checks
        // 15,000; the operating cost is not included.
        bool hasMoney = EconomyController.Instance.CanAffordObject(procurement.FixedCost * currentAmount);
        if (!hasMoney)
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("ProcurementContainerUI.cs.key.37"), false, TextAlignmentOptions.Center);
            return;
        }

        if (hasPrerequisite && hasMoney)
        {
            // The button is disabled before the order is placed, and UpdateContainer then redraws
            // the card from the controller's ordered state.
            orderButton.interactable = false;
            ProcurementController.Instance.ProcureProduct(procurement.type, currentAmount);
            UpdateContainer();
        }
    }

    void UpdateAmount(int value)
    {
        currentAmount = value;
    }
}
