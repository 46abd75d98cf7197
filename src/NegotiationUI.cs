/*
 * Runs the negotiation panel for one business. Initialize must run first, since it looks up the
 * child UI elements that every other method uses. SetValues then builds one slider per negotiation
 * value and wires the send button. Slider changes and the points counter both call
 * SetNegotiationValues, which turns the slider positions and the points spent into a fail chance,
 * shown as a success percentage. Sending starts WaitForAnswer, which rolls the outcome, reports it
 * to BusinessController, plays the stamp animation, charges the spent points through
 * FinalizeNegotiation and opens the contract panel. The awaitingReponse flag blocks repeat sends
 * and resets while a reply is pending.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NegotiationUI : MonoBehaviour
{
    /// <summary>
    /// Business being negotiated; SetValues may set it to null, and WaitForAnswer checks for that
    /// before opening the contract panel.
    /// </summary>
    private BusinessModel currentBusiness;
    public float rotationSpeed;

    #region References
    //top right
    private TextMeshProUGUI header;

    //send offer
    private Button sendOfferButton;
    private TextMeshProUGUI buttonText; //can change with outcome
    private Image loadingIcon;

    //sliders
    private NegotiationSliderContainer[] negotiationContainers;
    /// <summary>
    /// Recomputed by SetNegotiationValues on every slider or counter change; the send button reads
    /// it when clicked.
    /// </summary>
    private float failChance;
    /// <summary>
    /// True from the send click until the delayed reply arrives. RotateArrow loops only while this
    /// is true, and ClosePanel uses it to charge points when the panel is closed mid-wait.
    /// </summary>
    private bool awaitingReponse;
    
    public GameObject sliderContainer;
    private Transform sliderGrid;

    //points counter
    private GenericCounter pointsCounter;
    private HoverToolTip counterHover;

    //success chance slider
    private GenericSlider successSlider;
    private TextMeshProUGUI successLabel;

    //signature and stamp
    private GameObject signature;
    private TextMeshProUGUI signatureName;

    private TextMeshProUGUI stempel;

    private PanelAnimationHandler panelAnimation;
    
    /// <summary>
    /// Tracks the requested state, not the animation, so it flips before the hide animation
    /// finishes.
    /// </summary>
    private bool isDisplayed;
    #endregion

    public void Initialize()
    {
        header = transform.Find("Header").GetComponent<TextMeshProUGUI>();
        
        sendOfferButton = transform.Find("SendOfferButton").GetComponent<Button>();
        buttonText = transform.Find("SendOfferButton/Text").GetComponent<TextMeshProUGUI>();
        loadingIcon = transform.Find("SendOfferButton/Image").GetComponent<Image>();
        Utils.AttemptEnableDisableGameObject(loadingIcon.gameObject, false);
        transform.Find("CloseButton").GetComponent<SimpleButton>().OnClick = () => ShowHidePanel(false, false);
        transform.Find("ResetButton").GetComponent<SimpleButton>().OnClick = () => ResetNegotiation();

        sliderGrid = transform.Find("SliderContainer");
        
        // The counter's maximum set here is replaced in SetValues by the sum of global and
        // business points.
        pointsCounter = new GenericCounter(transform.Find("PointsCounter"), 0, 0, 10, SetPoints, SetPoints, false);
        counterHover = transform.Find("PointsCounter/Icon").GetComponent<HoverToolTip>();
        counterHover.headerToDisplay = LocalizationManager.GetLocalizedValue("NegotiationPointsUI.cs.key.0");

        successSlider = transform.Find("SuccessSlider").GetComponent<GenericSlider>();
        successLabel = transform.Find("SuccessLabel").GetComponent<TextMeshProUGUI>();
        
        signature = transform.Find("Signature/CEOSignature").gameObject;
        signatureName = transform.Find("Signature/CEOSignatureName").GetComponent<TextMeshProUGUI>();
        Utils.AttemptEnableDisableGameObject(signature, false);

        stempel = transform.Find("Stempel").GetComponent<TextMeshProUGUI>();
        Utils.AttemptEnableDisableGameObject(stempel.gameObject, false);
        
        panelAnimation = transform.GetComponent<PanelAnimationHandler>();
    }

    #region Display NegotiationsUI
    public void ShowHidePanel(bool status, bool instantClose = false)
    {
        // Repeat calls with the current state do nothing, so the animation is never restarted.
        if (isDisplayed == status)
        {
            return;
        }
        
        isDisplayed = status;

        if (isDisplayed)
        {
            Utils.AttemptEnableDisableGameObject(gameObject, status);
            panelAnimation.EnableDisableAnimation(status);
        }
        else
        {
            if (instantClose)
            {
                // An instant close resets the animation to its first state and skips the hide
                // animation.
                panelAnimation.ForceSetAnimationIndexState(0);
                ClosePanel(false);
            }
            else
            {
                // ClosePanel runs as the animation callback, so sliders are destroyed only after
                // the hide animation ends.
                panelAnimation.EnableDisableAnimation(status, ClosePanel);
            }
        }
    }
    
    private void ClosePanel(bool status)
    {
        if (awaitingReponse)
        {
            // Closing mid-wait still charges the points spent on the offer that was sent.
            FinalizeNegotiation();
            StopCoroutine(RotateArrow());
            awaitingReponse = false;
        }
        
        DestroySliders();
        Utils.AttemptEnableDisableGameObject(gameObject, status);
    }


    #endregion

    public void SetValues(BusinessModel business)
    {
        currentBusiness = business;

        // A null business is stored, but no UI is built for it.
        if (currentBusiness == null)
        {
            return;
        }
        
        ResetElements();
        
        DestroySliders();

        //set header and points(success chance, max points available)
        pointsCounter.Value = 0;
        // The tooltip lists global points and this business's specific points.
        counterHover.textToDisplay = LocalizationManager.GetLocalizedValue("NegotiationPointsUI.cs.key.1") + "\n\n";
        counterHover.textToDisplay += SingletonNonDestroy<BusinessController>.Instance.GetGlobalNegotiationPointsString() + "\n";
        counterHover.textToDisplay += SingletonNonDestroy<BusinessController>.Instance.GetNegotiationPointsString(business.specificNegotiationPoints, SingletonNonDestroy<DataPlaceholderColors>.Instance.lightBlue);

        header.text = LocalizationManager.GetLocalizedValueVariables("NegotiationUI.cs.key.0", new []{business.businessName, GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.airportName});
        
        //set signature
        signatureName.text = LocalizationManager.GetLocalizedValueVariables("SelectedContractUI.cs.key.key-signature", new[] { business.businessContactName });
        
        //Nego Container
        NegotiationValue[] negotiationValues = business.GetNegotiationValues();

        
        // One container per negotiation value. Each one calls SetNegotiationValues when its value
        // changes.
        negotiationContainers = new NegotiationSliderContainer[negotiationValues.Length];

        for (int i = 0; i < negotiationValues.Length; i++)
        {
            negotiationContainers[i] = Instantiate(sliderContainer, sliderGrid).GetComponentInChildren<NegotiationSliderContainer>(true);
            negotiationContainers[i].SetContainer(negotiationValues[i], SetNegotiationValues);
        }

        // Clearing first keeps listeners from stacking when SetValues runs again, for example
        // through ResetNegotiation.
        sendOfferButton.onClick.RemoveAllListeners();
        sendOfferButton.onClick.AddListener(() =>
        {
            if (awaitingReponse)
            {
                return;
            }
            awaitingReponse = true;
            StartCoroutine(WaitForAnswer(failChance));
            StartCoroutine(RotateArrow());
        });

        // Points can come from both pools. With 4 global points and 2 business points, the counter
        // allows 0 to 6.
        int maxPointsAvailable = SingletonNonDestroy<BusinessController>.Instance.NegotiationPoints + business.NegotiationPoints;

        pointsCounter.Max = maxPointsAvailable;
        pointsCounter.SetText(pointsCounter.Value + "/" + pointsCounter.Max);
        // Sets the initial fail chance and label before the player touches anything.
        SetNegotiationValues();
    }

    private IEnumerator WaitForAnswer(float risk)
    {
        Utils.AttemptEnableDisableGameObject(loadingIcon.gameObject, true);
        buttonText.text = "";
        
        //send offer
        bool success = !Utils.ChanceOccured(failChance);
        
        // The outcome is decided and reported at once. The delay and stamp that follow only
        // present the result.
        SingletonNonDestroy<BusinessController>.Instance.NegotiateBusiness(currentBusiness.contract, success);

        if (success)
        {
            for (int i = 0; i < negotiationContainers.Length; i++)
            {
                // On acceptance, each container applies its chosen value.
                negotiationContainers[i].SetNegotiationValue();
            }
        }

        
        //awaiting business response
        float responseTime = risk * 3 + 0.5f; //business respond speed
        
        // Real-time wait, so it runs even when the game's time scale is changed. With a fail
        // chance of 0.2 the wait is 0.2 × 3 + 0.5 = 1.1 seconds.
        yield return new WaitForSecondsRealtime(responseTime);
        
        awaitingReponse = false;

        // When the panel was hidden during the wait, the stamp and signature are skipped, but
        // points are still charged below.
        if (isDisplayed)
        {
            Utils.AttemptEnableDisableGameObject(stempel.gameObject, true);
            
            Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.StampDocument);
            
            stempel.text = "[";
            
            if (success)
            {
                stempel.text += LocalizationManager.GetLocalizedValue("generic.key.accepted");
                stempel.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGreen;

                yield return new WaitForSecondsRealtime(0.25f);
                
                Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.SignContract);
                
                yield return new WaitForSecondsRealtime(0.25f);
                
                signature.SetActive(true);
                
                yield return new WaitForSecondsRealtime(1.5f);
            }
            else
            {
                stempel.text += LocalizationManager.GetLocalizedValue("generic.key.declined");
                stempel.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.darkRed;

                yield return new WaitForSecondsRealtime(1.75f);
            }
            
            stempel.text += "]";
        }
        //business has responded

        FinalizeNegotiation();
        
        // Stops here when SetValues(null) cleared the business during the wait.
        if (currentBusiness == null)
        {
            yield break;
        }
        
        Singleton<SelectedContractUI>.Instance.SetContractPanelValues(currentBusiness, true, ManagementPanelController.Instance.transform);
        ContractPanelUI.Instance.LoadPanel();
        
        ShowHidePanel(false);
        
        // Afterwards the maximum is set to the global pool alone.
        pointsCounter.Max = SingletonNonDestroy<BusinessController>.Instance.NegotiationPoints;
        pointsCounter.SetText(pointsCounter.Value + "/" + pointsCounter.Max);
        
        Utils.AttemptEnableDisableGameObject(loadingIcon.gameObject, false);
        buttonText.text = LocalizationManager.GetLocalizedValue("generic.key.send-offer");

        yield return null;
    }

    public void FinalizeNegotiation()
    {
        // Charges each spent point to the business's own pool first, then the rest to the global
        // pool. For example, with 3 spent and the business holding 1, one point comes from the
        // business; on the next pass it has 0, so 3 − 1 = 2 are taken from the global pool.
        int attempts = pointsCounter.Value;
        for (int i = 0; i < attempts; i++)
        {
            if (currentBusiness.NegotiationPoints > 0)
            {
                currentBusiness.RemoveSpecificNegotiationPoints(1);
            }
            else
            {
                SingletonNonDestroy<BusinessController>.Instance.RemoveNegotiationPoints(attempts - i);
                return;
            }
        }
    }

    private IEnumerator RotateArrow()
    {
        // Stops when the reply arrives or the panel is hidden.
        while (awaitingReponse && isDisplayed)
        {
            loadingIcon.transform.Rotate(new Vector3(0f, 0f, rotationSpeed) * Time.fixedDeltaTime);
            yield return null;
        }
    }

    /// <summary>
    /// Combines the slider values into one weight around 0. For a positive container, the amount
    /// above 1 counts fully and the amount below 1 counts at one fifth. Negative containers are
    /// mirrored and subtracted. For example, a positive slider at 1.5 gives +0.5 and a negative
    /// slider at 1.5 gives −0.1, so the combined weight is 0.4 and the fail-rate call receives 1.4.
    /// </summary>
    public void SetNegotiationValues()
    {
        float combinedWeight = 0;
        float lowIterator = 5;
        
        for (int i = 0; i < negotiationContainers.Length; i++)
        {
            if (negotiationContainers[i].GetPositive())
            {
                float weight = negotiationContainers[i].GetValue() - 1;
                if (weight < 0)
                {
                    weight /= lowIterator;
                }
                combinedWeight += weight;
            }
            else
            {
                float weight = negotiationContainers[i].GetValue() - 1;
                if (weight > 0)
                {
                    weight /= lowIterator;
                }
                combinedWeight -= weight;
            }
        }

        // Points spent are passed along with the weight; failChance is a fraction, and the label
        // shows 1 − failChance as a percentage.
        failChance = SingletonNonDestroy<BusinessController>.Instance.CalculateNegotiationFailRate(combinedWeight + 1, pointsCounter.Value);
        
        successLabel.text = SingletonNonDestroy<BusinessController>.Instance.GetOfferLabel(failChance) + " (" + (1-failChance).ToString("P0") + ")";
        successSlider.SetSliderValue(1 - failChance);
        successSlider.SetDualSlider(0);
        
        pointsCounter.SetText(pointsCounter.Value + "/" + pointsCounter.Max);
    }

    private void ResetNegotiation()
    {
        // Reset is refused while an offer is pending, so the sliders the reply coroutine uses are
        // kept.
        if (awaitingReponse)
        {
            return;
        }
        // Rebuilding from the stored business resets the counter to 0 and recreates the sliders.
        SetValues(currentBusiness);
    }

    private void ResetElements()
    {
        Utils.AttemptEnableDisableGameObject(signature.gameObject, false);
        Utils.AttemptEnableDisableGameObject(stempel.gameObject, false);
        Utils.AttemptEnableDisableGameObject(loadingIcon.gameObject, false);
        buttonText.text = LocalizationManager.GetLocalizedValue("generic.key.send-offer");
    }

    private void DestroySliders()
    {
        // Destroys children from the last index down, so the loop never skips a child as the list
        // changes.
        for (int i = sliderGrid.childCount - 1; i >= 0; i--)
        {
            Destroy(sliderGrid.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// The counter's new value is ignored; the fail chance is recomputed from pointsCounter.Value.
    /// </summary>
    private void SetPoints(int points)
    {
        SetNegotiationValues();
    }
}
