/*
 * Turns a person's failed activity into a world notification and a spoken reaction, reporting only
 * one failure in four unless forced. A switch maps each activity to a notification type, a
 * localized message and whether the notification clears when done. Work failures that are not path
 * problems take a separate route: a check-in desk task raises a flight-level notification instead.
 * Any other work task returns before anything is reported or spoken. After the switch, a world
 * notification is spawned whenever a type was chosen, and the speak callback runs for every path
 * that reaches the end.
 */
using System;
using UnityEngine;
using static Enums;

public static class PersonProblemHandler
{
    public static void ReportPersonProblem(PersonActivity personActivity, PersonController person, FailedActivityData failedActivityData, ref int incidentThresholdCounter, Action<PersonActivity, bool, bool> speak, bool forceReport = false)
    {
        // The counter belongs to the caller and is passed by ref. Without forcing, the calls at 0,
        // 1 and 2 just increment it. The call that finds it at 3 reports and resets it. So every
        // fourth failure is reported.
        if (!forceReport && incidentThresholdCounter < 3) { incidentThresholdCounter++; return; }

        // The reset happens before the switch. The early returns in the Work case therefore still
        // restart the count, even though nothing is reported.
        incidentThresholdCounter = 0;

        NotificationType error = NotificationType.Unspecified;
        bool clearOnDone = false;
        string key = "";

        switch (personActivity)
        {
            case PersonActivity.CheckIn:
            case PersonActivity.SelfCheckIn:
            case PersonActivity.BagDrop:
                {
                    error = NotificationType.PersonCantCheckIn;
                    clearOnDone = true;
                    key = LocalizationManager.GetLocalizedValue("PersonProblemHandler.cs.key.4"); //"failed check in";
                    break;
                }

            case PersonActivity.SecurityCheckpoint:
                {
                    error = NotificationType.PersonCantPassSecurity;
                    clearOnDone = true;
                    key = LocalizationManager.GetLocalizedValue("PersonProblemHandler.cs.key.7"); //"failed to pass security";
                    break;
                }

            case PersonActivity.PassportCheckpoint:
                {
                    error = NotificationType.PersonCantPassPassportCheckpoint;
                    clearOnDone = true;
                    key = LocalizationManager.GetLocalizedValue("PersonProblemHandler.cs.key.37"); //"failed to pass passport checkpoint";
                    break;
                }

            case PersonActivity.StaffRoom:
                {
                    error = NotificationType.PersonCantLocateStaffRoom;
                    key = LocalizationManager.GetLocalizedValue("PersonProblemHandler.cs.key.10"); //"no free staff room assigned, or cannot path to one";
                    break;
                }

            case PersonActivity.Work:
                {
                    // A path failure while working is shown as a failed path. Otherwise the
                    // outcome depends on the employee's current job task.
                    if (failedActivityData.PathIssue)
                    {
                        error = NotificationType.PersonFailedPath;
                        clearOnDone = true;
                        key = LocalizationManager.GetLocalizedValue("PersonProblemHandler.cs.key.13"); //"failed to locate position";
                    }
                    else
                    {
                        // Can only print the proof that it failed after being assigned
                        if ((person as EmployeeController)?.currentJobTask is JobTaskModelEmployee jobTask)
                        {
                            // For a check-in desk task, the flight named by the task is looked up.
                            // If it is a commercial flight, a blocked check-in desk notification
                            // is attached to that flight. error stays Unspecified, so no person
                            // notification follows, but speak still runs.
                            if (jobTask.employeeJobTaskType == EmployeeJobTaskType.CheckInDesk)
                            {
                                if (Singleton<AirTrafficController>.Instance.GetFlightByReferenceID(jobTask.businessObjectReferenceID) is CommercialFlightModel flightModel)
                                {
                                    Singleton<NotificationController>.Instance.SpawnNotification(NotificationType.AircraftFlightCheckInDeskBlocked, default, true, flightModel.ReferenceBytes, LocalizationManager.GetLocalizedValue("PersonProblemHandler.cs.key.2"), NotificationOnClickAction.None, true);
                                }
                            }
                            else
                            {
                                // Non-employees, employees without a task, and any other task type
                                // end here, so nothing is spoken.
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }

                    break;
                }

            case PersonActivity.BoardAircraft:
                {
                    error = NotificationType.PersonCantBoardAircraft;
                    clearOnDone = true;
                    key = LocalizationManager.GetLocalizedValue("PersonProblemHandler.cs.key.28"); //"failed to path to";
                    break;
                }

            case PersonActivity.SecurityExit:
                {
                    error = NotificationType.PersonCantLeaveSecurity;
                    clearOnDone = true;
                    key = LocalizationManager.GetLocalizedValue("PersonProblemHandler.cs.key.31"); //"failed to leave security zone";
                    break;
                }

            case PersonActivity.BaggageClaim:
                {
                    error = NotificationType.PersonCantClaimBaggage;
                    key = LocalizationManager.GetLocalizedValue("PersonProblemHandler.cs.key.34"); //"failed to retrive baggage";
                    break;
                }

            case PersonActivity.Bus:
            case PersonActivity.PersonCar:
            case PersonActivity.Taxi:
            case PersonActivity.ParkingLot:
            case PersonActivity.Subway:
                {
                    error = NotificationType.PersonCantLeaveAirport;
                    key = LocalizationManager.GetLocalizedValue("PersonProblemHandler.cs.key.40"); //"failed to leave airport";
                    break;
                }

            case PersonActivity.PathIssue:
                {
                    error = NotificationType.PersonFailedPath;
                    // This message is built by putting the person's full name in front of the
                    // localized text.
                    key = person.PersonModel.FullName + LocalizationManager.GetLocalizedValue("PersonProblemHandler.cs.key.1"); //" has traveled the entire airport but cannot locate a path to their destination";
                    break;
                }
        }

        // Activities the switch does not list leave error as Unspecified. They spawn no world
        // notification but still reach speak.
        if (error != NotificationType.Unspecified)
        {
            // The notification is placed at the person's floor position and tied to their
            // reference bytes. It carries the failure data for later use.
            Singleton<NotificationController>.Instance.SpawnWorldNotification(error, person.FloorPosition, clearOnDone, person.ReferenceBytes, key, person, failedActivityData);
        }

        speak(personActivity, false, false);
    }

    public static void ResolvePersonProblem(PersonActivity personActivity, byte[] referenceBytes)
    {
    }
}
