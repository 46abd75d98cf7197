/*
 * Sets up incidents with progression, economy, rating and email around them, but never activates
 * the incident system; spawning is then refused, funds stay at StartMoneyEasy and no mail is sent.
 */
using System;
using Xunit;

public class SimIncidentTests : IDisposable
{
    private readonly SimWorld world = new SimWorld();
    private readonly IncidentController incidents;
    private readonly EconomyController economy;
    private readonly EmailController email;

    public SimIncidentTests()
    {
        world.AddProgression();
        economy = world.AddEconomy();
        world.AddRating();
        email = world.Root.AddComponent<EmailController>();
        email.InitializeEmailSystem();
        incidents = world.Root.AddComponent<IncidentController>();
        incidents.InitializeIncidentSystem();
    }

    public void Dispose()
    {
        world.Dispose();
    }

    [Fact]
    public void NoIncidentSpawnsBeforeTheSystemIsActive()
    {
        // Refused because the system was only initialized, never activated.
        Assert.False(incidents.SpawnIncident(Enums.IncidentType.AircraftCargoNotSecure));
        Assert.Equal(EconomyController.StartMoneyEasy, economy.economyData.funds);
        Assert.Empty(email.GetAllEmails());
    }
}
