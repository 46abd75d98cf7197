/*
 * Checks when the notification controller accepts notifications, and how the dashboard's card list
 * follows its entries. The scene is minimal: placeholder UI and colour data, a clock, and an
 * initialised notification controller. loadComplete is set so the controller behaves as after a
 * finished load. With the frame timing set below, RunFrames(n) stands for n in-game minutes. Spawn
 * returns whether the controller took the notification. Dispose puts back the static load flag,
 * the time scale and the engine loop that the constructor changed.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Notifications: right after a game is loaded only emergencies come through; from the thirtieth
// in-game minute after loading every notification is taken, and a repeat of a listed one is dropped;
// the dashboard keeps a card only for a listed one.
public class UiNotificationTests : IDisposable
{
    public UiNotificationTests()
    {
        // Reset first, since an earlier test class may have left the shared engine loop changed.
        EngineLoop.Reset();
        PeopleWorld.AddWith<DataPlaceholderUI>(ui =>
        {
            PeopleWorld.FillArrays(ui);
            ui.notificationTypeIcons = new Sprite[10];
        });
        PeopleWorld.AddWith<DataPlaceholderColors>(PeopleWorld.FillArrays);
        PeopleWorld.Time();
        PeopleWorld.Add<NotificationController>().InitializeNotificationSystem();
        // A static flag shared by the whole process, so Dispose sets it back to false.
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

    /// <summary>
    /// Every spawn uses the same position, no click action and the same flags; only the type and
    /// text vary between calls.
    /// </summary>
    private static bool Spawn(Enums.NotificationType type, string text)
    {
        return NotificationController.Instance.SpawnNotification(type, Vector3.zero, false, null, text, Enums.NotificationOnClickAction.None, true);
    }

    [Fact]
    public void OnlyEmergenciesComeThroughUntilTheGameHasRunHalfAnHour()
    {
        // At 20 minutes, before the thirty-minute mark, an ordinary notification is refused while
        // an emergency is accepted.
        EngineLoop.RunFrames(20);
        Assert.False(Spawn(Enums.NotificationType.Unspecified, "Queue too long"));
        Assert.True(Spawn(Enums.NotificationType.Emergency, "Fire in terminal"));

        // Fifteen more frames make 35 minutes, past the mark, so the ordinary one is now taken.
        // The identical second spawn is a repeat and adds no entry.
        EngineLoop.RunFrames(15);
        Assert.True(Spawn(Enums.NotificationType.Unspecified, "Queue too long"));
        Spawn(Enums.NotificationType.Unspecified, "Queue too long");

        Assert.Equal(new[] { "Fire in terminal", "Queue too long" }, NotificationController.Instance.GetNotifications().ConvertAll(n => n.Text));
        // Removing by type drops only the Unspecified entry and leaves the emergency.
        NotificationController.Instance.RemoveNotification(Enums.NotificationType.Unspecified);
        Assert.Single(NotificationController.Instance.GetNotifications());
    }

    [Fact]
    public void ARepeatOfAListedNotificationRaisesItsOccurrenceCount()
    {
        // At 35 minutes all three spawns are accepted.
        EngineLoop.RunFrames(35);
        Spawn(Enums.NotificationType.Unspecified, "Queue too long");
        Spawn(Enums.NotificationType.Unspecified, "Queue too long");
        Spawn(Enums.NotificationType.Unspecified, "Queue too long");

        // Three identical spawns leave one entry with a count of 2, so the count is expected to
        // rise once per repeat rather than once per spawn.
        Notification listed = Assert.Single(NotificationController.Instance.GetNotifications());
        Assert.Equal(2, listed.nbrOfOccurrences);
    }

    /// <summary>A notification card with the parts its Initialize looks up by name.</summary>
    private static GameObject NotificationCard()
    {
        // Builds every named child path under InteractionRow, NotificationText and ButtonRow
        // first, and adds the card component last, once the children it looks up exist.
        GameObject card = new GameObject("NotificationContainer");
        card.AddComponent<RectTransform>();
        card.AddComponent<Image>();
        card.AddComponent<Button>();
        card.AddComponent<CanvasGroup>();
        foreach (string icon in new[] { "NotificationCategoryIcon/Icon", "NotificationCategoryIcon", "SeverityIcon", "TimeIcon" })
            UiWorld.Child<Image>(card.transform, "InteractionRow/" + icon);
        foreach (string text in new[] { "OccurrenceCounter/ValueText", "SeverityIcon/Text", "TimeIcon/Text" })
            UiWorld.Child<TextMeshProUGUI>(card.transform, "InteractionRow/" + text);
        UiWorld.Button(card.transform, "InteractionRow/InvestigateButton");
        UiWorld.Button(card.transform, "InteractionRow/CloseButton");
        UiWorld.Child<LayoutElement>(card.transform, "InteractionRow");
        UiWorld.Child<TextMeshProUGUI>(card.transform, "NotificationText");
        UiWorld.Child<LayoutElement>(card.transform, "NotificationText");
        foreach (string button in new[] { "OKButton", "YesButton", "NoButton" })
            UiWorld.Button(card.transform, "ButtonRow/" + button);
        card.AddComponent<NotificationContainerUI>();
        return card;
    }

    [Fact]
    public void TheDashboardDropsTheCardOfARemovedNotification()
    {
        EngineLoop.RunFrames(35);
        Spawn(Enums.NotificationType.Emergency, "Fire in terminal");
        Spawn(Enums.NotificationType.Unspecified, "Queue too long");
        // The card list is assigned to the dashboard by field name, and UpdateOperationsApp is
        // called by name through SimWorld.Call rather than directly.
        DashboardPanelUI dashboard = new GameObject("DashboardPanel").AddComponent<DashboardPanelUI>();
        Transform cards = new GameObject("ContainerList").transform;
        VehicleWorld.SetField(dashboard, "operationsDisplayContainerList", cards);
        dashboard.notificationContainerPrefab = NotificationCard();
        SimWorld.Call(dashboard, "UpdateOperationsApp");
        // One card per listed notification: the emergency and the ordinary one.
        Assert.Equal(2, cards.childCount);

        NotificationController.Instance.RemoveNotification(Enums.NotificationType.Unspecified);
        SimWorld.Call(dashboard, "UpdateOperationsApp");
        // A frame runs before the count, so a card removal that only takes effect at the end of a
        // frame, as Unity's Destroy does, is included.
        EngineLoop.RunFrame();

        Assert.Equal(1, cards.childCount);
        Assert.Equal("Fire in terminal", cards.GetChild(0).Find("NotificationText").GetComponent<TextMeshProUGUI>().text);
    }
}
