/*
 * A construction contractor company. It sets the maximum number of workers and the hourly wage per
 * worker, both chosen by business class and scaled by a negotiated price multiplier. How many
 * workers can still be deployed depends on the count that ConstructionController has already
 * deployed. The contract cannot be cancelled while any contractor is in the world or deployed.
 * Cancelling dismisses every contractor and clears the current contractor reference.
 */
using System;
using UnityEngine;

[Serializable]
public class ContractorModel : BusinessModel
{
    public int maxContractors;
    public float hourlyCostPerContractor;

    /// <summary>
    /// Negotiated wage multiplier. 1 means the base wage.
    /// </summary>
    public float modifierPrice = 1;

    public float HourlyCostPerContractor
    {
        get
        {
            // Example: a base wage of 6 with a multiplier of 1.2 gives 7.2 per contractor per
            // hour.
            return hourlyCostPerContractor * ModifierPrice;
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
    /// Writes the field directly, so the property's clamp does not apply and no rounding is done.
    /// </summary>
    public void SetModifierPrice(float newValue)
    {
        modifierPrice = newValue;
    }

    /// <summary>
    /// Turns a multiplier into an hourly wage for display, for example 0.8 × 6 = 4.8.
    /// </summary>
    public float GetModifierValue(float value)
    {
        return value * hourlyCostPerContractor;
    }


    public int NbrOfDeployableContractors
    {
        get
        {
            // For example, a maximum of 120 with 45 deployed leaves 75.
            return maxContractors - Singleton<ConstructionController>.Instance.constructionData.nbrOfDeployedContractors;
        }
    }

    public ContractorModel(Business contractor) : base(contractor)
    {
        businessType = Enums.BusinessType.Contractor;

        switch (businessClass)
        {
            case Enums.BusinessClass.Cheap:
                maxContractors = Utils.RandomRangeI(40, 60);
                hourlyCostPerContractor = Utils.RandomRangeF(8, 12);
                break;
            case Enums.BusinessClass.Small:
                maxContractors = Utils.RandomRangeI(60, 90);
                hourlyCostPerContractor = Utils.RandomRangeF(7, 10);
                break;
            case Enums.BusinessClass.Medium:
                maxContractors = Utils.RandomRangeI(90, 140);
                hourlyCostPerContractor = Utils.RandomRangeF(5, 7);
                break;
            case Enums.BusinessClass.Large:
            case Enums.BusinessClass.Exclusive:
                maxContractors = Utils.RandomRangeI(140, 180);
                hourlyCostPerContractor = Utils.RandomRangeF(3, 5);
                break;
            default:
                break;
        }
    }

    public override void CancelContract()
    {
        base.CancelContract();
        Singleton<ConstructionController>.Instance.DismissAllContractors();
        SingletonNonDestroy<BusinessController>.Instance.currentContractorRefID = "";
    }

    public override bool CanCancelContract()
    {
        bool returnValue = true;

        // Contractors walking in the world or counted as deployed both block cancellation,
        // whatever the base class allows.
        if (Singleton<AirportController>.Instance.GetNumberOfContractorsInWorld() != 0 || Singleton<ConstructionController>.Instance.constructionData.nbrOfDeployedContractors != 0)
        {
            returnValue = false;
        }

        return base.CanCancelContract() && returnValue;
    }
    public override NegotiationValue[] GetNegotiationValues()
    {
        // One negotiable value, the wage multiplier, shown as currency with one decimal.
        return new NegotiationValue[] { new NegotiationValue { label = LocalizationManager.GetLocalizedValue("ConstructionPanelUI.cs.key.12"), format = "C1", baseValue = 1, CurrentValue = ModifierPrice, positive = false, SetValue = SetModifierPrice, GetValue = GetModifierValue } };
    }
}
