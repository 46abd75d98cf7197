using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static Enums;

//This classs can be used from the editor in combination with the progression observer and EnableOrDisableGameObject to 
//"pick and choose" gameObjects which are to be displayed or hidden based on the completion of projects.
public class ProgressionGameObject : MonoBehaviour, IObserverCompletedProject, IPointerEnterHandler
{
    /// <summary>
    /// With toggleProject set to None and reversed on, a status of false keeps the object shown.
    /// </summary>
    [Space(12)]
    [Header("None + reversed = ALWAYS SHOWING")]
    public SpecificProjectType toggleProject;
    public bool reversed;

    public bool interactableButton;
    protected bool showingIcon;
    public SpecificProjectType[] iconTriggers;

    /// <summary>
    /// Activates the object in Awake so it is awake to receive notifications before progression
    /// decides whether to hide it again.
    /// </summary>
    public void Awake() => gameObject.SetActive(true);
    void IObserverCompletedProject.NotifyProjectCompleted(SpecificProjectType project, bool status, bool hide)
    {
        //If an unlockable project has been unlocked, find each button (disabled or not) and enable them accordingly
        if (toggleProject == project || project == SpecificProjectType.All)
        {
            // Either switches button interactability or hides the whole object; reversed flips
            // which status means shown.
            if (interactableButton)
                gameObject.GetComponent<Button>().interactable = reversed ? !status : status;
            else
                gameObject.SetActive(reversed ? !status : status);
        }

        //Only completed branches/jobs show an icon of completion (exclamation mark)
        if (!hide && !showingIcon)
        {
            for (int i = 0; i < iconTriggers.Length; i++)
            {
                // A trigger counts only when toggleProject is already completed as well, not
                // merely when the trigger project is named.
                if (project != iconTriggers[i] || !Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(toggleProject))
                    continue;
                GameObject progressionIcon = Instantiate(Singleton<ProgressionManager>.Instance.projectCompletionIcon, gameObject.transform);
                progressionIcon.name = "ProgressionIcon";
                showingIcon = true;
                break;
            }
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!showingIcon)
            return;
        // The icon is found by the name given when it was created, so that name must stay the same
        // in both places.
        Destroy(transform.Find("ProgressionIcon").gameObject);
        showingIcon = false;
    }

}
