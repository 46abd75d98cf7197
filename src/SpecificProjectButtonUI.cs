/*
 * Fills a project entry button from a Project. It finds the child elements by name and sets the
 * title, logo and time. It colors the button by completion and in-progress state, lights one to
 * three effort badges, and can wire a click that opens the selected-project panel. Components are
 * looked up again on each SetButton call, so Interactable works only after SetButton has run once.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SpecificProjectButtonUI : MonoBehaviour
{
    Button projectbutton;
    TextMeshProUGUI title;
    Image logo;
    TextMeshProUGUI time;
    Image timeIcon;
    Image effortIcon1;
    Image effortIcon2;
    Image effortIcon3;
    public HoverToolTip hover;
    
    public bool Interactable
    {
        get => projectbutton.interactable;
        set => projectbutton.interactable = value;
    }

    public bool ShowHover
    {
        set => hover.enabled = value;
    }

    public void SetButton(Project project, System.Action action, bool isButton = true)
    {
        projectbutton = transform.GetComponent<Button>();
        title = transform.Find("ProjectName").GetComponent<TextMeshProUGUI>();
        logo = transform.Find("ProjectLogo").GetComponent<Image>();
        time = transform.Find("TimeText").GetComponent<TextMeshProUGUI>();
        timeIcon = transform.Find("TimeIcon").GetComponent<Image>();
        effortIcon1 = transform.Find("EffortBadge1").GetComponent<Image>();
        effortIcon2 = transform.Find("EffortBadge2").GetComponent<Image>();
        effortIcon3 = transform.Find("EffortBadge3").GetComponent<Image>();

        title.text = project.projectTitle;
        if (project.projectIcon != null)
        {
            logo.sprite = project.projectIcon;
        }
        else
        {
            // Without its own icon, the project takes its logo from projectGroupLogos, indexed by
            // its group's numeric value.
            logo.sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.projectGroupLogos[(int)project.projectGroup];
        }
        time.text = Utils.GetShortTimeStringFromMinutes(project.minutesToComplete);
        // The logo, time and time icon copy the title's color before the branches below change it.
        logo.color = title.color;
        time.color = title.color;
        timeIcon.color = title.color;

        if (project.isCompleted)
        {
            title.color = Color.white;
            transform.GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.green;
            hover.enabled = false;
            projectbutton.interactable = false;
        }
        else
        {
            // Later iterations overwrite earlier ones, so the final look comes from the slot
            // holding this project, where the loop breaks, or else from the last slot. With no
            // slots the look is left unchanged.
            for (int i = 0; i < Singleton<ProgressionManager>.Instance.nbrOfProjects; i++)
            {
                Project inProgress = Singleton<ProgressionManager>.Instance.GetActiveProject(i);

                // This is checked first in every iteration, so an unmet condition greys the button
                // out even when the project is active.
                if (project is ConditionalProject conditionalProject && !conditionalProject.completionCondition())
                {
                    title.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.veryLightGray;
                    logo.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.veryLightGray;
                    time.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.veryLightGray;
                    timeIcon.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.veryLightGray;
                    transform.GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.extremeLightGray;
                    hover.enabled = true;
                    projectbutton.interactable = false;
                }
                else if (inProgress == null || inProgress != project)
                {
                    title.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack;
                    transform.GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.extremeLightGray;
                    hover.enabled = true;
                    projectbutton.interactable = true;
                }
                else
                {
                    title.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.extremeLightGray;
                    transform.GetComponent<Image>().color = SingletonNonDestroy<DataPlaceholderColors>.Instance.green;
                    hover.enabled = false;
                    projectbutton.interactable = false;
                    break;
                }
            }
        }

        // Example: 600 minutes lights one badge light green, 3000 lights two light blue, and 10000
        // lights all three light red. Badges a branch does not set keep their colors.
        if (project.minutesToComplete < 1441)
        {
            effortIcon1.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
        }
        else if (project.minutesToComplete < 7201)
        {
            effortIcon1.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue;
            effortIcon2.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue;
        }
        else
        {
            effortIcon1.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            effortIcon2.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
            effortIcon3.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
        }

        hover.textToDisplay = Singleton<ProgressionManager>.Instance.GetUnlockableColoredList(project);

        if (isButton)
        {
            // The listener opens SelectedProjectUI for this project, passing the action and the
            // ManagementPanelController transform.
            projectbutton.onClick.AddListener(delegate
            {
                Singleton<SelectedProjectUI>.Instance.SetPanel(project, action, ManagementPanelController.Instance.transform);
            });
        }
    }
}
