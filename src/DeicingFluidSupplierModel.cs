/*
 * A de-icing fluid supplier that the player can contract. The per-liter price and delivery volume
 * come from the business class. A negotiated multiplier and a supplier discount modifier from
 * progression scale the price. Cancelling also cancels this supplier's pending shipments and
 * clears it as the current de-icing supplier.
 */
using System;
using UnityEngine;

[Serializable]
public class DeicingFluidSupplierModel : BusinessModel
{
    public float costPerLiterDeicingFluid;
    public int deicingFluidQuantityPerDelivery;
    public float deicingFluidWeightKG;
    /// <summary>
    /// Negotiated price multiplier. 1 means the base price.
    /// </summary>
    public float modifierPrice = 1;

    public float CostPerLiter
    {
        get
        {
            // Example: 6.50 × 1.1 gives 7.15 per liter before the discount factor.
            return costPerLiterDeicingFluid * ModifierPrice * Singleton<ProgressionManager>.Instance.GetStaticModifier(Enums.SpecificProjectType.SupplierDiscount);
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
    /// Writes the field directly, so the property's 0.5–1.5 clamp is not applied.
    /// </summary>
    public void SetModifierPrice(float newValue)
    {
        modifierPrice = newValue;
    }

    /// <summary>
    /// Turns a multiplier into a per-liter price for display, for example 0.9 × 6.50 = 5.85.
    /// </summary>
    public float GetModifierValue(float value)
    {
        return value * costPerLiterDeicingFluid;
    }

    public DeicingFluidSupplierModel(Business bus) : base(bus)
    {
        businessType = Enums.BusinessType.DeicingFluidSupplier;
        deicingFluidWeightKG = 1f;

        switch (businessClass)
        {
            // Cheap and Small share one price range and a delivery of 25000. Large and Exclusive
            // share another price range and a delivery of 100000.
            case Enums.BusinessClass.Cheap:
            case Enums.BusinessClass.Small:
                costPerLiterDeicingFluid = Utils.RoundToNearest(Utils.RandomRangeF(8, 6), 0.01f);
                deicingFluidQuantityPerDelivery = 25000;
                break;
            case Enums.BusinessClass.Medium:
                costPerLiterDeicingFluid = Utils.RoundToNearest(Utils.RandomRangeF(6, 8), 0.01f);
                deicingFluidQuantityPerDelivery = 50000;
                break;
            case Enums.BusinessClass.Large:
            case Enums.BusinessClass.Exclusive:
                costPerLiterDeicingFluid = Utils.RoundToNearest(Utils.RandomRangeF(5, 7), 0.01f);
                deicingFluidQuantityPerDelivery = 100000;
                break;
            default:
                break;
        }
    }

    public override void CancelContract()
    {
        base.CancelContract();
        Singleton<AirportDeliveryController>.Instance.CancelAllShipmentsForBusiness(referenceID);
        SingletonNonDestroy<BusinessController>.Instance.currentDeicingFluidSupplierRefID = "";
    }

    public override NegotiationValue[] GetNegotiationValues()
    {
        // One negotiable value, the price multiplier, shown as currency with two decimals.
        return new NegotiationValue[] { new NegotiationValue { label = LocalizationManager.GetLocalizedValue("DeicingFluidSupplierModel.cs.key.0"), format = "C2", baseValue = 1, CurrentValue = ModifierPrice, positive = false, SetValue = SetModifierPrice, GetValue = GetModifierValue } };
    }
}
