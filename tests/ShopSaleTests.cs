using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Enums;

// A passenger buying in a food or shop franchise room: the sale goes through the economy's
// franchise cut, into the franchise's sales and the served-passenger count.
public class ShopSaleTests : IDisposable
{
    private readonly VehicleWorld world = PaxWorld.World();

    public ShopSaleTests()
    {
        StatisticsRepository.Instance.InitializeStatisticsSystem();
        world.Root.AddComponent<ProgressionManager>().InitializeProgression();
        ProductListManager.Initialize();
    }

    public void Dispose()
    {
        ProductListManager.ClearProductList();
        world.Dispose();
    }

    // A franchise of the given room type with the given passenger share (whole percent) in a room
    // of that type, the room holding the franchise as its business, and a passenger standing in it.
    private static PassengerController ShopperIn(Enums.RoomType roomType, float percent, string[] products, out FranchiseModel franchise)
    {
        franchise = new FranchiseModel(new Franchise { name = "Deli", franchiseType = "Cafe", products = products }, roomType) { passengerSalesPercentage = percent };
        GameObject roomObject = new GameObject("Room");
        roomObject.SetActive(false);
        PlaceableRoom room = roomObject.AddComponent<PlaceableRoom>();
        room.roomType = roomType;
        room.CurrentBusiness = franchise;
        PassengerController passenger = PaxWorld.Passenger(new Vector3(5, 5, 0));
        // As a generated passenger has them.
        passenger.PersonModel.personType = Enums.PersonType.Passenger;
        passenger.PersonModel.assetHandler = new AssetHandler();
        typeof(PersonController).GetField("currentRoom", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(passenger, room);
        return passenger;
    }

    private static void ConsumeService(PersonController person)
    {
        typeof(PersonController).GetMethod("ConsumeService", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(person, null);
    }

    [Fact]
    public void SaleWithoutProductsAppliesThePassengerShareOnce()
    {
        PassengerController passenger = ShopperIn(Enums.RoomType.FoodRoom, 50f, new string[0], out FranchiseModel franchise);
        EconomyController economy = EconomyController.Instance;
        // Starting from nothing, so the small sums stay exact in the float funds.
        economy.economyData.funds = 0f;
        float biggest = 0f;

        for (int i = 0; i < 20; i++)
        {
            float before = franchise.totalSalesRevenue;
            ConsumeService(passenger);
            float sale = franchise.totalSalesRevenue - before;
            // A random 1 to 5 times the share of 0.5, at least 1 (within the float sum's rounding).
            Assert.InRange(sale, 0.9999f, 2.5001f);
            biggest = Math.Max(biggest, sale);
        }

        // Applying the share twice could never give more than 5 × 0.5 × 0.5 = 1.25.
        Assert.True(biggest > 1.25f, "largest sale " + biggest);
        Assert.Equal(20, franchise.currentSales);
        Assert.Equal(20, AirportController.Instance.AirportData.nbrShopPurchasesMade);
        Assert.Equal(franchise.totalSalesRevenue, economy.HourlyEconomy.foodFranchiseSales, 3);
        Assert.Equal(franchise.totalSalesRevenue, economy.economyData.funds, 3);
        Assert.Equal(20f, StatisticsRepository.Instance.GetCurrentStatisticValue(Enums.StatisticType.PassengerTransactionsMade));
        Assert.Empty(world.Errors);
    }

    [Fact]
    public void ShopSaleOfAProductBooksPriceTimesShareTimesMarketingAndHandsOneBag()
    {
        ProductListManager.AddToProductList(new Product { productType = "Book", quality = QualityType.Low, pricePerUnit = 4f });
        // One admin on marketing at full efficiency with a 20 % modifier: 1.2.
        StaticProject marketing = (StaticProject)ProgressionManager.Instance.GetProject(Enums.SpecificProjectType.Marketing);
        marketing.modifier = 0.2f;
        marketing.AssignedAdmins = 1;
        marketing.Efficiency = 1f;
        SingletonNonDestroy<DataPlaceholder>.Instance.bagColors = new[] { Color.gray };
        GameObject highlighter = new GameObject("Highlighter");
        highlighter.AddComponent<SpriteRenderer>();
        highlighter.AddComponent<MultipleSelectionHighlighterUI>();
        PeopleWorld.AddWith<MultipleSelectionHighlightContoller>(h => h.multipleSelectionHighlightPrefab = highlighter);
        PaxWorld.ConnectionLines();
        GameObject bag = new GameObject("Bag");
        bag.AddComponent<BagController>();
        world.Root.AddComponent<ObjectPoolController>().assetPrefabs = new ObjectPoolController.AssetPrefabs { bag = bag };
        PassengerController passenger = ShopperIn(Enums.RoomType.ShopRoom, 50f, new[] { "Book" }, out FranchiseModel franchise);

        ConsumeService(passenger);
        ConsumeService(passenger);

        // 4 × 0.5 × 1.2 = 2.4 a sale, booked once in the shop sales.
        Assert.Equal(4.8f, franchise.totalSalesRevenue, 3);
        Assert.Equal(4.8f, EconomyController.Instance.HourlyEconomy.shopFranchiseSales, 3);
        Assert.Equal(0f, EconomyController.Instance.HourlyEconomy.foodFranchiseSales);
        Assert.True(passenger.AssetHandler.IsCarryingShoppingBag());
        Assert.Single(passenger.AssetHandler.ownedAssetsList);
        Assert.Equal(2f, StatisticsRepository.Instance.GetCurrentStatisticValue(Enums.StatisticType.PassengerTransactionsMade));
        Assert.Empty(world.Errors);
    }
}
