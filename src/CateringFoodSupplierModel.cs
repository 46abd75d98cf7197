/*
 * A catering food supplier that the player can contract. Each delivery size and base food price
 * comes from the business class, and a negotiated price multiplier changes the cost. CostPerFood
 * combines the base price, the multiplier and a supplier discount modifier from progression.
 * Cancelling the contract also stops this supplier's shipments, clears it as the current catering
 * supplier and removes the catering truck logo.
 */
using System;
using UnityEngine;

[Serializable]
public class CateringFoodSupplierModel : BusinessModel
{
    public int foodQuantityPerDelivery;
    public float averageCostPerFood;
    /// <summary>
    /// Negotiated price multiplier. 1 means the base price.
    /// </summary>
    public float modifierPrice = 1;

    public float CostPerFood
    {
        get
        {
            // The adjusted price is kept at 0.01 or more before the discount is applied. Example:
            // 0.8 × 1.2 = 0.96, then times the discount factor.
            return Utils.ClampMin((averageCostPerFood * ModifierPrice), 0.01f) * Singleton<ProgressionManager>.Instance.GetStaticModifier(Enums.SpecificProjectType.SupplierDiscount);
        }
    }
    public float ModifierPrice
    {
        get
        {
            return modifierPrice;
        }
        set
        {
            modifierPrice = Utils.Clamp(value, 0.5f, 1.5f);
        }
    }

    /// <summary>
    /// Rounds to two decimals and writes the field directly, so the property's 0.5–1.5 clamp does
    /// not run here.
    /// </summary>
    public void SetModifierPrice(float newValue)
    {
        modifierPrice = Utils.RoundToNearest(newValue, 0.01f);
    }

    /// <summary>
    /// Turns a multiplier into a price per food item for display. For example, 1.2 × 0.8 gives
    /// 0.96.
    /// </summary>
    public float GetModifierValue(float value)
    {
        return value * averageCostPerFood;
    }

    public CateringFoodSupplierModel(Business cateringFoodSupplier) : base(cateringFoodSupplier)
    {
        businessType = Enums.BusinessType.CateringFoodSupplier;

        switch (businessClass)
        {
            case Enums.BusinessClass.Cheap:
                foodQuantityPerDelivery = Utils.RandomRangeI(1000, 1500);
                averageCostPerFood = Utils.RandomRangeF(1, 2);
                break;
            case Enums.BusinessClass.Small:
                foodQuantityPerDelivery = Utils.RandomRangeI(1500, 2000);
                averageCostPerFood = Utils.RandomRangeF(0.5f, 1);
                break;
            case Enums.BusinessClass.Medium:
                foodQuantityPerDelivery = Utils.RandomRangeI(2000, 2500);
                averageCostPerFood = Utils.RandomRangeF(0.25f, 0.5f);
                break;
            case Enums.BusinessClass.Large:
            // Large and Exclusive suppliers share the same ranges.
            case Enums.BusinessClass.Exclusive:
                foodQuantityPerDelivery = Utils.RandomRangeI(2500, 3000);
                averageCostPerFood = Utils.RandomRangeF(0.5f, 1);
                break;
            default:
                break;
        }
    }

    public override void CancelContract()
    {
        base.CancelContract();
        Singleton<AirportDeliveryController>.Instance.CancelAllShipmentsForBusiness(referenceID);
        // An empty ID marks that no catering supplier is under contract.
        SingletonNonDestroy<BusinessController>.Instance.currentCateringFoodSupplierRefID = "";
        Singleton<TrafficController>.Instance.SetVehicleComapnyLogo(Enums.VehicleType.CateringTruck, null);
    }

    public override NegotiationValue[] GetNegotiationValues()
    {
        // Gives one negotiable value, the price multiplier, shown as currency with two decimals.
        // Its setter and getter are this class's own methods.
        return new NegotiationValue[] { new NegotiationValue { label = LocalizationManager.GetLocalizedValue("CateringSupplierModel.cs.key.0"), format = "C2", baseValue = 1, CurrentValue = ModifierPrice, positive = false, SetValue = SetModifierPrice, GetValue = GetModifierValue } };
    }
}
