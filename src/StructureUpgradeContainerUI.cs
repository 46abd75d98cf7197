/*
 * Fills one upgrade or refund entry of the structure upgrade panel and runs its action when
 * clicked. SetUpgradeContainer stores the callback and decides once whether it may run: refunds
 * always may, upgrades only if the price was affordable then. OnPointerClick runs the callback or
 * shows a message, then refreshes the whole upgrade panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class StructureUpgradeContainerUI : MonoBehaviour, IPointerClickHandler
{
    private Action upgradeCallback;
    private bool canAffordUpgrade;

    public void SetUpgradeContainer(float upgradeCost, string upgradeText, System.Action upgradeCallback, bool refund)
    {
        this.upgradeCallback = upgradeCallback;

        TextMeshProUGUI upgradeMessageText = transform.Find("UpgradeText").GetComponent<TextMeshProUGUI>();
        upgradeMessageText.text = upgradeText;

        TextMeshProUGUI upgradePrice = transform.Find("PriceText").GetComponent<TextMeshProUGUI>();

        if (refund)
        {
            canAffordUpgrade = true;
            upgradePrice.text = LocalizationManager.GetLocalizedValueVariables("generic.key.refund-price", new string[] { Utils.GetCurrencyFormat(upgradeCost, "C0") });
            upgradePrice.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
        }
        else
        {
            // Affordability is checked only when the entry is set up; a later change in funds
            // shows up after RefreshPanel rebuilds the entries.
            canAffordUpgrade = Singleton<EconomyController>.Instance.CanAffordPrice(upgradeCost);
            upgradePrice.text = Utils.GetCurrencyFormat(upgradeCost, "C0");
            upgradePrice.color = canAffordUpgrade ? SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack : SingletonNonDestroy<DataPlaceholderColors>.Instance.red;
        }

        // Resets scale to one after the entry is placed in the panel's layout.
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (canAffordUpgrade)
        {
            upgradeCallback();
        }
        else
        {
            DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("EnvironmentController.cs.key.41"));
        }
        // Runs after both branches, so entries and prices are rebuilt after every click.
        StructureUpgradeUI.Instance.RefreshPanel();
    }
}
