using System;
using UnityEngine;
using Xunit;

// Notifications: right after a game is loaded only emergencies come through; from the thirtieth
// in-game minute after loading every notification is taken, and a repeat of a listed one is dropped.
public class UiNotificationTests : IDisposable
{
    /// <summary>
    /// Each test builds its own world: engine loop, UI and colour data, time, notification
    /// controller. Dispose clears the static state again.
    /// </summary>
    public UiNotificationTests()
    {
        EngineLoop.Reset();
        PeopleWorld.AddWith<DataPlaceholderUI>(ui =>
        {
            PeopleWorld.FillArrays(ui);
            ui.notificationTypeIcons = new Sprite[10];
        });
        PeopleWorld.AddWith<DataPlaceholderColors>(PeopleWorld.FillArrays);
        PeopleWorld.Time();
        PeopleWorld.Add<NotificationController>().InitializeNotificationSystem();
        // Marks loading as finished, so in-game time counts from this point.
        SaveLoadGameDataController.loadComplete = true;
        // One in-game minute per frame.
        EngineLoop.FrameDelta = 1f / 3f;
        Time.timeScale = 7f;
    }

    public void Dispose()
    {
        SaveLoadGameDataController.loadComplete = false;
        Time.timeScale = 1f;
        EngineLoop.Reset();
    }

    private static bool Spawn(Enums.NotificationType type, string text)
    {
        return NotificationController.Instance.SpawnNotification(type, Vector3.zero, false, null, text, Enums.NotificationOnClickAction.None, true);
    }

    [Fact]
    public void OnlyEmergenciesComeThroughUntilTheGameHasRunHalfAnHour()
    {
        // Twenty minutes after loading, which is short of the thirty-minute mark.
        EngineLoop.RunFrames(20);
        Assert.False(Spawn(Enums.NotificationType.Unspecified, "Queue too long"));
        Assert.True(Spawn(Enums.NotificationType.Emergency, "Fire in terminal"));

        // This brings the total to 35 minutes, past the mark.
        EngineLoop.RunFrames(15);
        Assert.True(Spawn(Enums.NotificationType.Unspecified, "Queue too long"));
        // The same text again is dropped, so the list still holds one "Queue too long".
        Spawn(Enums.NotificationType.Unspecified, "Queue too long");

        Assert.Equal(new[] { "Fire in terminal", "Queue too long" }, NotificationController.Instance.GetNotifications().ConvertAll(n => n.Text));
        // Removing by type takes out only the Unspecified entry and leaves the emergency.
        NotificationController.Instance.RemoveNotification(Enums.NotificationType.Unspecified);
        Assert.Single(NotificationController.Instance.GetNotifications());
    }

    [Fact]
    public void ARepeatOfAListedNotificationRaisesItsOccurrenceCount()
    {
        EngineLoop.RunFrames(35);
        Spawn(Enums.NotificationType.Unspecified, "Queue too long");
        Spawn(Enums.NotificationType.Unspecified, "Queue too long");
        Spawn(Enums.NotificationType.Unspecified, "Queue too long");

        Notification listed = Assert.Single(NotificationController.Instance.GetNotifications());
        // Three spawns of one text give a single entry whose count reads 2.
        Assert.Equal(2, listed.nbrOfOccurrences);
    }
}
