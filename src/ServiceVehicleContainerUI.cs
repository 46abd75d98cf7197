/*
 * Shows one service vehicle as a pooled row in the vehicle management list. Initialize runs once
 * per row: it finds child elements by name, spawns a fuel percentage bar and three buttons from
 * prefabs, then hides the row by disabling its Canvas and excluding it from layout. Launch and
 * Reset show and hide the row for the pool. SetContainerValues binds a ServiceVehicleController
 * and refreshes the sprite, colors, texts, fuel bar and color button. The locate, color, assign
 * and sell actions all act on the bound serviceVehicle, so SetContainerValues must run before the
 * row can be clicked. ButtonComponent wraps the prefab buttons.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ServiceVehicleContainerUI : MonoBehaviour, IPoolableObject
{
    /// <summary>
    /// Holds the vehicle bound by SetContainerValues. It is null until the first bind and is not
    /// cleared by Reset.
    /// </summary>
    public ServiceVehicleController serviceVehicle;

    private Image containerBackground;
    private Transform vehicleSpriteTransform;
    private TextMeshProUGUI vehicleTypeText;
    private TextMeshProUGUI licensePlateNbrText;
    private TextMeshProUGUI statusDisplayText;
    private TextMeshProUGUI parkingStatusText;

    private PercentageBar fuelPercentageBar;
    private Button locateButton;
    private ButtonComponent sellButton;

    public GameObject objectPanelPercentageDisplay;
    public GameObject objectPanelButtonPrefab;
    public GameObject objectPanelDropdownPrefab;

    private Canvas canvas;
    private LayoutElement layoutElement;

    /// <summary>
    /// Rows of this type always come from the UI pool.
    /// </summary>
    public Enums.ObjectPoolType ObjectPoolType { get { return Enums.ObjectPoolType.UI; } }

    private ButtonComponent colorButton;

    public void Initialize()
    {
        containerBackground = transform.GetComponent<Image>();
        canvas = GetComponent<Canvas>();
        layoutElement = GetComponent<LayoutElement>();
        vehicleTypeText = transform.Find("VehicleTypeText").GetComponent<TextMeshProUGUI>();
        var dataPanel = transform.Find("VehicleData");
        vehicleSpriteTransform = dataPanel.Find("VehicleSpriteTransform");
        licensePlateNbrText = dataPanel.Find("LicensePlateNbrDisplay").GetComponentInChildren<TextMeshProUGUI>();
        statusDisplayText = dataPanel.Find("StatusDisplay").GetComponentInChildren<TextMeshProUGUI>();
        parkingStatusText = dataPanel.Find("ParkingStatus").GetComponentInChildren<TextMeshProUGUI>();

        // The bar is spawned once at 0%; SetContainerValues shows it only for fuel trucks and
        // updates its value.
        fuelPercentageBar = SpawnPercentageBar(LocalizationManager.GetLocalizedValue("ServiceVehicleContainerUI.cs.key.7"), 0f);
        locateButton = dataPanel.Find("LocateVehicleButton").GetComponent<Button>();
        // The lambda reads serviceVehicle when clicked, so it follows whichever vehicle is bound
        // at that time.
        locateButton.onClick.AddListener(() => {LocateVehicle();});

        // A reference is kept so SetContainerValues can hide this button for vehicles without
        // colorable parts. Its text is soft black on a white button.
        colorButton = new ButtonComponent(LocalizationManager.GetLocalizedValue("ServiceVehicleContainerUI.cs.key.9"), Enums.Colors.white, objectPanelButtonPrefab, transform, () => ColorVehicle(), true, "", SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack);
        // The assign button is not stored; it stays visible for every vehicle.
        new ButtonComponent(LocalizationManager.GetLocalizedValue("input.key.assign"), Enums.Colors.magenta, objectPanelButtonPrefab, transform, () => AssignToParking(), true, "", Color.white);
        // The label starts out formatted for a value of 0; SetContainerValues rewrites it with the
        // vehicle's current value.
        sellButton = new ButtonComponent(LocalizationManager.GetLocalizedValueVariables("ServiceVehicleContainerUI.cs.key.13", new string[] { Utils.GetCurrencyFormat(0, "C0")}), Enums.Colors.green, objectPanelButtonPrefab, transform, () => SellVehicle(), true, LocalizationManager.GetLocalizedValue("ServiceVehicleContainerUI.cs.key.12"), Color.white);
 
        // The row is hidden by disabling its Canvas, not its GameObject. ignoreLayout stops it
        // from taking space in the parent layout group.
        canvas.enabled = false;
        layoutElement.ignoreLayout = true;
    }
    
    public void Launch()
    {
        // Moving to last sibling places a newly launched row at the end of the list.
        transform.SetAsLastSibling();

        canvas.enabled = true;
        layoutElement.ignoreLayout = false;
    }

    public void Reset()
    {
        canvas.enabled = false;
        layoutElement.ignoreLayout = true;
    }

    public void SetContainerValues(ServiceVehicleController serviceVehicle, List<string> parkingLotNames, List<string> vehicleDepotNames, List<string> aircraftStandNames)
    {
        this.serviceVehicle = serviceVehicle;
        SetVehicleImage();

        // Only the Avgas 100LL and Jet A1 truck types count as fuel trucks here. SetVehicleImage
        // also checks the plain FuelTruck type.
        bool isFuelTruck = serviceVehicle.vehicleModel.vehicleType == Enums.VehicleType.FuelTruckAvgas100LL || serviceVehicle.vehicleModel.vehicleType == Enums.VehicleType.FuelTruckJetA1;
        fuelPercentageBar.ToggleProcessBar(isFuelTruck);

        // The background is yellow for service trucks, orange for both fuel truck types and
        // off-white otherwise.
        switch (serviceVehicle.vehicleModel.vehicleType)
        {
            case Enums.VehicleType.ServiceTruck:
                containerBackground.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.airportCEOYellow;
                break;
            case Enums.VehicleType.FuelTruckAvgas100LL:
            case Enums.VehicleType.FuelTruckJetA1:
                containerBackground.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
                break;
            default:
                containerBackground.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.offWhite;
                break;
        }


        sellButton.SetButtonText(LocalizationManager.GetLocalizedValueVariables("ServiceVehicleContainerUI.cs.key.13", new string[] { Utils.GetCurrencyFormat(Singleton<TrafficController>.Instance.GetCurrentServiceVehicleValue(serviceVehicle), "C0")}));
        vehicleTypeText.text = LocalizationManager.GetGenericKeyFromEnum(serviceVehicle.vehicleModel.vehicleType, true);
        // A plate such as "ABC123" is shown as "ABC 123": the first three characters, a space,
        // then the next three.
        licensePlateNbrText.text = Utils.SafeSubstring(serviceVehicle.vehicleModel.licensePlateNbr, 0, 3) + " " + Utils.SafeSubstring(serviceVehicle.vehicleModel.licensePlateNbr, 3, 3);
        statusDisplayText.text = LocalizationManager.GetGenericKeyFromEnum(serviceVehicle.ServiceVehicleModel.currentActivity, true);

        var parkingObject = Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableObject>(serviceVehicle.vehicleModel.assignedParkingObjectReferenceID);
        // If no parking object matches the assigned reference ID, the text shows the localized
        // "unassigned" label.
        parkingStatusText.text = parkingObject != null ? parkingObject.ObjectName : LocalizationManager.GetLocalizedValue("input.key.unassigned");

        if(isFuelTruck)
        {
            // The cast is reached only when isFuelTruck is true, so the vehicle is expected to be
            // a FuelTruckController.
            fuelPercentageBar.SetValues(Enums.SliderValueType.Percent, true, 0, LocalizationManager.GetLocalizedValue("ServiceVehicleContainerUI.cs.key.7"),(serviceVehicle as FuelTruckController).GetGoodsLoadPercentage());
        }
        // The color button is shown only when the vehicle has at least one colorable part.
        colorButton.ToggleButton(serviceVehicle.colorableParts.Length >= 1);
    }

    private void SetVehicleImage()
    {
        // Unity's Destroy is deferred to the end of the frame, so childCount does not shrink
        // during this loop and every old sprite gets destroyed.
        for (int i = 0; i < vehicleSpriteTransform.childCount; i++)
        {
            Destroy(vehicleSpriteTransform.GetChild(i).gameObject);
        }

        // Building the image also makes the row visible, so binding a vehicle shows the row even
        // without Launch.
        canvas.enabled = true;
        layoutElement.ignoreLayout = false;

        // The sprite prefab is chosen by vehicle type, subtype and variation index, and is
        // parented under the sprite holder cleared above.
        var vehicleImage = Instantiate(SingletonNonDestroy<DataPlaceholderVehicles>.Instance.GetVehiclePrefab(serviceVehicle.vehicleModel.vehicleType, serviceVehicle.vehicleModel.vehicleSubType, serviceVehicle.vehicleModel.variationIndex), vehicleSpriteTransform).GetComponent<VehicleUISpriteSetter>();
        vehicleImage.SetTransform(1);
        vehicleImage.SetColor(serviceVehicle.vehicleModel.vehicleColor);
        vehicleImage.AirportLogo = SingletonNonDestroy<DataPlaceholder>.Instance.GetAirportLogo();
        vehicleImage.CompanyColor = Color.clear;

        if(serviceVehicle.vehicleModel.vehicleType == Enums.VehicleType.FuelTruck || serviceVehicle.vehicleModel.vehicleType == Enums.VehicleType.FuelTruckJetA1 || serviceVehicle.vehicleModel.vehicleType == Enums.VehicleType.FuelTruckAvgas100LL) 
        {
            // The sprite shows the hauled fuel type, read through the FuelTruckController cast.
            vehicleImage.SetFuelType((serviceVehicle as FuelTruckController).FuelTruckModel.hauledFuelType);
        }
    }

    private void SetHoverToolTipText(HoverToolTip hoverToolTip, string warningText)
    {
        // An empty warning disables the tooltip component instead of leaving an empty tooltip.
        if (!warningText.Equals(""))
        {
            hoverToolTip.headerToDisplay = LocalizationManager.GetLocalizedValue("ServiceVehicleContainerUI.cs.key.19");
            hoverToolTip.textToDisplay = warningText;
        }
        else
        {
            hoverToolTip.enabled = false;
        }
    }

    private PercentageBar SpawnPercentageBar(string percentageLabel, float value)
    {
        // The bar is parented to the row itself, so it becomes a sibling of the buttons Initialize
        // creates after it.
        var percentageBar = Instantiate(objectPanelPercentageDisplay, transform).GetComponent<PercentageBar>();
        percentageBar.Initialize();
        percentageBar.SetValues(Enums.SliderValueType.Percent, true, 0, percentageLabel, value);
        
        return percentageBar;
    }

    public void AssignToParking()
    {
        // The management panel is hidden so the player can pick a parking object in the world.
        // OnConnect is passed as the callback and reopens the panel.
        ManagementPanelController.Instance.ShowHideManagementPanel(false);
        Singleton<ConnectionLineController>.Instance.SpawnMouseMovingConnectionLine(serviceVehicle, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen);
        Singleton<ConnectionLineController>.Instance.StartConnection(Enums.ConnectableObjectType.ParkingObject, serviceVehicle, OnConnect);
        // Objects highlighted for the connection are added to the controller's
        // currentlyColoredObjects list, so the controller holds them, not this row.
        Singleton<ConnectionLineController>.Instance.currentlyColoredObjects.AddRange(Singleton<BuildingController>.Instance.ColorSpecificObjectType(serviceVehicle, serviceVehicle.ConnectableStructureTypes));
    }

    private void OnConnect()
    {
        // After a connection, the lines are cleared and the Vehicles overview is shown again.
        Singleton<ConnectionLineController>.Instance.DestroyAllConnectionLines();
        ManagementPanelController.Instance.DisplayManagementPanel(Enums.ManagementPanelType.Vehicles, Enums.ManagementSpecificPanelType.VehiclesOverview);
        Singleton<UIController>.Instance.ToggleManagementPanel(true);
    }

    private void LocateVehicle()
    {
        Singleton<TrafficController>.Instance.LocateVehicle(serviceVehicle.FloorPosition, 5);
    }

    private void ColorVehicle()
    {
        ColorPickerPanelUI.Instance.ShowPanel(serviceVehicle, false, null);
        // Setting onColor after ShowPanel replaces any earlier handler. Picking a color rebuilds
        // this row's sprite so the new color shows.
        ColorPickerPanelUI.Instance.onColor = () => {SetVehicleImage();};
        // The achievement unlocks when the picker opens, whether or not a color is then applied.
        SingletonNonDestroy<AchievementManager>.Instance.UnlockAchievement(Enums.AchievementType.Hedda);
    }

    private void SellVehicle()
    {
        Singleton<TrafficController>.Instance.SellVehicle(serviceVehicle);
        // After selling, the row hides itself in the same way the pool does.
        Reset();
    }

}

/// <summary>
/// A plain class, not a component: it instantiates a button prefab under rootTransform and keeps
/// the Button and its text so the label and visibility can be changed later.
/// </summary>
public class ButtonComponent 
{
    private readonly Button button;
    private readonly TextMeshProUGUI buttonText;

    public ButtonComponent(string text, Enums.Colors buttonColor, GameObject buttonPrefab, Transform rootTransform, Action buttonCallback, bool isInteractable, string warningText, Color textColor)
    {
        button = UnityEngine.Object.Instantiate(buttonPrefab, rootTransform).GetComponent<Button>();
        buttonText = button.GetComponentInChildren<TextMeshProUGUI>();
        buttonText.color = textColor;
        SetButtonText(text);
        // With a ColorTint transition Unity multiplies the target graphic's color by the color
        // block, so a white graphic shows the block's colors unchanged.
        button.targetGraphic.color = Color.white;
        button.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(buttonColor, true);
        button.interactable = isInteractable;
        // The callback is wrapped in a lambda because onClick takes a UnityAction, not a
        // System.Action.
        button.onClick.AddListener(() => { buttonCallback(); });
        button.GetComponentInChildren<HoverToolTip>();
    }

    public void SetButtonText(string text)
    {
        buttonText.text = text;
    }

    public void ToggleButton(bool value)
    {
        // This shows or hides the whole button object, not only its interactivity.
        button.gameObject.SetActive(value);
    }
}
