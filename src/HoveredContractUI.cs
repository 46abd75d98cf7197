/*
 * Shows a hover panel for a franchise contract: the business name, the offered terms, the
 * requirement rows with a check mark or X for each, and the expected rent. LoadPanel shows and
 * places the panel, then fills it from a FranchiseModel and its Validations. The panel hides
 * itself on Start.
 */
using TMPro;
using UnityEngine;

public class HoveredContractUI : MonoBehaviour
{
    //Refs
    public TextMeshProUGUI headerText;
    public TextMeshProUGUI offerText;
    public TextMeshProUGUI reqText;
    public TextMeshProUGUI expectedRentText;

    private void Start()
    {
        HidePanel();
    }

    private void SetText(FranchiseModel franchise, Validations val)
    {
        // Header
        headerText.text = franchise.businessName;

        // Offer text
        var offerTxtMaker = new System.Text.StringBuilder();
        offerTxtMaker.AppendLine(LocalizationManager.GetLocalizedValue("HoveredContractUI.cs.key.28").ToCategory() + franchise.OfferenRentPerSqrMeterText);
        offerTxtMaker.AppendLine(LocalizationManager.GetLocalizedValue("HoveredContractUI.cs.key.2") + franchise.PassengerSalesPercentage.ToString("P0"));
        offerTxtMaker.AppendLine(LocalizationManager.GetLocalizedValue("HoveredContractUI.cs.key.4") + franchise.expectedSales.ToString());
        offerText.text = offerTxtMaker.ToString();

        // Req text
        var reqTxtMaker = new System.Text.StringBuilder();
        var valX = "X";
        // Pads the label to 22 characters, left-aligned, followed by a one-character mark column.
        var format = "{0,-22} {1,1}";
        if (val.sizeValid) valX = "√";
        reqTxtMaker.AppendFormat(format, LocalizationManager.GetLocalizedValue("HoveredContractUI.cs.key.8") + val.SizeToText + "/" + franchise.ReqSqrMeterAreaText, valX);

        var counterText = LocalizationManager.GetLocalizedValue("HoveredContractUI.cs.key.14");
        // Shop franchises use a different label for the counter row.
        if(franchise.franchiseType == CustomEnums.FranchiseType("Shop")) counterText = LocalizationManager.GetLocalizedValue("HoveredContractUI.cs.key.17");

        for (var i = 0; i < franchise.itemRequirements.Length; i++)
        {
            var req = franchise.itemRequirements[i];
            // Uses the plural name key when more than one item is required.
            var itemStr = req.amount > 1 ? LocalizationManager.GetObjectPluralNameKeyFromEnum(req.item.ToString()) : LocalizationManager.GetObjectNameKeyFromEnum(req.item.ToString());
            // val.franchiseItems and val.franchiseItemsValid are indexed in step with
            // itemRequirements. Both must hold at least as many entries as there are requirements.
            reqTxtMaker.AppendFormat(format, "\n" + itemStr + ": " + $"{val.franchiseItems[i]}/{req.amount}", val.franchiseItemsValid[i] ? "√" : "X");
        }
        
        valX = "X";
        if (val.counterValid) valX = "√";
        reqTxtMaker.AppendFormat(format, "\n" + counterText + val.counters, valX);
        // The expected rent is the required area times the offered rent per square meter. For
        // example, 50 × 20 gives 1000, formatted as currency with no decimals.
        expectedRentText.text = $"{LocalizationManager.GetLocalizedValue("HoveredContractUI.cs.key.23")}{Utils.GetCurrencyFormat(franchise.reqSqrMeterArea * franchise.offeredRentPerSqrMeter,"C0")}";

        reqText.text = reqTxtMaker.ToString();
    }

    public void HidePanel()
    {
        gameObject.SetActive(false);
    }

    public void LoadPanel(Vector3 position, FranchiseModel franchise, Validations val)
    {
        // The object is activated first so the panel is visible when its position and text are
        // set.
        gameObject.SetActive(true);
        // The x position is moved left by the rect's yMax, and y is kept as given.
        transform.position = new Vector2(position.x - transform.GetComponent<RectTransform>().rect.yMax, position.y);
        SetText(franchise, val);
    }
}
