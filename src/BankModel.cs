/*
 * A bank loan offer that the player can sign as a contract. The constructor draws the principal,
 * interest rate and term from ranges set by the business class. Amortization pays back one hourly
 * share of the principal on each call and cancels the contract once the loan is repaid or the term
 * is over. SetForSerialization stores the term as a string, and SetFromSerialization rebuilds the
 * term and moves the sign date so the time left matches the principal still owed.
 */
using System;
using UnityEngine;

[Serializable]
public class BankModel : BusinessModel
{
    /// <summary>
    /// Principal of the loan. For a business class the switch does not list, this field, the rate
    /// and the term all stay zero.
    /// </summary>
    public float amount;
    /// <summary>
    /// Principal repaid so far. Each Amortization call adds HourlyCost to it.
    /// </summary>
    public float paybackAmount;
    /// <summary>
    /// Interest as a fraction, for example 0.1 for ten percent. SetFromSerialization divides values
    /// of 1 or more by 100.
    /// </summary>
    public float interestPercentage;
    public TimeSpan loanDays;
    public string loanDaysTimeSpanString;

    public bool isActive;

    /// <summary>
    /// The current continuous time minus the due time (sign date plus term). It is negative while
    /// the term runs and reaches zero at the due time.
    /// </summary>
    public TimeSpan LoanDaysLeft
    {
        get
        {
            return Singleton<TimeController>.Instance.GetCurrentContinuousTime() - (contract.signDate.Time + loanDays);
        }
    }
    public float PaybackLeft
    {
        get
        {
            return amount - paybackAmount;
        }
    }
    /// <summary>
    /// For example, 200000 at 0.1 gives 20000, so TotalCost is 220000.
    /// </summary>
    public float TotalInterestPayment
    {
        get
        {
            return amount * interestPercentage;
        }
    }
    /// <summary>
    /// Principal divided evenly over the term's hours. For example, 200000 over 8 days (192 hours)
    /// gives about 1041.67 per hour.
    /// </summary>
    public float HourlyCost
    {
        get
        {
            return amount / (float)loanDays.TotalHours;
        }
    }
    public float HourlyCostWithInterest
    {
        get
        {
            return amount / (float)loanDays.TotalHours * (1 + interestPercentage);
        }
    }
    public float TotalCost
    {
        get
        {
            return amount + TotalInterestPayment;
        }
    }
    /// <summary>
    /// The interest part of one hourly payment, which equals HourlyCost times interestPercentage.
    /// </summary>
    public float Interest
    {
        get
        {
            return HourlyCostWithInterest - HourlyCost;
        }
    }

    public BankModel(Business bus) : base(bus)
	{
        businessType = Enums.BusinessType.Bank;

        switch (bus.businessClass)
        {
            case Enums.BusinessClass.Small:
                amount = Utils.RoundToNearestGivenNumber(Utils.RandomRangeI(100000, 300000), 10000f);
                interestPercentage = Utils.RandomRangeF(0.07f, 0.15f);
                loanDays = new TimeSpan(Utils.RandomRangeI(7, 10), 0, 0, 0);
                break;
            case Enums.BusinessClass.Medium:
                amount = Utils.RoundToNearestGivenNumber(Utils.RandomRangeI(400000, 750000), 10000f);
                interestPercentage = Utils.RandomRangeF(0.06f, 0.11f);
                loanDays = new TimeSpan(Utils.RandomRangeI(9, 13), 0, 0, 0);
                break;
            case Enums.BusinessClass.Large:
                amount = Utils.RoundToNearestGivenNumber(Utils.RandomRangeI(1000000, 2000000), 100000f);
                interestPercentage = Utils.RandomRangeF(0.03f, 0.07f);
                loanDays = new TimeSpan(Utils.RandomRangeI(11, 14), 0, 0, 0);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Ends the contract at the due time (LoanDaysLeft reaches zero) or when no principal is left
    /// to pay, whichever comes first.
    /// </summary>
    public bool IsContractCompleted()
    {
        return LoanDaysLeft.TotalHours >= 0 || PaybackLeft <= 0;
    }

    /// <summary>
    /// Repays one hourly share and returns that principal-only amount. Interest is not included.
    /// </summary>
    public float Amortization()
    {
        paybackAmount += HourlyCost;

        if (IsContractCompleted())
        {
            CancelContract();
        }

        return HourlyCost;
    }

    public override void SetForSerialization()
    {
        base.SetForSerialization();
        loanDaysTimeSpanString = Utils.GetStringFromTimeSpan(loanDays);
    }

    public void SetFromSerialization()
    {
        loanDays = Utils.GetTimeSpanFromString(loanDaysTimeSpanString);

        // Treats a rate saved as a percentage, such as 7, as the fraction 0.07.
        if (interestPercentage >= 1)
        {
            interestPercentage /= 100;
        }

        // Hours still needed to repay at the hourly principal payment, compared with the hours left
        // until the due time.
        int calculatedLoanDaysLeft = (int)(PaybackLeft / HourlyCost);
        int savedLoanDaysLeft = Mathf.Abs((int)LoanDaysLeft.TotalHours);
        if (Mathf.Abs(calculatedLoanDaysLeft - savedLoanDaysLeft) > 0)
        {
            // Hours already elapsed, judged by what has been repaid. Example: a 192-hour term and
            // 150000 left at 1041.67 per hour gives 144 hours left, so the sign date moves 48
            // hours before now.
            int loanDaysDifference = (int)loanDays.TotalHours - calculatedLoanDaysLeft;
            try
            {
                contract.signDate.Time = Singleton<TimeController>.Instance.GetCurrentWorldTime().Time.AddHours(-loanDaysDifference);
            }
            catch
            {
                contract.signDate.Time = new DateTime();
            }
        }
    }
}
