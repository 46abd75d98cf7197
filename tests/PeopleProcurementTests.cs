/*
 * Tests that procured products are charged, delivered and priced. Each test starts from a reset
 * engine loop and ends with the UI shown again.
 */
using System;
using UnityEngine;
using Xunit;
using static Enums;

public class PeopleProcurementTests : IDisposable
{
    public PeopleProcurementTests()
    {
        EngineLoop.Reset();
    }

    public void Dispose()
    {
        UIController.showUI = true;
        EngineLoop.Reset();
    }

    [Fact]
    public void OrderedProductIsChargedPerUnitAndMarkedDeliveredWhenDue()
    {
        PeopleWorld.Staff(10);
        EconomyController economy = PeopleWorld.Economy(100000f);
        PeopleWorld.Add<ApplicationVersionHandler>();
        ProcurementController procurement = PeopleWorld.Add<ProcurementController>();
        procurement.InitializeProcurementSystem();
        ProcureableProduct car = procurement.GetProcureableProductByProcureableProductType(ProcureableProductType.ServiceCar);

        // Ordering 2 service cars from funds of 100000 charges 2 × FixedCost. The arrival date is
        // 10:00 on day 1, the start set by Staff(10), plus the delivery time.
        procurement.ProcureProduct(ProcureableProductType.ServiceCar, 2);

        Assert.Equal(100000f - 2 * car.FixedCost, economy.economyData.funds, 2);
        Assert.True(procurement.IsOrdered(ProcureableProductType.ServiceCar));
        Assert.Equal(new DateTime(1, 1, 1, 10, 0, 0).Add(car.deliveryTime), procurement.GetProcureableProductArrivalDate(ProcureableProductType.ServiceCar));

        // The ordered quantity is cleared and time jumps to 12:00. Over 120 frames the order is
        // marked delivered and no longer counts as ordered.
        procurement.GetProcureableProductDataByProcureableProductType(ProcureableProductType.ServiceCar).orderedQuantity = 0;
        Singleton<TimeController>.Instance.ForceSetWorldTime(1, 1, 1, 12, 0, 0);
        EngineLoop.RunFrames(120);

        Assert.False(procurement.IsOrdered(ProcureableProductType.ServiceCar));
        Assert.True(procurement.GetProcureableProductDataByProcureableProductType(ProcureableProductType.ServiceCar).isProcured);
    }

    [Fact]
    public void FireTruckIsListedWithItsOwnOperatingCost()
    {
        PeopleWorld.Staff(10);
        EconomyController economy = PeopleWorld.Economy(100000f);
        PeopleWorld.Add<ApplicationVersionHandler>();
        ProcurementController procurement = PeopleWorld.Add<ProcurementController>();
        procurement.InitializeProcurementSystem();

        ProcureableProduct fireTruck = procurement.GetProcureableProductByProcureableProductType(ProcureableProductType.FireTruck);

        // The fire truck's operating cost matches the economy's fire-truck vehicle cost and
        // differs from the police car's.
        Assert.Equal(economy.GetVehicleOperationCost(VehicleType.FireTruck), fireTruck.operatingCost);
        Assert.NotEqual(economy.GetVehicleOperationCost(VehicleType.AirportPoliceCar), fireTruck.operatingCost);
    }
}
