/*
 * A franchise that rents a room at the airport, pays rent per square meter and earns from
 * passenger sales. The constructor takes rent, required area, sales target, completion bonus and
 * revenue cut from BusinessController by business class. It also builds the list of furniture the
 * room must hold. Sales and rent are added to running totals through AddSale and CollectRent.
 * Cancelling completes the franchise's job tasks and frees and resets its room before the base
 * cancellation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class FranchiseModel : BusinessModel
{
    public string franchiseType;
    public Enums.RoomType businessRoomTypeRequired;
    /// <summary>
    /// The room is stored as a reference ID, and AssignedRoom looks it up in BuildingController on
    /// each read.
    /// </summary>
    public string assignedRoomReferenceID;
    public string[] products;
    public List<string> assignedEmployeeReferenceIDs;
    public int expectedSales;
    public int currentSales;

    public float totalRentRevenue;
    public float totalSalesRevenue;
    /// <summary>
    /// Stored as a percentage. The property below gives the fraction, so 15 becomes 0.15.
    /// </summary>
    public float passengerSalesPercentage;
    public float offeredRentPerSqrMeter;
    public float completionBonus;
    public int daysSinceBonusCompletion;
    public float reqSqrMeterArea;

    /// <summary>
    /// Number of the main required item: cooking stations, cafe fridges or shelves.
    /// </summary>
    public int reqFranchiseItems;
    public ItemRequirement[] itemRequirements;

    public PlaceableRoom AssignedRoom
    {
        get
        {
            return Singleton<BuildingController>.Instance.GetObjectByReferenceID<PlaceableRoom>(assignedRoomReferenceID);
        }
    }
    public float PassengerSalesPercentage
    {
        get
        {
            return passengerSalesPercentage / 100;
        }
    }
    public float ExpectedHourlyRent
    {
        get
        {
            return reqSqrMeterArea * offeredRentPerSqrMeter;
        }
    }
    public float TotalRevenue
    {
        get
        {
            return totalRentRevenue + totalSalesRevenue;
        }
    }
    public string[] Products
    {
        get
        {
            // A missing product list is replaced with an empty array, so callers always get a
            // non-null array.
            if (products == null)
            {
                products = new string[0];
            }

            return products;
        }
        set
        {
            products = value;
        }
    }
    public string OfferenRentPerSqrMeterText
    {
        get
        {
            if (GameSettingManager.UnitSystem == Enums.UnitSystem.Imperial)
            {
                // In imperial units, the per-square-meter rent is divided by the conversion factor
                // to give a per-square-foot price with two decimals. Metric uses no decimals.
                return Utils.GetCurrencyFormat(offeredRentPerSqrMeter / Utils.squareMeterConversion, "C2") + "/" + LocalizationManager.GetLocalizedValue(Utils.squareFeetTextKey);
            }
            else
            {
                return Utils.GetCurrencyFormat(offeredRentPerSqrMeter, "C0") + "/" + LocalizationManager.GetLocalizedValue(Utils.squareMeterTextKey);
            }
        }
    }
    public string ReqSqrMeterAreaText
    {
        get
        {
            if (GameSettingManager.UnitSystem == Enums.UnitSystem.Imperial)
            {
                return (reqSqrMeterArea * Utils.squareMeterConversion).ToString("N0") + LocalizationManager.GetLocalizedValue(Utils.squareFeetTextKey);
            }
            else
            {
                return reqSqrMeterArea.ToString("N0") + LocalizationManager.GetLocalizedValue(Utils.squareMeterTextKey);
            }
        }
    }

    public FranchiseModel(Franchise fran, Enums.RoomType businessRoomTypeRequired) : base(fran)
    {
        franchiseType = fran.franchiseType;
        businessType = Enums.BusinessType.Franchise;
        this.businessRoomTypeRequired = businessRoomTypeRequired;
        Products = fran.products;
        assignedEmployeeReferenceIDs = new List<string>();
        currentSales = 0;

        passengerSalesPercentage = SingletonNonDestroy<BusinessController>.Instance.GetFranchiseCut(businessClass);
        completionBonus = (int)Utils.RoundToNearestGivenNumber(SingletonNonDestroy<BusinessController>.Instance.GetCompletionBonus(businessClass), 20f);
        offeredRentPerSqrMeter = (int)SingletonNonDestroy<BusinessController>.Instance.GetOfferedRentPerSqrMeter(businessClass);
        // The required area is at least 9 square meters and is truncated to a whole number. The
        // rent above is truncated as well.
        reqSqrMeterArea = (int)Utils.ClampMin(SingletonNonDestroy<BusinessController>.Instance.GetRequiredSquareMeter(businessClass), 9);
        // The daily sales target is the expected hourly sale times 24, rounded with step 5.
        expectedSales = (int)Utils.RoundToNearestGivenNumber(SingletonNonDestroy<BusinessController>.Instance.GetExpectedHourlySale(businessClass) * 24, 5f);
        GenerateItemRequirements(fran);
    }

    public override void AcceptContract()
    {
        // Resets the sales count so the target is measured from signing.
        currentSales = 0;
        base.AcceptContract();
    }

    public override void CancelContract()
    {
        // Related job tasks are completed first. Then the room is unlinked and reset, and the base
        // cancellation runs last.
        Singleton<JobTaskController>.Instance.CompleteAllRelatedBusinessJobTasks(referenceID);

        if (AssignedRoom != null)
        {
            AssignedRoom.businessReferenceID = "";
        }

        ResetRoom();

        base.CancelContract();
    }
    public bool IsSalesBonusMet()
    {
        return (currentSales >= expectedSales);
    }
    private void ResetRoom()
    {
        // The room is read once, because each read of AssignedRoom is a new lookup.
        PlaceableRoom room = AssignedRoom;
        if (room != null)
        {
            room.ResetRoom();

            if (room.attachedDesksReferenceIDs != null)
            {
                // Completes the job task for each desk attached to the room.
                for (int j = 0; j < room.attachedDesksReferenceIDs.Count; j++)
                {
                    Singleton<JobTaskController>.Instance.CompleteJobTaskByJobTaskObject(room.attachedDesksReferenceIDs[j], false, false, "");
                }
            }
        }
    }
    public void AddSale(float fee)
    {
        // Each sale also counts toward the airport-wide shop purchase total.
        Singleton<AirportController>.Instance.AirportData.nbrShopPurchasesMade++;
        currentSales++;
        totalSalesRevenue += fee;
    }

    /// <summary>
    /// Rent for one collection is the same area × rate as ExpectedHourlyRent. For example, 20 m² at
    /// 15 gives 300, which is added to totalRentRevenue.
    /// </summary>
    public float CollectRent()
    {
        float newRent = reqSqrMeterArea * offeredRentPerSqrMeter;
        totalRentRevenue += newRent;
        return newRent;
    }

    public Product GetRandomProduct()
    {
        if (Products.Length > 0)
        {
            // Returns a random product from the list at this franchise's business class, or null
            // when the list is empty.
            return ProductListManager.GetProduct(Utils.RandomItemInCollection(Products), businessClass);
        }

        return null;
    }

    private void GenerateItemRequirements(Franchise franchise)
    {
        // Restaurants need cooking stations, cafes need fridges and every other type needs
        // shelves. For restaurants the count comes from a separate BusinessController method.
        if (franchiseType.Equals(CustomEnums.FranchiseType("Restaurant")))
        {
            reqFranchiseItems = SingletonNonDestroy<BusinessController>.Instance.GetRequiredCookingStations(businessClass);
            itemRequirements = new ItemRequirement[] { new ItemRequirement { item = Enums.ItemType.CookingStation, amount = reqFranchiseItems } };
        }
        else
        {
            reqFranchiseItems = (int)SingletonNonDestroy<BusinessController>.Instance.GetRequiredFranchiseItems(businessClass);

            if (franchiseType.Equals(CustomEnums.FranchiseType("Cafe")))
            {
                itemRequirements = new ItemRequirement[] { new ItemRequirement { item = Enums.ItemType.CafeFridge, amount = reqFranchiseItems } };
            }
            else
            {
                itemRequirements = new ItemRequirement[] { new ItemRequirement { item = Enums.ItemType.Shelf, amount = reqFranchiseItems } };
            }
        }

        // Any extra requirements from the franchise definition go after the main one.
        if (franchise.itemRequirements != null)
        {
            List<ItemRequirement> combinedRequirements = new List<ItemRequirement>();
            combinedRequirements.AddRange(itemRequirements);
            combinedRequirements.AddRange(franchise.itemRequirements);
            itemRequirements = combinedRequirements.ToArray();
        }
    }
}
