/*
 * Shows one bank's loan offer or running loan and lets the player take or repay it.
 * InitializeContainer caches the child texts, the stars and the single action button, which it
 * wires to InteractWithLoan, so it must run before any other method. SetContainerValues binds a
 * BankModel, and SetLoanTexts draws either the offer view or the active-loan view depending on
 * bank.isActive. Accepting pays the loan amount in through EconomyController and redraws. Repaying
 * asks for confirmation through DialogPanel and then empties the container with
 * ResetLoanContainer.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoanContainerUI : MonoBehaviour
{
    public BankModel bank;

    //display and ui elements
    Image bankLogo;
    TextMeshProUGUI bankNameText, amountInformationText, paymentDaysLeftInformationText,
        amountText,interestPercentageText, paymentPlanText, paymentDaysLeftText, dailyCostText, totalCostText;


    Button loanInteractionButton;
    TextMeshProUGUI loanInteractionButtonText;

    //stars
    StarRatingUI stars;
    public void InitializeContainer()
    {
        // Transform.Find accepts slash paths, so the amount labels sit under
        // LoanDisplay/LoanInformationContainer. Any renamed child makes GetComponent throw here.
        Transform loanInformationContainer = transform.Find("LoanDisplay").Find("LoanInformationContainer");
        amountInformationText = loanInformationContainer.Find("AmountText").GetComponent<TextMeshProUGUI>();
        paymentDaysLeftInformationText = loanInformationContainer.Find("PaymentDaysLeftText").GetComponent<TextMeshProUGUI>();

        bankLogo = transform.Find("BankLogo").GetComponent<Image>();
        bankNameText = transform.Find("LoanDisplay/BankNameText").GetComponent<TextMeshProUGUI>();
        amountText = loanInformationContainer.Find("AmountValueText").GetComponent<TextMeshProUGUI>();
        interestPercentageText = loanInformationContainer.Find("InterestPercentageValueText").GetComponent<TextMeshProUGUI>();
        paymentPlanText = loanInformationContainer.Find("PaymentPlanValueText").GetComponent<TextMeshProUGUI>();
        paymentDaysLeftText = loanInformationContainer.Find("PaymentDaysLeftValueText").GetComponent<TextMeshProUGUI>();
        dailyCostText = loanInformationContainer.Find("DailyCostValueText").GetComponent<TextMeshProUGUI>();
        totalCostText = loanInformationContainer.Find("TotalCostValueText").GetComponent<TextMeshProUGUI>();

        stars = transform.Find("Stars").GetComponent<StarRatingUI>();

        loanInteractionButton = transform.Find("LoanInteractionButton").GetComponent<Button>();
        loanInteractionButtonText = loanInteractionButton.transform.Find("Text").GetComponent<TextMeshProUGUI>();
        // One listener serves both actions; InteractWithLoan picks accept or repay from the
        // current state.
        loanInteractionButton.onClick.AddListener(InteractWithLoan);
    }
    public void SetContainerValues(BankModel bank)
    {
        this.bank = bank;

        // A null bank is stored but leaves the current texts untouched, so the display is cleared
        // with ResetLoanContainer beforehand.
        if(bank != null)
        {
            bankNameText.text = bank.businessName;

            // The logo is replaced only when the bank has one; otherwise the image keeps whatever
            // state the last reset or bank left.
            if (bank.BusinessLogo != null)
            {
                bankLogo.sprite = bank.BusinessLogo;
                bankLogo.enabled = true;
            }

            Utils.AttemptEnableDisableGameObject(loanInteractionButton.gameObject, true);
            loanInteractionButton.interactable = true;

            SetLoanTexts(bank);
        }
    }

    void SetLoanTexts(BankModel bank)
    {
        // P0 formats the fraction as a whole percentage, for example 0.05 becomes 5%.
        interestPercentageText.text = bank.interestPercentage.ToString("P0");
        var paymentPlan = bank.loanDays.Days;
        // Exactly one day uses the singular key; any other count uses the second key. For example,
        // 1 shows key.19 and 7 shows key.20.
        paymentPlanText.text = paymentPlan == 1 ? paymentPlan + " " + LocalizationManager.GetLocalizedValue("LoanContainerUI.cs.key.19") : paymentPlan + " " + LocalizationManager.GetLocalizedValue("LoanContainerUI.cs.key.20");
        dailyCostText.text = Utils.GetCurrencyFormat(bank.HourlyCostWithInterest, "C0");
        totalCostText.text = Utils.GetCurrencyFormat(bank.TotalCost, "C0");

        // The remaining-time fields are shown only for an active loan. The amount label turns red
        // when the loan is active and yellow for an offer.
        paymentDaysLeftText.enabled = bank.isActive;
        paymentDaysLeftInformationText.enabled = bank.isActive;

        amountInformationText.color = bank.isActive ? DataPlaceholderColors.Instance.red : DataPlaceholderColors.Instance.airportCEOYellow;

        Utils.AttemptEnableDisableGameObject(stars.gameObject, true);
        stars.SetContractStars(bank.businessClass);

        if (bank.isActive)
        {
            amountInformationText.text = LocalizationManager.GetLocalizedValue("LoanContainerUI.cs.key.25");
            amountText.text = Utils.GetCurrencyFormat(bank.PaybackLeft, "C0");

            // Whole hours left, truncated toward zero and made positive. For example, -3.7 hours
            // gives 3; a value of exactly 1 uses the singular key.
            var daysLeft = Mathf.Abs((int)bank.LoanDaysLeft.TotalHours);
            paymentDaysLeftText.text = daysLeft == 1 ? daysLeft + " " + LocalizationManager.GetLocalizedValue("LoanContainerUI.cs.key.28") : daysLeft + " " + LocalizationManager.GetLocalizedValue("BusinessRoomUI.cs.key.17");

            loanInteractionButtonText.text = LocalizationManager.GetLocalizedValue("LoanContainerUI.cs.key.30");
        }
        else
        {
            // An offer shows the principal amount, whereas an active loan shows PaybackLeft.
            amountText.text = Utils.GetCurrencyFormat(bank.amount, "C0");
            loanInteractionButtonText.text = LocalizationManager.GetLocalizedValue("LoanContainerUI.cs.key.33");
        }

    }

    public void InteractWithLoan()
    {
        // Relies on bank being set. The button becomes interactable only after SetContainerValues
        // gets a non-null bank, and ResetLoanContainer disables it.
        if(!bank.isActive)
        {
            AcceptLoan();
            return;
        }
        RepayLoan();
    }
    public void AcceptLoan()
    {
        // The money is added before the bank is marked active and its contract accepted, and then
        // the view switches to the active layout.
        EconomyController.Instance.CollectLoans(bank.amount);
        bank.isActive = true;
        bank.AcceptContract();
        SetLoanTexts(bank);
    }

    public void UpdateLoan()
    {
        SetLoanTexts(bank);
    }
    public void RepayLoan()
    {
        // The affordability check uses PaybackLeft at click time; TriggerRepay reads it again when
        // the dialog is confirmed.
        if (EconomyController.Instance.CanAffordObject(bank.PaybackLeft))
        {
            DialogPanel.Instance.ShowQuestionPanel(TriggerRepay, LocalizationManager.GetLocalizedValue("LoanContainerUI.cs.key.34"));
        }
        else
        {
            GameMessagePanelUI.Instance.ShowTextMiddle(LocalizationManager.GetLocalizedValue("EnvironmentController.cs.key.41"), DataPlaceholderColors.Instance.lightRed, true, DataPlaceholderColors.Instance.softBlack, 1f);
        }
    }

    void TriggerRepay(bool value)
    {
        // Dialog callback. A false answer leaves the loan untouched. A true answer pays, cancels
        // the contract and clears the container, so the slot stays empty until the panel refills
        // it.
        if(value)
        {
            EconomyController.Instance.PayLoanCost(bank.PaybackLeft);
            bank.CancelContract();
            ResetLoanContainer();
        }
    }
    public void ResetLoanContainer()
    {
        // Clearing bank makes the LoansPanelUI slot check treat this container as free.
        bank = null;


        bankNameText.text = "N/A";

        bankLogo.sprite = null;
        bankLogo.enabled = false;

        amountText.text = "N/A";
        interestPercentageText.text = "N/A";
        paymentPlanText.text = "N/A";
        dailyCostText.text = "N/A";
        totalCostText.text = "N/A";

        amountInformationText.color = DataPlaceholderColors.Instance.airportCEOYellow;

        paymentDaysLeftText.enabled = false;
        paymentDaysLeftInformationText.enabled = false;

        // The button text goes back to the offer label, but the button itself is disabled and
        // hidden along with the stars.
        loanInteractionButtonText.text = LocalizationManager.GetLocalizedValue("LoanContainerUI.cs.key.33");

        loanInteractionButton.interactable = false;

        Utils.AttemptEnableDisableGameObject(loanInteractionButton.gameObject, false);

        Utils.AttemptEnableDisableGameObject(stars.gameObject, false);
    }
}
