/*
 * A pooled grid tile for one business contract, with quick accept and reject buttons that appear
 * on hover. Initialize, which runs the base Awake check itself, finds the child buttons and wires
 * their click handlers once. Those handlers read the current business through getBusiness, so
 * SetContainerValues can rebind the tile to another business just by replacing that delegate.
 * SetContainerValues sets the background colour and the visibility of the negotiation points from
 * the contract state, and the stars then take that colour. The pointer handlers show and hide the
 * quick buttons.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ContractGridContainerUI : ContractContainerUI, IPoolableObject, IPointerEnterHandler, IPointerExitHandler
{

    public TextMeshProUGUI businessNameText;
    public Image contractTypeIcon;

    private Image containerBackground;
    private Transform negotiationPoints;
    private NegotiationPointsUI negotiationPointsUI;

    #region QuickButton
    /// <summary>
    /// This stays null until SetContainerValues first succeeds. The click handlers and
    /// OnPointerEnter invoke it, so they depend on a bound business.
    /// </summary>
    private Func<BusinessModel> getBusiness;
    #region Accept
    /// <summary>
    /// Sets the reject button's tooltip header. SetContainerValues points it at the cancel text for
    /// accepted contracts and at the reject text otherwise.
    /// </summary>
    private System.Action<string> setRejectHoverText;
    private GameObject acceptButton;
    private GameObject rejectButton;
    #endregion

    #endregion

    #region Pool
    /// <summary>
    /// Always reports the UI pool; this type declares no setter.
    /// </summary>
    public Enums.ObjectPoolType ObjectPoolType
    {
        get
        {
            return Enums.ObjectPoolType.UI;
        }
    }

    #endregion

    /// <summary>
    /// Must run exactly once before SetContainerValues. AddListener appends, so a second call would
    /// make each click act twice.
    /// </summary>
    public void Initialize()
    {
        base.Awake();

        if (businessNameText == null || contractTypeIcon == null)
        {
            Debug.LogError("Check connections in ContractGridContainerUI!");
        }

        containerBackground = this.GetComponent<Image>();
        negotiationPoints = this.transform.Find("NegotiationPoints");
        negotiationPointsUI = new NegotiationPointsUI(negotiationPoints);

        acceptButton = this.transform.Find("QuickAccept").gameObject;
        acceptButton.GetComponent<Button>().onClick.AddListener(delegate
        {
            BusinessModel business = getBusiness();
            // Acceptance needs both a bound business and the BusinessController's approval. A null
            // business also falls through to the already-signed message.
            if (business != null && SingletonNonDestroy<BusinessController>.Instance.CanAcceptBusiness(business.referenceID))
            {
                ContractPanelUI.Instance.AcceptContract(business.referenceID);
            }
            else
            {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("selectedcontractui.cs.key.contract-already-signed"), false, TMPro.TextAlignmentOptions.Center);
            }
        });

        rejectButton = this.transform.Find("QuickReject").gameObject;
        rejectButton.GetComponent<Button>().onClick.AddListener(delegate
        {
            // The type pattern skips the click entirely when no business is bound.
            if (getBusiness() is BusinessModel business)
            {
                // An accepted contract is cancelled only after the player confirms the question
                // dialog. An unaccepted one is rejected at once, with no prompt.
                if (business.contract.isAccepted)
                {
                    DialogPanel.Instance.ShowQuestionPanel(delegate (bool value)
                    {
                        if (value)
                        {
                            ContractPanelUI.Instance.CancelContract(business.referenceID);
                        }
                    }, LocalizationManager.GetLocalizedValue("selectedcontractui.cs.key.cancel-contract"), true, true, false);
                }
                else
                {
                    ContractPanelUI.Instance.RejectContract(business.referenceID);
                }

            }
        });


        // Hover text
        setRejectHoverText = (s) =>
        {
            rejectButton.GetComponent<HoverToolTip>().headerToDisplay = s;
        };

        // Load new panel on click.
        this.GetComponent<Button>().onClick.AddListener(delegate
        {
            // Clicking the tile body opens the selected-contract panel for the current business,
            // parented under ManagementPanelController's transform.
            Singleton<SelectedContractUI>.Instance.SetContractPanelValues(getBusiness(), true, ManagementPanelController.Instance.transform);
        });
    }

    public void SetContainerValues(BusinessModel business)
    {
        // On a null business or a missing name field, the tile keeps its previous values and its
        // previous getBusiness binding.
        if (business == null || businessNameText == null)
        {
            return;
        }

        // The lambda captures this call's business, so every handler wired in Initialize now acts
        // on it.
        getBusiness = () => business;

        negotiationPointsUI.SetNegotiationPoints(business.specificNegotiationPoints, business.NegotiationPoints, false, false);

        bool helicopter = false;
        // Only airlines can get the helicopter variant of the contract icon, based on their fleet.
        if (business is AirlineModel airline)
        {
            helicopter = AirTrafficController.AirlineFleetHasHelicopter(airline.aircraftFleetModels);
        }
        contractTypeIcon.sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.GetContractIcon(business.businessType, helicopter);

        businessLogo.sprite = business.BusinessLogo;
        businessNameText.text = business.businessName;
        
        // A reused tile may still show buttons from an earlier hover, so they are hidden until the
        // next pointer enter.
        HideQuickButtons();
        // Background colours: a fuel supplier during an active oil crisis is light red; an
        // accepted contract with active, unmaxed negotiation is orange and shows its points; other
        // accepted contracts are light green; unaccepted contracts are PanelWhite. Negotiation
        // points show only in the orange case.
        if (business.contract.isAccepted)
        {
            // Set container info and color
            setRejectHoverText(LocalizationManager.GetLocalizedValue("generic.key.cancel"));

            // check for oil crisis
            if (Singleton<IncidentController>.Instance.IsIncidentActive(Enums.IncidentType.OilCrisis) && business is AviationFuelSupplierModel)
            {
                containerBackground.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
                Utils.AttemptEnableDisableGameObject(negotiationPoints.gameObject, false);
            }
            else
            {
                if (business.contract.negotiationActive && !business.NegotiationsMaxed())
                {
                    containerBackground.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
                    Utils.AttemptEnableDisableGameObject(negotiationPoints.gameObject, true);
                }
                else
                {
                    containerBackground.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
                    Utils.AttemptEnableDisableGameObject(negotiationPoints.gameObject, false);
                }

            }
        }
        else
        {
            // Set container info and color
            setRejectHoverText(LocalizationManager.GetLocalizedValue("generic.key.reject"));
            containerBackground.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.PanelWhite;
            Utils.AttemptEnableDisableGameObject(negotiationPoints.gameObject, false);
        }

        // set star recommendation
        stars.SetContractStars(business.businessClass, containerBackground.color);
    }

    /// <summary>
    /// Launch and Reset are empty; they exist to satisfy IPoolableObject.
    /// </summary>
    public void Launch()
    {
        // NA
    }

    public void Reset()
    {
        // NA
    }

    #region Hover pointers
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Enable buttons
        BusinessModel bm;
        // Accept appears only for contracts not yet accepted. Reject, which doubles as cancel,
        // always appears on hover.
        if ((bm = getBusiness()) != null)
        {
            Utils.AttemptEnableDisableGameObject(acceptButton, !bm.contract.isAccepted);
        }
        else
        {
            Utils.AttemptEnableDisableGameObject(acceptButton, false);
        }
        Utils.AttemptEnableDisableGameObject(rejectButton, true);

    }

    public void OnPointerExit(PointerEventData eventData)
    {
        HideQuickButtons();
    }

    private void HideQuickButtons()
    {
        // Disable buttons
        Utils.AttemptEnableDisableGameObject(acceptButton, false);
        Utils.AttemptEnableDisableGameObject(rejectButton, false);

    }
    #endregion
}
