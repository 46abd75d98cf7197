/*
 * Checks EmailController's send queue and inbox in a SimWorld with progression. A generated bonus
 * mail arrives sent, in the inbox and unread. A mail built with 45 rather than 0 does not arrive
 * at once. The inbox drops the oldest mail beyond a hundred. A mail's sent time survives a JSON
 * round trip of the email data.
 */
using System;
using UnityEngine;
using Xunit;

public class SimEmailTests : IDisposable
{
    private readonly SimWorld world = new SimWorld();
    private readonly EmailController email;

    public SimEmailTests()
    {
        world.AddProgression();
        email = world.Root.AddComponent<EmailController>();
        email.InitializeEmailSystem();
    }

    public void Dispose()
    {
        world.Dispose();
    }

    [Fact]
    public void MailSentAtOnceArrivesUnreadInTheInbox()
    {
        email.GenerateBonusEmail();

        EmailModel bonus = Assert.Single(email.GetAllEmails());
        Assert.True(bonus.isSent);
        Assert.Equal(Enums.EmailFolder.Inbox, bonus.folder);
        Assert.Equal(1, email.GetNbrOfUnreadEmails());

        // Unlike a mail built with 0, this one leaves the unread count at 1, so it has not arrived
        // yet.
        email.AddEmailToSendQueue(new EmailModel(45));
        Assert.Equal(1, email.GetNbrOfUnreadEmails());
        world.AssertNoErrors();
    }

    [Fact]
    public void InboxKeepsTheNewestHundredMails()
    {
        EmailModel first = new EmailModel(0);
        email.AddEmailToSendQueue(first);
        // 1 + 100 = 101 mails sent at once; only 100 are kept, and the first is the one dropped.
        for (int i = 0; i < 100; i++)
        {
            email.AddEmailToSendQueue(new EmailModel(0));
        }

        Assert.Equal(100, email.GetAllEmails().Count);
        Assert.DoesNotContain(first, email.GetAllEmails());
    }

    [Fact]
    public void MailLoadedBackShowsTheTimeItWasSent()
    {
        // A fixed world time gives the mail a known sent time.
        world.Time.ForceSetWorldTime(1, 1, 3, 14, 25, 0);
        email.GenerateBonusEmail();
        string sentAt = email.GetAllEmails()[0].sentWorldTime.FormattedTime;

        // The data goes out and back through JsonUtility, as a save and a load would.
        email.SetEmailDataForSerialization(JsonUtility.FromJson<EmailData>(JsonUtility.ToJson(email.GetEmailDataForSerialization())));

        Assert.Equal(sentAt, email.GetAllEmails()[0].sentWorldTime.FormattedTime);
    }
}
