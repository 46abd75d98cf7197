/*
 * Shows one employee, either hired staff or a candidate, as a pooled UI card with buttons that act
 * on that employee. Initialize caches the child references once, and Launch and Reset show or hide
 * the card by toggling its Canvas and whether layout ignores it. SetContainerValues binds an
 * employee: it sets the colors, texts and skill bar, then rewires the buttons according to
 * isHired. Hired staff get fire, train and locate actions, while candidates get hire and reject.
 * Hire, fire and reject call CandidateController and then the owner's refreshPanel delegate.
 * Training rebinds only this card, and hovering the train button previews the salary and skill
 * after training.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System;

public class EmployeeContainerUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler,IPoolableObject
{
    /// <summary>
    /// Set by SetContainerValues and cleared by Reset; the pointer click, the training preview and
    /// ResetTrainValues read it.
    /// </summary>
    public EmployeeController currentEmployee;

    //Component References
    Image containerBackground, topBackground,topBackgroundHeader,employeeIcon;
    PersonPhotoUI personPhotoUI;
    TextMeshProUGUI nameText, typeText, salaryClaimText, hiringDateText, activityText;
    Slider skillSlider,trainSlider;
    Image trainFillImage, skillFillImage, skillIcon;

    //Color Values
    Color topStaffBackgroundColor;

    //Buttons
    Button locateEmployeeButton, setEmploymentButton;
    TextMeshProUGUI setEmploymentButtonText;
    Button rejectEmploymentButton;
    TextMeshProUGUI rejectButtonText;
    Canvas canvas;
    LayoutElement layoutElement;
    /// <summary>
    /// The HoverHandler on the reject button, because for hired staff that button becomes the train
    /// button and its hover drives the training preview.
    /// </summary>
    HoverHandler trainHover;

    TextMeshProUGUI onStrikeText;
    /// <summary>
    /// Tells the pool that this object belongs with the UI pool type.
    /// </summary>
    public Enums.ObjectPoolType ObjectPoolType => Enums.ObjectPoolType.UI;
    /// <summary>
    /// Must run before Launch, Reset or SetContainerValues, since they use the references cached
    /// here; every lookup uses an exact child name.
    /// </summary>
    public void Initialize()
    {
        containerBackground = GetComponent<Image>();
        canvas = this.GetComponent<Canvas>();
        layoutElement = GetComponent<LayoutElement>();

        topBackground = transform.Find("Background").GetComponent<Image>();
        topBackgroundHeader = transform.Find("HeaderBackground").GetComponent<Image>();
        employeeIcon = transform.Find("EmployeeTypeIcon").GetComponent<Image>();
        personPhotoUI = transform.Find("PersonPhoto").GetComponent<PersonPhotoUI>();
        personPhotoUI.InitializePersonPhoto();

        nameText = transform.Find("NameText").GetComponent<TextMeshProUGUI>();
        typeText = transform.Find("TypeText").GetComponent<TextMeshProUGUI>();
        salaryClaimText = transform.Find("SalaryClaimText").GetComponent<TextMeshProUGUI>();        
        hiringDateText = transform.Find("HiringDateText").GetComponent<TextMeshProUGUI>();       
        activityText = transform.Find("ActivityText").GetComponent<TextMeshProUGUI>();

        skillSlider = transform.Find("SkillSlider").GetComponent<Slider>();
        // The fill image is taken from the children of "Fill Area", so the skill color can be
        // tinted at each bind.
        skillFillImage = skillSlider.transform.Find("Fill Area").GetComponentInChildren<Image>();
        skillIcon = skillSlider.transform.Find("Icon").GetComponent<Image>();

        // The training slider sits under the skill slider so the preview lies over the skill bar,
        // and it starts hidden.
        trainSlider = skillSlider.transform.Find("TrainSlider").GetComponent<Slider>();
        Utils.AttemptEnableDisableGameObject(trainSlider.gameObject, false);
        trainFillImage = trainSlider.fillRect.GetComponent<Image>();

        locateEmployeeButton = transform.Find("LocateEmployeeButton").GetComponent<Button>();
        
        setEmploymentButton = transform.Find("SetEmploymentButton").GetComponent<Button>();
        // Set only once here, whereas the button's ColorBlock is replaced on every bind depending
        // on whether the employee is hired.
        setEmploymentButton.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.green;

        setEmploymentButtonText = setEmploymentButton.transform.Find("Text").GetComponent<TextMeshProUGUI>();

        rejectEmploymentButton = transform.Find("RejectEmployeeButton").GetComponent<Button>();
        rejectEmploymentButton.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(Enums.Colors.red, true);

        rejectButtonText = rejectEmploymentButton.transform.Find("Text").GetComponent<TextMeshProUGUI>();
        onStrikeText = transform.Find("OnStrikeText").GetComponent<TextMeshProUGUI>();
        trainHover = rejectEmploymentButton.GetComponent<HoverHandler>();

        // A fresh card is kept out of layout until Launch, so pooled cards that are not in use
        // take no space in the list.
        layoutElement.ignoreLayout = true;
    }
    /// <summary>
    /// The opposite of Reset: it shows the card and lets the layout group place it again.
    /// </summary>
    public void Launch()
    {
        canvas.enabled = true;
        layoutElement.ignoreLayout = false;
    }
    /// <summary>
    /// Clearing currentEmployee makes ResetTrainValues do nothing until the card is bound again.
    /// </summary>
    public void Reset()
    {
        currentEmployee = null;
        canvas.enabled = false;
        layoutElement.ignoreLayout = true;
    }

    /// <summary>
    /// Called on each bind and again after training, so every button has its listeners removed
    /// before new ones are added and handlers never stack. refreshPanel is kept only inside the
    /// button closures.
    /// </summary>
    public void SetContainerValues(EmployeeController employee, Action refreshPanel)
    {
        //Set Employee
        currentEmployee = employee;
        EmployeeModel currentEmployeeModel = currentEmployee.EmployeeModel;

        //Set Color Values based on employee type
        topStaffBackgroundColor = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorByEmployeeType(currentEmployeeModel.employeeType);

        // Color subtraction works on each channel, alpha included, so the result goes through
        // Utils.Opacity with 1.0 before it is used as the header color.
        Color topStaffBackgroundHeaderColor = Utils.Opacity(topStaffBackgroundColor - SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGray, 1.0f);

        //Generate Column Header
        topBackground.color = topStaffBackgroundColor;
        topBackgroundHeader.color = topStaffBackgroundHeaderColor;

        containerBackground.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.containerBackground;

        //Set Employee Type Icon
        employeeIcon.sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.GetStaffIcon(currentEmployeeModel.employeeType);

        //Set Person Photo
        personPhotoUI.SetPhotoSprites(currentEmployeeModel.personApperance);

        //Person Name
        nameText.text = currentEmployeeModel.FullName;

        //Skill Bar        
        float skill = employee.EmployeeModel.skill;
        // The skill icon then copies the fill color, so both show the same color from
        // GetSkillColor.
        skillSlider.value = skill;
        skillFillImage.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetSkillColor(skill);
        skillIcon.color = skillFillImage.color;

        //Set Employment Button
        setEmploymentButton.onClick.RemoveAllListeners();
        // The closure captures the employee argument instead of currentEmployee, so the click acts
        // on the employee bound by this call.
        setEmploymentButton.onClick.AddListener(() => QuickHireFireEmployee(employee, refreshPanel));

        bool isHired = currentEmployeeModel.isHired;

        //Set trainability
        Utils.AttemptEnableDisableGameObject(trainSlider.gameObject, false);
        
        // The same button hires or fires, shown green for a candidate and red for hired staff.
        // QuickHireFireEmployee checks isHired again when clicked.
        setEmploymentButton.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(!isHired ? Enums.Colors.green : Enums.Colors.red, true);
        setEmploymentButtonText.text = isHired ? LocalizationManager.GetLocalizedValue("EmployeeContainerUI.cs.key.14") : LocalizationManager.GetLocalizedValue("EmployeeContainerUI.cs.key.15");
        if (isHired)
        {
            Utils.AttemptEnableDisableGameObject(onStrikeText.gameObject, employee.EmployeeModel.isOnStrike);

            bool canTrain = employee.CanTrain;
            rejectEmploymentButton.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(Enums.Colors.blue, true);
            // When training is possible, the label shows the training price formatted with "C0";
            // otherwise it shows the max-train text and the button is disabled below.
            rejectButtonText.text = canTrain ? LocalizationManager.GetLocalizedValueVariables("EmployeeContainerUI.cs.key.0", new string[] { Utils.GetCurrencyFormat(employee.TrainingPrice, "C0") }) : LocalizationManager.GetLocalizedValue("EmployeeContainerUI.cs.key.Max-train");
            rejectEmploymentButton.interactable = canTrain;
            rejectEmploymentButton.onClick.RemoveAllListeners();
            rejectEmploymentButton.onClick.AddListener(() => TrainEmployee(employee, refreshPanel));

            // The hover preview is attached only when training is possible; otherwise both
            // handlers are cleared, so a preview set up by an earlier bind cannot fire.
            if (canTrain)
            {
                trainHover.onEnter = () => DisplayNewTrainValues();
                trainHover.onExit = () => ResetTrainValues();
            }
            else
            {
                trainHover.onEnter = null;
                trainHover.onExit = null;
            }

            locateEmployeeButton.onClick.RemoveAllListeners();
            // Locate toggles the management panel, centers the camera on the employee's
            // FloorPosition with 5.0, and opens EmployeeUI for that employee.
            locateEmployeeButton.onClick.AddListener(() => {
                Singleton<UIController>.Instance.ToggleManagementPanel();
                Singleton<CameraController>.Instance.CenterCameraOnObject(employee.FloorPosition, 5.0f);
                EmployeeUI.Instance.LoadPanel(employee);
                });
        }

        else
        {
            // Candidate branch: the strike label is hidden, the second button is a red reject
            // button that can always be clicked, and the training hover is detached.
            Utils.AttemptEnableDisableGameObject(onStrikeText.gameObject, false);
            rejectEmploymentButton.colors = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorBlockBasedOnEnum(Enums.Colors.red, true);
            rejectButtonText.text = LocalizationManager.GetLocalizedValue("generic.key.reject");
            trainHover.onEnter = null;
            trainHover.onExit = null;
            rejectEmploymentButton.interactable = true;

            rejectEmploymentButton.onClick.RemoveAllListeners();
            // Reject passes the refresh delegate on, so the owning list rebuilds without this
            // candidate.
            rejectEmploymentButton.onClick.AddListener(() => RejectApplication(employee, refreshPanel));
        }

        //Set Current Activity Text
        activityText.text = isHired ? LocalizationManager.GetLocalizedValue("EmployeeContainerUI.cs.key.16") + Utils.ConvertEnumStringToReadableString(currentEmployeeModel.currentActivity.ToString()) : "";

        //Set Hire Date
        hiringDateText.text = isHired ? LocalizationManager.GetLocalizedValue("EmployeeContainerUI.cs.key.18") + currentEmployeeModel.hiringDate.ToShortDateString() : "";

        // The type label is localized from the employee type enum with the second argument set to
        // true.
        typeText.text = LocalizationManager.GetGenericKeyFromEnum(currentEmployeeModel.employeeType, true);

        //SalaryClaim Text
        if (isHired)
            salaryClaimText.text = Utils.ToCategory(LocalizationManager.GetLocalizedValue("EmployeeContainerUI.cs.key.20")) + LocalizationManager.GetLocalizedValueVariables("InteractionPanelUI.cs.key.positive-balance", new string[] { Utils.GetCurrencyFormat(currentEmployeeModel.salary, "C1") });
        else
            salaryClaimText.text = Utils.ToCategory(LocalizationManager.GetLocalizedValue("EmployeeContainerUI.cs.key.23")) + LocalizationManager.GetLocalizedValueVariables("InteractionPanelUI.cs.key.positive-balance", new string[] { Utils.GetCurrencyFormat(currentEmployeeModel.salary, "C1") });

        // The locate button is shown only for hired staff, matching the branch that rewires its
        // listener.
        Utils.AttemptEnableDisableGameObject(locateEmployeeButton.gameObject, isHired);
    }

    /// <summary>
    /// The action is chosen from isHired when clicked. Hiring refreshes only if HireEmployee
    /// returns true, while firing always refreshes.
    /// </summary>
    private void QuickHireFireEmployee(EmployeeController employee, Action refreshPanel)
    {
        bool shouldRefresh = false;

        if (!employee.EmployeeModel.isHired)
        {
            shouldRefresh = Singleton<CandidateController>.Instance.HireEmployee(employee);
        }
        else
        {
            Singleton<CandidateController>.Instance.FireEmployee(employee);
            shouldRefresh = true;
        }

        if (shouldRefresh)
            refreshPanel();
    }

    //Reject Applying Staff to Airport
    private void RejectApplication(EmployeeController employee, Action refreshPanel)
    {
        // The panel refreshes right after the rejection without checking any result.
        Singleton<CandidateController>.Instance.RejectEmployee(employee);
        refreshPanel();
    }

    //Train Employee
    private void TrainEmployee(EmployeeController employee, Action callback)
    {
        // After training, only this card is rebound, so the new skill, salary and train state
        // show; the owner's refresh delegate is passed on but not called here.
        employee.TrainEmployee();
        SetContainerValues(employee, callback);
    }

    /// <summary>
    /// Reads currentEmployee instead of a captured employee. It shows the salary after training in
    /// bold and puts the training slider at SkillAfterTrain, in the skill fill color at half
    /// opacity, over the skill bar.
    /// </summary>
    private void DisplayNewTrainValues()
    {
        salaryClaimText.text = Utils.ToCategory(LocalizationManager.GetLocalizedValue("EmployeeContainerUI.cs.key.20")) + Utils.ToBold(LocalizationManager.GetLocalizedValueVariables("InteractionPanelUI.cs.key.positive-balance", new string[] { Utils.GetCurrencyFormat(currentEmployee.SalaryAfterTrain, "C1") }));

        trainSlider.value = currentEmployee.SkillAfterTrain;
        trainFillImage.color = Utils.Opacity(skillFillImage.color, .5f);
        Utils.AttemptEnableDisableGameObject(trainSlider.gameObject, true);
    }

    /// <summary>
    /// The guard skips the restore when the card has no employee or no model, for example after
    /// Reset.
    /// </summary>
    private void ResetTrainValues()
    {
        if (currentEmployee != null && currentEmployee.EmployeeModel != null)
        {
            salaryClaimText.text = Utils.ToCategory(LocalizationManager.GetLocalizedValue("EmployeeContainerUI.cs.key.20")) + LocalizationManager.GetLocalizedValueVariables("InteractionPanelUI.cs.key.positive-balance", new string[] { Utils.GetCurrencyFormat(currentEmployee.EmployeeModel.salary, "C1") });
            Utils.AttemptEnableDisableGameObject(trainSlider.gameObject, false);
        }
    }

    //Change container color on hover

    #region POINTER FUNCS

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Highlights the card while the pointer is over it.
        containerBackground.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.containerBackgroundHighlight;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Restores the same background color that SetContainerValues sets.
        containerBackground.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.containerBackground;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Opens SelectedEmployeeUI with whichever employee the card currently holds.
        SelectedEmployeeUI.Instance.LoadPanel(currentEmployee);
    }

    #endregion
}
