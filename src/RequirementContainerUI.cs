/*
 * Shows one requirement line whose text is white when its condition delegate returns true and gray
 * otherwise.
 */
using TMPro;
using UnityEngine;

public class RequirementContainerUI : MonoBehaviour
{
    public RequirementFulfillmentCondition requirementCondition;

    private TextMeshProUGUI reqText;

    private void Awake()
    {
        reqText = transform.GetComponent<TextMeshProUGUI>();
    }

    public void UpdateContainer()
    {
        // requirementCondition must be set before SetText, since SetText evaluates it at once.
        reqText.color = requirementCondition() ? Color.white : SingletonNonDestroy<DataPlaceholderColors>.Instance.gray;
    }

    public void SetText(string text)
    {
        reqText.text = text;

        UpdateContainer();
    }
}
