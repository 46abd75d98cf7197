/*
 * Checks ProgressionManager with the economy and email beside it. Completing the commercial
 * licence unlocks medium aircraft, records the project on the airport and sends one mail. An
 * optional project slot with nothing in it can update a button's admin count without errors.
 * Completing baggage handling unlocks the baggage bay it offers.
 */
using System;
using UnityEngine;
using Xunit;

public class SimProgressionTests : IDisposable
{
    private readonly SimWorld world = new SimWorld();
    private readonly ProgressionManager progression;
    private readonly EmailController email;

    public SimProgressionTests()
    {
        progression = world.AddProgression();
        world.AddEconomy();
        email = world.Root.AddComponent<EmailController>();
        email.InitializeEmailSystem();
        // The intro mails are queued first, so the count taken in the test already includes them.
        email.AttemptGenerateIntroductoryEmails();
    }

    public void Dispose()
    {
        world.Dispose();
    }

    [Fact]
    public void CompletedLicenceUnlocksTheNextProjectsAndSendsItsMail()
    {
        int queued = email.GetAllEmails().Count;
        // Before completion the licence is open but medium aircraft is still locked.
        Assert.True(progression.GetProjectUnlockStatus(Enums.SpecificProjectType.CommercialLicense));
        Assert.False(progression.GetProjectUnlockStatus(Enums.SpecificProjectType.MediumAircraft));

        progression.CompleteProject(Enums.SpecificProjectType.CommercialLicense);

        Assert.True(progression.GetProjectCompletionStatus(Enums.SpecificProjectType.CommercialLicense));
        Assert.True(progression.GetProjectUnlockStatus(Enums.SpecificProjectType.MediumAircraft));
        Assert.Contains(Enums.SpecificProjectType.CommercialLicense, Singleton<AirportController>.Instance.AirportData.completedProjects);
        // Completion adds exactly one mail to those already there.
        Assert.Equal(queued + 1, email.GetAllEmails().Count);
        world.AssertNoErrors();
    }

    [Fact]
    public void AdminCountOfAnEmptyOptionalSlotIsUpdatedWithoutAProject()
    {
        ActiveProjectButtonUI button = new GameObject("ActiveProjectButton").AddComponent<ActiveProjectButtonUI>();
        // Slot 1 holds no project, so null is what the button gets below.
        Assert.Null(progression.GetActiveProject(1));

        button.UpdateAdminAmount(progression.GetActiveProject(1));

        world.AssertNoErrors();
    }

    [Fact]
    public void BaggageHandlingUnlocksTheBaggageBayItAdvertises()
    {
        // A small, medium-quality bay, the variation this project unlocks; it is locked
        // beforehand.
        Variation bay = new Variation(Enums.ThreeStepScale.Small, Enums.QualityType.Medium, 0, null);
        Assert.False(progression.IsItemUnlocked(Enums.ItemType.BaggageBay, bay));

        progression.CompleteProject(Enums.SpecificProjectType.BaggageHandling);

        Assert.True(progression.IsItemUnlocked(Enums.ItemType.BaggageBay, bay));
        world.AssertNoErrors();
    }
}
