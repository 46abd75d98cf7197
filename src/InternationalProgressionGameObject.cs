using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static GridManager;
using static Enums;

//This classs can be used from the editor in combination with the progression observer and EnableOrDisableGameObject to 
//"pick and choose" gameObjects which are to be displayed or hidden based on the completion of international projects.
public class InternationalProgressionGameObject : ProgressionGameObject, IObserverCompletedProject
{
    /// <summary>
    /// When realistic international stands are on, this project and realisticIconTriggers take the
    /// place of toggleProject and iconTriggers.
    /// </summary>
    [Space(12)]
    [Header("IF real int flights => this project")]
    public SpecificProjectType realisticInternationalFlightsProject;
    public SpecificProjectType[] realisticIconTriggers;
    /// <summary>
    /// Reimplements the interface explicitly, so calls made through IObserverCompletedProject reach
    /// this version rather than the base class version.
    /// </summary>
    void IObserverCompletedProject.NotifyProjectCompleted(SpecificProjectType project, bool status, bool hide)
    {
        // The setting is read on every notification, so whatever value it has at that moment picks
        // which project controls visibility.
        bool realisticInternationalStands = GameSettingManager.RealisticInternationalStands;
        //If an unlockable project has been unlocked, find each button (disabled or not) and enable them accordingly
        if ((realisticInternationalStands && realisticInternationalFlightsProject == project) || (!realisticInternationalStands && toggleProject == project) || project == SpecificProjectType.All)
        {
            if (interactableButton)
                gameObject.GetComponent<Button>().interactable = reversed ? !status : status;
            else
                gameObject.SetActive(reversed ? !status : status);
        }
        //Only completed branches/jobs show an icon of completion (exclamation mark)
        if (hide || showingIcon)
            return;

        // The marker branch picks the trigger list and the project whose completion gates it from
        // the same setting as the visibility check above.
        if (!GameSettingManager.RealisticInternationalStands)
        {
            for (int i = 0; i < iconTriggers.Length; i++)
            {
                if (project != iconTriggers[i] || !Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(toggleProject))
                    continue;
                GameObject progressionIcon = Instantiate(Singleton<ProgressionManager>.Instance.projectCompletionIcon, gameObject.transform);
                progressionIcon.name = "ProgressionIcon";
                showingIcon = true;
                break;
            }
        }
        else
        {
            for (int i = 0; i < realisticIconTriggers.Length; i++)
            {
                if (project != realisticIconTriggers[i] || !Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(realisticInternationalFlightsProject))
                    continue;
                GameObject progressionIcon = Instantiate(Singleton<ProgressionManager>.Instance.projectCompletionIcon, gameObject.transform);
                progressionIcon.name = "ProgressionIcon";
                showingIcon = true;
                break;
            }
        }
    }
}
