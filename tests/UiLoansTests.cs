using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The loans panel of the economy screen, its rows built from a row prefab as the scene's panel is.
public class UiLoansTests : IDisposable
{
    private readonly SimWorld world = new SimWorld();

    public void Dispose()
    {
        world.Dispose();
    }

    /// <summary>A loan row: its texts, the bank's logo, five star images and the take/repay button.</summary>
    private static GameObject LoanRow()
    {
        Transform row = new GameObject("LoanContainer").transform;
        foreach (string text in new[] { "AmountText", "PaymentDaysLeftText", "AmountValueText", "InterestPercentageValueText",
            "PaymentPlanValueText", "PaymentDaysLeftValueText", "DailyCostValueText", "TotalCostValueText" })
            UiWorld.Child<TextMeshProUGUI>(row, "LoanDisplay/LoanInformationContainer/" + text);
        UiWorld.Child<TextMeshProUGUI>(row, "LoanDisplay/BankNameText");
        UiWorld.Child<Image>(row, "BankLogo");
        UiWorld.Child<StarRatingUI>(row, "Stars").fadedColor = Color.gray;
        for (int i = 0; i < 5; i++)
            UiWorld.Child<Image>(row, "Stars/Stars/Star" + i);
        UiWorld.Child<TextMeshProUGUI>(row, "LoanInteractionButton/Text");
        UiWorld.Button(row, "LoanInteractionButton");
        return row.gameObject.AddComponent<LoanContainerUI>().gameObject;
    }

    [Fact]
    public void LoanTakenFromTheOpenedPanelShowsItsStarsAndRaisesTheFunds()
    {
        world.AddProgression();
        EconomyController economy = world.AddEconomy();
        world.Root.AddComponent<BusinessController>();
        BankModel bank = new BankModel(new Business { name = "Bank", businessClass = Enums.BusinessClass.Small });
        Transform panel = new GameObject("LoansPanel").transform;
        Transform list = UiWorld.Child<Transform>(panel, "LoansList");
        UiWorld.Child<TextMeshProUGUI>(panel, "ConnectionDisplay/Text");
        LoansPanelUI loans = panel.gameObject.AddComponent<LoansPanelUI>();
        loans.loanContainerPrefab = LoanRow();
        loans.InitializePanel();

        // Opened as the economy screen's loans tab does; the list shows once the connection text has run.
        loans.isDisplayed = true;
        loans.LoadPanel();
        Assert.True(EngineLoop.RunUntil(() => list.gameObject.activeSelf, 600));
        Transform row = list.GetChild(0);
        UiWorld.Click(row.Find("LoanInteractionButton").GetComponent<Button>());

        Assert.True(bank.isActive);
        Assert.Equal(EconomyController.StartMoneyEasy + bank.amount, economy.economyData.funds);
        Color[] stars = row.Find("Stars/Stars").GetComponentsInChildren<Image>().Select(star => star.color).ToArray();
        Assert.Equal(new[] { Color.gray, Color.gray, Color.gray, Color.gray }, stars.Take(4));
        Assert.NotEqual(Color.gray, stars[4]);
        world.AssertNoErrors();
    }
}
