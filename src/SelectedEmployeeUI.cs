/*
 * Shows one employee's personal and professional details and lets the player hire, fire or reject
 * them. InitializePanel sets the static Instance, caches child objects by path and wires both
 * buttons. LoadPanel then stores the employee, fills the text, photo and skill slider, and shows
 * the panel. The layout depends on isHired: hired employees get a hiring date, an ID and a red
 * action button, while candidates get a green action button and a reject button. Every action goes
 * through CandidateController, refreshes StaffPanelUI on the currently displayed tab if it exists,
 * and then hides this panel.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SelectedEmployeeUI : MonoBehaviour
{
    /// <summary>
    /// Set in InitializePanel rather than on load, so it stays null until that method runs.
    /// </summary>
    public static SelectedEmployeeUI Instance;

    /// <summary>
    /// Set by LoadPanel; both button handlers act on it, so they depend on LoadPanel having run
    /// first.
    /// </summary>
    EmployeeController employee;

    PersonPhotoUI personPhotoUI;

    // Personal info containers
    TextMeshProUGUI birthDateText;
    TextMeshProUGUI ageText;
    TextMeshProUGUI genderText;
    TextMeshProUGUI originText;
    TextMeshProUGUI hiringDateText;

    // Professional info containers
    TextMeshProUGUI nameText;
    TextMeshProUGUI IDNbrText;
    TextMeshProUGUI resumeText;
    TextMeshProUGUI salaryText;
    TextMeshProUGUI experienceText;
    TextMeshProUGUI educationText;
    Slider skillSlider;
    Image skillFillImage, skillIcon;

    Button employmentButton;
    Button rejectButton;

    /// <summary>
    /// Must run before LoadPanel; calling it again would add duplicate button listeners.
    /// </summary>
    public void InitializePanel()
    {
        Instance = this;
        personPhotoUI = transform.Find("PersonPhoto").GetComponent<PersonPhotoUI>();
        // The photo component is initialized here, before LoadPanel sets its sprites.
        personPhotoUI.InitializePersonPhoto();

        // Get references to personal info containers
        Transform personalContainers = transform.Find("SideInformationList");

        birthDateText = personalContainers.Find("BirthDateText").GetComponent<TextMeshProUGUI>();
        ageText = personalContainers.Find("AgeText").GetComponent<TextMeshProUGUI>();
        genderText = personalContainers.Find("GenderText").GetComponent<TextMeshProUGUI>();
        originText = personalContainers.Find("OriginText").GetComponent<TextMeshProUGUI>();
        hiringDateText = personalContainers.Find("HiringDateText").GetComponent<TextMeshProUGUI>();

        // Get referneces to professional info containers
        Transform professionalContainers = transform.Find("MainInformationList");

        nameText = professionalContainers.Find("NameText").GetComponent<TextMeshProUGUI>();
        IDNbrText = professionalContainers.Find("IDNbrText").GetComponent<TextMeshProUGUI>();
        resumeText = professionalContainers.Find("ResumeText").GetComponent<TextMeshProUGUI>();
        salaryText = professionalContainers.Find("SalaryText").GetComponent<TextMeshProUGUI>();
        skillSlider = professionalContainers.Find("SkillSlider").GetComponent<Slider>();
        // The fill image is the first Image found under "Fill Area".
        skillFillImage = skillSlider.transform.Find("Fill Area").GetComponentInChildren<Image>();
        skillIcon = skillSlider.transform.Find("Icon").GetComponent<Image>();
        experienceText = professionalContainers.Find("ExperienceText").GetComponent<TextMeshProUGUI>();
        educationText = professionalContainers.Find("EducationText").GetComponent<TextMeshProUGUI>();

        // Get reference to action button
        employmentButton = transform.Find("EmploymentButton").GetComponent<Button>();
        rejectButton = transform.Find("RejectButton").GetComponent<Button>();

        // Add button listener
        employmentButton.onClick.AddListener(delegate
        {
            QuickHireFireEmployee();
        });

        rejectButton.onClick.AddListener(delegate
        {
            RejectEmployee();
        });
    }

    public void LoadPanel(EmployeeController employee)
    {
        this.employee = employee;

        personPhotoUI.SetPhotoSprites(employee.EmployeeModel.personApperance);

        // Update personal information text
        birthDateText.text = LocalizationManager.GetLocalizedValue("SelectedEmployeeUI.cs.key.18") + employee.EmployeeModel.birthDate.ToShortDateString();
        ageText.text = LocalizationManager.GetLocalizedValue("SelectedEmployeeUI.cs.key.19") + employee.EmployeeModel.age;
        genderText.text = LocalizationManager.GetLocalizedValue("SelectedEmployeeUI.cs.key.20") + employee.EmployeeModel.gender.ToString();
        originText.text = LocalizationManager.GetLocalizedValue("SelectedEmployeeUI.cs.key.21") + employee.EmployeeModel.originCity + ", " + employee.EmployeeModel.originCountry;

        // Update professional information text
        nameText.text = employee.EmployeeModel.FullName;
        resumeText.text = employee.EmployeeModel.ResumeText;
        experienceText.text = LocalizationManager.GetLocalizedValue("SelectedEmployeeUI.cs.key.23") + employee.EmployeeModel.Experience;
        // GPA is formatted with one decimal, so 3.456 shows as "3.5".
        educationText.text = LocalizationManager.GetLocalizedValue("SelectedEmployeeUI.cs.key.24") + employee.EmployeeModel.Education + LocalizationManager.GetLocalizedValue("SelectedEmployeeUI.cs.key.25") + employee.EmployeeModel.GPA.ToString("F1") + ")";

        // The hired flag selects the salary label, which optional fields appear, and the action
        // button's color and text.
        if (employee.EmployeeModel.isHired)
        {
            // The salary amount is formatted identically in both branches; only the category label
            // differs.
            salaryText.text = Utils.ToCategory(LocalizationManager.GetLocalizedValue("EmployeeContainerUI.cs.key.20")) + LocalizationManager.GetLocalizedValueVariables("InteractionPanelUI.cs.key.positive-balance", new string[]
            {
                Utils.GetCurrencyFormat(employee.EmployeeModel.salary, "C1").ToString()
            });

            hiringDateText.text = LocalizationManager.GetLocalizedValue("SelectedEmployeeUI.cs.key.31") + employee.EmployeeModel.hiringDate.ToShortDateString();
            Utils.AttemptEnableDisableGameObject(hiringDateText.gameObject, true);

            IDNbrText.text = Utils.ToCategory(LocalizationManager.GetLocalizedValue("SelectedEmployeeUI.cs.key.32")) + employee.EmployeeModel.IDNbr.ToUpper();
            Utils.AttemptEnableDisableGameObject(IDNbrText.gameObject, true);

            employmentButton.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(Enums.Colors.red, true);
            employmentButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetLocalizedValue("EmployeeContainerUI.cs.key.14");

            Utils.AttemptEnableDisableGameObject(rejectButton.gameObject, false);
        }
        else
        {
            salaryText.text = Utils.ToCategory(LocalizationManager.GetLocalizedValue("SelectedEmployeeUI.cs.key.35")) + LocalizationManager.GetLocalizedValueVariables("InteractionPanelUI.cs.key.positive-balance", new string[]
            {
                Utils.GetCurrencyFormat(employee.EmployeeModel.salary, "C1").ToString()
            });

            // Hiding and blanking these stops values from a previously shown hired employee from
            // lingering on a candidate.
            Utils.AttemptEnableDisableGameObject(hiringDateText.gameObject, false);
            hiringDateText.text = "";

            Utils.AttemptEnableDisableGameObject(IDNbrText.gameObject, false);
            IDNbrText.text = "";

            employmentButton.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(Enums.Colors.green, true);
            employmentButton.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetLocalizedValue("EmployeeContainerUI.cs.key.15");

            Utils.AttemptEnableDisableGameObject(rejectButton.gameObject, true);
        }

        float skillPercentage = employee.EmployeeModel.skill;
        // The raw skill value goes to the slider without scaling, so it is read against the
        // slider's own range.
        skillSlider.value = skillPercentage;
        skillFillImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetSkillColor(skillPercentage);
        skillIcon.color = skillFillImage.color;

        // The panel is shown only after every field is filled.
        Utils.AttemptEnableDisableGameObject(gameObject, true);

    }

    public void ClosePanel()
    {
        Utils.AttemptEnableDisableGameObject(gameObject, false);
    }

    public void RejectEmployee()
    {
        Singleton<CandidateController>.Instance.RejectEmployee(employee);
        // Refreshes the staff panel only if its Instance is set, reopening the specific panel type
        // currently displayed.
        StaffPanelUI.Instance?.DisplayPanel(ManagementPanelController.specificPanelTypeDisplayed);
        ClosePanel();
    }

    public void QuickHireFireEmployee()
    {
        // One button both hires and fires, chosen by isHired at click time, which matches the
        // color and text LoadPanel set.
        if (employee.EmployeeModel.isHired)
        {
            Singleton<CandidateController>.Instance.FireEmployee(employee);
        }
        else
        {
            Singleton<CandidateController>.Instance.HireEmployee(employee);
        }

        StaffPanelUI.Instance?.DisplayPanel(ManagementPanelController.specificPanelTypeDisplayed);
        ClosePanel();
    }

}
