/*
 * Stores the inbox and its emails. EmailData keeps a capped list plus flags recording which
 * one-off emails were generated; EmailModel holds one email's content, state and send time,
 * mirrored into a string for saving; ProgressionEmailModel waits on ProgressionManager for a
 * project to complete, then queues itself with EmailController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[Serializable]
public class EmailData
{
    public List<EmailModel> allEmails = new List<EmailModel>();
    public bool hasGeneratedWelcomeMail;
    public bool hasGeneratedAirportContestIntroMail;
    public bool hasGeneratedPerformanceReportsIntoMail;

    public void AddEmail(EmailModel email)
    {
        // When the list already holds 100 emails, the earliest added is dropped before appending,
        // so it never exceeds 100.
        if (allEmails.Count >= 100) // Set max item count in inbox
        {
            allEmails.RemoveAt(0); //remove earliest mail
        }

        allEmails.Add(email);
    }
}

[Serializable]
public class EmailModel
{
    public string subject = "";
    public string to = "";
    public string from = "";
    public string message1 = "";
    public string message2 = "";
    public string signature = "";
    public Sprite image;

    public bool isSent;
    public bool isRead;
    public bool isFlagged;
    public bool isTrashed;
    public Enums.EmailFolder folder;
    public DateTime sendContinuousDateTime; // the time this email was sent
    public string sendContinuousDateTimeString;
    public WorldTime sentWorldTime;

    public EmailModel(int minutesDelay = 0)
    {
        // A positive minutesDelay dates the email after the current continuous time.
        sendContinuousDateTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime().AddMinutes(minutesDelay);
    }

    /// <summary>
    /// Call before saving, with SetEmailFromSerialization after loading, to keep both fields in
    /// step.
    /// </summary>
    public void SetEmailForSerialization()
    {
        sendContinuousDateTimeString = Utils.GetStringFromDateTime(sendContinuousDateTime);
    }

    public void SetEmailFromSerialization()
    {
        sendContinuousDateTime = Utils.GetDateTimeFromString(sendContinuousDateTimeString);
    }
}

public class ProgressionEmailModel : EmailModel, IObserverCompletedProject
{
    private readonly Enums.SpecificProjectType triggerProject;

    public ProgressionEmailModel(Enums.SpecificProjectType triggerProject) : base(0)
    {
        this.triggerProject = triggerProject;
        Singleton<ProgressionManager>.Instance.Subscribe(this);
    }

    public void NotifyProjectCompleted(Enums.SpecificProjectType completedProject, bool status, bool hideNotifications)
    {
        // On a match it unsubscribes whether or not it queued, so it acts only once;
        // hideNotifications drops it unsent.
        if (triggerProject == completedProject) // Subscribe to whatever project you'd like to be notified when it's completed
        {
            if (!hideNotifications)
            {
                sendContinuousDateTime = Singleton<TimeController>.Instance.GetCurrentContinuousTime();
                Singleton<EmailController>.Instance.AddEmailToSendQueue(this, false);
            }
            Singleton<ProgressionManager>.Instance.Unsubscribe(this);
        }
    }
}
