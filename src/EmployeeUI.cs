/*
 * Fills the employee ID card panel from an employee or contractor model. Awake caches the child
 * widgets by hierarchy path, wires the mind-control button and starts the panel hidden. LoadPanel
 * must be called before UpdatePanel, since it stores the model that UpdatePanel reads and sets the
 * header, skill bar and card colours. Contractors get a business header, no needs or terminal
 * data, and no mind-control button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EmployeeUI : PersonUI
{
    /// <summary>
    /// Set in Awake, so the last EmployeeUI to wake becomes the shared instance.
    /// </summary>
    public static EmployeeUI Instance;

    // Modles
    EmployeeModel employeeModel;
    EmployeeController employee;

    // Objects
    Image photoBackground;
    Image cardTopBackgroundImage, cardBackgroundImage, cardBottomBackgroundImage;
    TextMeshProUGUI headerText, headerValueText;
    TextMeshProUGUI employeeNameValueText, employeeIDNbrValueText, employeeBirthDateValueText;
    TextMeshProUGUI employeeTitleValueText, employeeHiringDateValueText, employeeTerminalValueText;
    Slider skillSlider;
    Image skillFillImage;
    Image skillIcon;
    Button mindControlButton;
    PersonNeedsUI employeeNeedsUI;

    void Awake()
    {
        Instance = this;

        base.Awake();
        // Each path must match a child in the prefab; if Transform.Find returns null, the
        // GetComponent call throws.
        photoBackground = transform.Find("PhotoBackground").GetComponent<Image>();
        cardTopBackgroundImage = transform.Find("CardPanel/TopBackground").GetComponent<Image>();
        cardBackgroundImage = transform.Find("CardPanel/CardBackground").GetComponent<Image>();
        cardBottomBackgroundImage = transform.Find("CardPanel/BottomBackground").GetComponent<Image>();

        Transform textTransform = transform.Find("EmployeeCardText");
        headerText = textTransform.Find("HeaderText").GetComponent<TextMeshProUGUI>();
        headerValueText = textTransform.Find("HeaderValueText").GetComponent<TextMeshProUGUI>();
        employeeNameValueText = textTransform.Find("EmployeeNameValueText").GetComponent<TextMeshProUGUI>();
        employeeIDNbrValueText = textTransform.Find("EmployeeIDNbrValueText").GetComponent<TextMeshProUGUI>();
        employeeBirthDateValueText = textTransform.Find("EmployeeBirthDateValueText").GetComponent<TextMeshProUGUI>();
        employeeTitleValueText = textTransform.Find("EmployeeTitleValueText").GetComponent<TextMeshProUGUI>();
        employeeHiringDateValueText = textTransform.Find("EmployeeHiringDateValueText").GetComponent<TextMeshProUGUI>();
        employeeTerminalValueText = textTransform.Find("EmployeeTerminalValueText").GetComponent<TextMeshProUGUI>();

        skillSlider = textTransform.Find("DualSlider/LeftSlider").GetComponent<Slider>();
        skillFillImage = textTransform.Find("DualSlider/LeftFillArea/LeftFill").GetComponent<Image>();
        skillIcon = textTransform.Find("DualSlider/Icon").GetComponent<Image>();

        employeeNeedsUI = transform.Find("NeedsDisplay").GetComponent<PersonNeedsUI>();
        employeeNeedsUI.GetComponent<Image>().color = DataPlaceholderColors.Instance.superDarkGray;
        textTransform.Find("DualSlider/Background").GetComponent<Image>().color = DataPlaceholderColors.Instance.GetColorBasedOnEnum(employeeNeedsUI.backgroundColor);

        mindControlButton = transform.Find("MindControlButton").GetComponent<Button>();
        // The button hides the panel and then enables mind control on the employee stored by the
        // last LoadPanel.
        mindControlButton.onClick.AddListener(() => { HidePanel(); employee.EnableMindControl(); });
        // Hidden by default; LoadPanel shows it only for a CEO who is not leaving.
        mindControlButton.gameObject.SetActive(false);

        // The panel starts disabled until LoadPanel is called.
        Utils.AttemptEnableDisableGameObject(this.gameObject, false);
    }

    public void LoadPanel(PersonController person)
    {
        // A null person or one without a ReferenceID closes the panel instead of loading it.
        if (person == null || string.IsNullOrEmpty(person.ReferenceID)) { HidePanel(); return; }

        EmployeeController ec;
        if ((ec = person as EmployeeController) != null)
        {
            employeeModel = ec.EmployeeModel;
            employee = ec;
        }
        else
        {

            ContractorController cc;
            if ((cc = person as ContractorController) != null)
            {
                // For contractors only the model is stored; the employee field used by the
                // mind-control button is not changed.
                employeeModel = cc.EmployeeModel;
            }
        }

        base.LoadPanel(person);
        if (employeeModel.employeeType != Enums.EmployeeType.Contractor)
        {
            headerText.text = LocalizationManager.GetLocalizedValue("EmployeeUI.cs.key.15");
            // The header shows the airport name, cut to 25 characters and upper-cased.
            headerValueText.text = GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.airportName.SafeSubstring(0, 25).ToUpper();
            employeeNeedsUI.SetNeeds(employeeModel.needs);
            employeeNeedsUI.SetProductivity(employeeModel.BaseProductivity, employeeModel.ProductivityWithProjectBoost);
            Utils.AttemptEnableDisableGameObject(employeeNeedsUI.gameObject, true);
            float skill = employeeModel.skill;
            // The raw skill value drives the slider and the colour of both its fill and its icon.
            skillSlider.value = skill;
            skillFillImage.color = DataPlaceholderColors.Instance.GetSkillColor(skill);
            skillIcon.color = skillFillImage.color;
            Utils.AttemptEnableDisableGameObject(mindControlButton.gameObject, !employeeModel.isLeaving && employeeModel.employeeType == Enums.EmployeeType.CEO);
        }
        else
        {
            headerValueText.text = "";
            Utils.AttemptEnableDisableGameObject(mindControlButton.gameObject, false);
            if (BusinessController.Instance.CurrentContractor != null)
            {
                // Shows the current contractor business name, cut to 20 characters, after the
                // localized prefix, with a closing bracket added.
                headerText.text = LocalizationManager.GetLocalizedValue("EmployeeUI.cs.key.17") + BusinessController.Instance.CurrentContractor.businessName.SafeSubstring(0, 20).ToUpper() + "]";
            }
            else
            {
                headerText.text = LocalizationManager.GetLocalizedValue("EmployeeUI.cs.key.19");
            }
        }
        SetCardColors(employeeModel.employeeType);
    }

    public override void UpdatePanel()
    {
        // Hides the panel if no model was loaded or if it has lost its reference ID.
        if (employeeModel == null || string.IsNullOrEmpty(employeeModel.ReferenceID)) { HidePanel(); return; }
        base.UpdatePanel();

        employeeNameValueText.text = employeeModel.firstName + " " + employeeModel.lastName;
        employeeIDNbrValueText.text = employeeModel.IDNbr.ToUpper();
        employeeBirthDateValueText.text = employeeModel.birthDate.ToShortDateString();
        employeeTitleValueText.text = LocalizationManager.GetGenericKeyFromEnum<Enums.EmployeeType>(employeeModel.employeeType, true);
        // The hiring date field is hidden when no date is set.
        if (employeeModel.hiringDate == null)
        {
            Utils.AttemptEnableDisableGameObject(employeeHiringDateValueText.gameObject, false);
        }
        else
        {
            Utils.AttemptEnableDisableGameObject(employeeHiringDateValueText.gameObject, true);
            employeeHiringDateValueText.text = employeeModel.hiringDate.ToShortDateString();
        }
        if (employeeModel.employeeType != Enums.EmployeeType.Contractor)
        {
            // Terminal 0 gets a separate localized label; any other value shows the terminal
            // header followed by the number.
            employeeTerminalValueText.text = employeeModel.assignedTerminalNbr == 0 ? LocalizationManager.GetLocalizedValue("ConveyorBeltModel.cs.key.12") : LocalizationManager.GetLocalizedValue("generic.key.terminal-header") + " " + employeeModel.assignedTerminalNbr;
        }
        else
        {
            employeeTerminalValueText.text = LocalizationManager.GetLocalizedValue("generic.key.na");
        }

        // Needs and productivity are refreshed on each update; contractors have them disabled.
        if (employeeModel.employeeType != Enums.EmployeeType.Contractor)
        {
            employeeNeedsUI.SetNeeds(employeeModel.needs);
            employeeNeedsUI.SetProductivity(employeeModel.BaseProductivity, employeeModel.ProductivityWithProjectBoost);
        }
        else
        {
            employeeNeedsUI.DisableNeeds();
        }
    }

    /// <summary>
    /// The top and bottom bars share the type colour, and the photo background matches the card
    /// background.
    /// </summary>
    private void SetCardColors(Enums.EmployeeType employeeType)
    {
        cardBackgroundImage.color = DataPlaceholderColors.Instance.GetBackgroundColorByEmployeeType(employeeType);
        cardTopBackgroundImage.color = DataPlaceholderColors.Instance.GetColorByEmployeeType(employeeType);
        cardBottomBackgroundImage.color = cardTopBackgroundImage.color;
        photoBackground.color = cardBackgroundImage.color;
    }
}
