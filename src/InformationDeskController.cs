/*
 * Adds job-task creation and keyboard sound to the desk behaviour. Free-standing desks create one
 * continuous PassengerServiceAgent task for each employee interaction point and set when the tasks
 * are regenerated. Staffed desks play keyboard audio while operated. Removal completes this desk's
 * job tasks before the base removal runs.
 */
using UnityEngine;

public class InformationDeskController : DeskController, IJobTaskObject
{
    AudioSource keyboardAudio;

    private void Awake()
    {
        base.Awake();

        // Automated desks never load the audio source, and ToggleOperation skips audio for them,
        // so the null reference is never used.
        if (!isAutomated)
            keyboardAudio = transform.Find("KeyboardAudio").GetComponent<AudioSource>();
    }

    public override void Remove ()
    {
        JobTaskController.Instance.CompleteJobTaskByJobTaskObject(ReferenceID);

        base.Remove();
    }

    #region IJobTaskObject
    public void CreateJobTasks(bool forceCreation)
    {
        // Tasks are made only for desks outside a room, once, unless forceCreation asks again.
        if (ParentRoom == null && (!HasCreatedJobTasks || forceCreation))
        {
            CreateInformationDeskJobTask();
            HasCreatedJobTasks = true;
        }
    }

    public void CreateInformationDeskJobTask()
    {
        var NbrOfInfoDeskInteractionPoints = GetNbrOfInteractionPointsByPersonType(Enums.PersonType.Employee);

        for (int i = 0; i < NbrOfInfoDeskInteractionPoints; i++)
        {
            var interactionPoint = GetInteractionPointByIndexAndPersonType(i, Enums.PersonType.Employee);
            var position = interactionPoint.position;
            // The task position uses the desk's floor as z.
            position.z = Floor;
            JobTaskController.Instance.CreateGenericJobTask(TimeController.Instance.GetCurrentContinuousTimeAsTimeSpan(), Enums.JobTaskOccuranceType.Continuous, "", Enums.EmployeeType.PassengerServiceAgent,
                Enums.EmployeeJobTaskType.InformationDesk, new string[1] {ReferenceID}, false, position,
                interactionPoint.eulerAngles, currentGenericZoneType);
        }

        // Tasks regenerate one InformationDesk shift length from now.
        TimeToRegenerateJobTasks = TimeController.Instance.GetCurrentContinuousTime().Add(JobTaskController.Instance.GetEmployeeJobTaskShiftLength(Enums.EmployeeJobTaskType.InformationDesk));
    }
    #endregion

    public override void ToggleOperation(bool status)
    {
        base.ToggleOperation(status);
        if (!isAutomated)
            PlayStopAudio(status);
    }

    private void PlayStopAudio(bool status)
    {
        if (status)
            keyboardAudio.Play();
        else
            keyboardAudio.Stop();
    }
}
