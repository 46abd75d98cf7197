/*
 * Drives the construction management panel: it shows the construction queue state, contractor
 * deployment status, build statistics and the hired contractor's business details, and lets the
 * player choose how many contractors to deploy or dismiss with two counters. InitializePanel must
 * run first, because it sets the static Instance, wires the button listeners and builds both
 * counters that UpdatePanel and SetTexts read. LoadPanel refreshes everything in a fixed order,
 * and each counter change reruns UpdatePanel and SetTexts. A deploy or dismiss forwards the chosen
 * count to ConstructionController, zeroes both counters and reloads. All live figures are read
 * from singleton controllers on every refresh rather than cached here.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ConstructionPanelUI : MonoBehaviour
{
    /// <summary>
    /// Assigned in InitializePanel rather than on load, so it stays null until that method has run.
    /// </summary>
    public static ConstructionPanelUI Instance;
    [HideInInspector]
    public bool isDisplayed = false;

    [Header("--- Contractors ---")]
    public Button deployContractorsButton;
    /// <summary>
    /// Built in InitializePanel. UpdatePanel sets its Max, and its Value is the count that
    /// DeployContractors sends.
    /// </summary>
    GenericCounter deployCounter;
    public TextMeshProUGUI deployContractorsButtonText;
    public Button dismissContractorsButton;
    /// <summary>
    /// Built in InitializePanel. UpdatePanel sets its Max to the deployed count, and its Value is
    /// what DismissContractos sends.
    /// </summary>
    GenericCounter dismissCounter;
    public TextMeshProUGUI dismissContractorsButtonText;

    [Header("--- Building Activity ---")]
    public TextMeshProUGUI currentConstructionDemandText;

    [Header("--- Construction Statistics ---")]
    public TextMeshProUGUI contractorDeploymentStatusText;
    public TextMeshProUGUI totalObjectsToConstructText;
    public TextMeshProUGUI totalStructuresToConstructText;
    public TextMeshProUGUI totalItemToConstructText;
    public TextMeshProUGUI deployedContractorsText;
    public TextMeshProUGUI deployableContractorsText;

    [Header("--- Contractor Business ---")]
    public TextMeshProUGUI contractorBusinessName;
    public TextMeshProUGUI contractorBusinessSize;
    public TextMeshProUGUI maxDeployableContractosText;
    public TextMeshProUGUI hourlyCostPerContractorText;
    public TextMeshProUGUI businessContactText;
    public Image contractorBusinessLogo;
    public Button reviewContractButton;
    public Button signContractButton;
    public TextMeshProUGUI contractorContractStatusText;

    [Header("--- Audio ---")]
    public AudioClip dialContractorsSound;

    /// <summary>
    /// Upper bound for the deploy counter and for the deploy label logic. The null-conditional and
    /// null-coalescing operators make it 0 when no contractor is hired, instead of throwing.
    /// </summary>
    int MaxNbrOfContractorsToDeploy
    {
        get
        {
            return SingletonNonDestroy<BusinessController>.Instance.CurrentContractor?.NbrOfDeployableContractors ?? 0;
        }
    }
    /// <summary>
    /// Upper bound for the dismiss counter, taken from the deployed count recorded in the
    /// construction data.
    /// </summary>
    int MaxNbrOfContractorsToDismiss
    {
        get
        {
            return Singleton<ConstructionController>.Instance.constructionData.nbrOfDeployedContractors;
        }
    }

    public void InitializePanel()
    {
        Instance = this;

        deployContractorsButton.onClick.AddListener(() => { DeployContractors(); });
        // The counter is located by a fixed child path under this panel, and Transform.Find
        // returns null if that hierarchy changes. Both callbacks rerun UpdatePanel and then
        // SetTexts, so the counter's Max and the button label follow every change.
        deployCounter = new GenericCounter(transform.Find("ConstructionPanelViewport/ConstructionDisplay/ContractorButtons/DeployGroup/Counter"), 0, 0, 0, (int arg) => { UpdatePanel(); SetTexts(); }, (int arg) => { UpdatePanel(); SetTexts(); });

        dismissCounter = new GenericCounter(transform.Find("ConstructionPanelViewport/ConstructionDisplay/ContractorButtons/DismissGroup/Counter"), 0, 0, 0, (int arg) => { UpdatePanel(); SetTexts(); }, (int arg) => { UpdatePanel(); SetTexts(); });
        dismissContractorsButton.onClick.AddListener(() => { DismissContractos(); });
        reviewContractButton.onClick.AddListener(() => { ReviewContract(); });
    }
    /// <summary>
    /// Order matters here. SetPanelInteractionStatus enables the deploy and dismiss buttons
    /// whenever a contractor exists, and UpdatePanel runs last so that its SetButtonInteractable
    /// call narrows this to counters above zero. Moving UpdatePanel earlier would leave the buttons
    /// enabled at a zero count.
    /// </summary>
    public void LoadPanel()
    {
        SetPanelInteractionStatus();
        SetTexts();
        UpdatePanel();
    }
    public void UpdatePanel()
    {
        ContractorModel currentContractor = SingletonNonDestroy<BusinessController>.Instance.CurrentContractor;

        // Three cases. For example, a queue of 3 with 0 contractors in the airport gives the
        // orange message. A queue of 3 with ContractorsExistInWorld true and 2 in the airport
        // gives green. Anything else gives white, including an empty queue, or a non-empty queue
        // where ContractorsExistInWorld is false while the airport count is positive.
        if (Singleton<ConstructionController>.Instance.constructionData.GetConstructionOrderQueueCount() > 0 && Singleton<AirportController>.Instance.GetNumberOfContractorsInWorld() == 0)
        {
            currentConstructionDemandText.text = LocalizationManager.GetLocalizedValue("ConstructionPanelUI.cs.key.0"); //Construction queue is not empty, but no contractors have arrived yet...
            currentConstructionDemandText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.orange;
        }
        else if (Singleton<ConstructionController>.Instance.constructionData.GetConstructionOrderQueueCount() > 0 && Singleton<ConstructionController>.Instance.ContractorsExistInWorld() && Singleton<AirportController>.Instance.GetNumberOfContractorsInWorld() > 0)
        {
            currentConstructionDemandText.text = LocalizationManager.GetLocalizedValue("ConstructionPanelUI.cs.key.1"); //Construction queue is not empty and contractors are actively building the terminal.
            currentConstructionDemandText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
        }
        else
        {
            currentConstructionDemandText.text = LocalizationManager.GetLocalizedValue("ConstructionPanelUI.cs.key.2"); //Construction queue is empty, no contractors deployed... ready for more orders!
            currentConstructionDemandText.color = Color.white;
        }

        // Contractors
        if (Singleton<BuildingController>.Instance.CheckIfStructureTypeExistInWorld(Enums.StructureType.ContractorTransferSite) == false)
        {
            // This branch is checked first, so without a Contractor Transfer Site the red message
            // wins even when contractors are deployed or present.
            contractorDeploymentStatusText.text = LocalizationManager.GetLocalizedValue("ConstructionPanelUI.cs.key.3"); //No Contractor Transfer Site built, contractors cannot be deployed...
            contractorDeploymentStatusText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightRed;
        }
        else if (Singleton<ConstructionController>.Instance.ContractorsExistInWorld() == true)
        {
            // The colour is green whenever ContractorsExistInWorld is true, and only the text
            // depends on whether the airport count is above zero.
            contractorDeploymentStatusText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.lightGreen;
            if (Singleton<AirportController>.Instance.GetNumberOfContractorsInWorld() > 0)
            {
                contractorDeploymentStatusText.text = LocalizationManager.GetLocalizedValue("ConstructionPanelUI.cs.key.4"); //Contractors deployed and present on all job sites...
            }
            else
            {
                contractorDeploymentStatusText.text = LocalizationManager.GetLocalizedValue("ConstructionPanelUI.cs.key.5"); //Contractors deployed and on job site around the terminal...
            }
        }
        else
        {
            // With nothing deployed the colour is white, and the text still tells apart
            // contractors who are only inside the terminal.
            contractorDeploymentStatusText.color = Color.white;
            if (Singleton<AirportController>.Instance.GetNumberOfContractorsInWorld() > 0)
            {
                contractorDeploymentStatusText.text = LocalizationManager.GetLocalizedValue("ConstructionPanelUI.cs.key.6"); //No contractors deployed, only some in terminal...
            }
            else
            {
                contractorDeploymentStatusText.text = LocalizationManager.GetLocalizedValue("ConstructionPanelUI.cs.key.7"); //No Contractors deployed...
            }
        }

        //Construction Statistics
        totalObjectsToConstructText.text = Singleton<StatisticsRepository>.Instance.NbrOfObjectsToBuild.ToString();
        totalStructuresToConstructText.text = Singleton<StatisticsRepository>.Instance.nbrOfStructuresToBuild.ToString();
        totalItemToConstructText.text = Singleton<StatisticsRepository>.Instance.nbrOfItemsToBuild.ToString();
        // This shows the airport's in-world contractor count, not
        // constructionData.nbrOfDeployedContractors, which is the figure that caps dismissal.
        deployedContractorsText.text = Singleton<AirportController>.Instance.GetNumberOfContractorsInWorld().ToString();
        // Shows "0" rather than dereferencing a missing contractor.
        deployableContractorsText.text = currentContractor == null ? "0" : currentContractor.NbrOfDeployableContractors.ToString();

        // Set contractor business panel
        if (currentContractor != null)
        {
            contractorBusinessName.text = currentContractor.businessName;
            // Concatenates a localized label with the localized name of the business class enum.
            contractorBusinessSize.text = LocalizationManager.GetLocalizedValue("StandUI.cs.key.20") + LocalizationManager.GetGenericKeyFromEnum(currentContractor.businessClass, true);
            maxDeployableContractosText.text = LocalizationManager.GetLocalizedValue("ConstructionPanelUI.cs.key.11") + Utils.ToBold(currentContractor.maxContractors.ToString());
            hourlyCostPerContractorText.text = LocalizationManager.GetLocalizedValue("ConstructionPanelUI.cs.key.12") + " " + Utils.ToBold(Utils.GetCurrencyFormat(currentContractor.HourlyCostPerContractor, "C1"));
            businessContactText.text = LocalizationManager.GetLocalizedValue("ConstructionPanelUI.cs.key.14") + currentContractor.businessContactName;
            contractorBusinessLogo.sprite = currentContractor.BusinessLogo;
            // The counters only get a real range while a contractor is hired. Otherwise the else
            // branch pins both to 0.
            deployCounter.Max = MaxNbrOfContractorsToDeploy;
            dismissCounter.Max = MaxNbrOfContractorsToDismiss;
            // Although true is passed, SetButtonInteractable still disables each action button
            // whose counter is at 0.
            SetButtonInteractable(true);
        }
        else
        {
            deployCounter.Max = 0;
            dismissCounter.Max = 0;
            SetButtonInteractable(false);
        }
    }
    /// <summary>
    /// Sends the chosen deploy count to the construction controller and then resets and refreshes
    /// the panel.
    /// </summary>
    void DeployContractors()
    {
        // A zero count skips the controller call but still falls through to the reset and reload
        // below.
        if (deployCounter.Value > 0)
        {
            Singleton<ConstructionController>.Instance.DeployContractors(deployCounter.Value);
        }

        // Both counters are zeroed, not just the deploy one, so neither selection carries over
        // into the refreshed panel.
        deployCounter.Value = 0;
        dismissCounter.Value = 0;

        // The reload reapplies the counter maxima, the labels and the button states for the new
        // deployment numbers.
        LoadPanel();
    }
    /// <summary>
    /// Mirror of DeployContractors for dismissal, with the same zero-count skip, reset of both
    /// counters and reload.
    /// </summary>
    void DismissContractos()
    {
        if (dismissCounter.Value > 0)
        {
            Singleton<ConstructionController>.Instance.DismissContractors(dismissCounter.Value);
        }

        deployCounter.Value = 0;
        dismissCounter.Value = 0;

        LoadPanel();
    }
    public void ReviewContract()
    {
        // Passes the current contractor as it is, which may be null, together with the management
        // panel's transform.
        Singleton<SelectedContractUI>.Instance.SetContractPanelValues(SingletonNonDestroy<BusinessController>.Instance.CurrentContractor, true, ManagementPanelController.Instance.transform);
    }

    // If there is a contractor present, display the contractor's values.
    public void SetPanelInteractionStatus()
    {
        bool hasContractor = SingletonNonDestroy<BusinessController>.Instance.CurrentContractor != null;
        // The status text and the sign button appear only when no contractor is hired, while the
        // business details and the review button appear only when one is.
        Utils.AttemptEnableDisableGameObject(contractorContractStatusText.gameObject, !hasContractor);
        SetButtonInteractable(hasContractor);
        SetDeployInteractable(hasContractor);
        SetDismissInteractable(hasContractor);
        Utils.AttemptEnableDisableGameObject(contractorBusinessName.gameObject, hasContractor);
        Utils.AttemptEnableDisableGameObject(contractorBusinessSize.gameObject, hasContractor);
        Utils.AttemptEnableDisableGameObject(maxDeployableContractosText.gameObject, hasContractor);
        Utils.AttemptEnableDisableGameObject(hourlyCostPerContractorText.gameObject, hasContractor);
        Utils.AttemptEnableDisableGameObject(businessContactText.gameObject, hasContractor);
        Utils.AttemptEnableDisableGameObject(contractorBusinessLogo.gameObject, hasContractor);
        Utils.AttemptEnableDisableGameObject(reviewContractButton.gameObject, hasContractor);
        Utils.AttemptEnableDisableGameObject(signContractButton.gameObject, !hasContractor);
    }
    /// <summary>
    /// Each label checks the maximum first, then whether the counter has reached it, then the
    /// plural or singular case. For example, with a maximum of 5, a value of 5 gives the max text,
    /// a value of 1 gives the singular text, and 0 or 3 give the numeric text. With a maximum of 1
    /// and a value of 1, the max text wins over the singular text.
    /// </summary>
    void SetTexts()
    {
        // Set Deploy Counter Text Display
        if (MaxNbrOfContractorsToDeploy == 0)
        {
            deployContractorsButtonText.text = LocalizationManager.GetLocalizedValue("construction-panel-ui.key.all-deployed"); 
        }
        else if (deployCounter.Value >= MaxNbrOfContractorsToDeploy)
        {
            deployContractorsButtonText.text = LocalizationManager.GetLocalizedValueVariables("construction-panel-ui.key.deploy-max", new string[] { deployCounter.Value.ToString() });
        }
        else if (deployCounter.Value > 1 || deployCounter.Value == 0)
        {
            // A value of 0 and values above 1 share the numeric wording, so only exactly 1 falls
            // through to the singular key.
            deployContractorsButtonText.text = LocalizationManager.GetLocalizedValueVariables("construction-panel-ui.key.deploy-number", new string[] { deployCounter.Value.ToString() });
        }
        else
        {
            deployContractorsButtonText.text = LocalizationManager.GetLocalizedValue("construction-panel-ui.key.deploy-one");
        }

        // Set Dismiss Counter Text Display
        if (MaxNbrOfContractorsToDismiss == 0)
        {
            // A maximum of 0 means nothing is deployed, and that message overrides whatever the
            // counter holds.
            dismissContractorsButtonText.text = LocalizationManager.GetLocalizedValue("construction-panel-ui.key.no-to-dismiss");
        }
        else if (dismissCounter.Value >= MaxNbrOfContractorsToDismiss)
        {
            dismissContractorsButtonText.text = LocalizationManager.GetLocalizedValueVariables("construction-panel-ui.key.dismiss-max", new string[] { dismissCounter.Value.ToString() });
        }
        else if (dismissCounter.Value > 1 || dismissCounter.Value == 0)
        {
            dismissContractorsButtonText.text = LocalizationManager.GetLocalizedValueVariables("construction-panel-ui.key.dismiss-number", new string[] { dismissCounter.Value.ToString() });
        }
        else
        {
            dismissContractorsButtonText.text = LocalizationManager.GetLocalizedValue("construction-panel-ui.key.dismiss-one");
        }
    }
    /// <summary>
    /// Toggles the deploy action button together with both of the counter's step controls.
    /// </summary>
    void SetDeployInteractable(bool value)
    {
        deployContractorsButton.interactable = value;
        deployCounter.InteractableDecrease = value;
        deployCounter.InteractableIncrease = value;
    }
    /// <summary>
    /// Toggles the dismiss action button together with both of the counter's step controls.
    /// </summary>
    void SetDismissInteractable(bool value)
    {
        dismissContractorsButton.interactable = value;
        dismissCounter.InteractableDecrease = value;
        dismissCounter.InteractableIncrease = value;
    }
    /// <summary>
    /// The action buttons need both a hired contractor and a positive count. The counters' step
    /// controls are handled separately by SetDeployInteractable and SetDismissInteractable.
    /// </summary>
    void SetButtonInteractable(bool hasContractor)
    {
        deployContractorsButton.interactable = hasContractor && (deployCounter.Value > 0);
        dismissContractorsButton.interactable = hasContractor && (dismissCounter.Value > 0);
    }
}
