using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Progression slider for the main menu serves as an unlock variables for the progression of the paths
/// </summary>
[RequireComponent(typeof(Slider))]
public class ProgressionSlider : MonoBehaviour, IObserverCompletedProject
{
    /// <summary>
    /// The project whose completion decides whether this slider can be used.
    /// </summary>
    public Enums.SpecificProjectType toggleProject;

    private void Awake()
    {
        // Locked until the matching completion notice arrives.
        GetComponent<Slider>().interactable = false;
    }

    #region Project completed methods

    void IObserverCompletedProject.NotifyProjectCompleted(Enums.SpecificProjectType project, bool status, bool hideNotifications)
    {
        // All counts as a match for every slider, so one notice can set them all.
        if (toggleProject.Equals(project) || project.Equals(Enums.SpecificProjectType.All))
        {
            GetComponent<Slider>().interactable = status;
            // Only the first matching notice is acted on; after this the slider stops listening.
            Singleton<ProgressionManager>.Instance.Unsubscribe(this);
        }
    }

    #endregion
}
