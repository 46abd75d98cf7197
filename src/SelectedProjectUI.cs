/*
 * Shows one project's details in a signable panel and starts or pauses that project. SetPanel
 * first runs a one-time Initialize that looks up child objects by path and wires the buttons. It
 * then writes the header and body text and picks which button to show from whether
 * ProgressionManager reports the project as active. Accept runs a short coroutine that starts the
 * project stored by the last SetPanel, reveals the signature and then calls the stored action.
 * Cancel pauses the project and opens the admin projects management panel.
 */
using System;
using System.Collections;
using System.Text;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class SelectedProjectUI : Singleton<SelectedProjectUI>
{
    private Enums.SpecificProjectType projectType;

    private TextMeshProUGUI headerText;
    private Image businessLogo;
    private TextMeshProUGUI textAreaText;

    private Transform signArea;
    private Transform CEOsignature;
    private TextMeshProUGUI CEOSignatureName;
    private Button acceptBtn;
    private Button cancelBtn;

    private Action acceptAction;
    private Transform defaultParentTransform;

    /// <summary>
    /// Guards Initialize so the lookups and button listeners are set up once; calling AddListener
    /// again would run each handler twice per click.
    /// </summary>
    private bool initialized = false;

    protected override void Awake()
    {
        base.Awake();
    }

    private void Initialize()
    {
        if (initialized)
            return;

        headerText = transform.Find("HeaderText").GetComponent<TextMeshProUGUI>();
        businessLogo = transform.Find("BusinessLogo").GetComponent<Image>();
        textAreaText = transform.Find("TextArea/TextAreaText").GetComponent<TextMeshProUGUI>();
        transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(() => gameObject.SetActive(false));

        signArea = transform.Find("SignArea");
        CEOsignature = signArea.Find("CEOSignature");
        CEOSignatureName = signArea.Find("CEOSignatureName").GetComponent<TextMeshProUGUI>();

        acceptBtn = signArea.Find("AcceptButton").GetComponent<Button>();
        acceptBtn.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
        acceptBtn.onClick.AddListener(() => StartCoroutine(StartProjectCoroutine()));

        cancelBtn = signArea.Find("CancelButton").GetComponent<Button>();
        cancelBtn.targetGraphic.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
        cancelBtn.onClick.AddListener
            (() => 
                {
                    Singleton<ProgressionManager>.Instance.PauseProject();
                    ManagementPanelController.Instance.DisplayManagementPanel(Enums.ManagementPanelType.Operations, Enums.ManagementSpecificPanelType.AdminProjects);
                    Singleton<UIController>.Instance.ToggleManagementPanel(true);
                    gameObject.SetActive(false);
                }
        );

        // Captured on the first SetPanel call, before that call reparents the panel, so a later
        // null parent moves it back to where it started.
        defaultParentTransform = transform.parent;

        initialized = true;
    }

    // --------- PPUBLIC METHODS

    public void SetPanel(Project project, Action action, Transform parent)
    {
        Initialize();

        projectType = project.SpecificProjectType;
        acceptAction = action;

        // The anchored position is reset after reparenting so the panel sits at the new parent's
        // anchor point.
        transform.SetParent(parent == null ? defaultParentTransform : parent);
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        headerText.text = Utils.ToBold(Utils.ToCategory(LocalizationManager.GetLocalizedValue("SelectedProjectUI.cs.key.0").ToUpper())) + "\n" + project.projectTitle;
        // Progress is shown only once the project has started. It is a fraction formatted with P1,
        // so 0.256 shows as 25.6 percent.
        if (project.Progress > 0)
        {
            headerText.text += " (" + project.Progress.ToString("P1") + ")\n";
        }

        // Without an icon, the logo comes from projectGroupLogos indexed by the group's integer
        // value, so that array needs an entry for every group.
        businessLogo.sprite = (project.projectIcon != null) ? project.projectIcon : SingletonNonDestroy<DataPlaceholderUI>.Instance.projectGroupLogos[(int)project.projectGroup];
        
        StringBuilder stringBuilder = new(SetProjectDescriptionText(project));

        stringBuilder.AppendLine("");

        stringBuilder.Append(Utils.TextSprite(11, Color.black, 20));
        stringBuilder.Append("  ");
        stringBuilder.AppendLine(Utils.ToCategory(LocalizationManager.GetLocalizedValue("SelectedProjectUI.cs.key.2")) + project.minAdmins);

        stringBuilder.Append(Utils.TextSprite(11, Color.black, 20));
        stringBuilder.Append("  ");
        stringBuilder.AppendLine(Utils.ToCategory(LocalizationManager.GetLocalizedValue("SelectedProjectUI.cs.key.3")) + project.maxAdmins);

        stringBuilder.Append(Utils.TextSprite(0, Color.black, 20));
        stringBuilder.Append("  ");
        stringBuilder.AppendLine(Utils.ToCategory(LocalizationManager.GetLocalizedValue("SelectedProjectUI.cs.key.4")) + Utils.GetShortTimeStringFromMinutes(project.minutesToComplete));

        textAreaText.text = stringBuilder.ToString();
        
        // An inactive project shows Accept, labelled resume or start depending on whether any
        // progress exists, and hides the signature. An active project shows only Cancel, with the
        // signature visible.
        if (!Singleton<ProgressionManager>.Instance.GetIsProjectActive(project))
        {
            if (project.Progress > 0f)
                acceptBtn.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.GetLocalizedValue("generic.key.resume-project").ToUpper();
            else
                acceptBtn.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationManager.GetLocalizedValue("generic.key.start-project").ToUpper();

            Utils.AttemptEnableDisableGameObject(acceptBtn.gameObject, true);
            Utils.AttemptEnableDisableGameObject(cancelBtn.gameObject, false);

            Utils.AttemptEnableDisableGameObject(CEOsignature.gameObject, false);
        }
        else
        {
            Utils.AttemptEnableDisableGameObject(acceptBtn.gameObject, false);
            Utils.AttemptEnableDisableGameObject(cancelBtn.gameObject, true);

            Utils.AttemptEnableDisableGameObject(CEOsignature.gameObject, true);
        }

        CEOSignatureName.text = LocalizationManager.GetLocalizedValueVariables("SelectedContractUI.cs.key.ceo-signature", new string[] { GameDataController.GetUpdatedPlayerSessionProfileData().PlayerFullName, GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.airportName });

        gameObject.SetActive(true);
    }

    private string SetProjectDescriptionText(Project project)
    {
        StringBuilder stringBuilder = new();

        stringBuilder.AppendLine(Utils.ToBold(project.projectDescription));
        stringBuilder.AppendLine();

        stringBuilder.AppendLine(Utils.ToCategory(LocalizationManager.GetLocalizedValue("generic.key.unlocks")));
        stringBuilder.AppendLine();
        stringBuilder.AppendLine(Singleton<ProgressionManager>.Instance.GetUnlockableColoredList(project));

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Mouse input stays blocked from the click until after the action runs, about three quarters
    /// of a second later. The realtime waits keep that delay even when the game's time scale is
    /// zero.
    /// </summary>
    IEnumerator StartProjectCoroutine()
    {
        PlayerInputController.allowPlayerMouseInput = false;

        // Uses projectType rather than a Project reference, so the accepted project is the one
        // from the most recent SetPanel call.
        Singleton<ProgressionManager>.Instance.StartProject(projectType);

        Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.SignContract);

        yield return new WaitForSecondsRealtime(0.25f);

        CEOsignature.gameObject.SetActive(true);

        yield return new WaitForSecondsRealtime(0.5f);

        // The panel is hidden before acceptAction runs, so the callback sees it already closed.
        gameObject.SetActive(false);
        acceptAction.Invoke();
        PlayerInputController.allowPlayerMouseInput = true;
    }
}
