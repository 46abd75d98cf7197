/*
 * Receives a project that finished, its status, and whether to hide notifications.
 */
using static Enums;

public interface IObserverCompletedProject
{
    void NotifyProjectCompleted(SpecificProjectType project, bool status, bool hideNotifications);
}
