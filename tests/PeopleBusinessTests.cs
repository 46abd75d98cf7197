/*
 * Tests the business controller's contractor offers, contract signing and negotiation points. Each
 * test gets its own data root, into which WriteContractor writes contractor definitions as
 * business.json files. LoadBusinesses starts a staff world at hour 10, pre-initializes the
 * controller with an error callback that throws, so a load error fails the test. It then runs the
 * queued loading as a coroutine for up to 100 frames.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Enums;

public class PeopleBusinessTests : IDisposable
{
    private readonly DataRoot data = new DataRoot("people-business");

    public void Dispose()
    {
        data.Dispose();
    }

    private void WriteContractor(string name)
    {
        // Writes a contractor of class Medium into its own folder, named after the contractor,
        // under the companies' contractors directory.
        DataRoot.Write(Path.Combine(data.Root, "Data", "DataFiles", "Companies", "contractors", name, "business.json"), "{ \"name\": \"" + name + "\", \"description\": \"Builds\", \"businessType\": " + (int)BusinessType.Contractor + ", \"businessClass\": " + (int)BusinessClass.Medium + " }");
    }

    internal static BusinessController LoadBusinesses()
    {
        PeopleWorld.Staff(10);
        BusinessController businesses = PeopleWorld.Add<BusinessController>();
        businesses.PreInitializeBusinesses((text, percent) => { }, error => throw new Exception(error));
        bool loaded = false;
        businesses.StartCoroutine(Then(businesses.LoadQueuedObjects(), () => loaded = true));
        Assert.True(EngineLoop.RunUntil(() => loaded, 100));
        return businesses;
    }

    /// <summary>
    /// Wraps a coroutine so that done runs only once the coroutine has moved past first, which
    /// marks the end of loading.
    /// </summary>
    private static System.Collections.IEnumerator Then(System.Collections.IEnumerator first, Action done)
    {
        yield return first;
        done();
    }

    [Fact]
    public void LoadedContractorIsOfferedSignedAndEarnsANegotiationPoint()
    {
        WriteContractor("Builders");
        BusinessController businesses = LoadBusinesses();

        businesses.Initialize();
        // With one contractor written, Initialize produces exactly one unaccepted offer, and it is
        // that contractor.
        BusinessModel offer = Assert.Single(businesses.GetArrayOfUnAcceptedBusinesses());
        Assert.IsType<ContractorModel>(offer);
        Assert.Equal("Builders", offer.businessName);
        Assert.True(businesses.CanAcceptBusiness(offer.referenceID));

        // Signing makes it the current contractor, grants 1 negotiation point and stops it from
        // being accepted again.
        businesses.AcceptContract(offer.referenceID);

        Assert.Same(offer, businesses.CurrentContractor);
        Assert.True(offer.contract.isAccepted);
        Assert.Equal(1, offer.NegotiationPoints);
        Assert.False(businesses.CanAcceptBusiness(offer.referenceID));
    }

    [Fact]
    public void OnlyOneContractorCanBeSignedAndEachIsOfferedOnce()
    {
        WriteContractor("Builders");
        WriteContractor("Masons");
        BusinessController businesses = LoadBusinesses();
        BusinessModel first = businesses.GenerateBusiness(BusinessType.Contractor, BusinessClass.Unspecified, false);
        BusinessModel second = businesses.GenerateBusiness(BusinessType.Contractor, BusinessClass.Unspecified, false);
        Assert.NotEqual(first.businessName, second.businessName);

        businesses.AcceptContract(first.referenceID);

        Assert.False(businesses.CanAcceptBusiness(second.referenceID));
        // Both written contractors have been generated and one is signed, so neither the second
        // can be signed nor a further contractor generated.
        Assert.Null(businesses.GenerateBusiness(BusinessType.Contractor, BusinessClass.Unspecified, false));
    }

    [Fact]
    public void NegotiationPointsAreSpentOneAtATimeAndLowerTheRisk()
    {
        PeopleWorld.Staff(10);
        BusinessController businesses = PeopleWorld.Add<BusinessController>();
        businesses.AddNegotiationPoints("research", 2);
        businesses.AddNegotiationPoints("rating", 1);
        businesses.AddNegotiationPoints("research", 1);
        // Points from separate sources add up: 2 + 1 + 1 = 4, and removing 3 leaves 1.
        Assert.Equal(4, businesses.NegotiationPoints);

        businesses.RemoveNegotiationPoints(3);

        Assert.Equal(1, businesses.NegotiationPoints);
        // A value of 1.5 gives a fail rate of 0.5, and 5 in the second argument lowers it to 0.25.
        // A value of 0.8 gives 0.
        Assert.Equal(0.5f, businesses.CalculateNegotiationFailRate(1.5f, 0), 3);
        Assert.Equal(0.25f, businesses.CalculateNegotiationFailRate(1.5f, 5), 3);
        Assert.Equal(0f, businesses.CalculateNegotiationFailRate(0.8f, 0), 3);
    }
}
