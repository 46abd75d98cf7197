/*
 * Shows a total of negotiation points with a tooltip that explains them. The constructor finds the
 * first TextMeshProUGUI and HoverToolTip under the given root, including inactive children. On
 * each call, SetNegotiationPoints rebuilds the tooltip text from localized strings and a
 * BusinessController breakdown.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class NegotiationPointsUI
{
    private readonly TextMeshProUGUI points;
    private readonly HoverToolTip hover;
    /// <summary>
    /// This class is not a MonoBehaviour. The root must contain both components, or the fields stay
    /// null and SetNegotiationPoints throws.
    /// </summary>
    public NegotiationPointsUI(Transform root)
    {
        points = root.GetComponentInChildren<TextMeshProUGUI>(true);
        hover = root.GetComponentInChildren<HoverToolTip>(true);
    }

    public void SetNegotiationPoints(Dictionary<string, int> negotiationPoints, int totalPoints, bool global, bool showInfo)
    {
        points.text = totalPoints.ToString();
        // The tooltip is rebuilt from empty on each call, so repeated calls never stack text.
        hover.textToDisplay = "";
        // The explanatory block is optional; without it, the tooltip holds only the breakdown
        // appended at the end.
        if (showInfo)
        {
            hover.textToDisplay = LocalizationManager.GetLocalizedValue("NegotiationPointsUI.cs.key.1") + "\n\n";
            // The last bullet joins two localized phrases through the generic "or" template, with
            // the second phrase starting a new line and lowercased.
            hover.textToDisplay += LocalizationManager.GetLocalizedValueVariables("NegotiationUI.cs.key.7", new string[] { "15" })
               + "\n" + Utils.TextList("- ", new string[] { LocalizationManager.GetLocalizedValue("BusinessController.cs.key.0"), LocalizationManager.GetLocalizedValue("BusinessController.cs.key.1"),
                   LocalizationManager.GetLocalizedValue("BusinessController.cs.key.2"), LocalizationManager.GetLocalizedValueVariables("generic.key.or", new string[]{ LocalizationManager.GetLocalizedValue("BusinessController.cs.key.8"),
                   "\n" + LocalizationManager.GetLocalizedValue("BusinessController.cs.key.9").ToLower() })});



            // Literal numbers are passed as template variables, so they appear in the text exactly
            // as written here, whatever the current language.
            hover.textToDisplay += "\n\n" + LocalizationManager.GetLocalizedValue("NegotiationUI.cs.key.8") +
                "\n" + LocalizationManager.GetLocalizedValueVariables("NegotiationUI.cs.key.9", new string[] { "1", "25" }) +
                "\n" + LocalizationManager.GetLocalizedValueVariables("NegotiationUI.cs.key.9", new string[] { "2", "75" }) +
                "\n" + LocalizationManager.GetLocalizedValueVariables("NegotiationUI.cs.key.9", new string[] { "3", "200" }) + "\n\n";

            hover.textToDisplay += LocalizationManager.GetLocalizedValueVariables("NegotiationPointsUI.cs.key.4", new string[1] { "5" }) + "\n" +
                LocalizationManager.GetLocalizedValue("NegotiationPointsUI.cs.key.6") +
                "\n" + LocalizationManager.GetLocalizedValue("NegotiationPointsUI.cs.key.5") +
                "\n\n";


            hover.textToDisplay += LocalizationManager.GetLocalizedValue("generic.key.airlines") +"\n" +
                Utils.TextList(">", new string[] { LocalizationManager.GetLocalizedValueVariables("BusinessController.cs.key.6", new string[] { "1" }),
                LocalizationManager.GetLocalizedValueVariables("BusinessController.cs.key.5", new string[] { "1" }), LocalizationManager.GetLocalizedValueVariables("BusinessController.cs.key.4", new string[] { "1" }) })+"\n\n"
                + LocalizationManager.GetLocalizedValue("generic.key.fuel-suppliers") +"\n" +
                Utils.TextList("- ", new string[] { LocalizationManager.GetLocalizedValue("BusinessController.cs.key.7") });
        }

        // When global is true, the dictionary argument is ignored and the global breakdown is
        // used; otherwise the given dictionary is formatted in lightBlue.
        hover.textToDisplay += global ? BusinessController.Instance.GetGlobalNegotiationPointsString() :
            BusinessController.Instance.GetNegotiationPointsString(negotiationPoints, DataPlaceholderColors.Instance.lightBlue);
    }
}
