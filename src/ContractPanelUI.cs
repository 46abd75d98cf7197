/*
 * The contract management panel. It lists either the contracts on offer or those already accepted,
 * and a dropdown filters them by business type. List entries come from an object pool. Each
 * rebuild returns the current entries to the pool and fetches new ones for the matching
 * businesses. InitializePanel must run first, because it looks up the UI children, wires the
 * dropdown and switch events and creates the pool. The load, accept, reject and cancel actions
 * then rebuild the list while the panel is shown. The panel also shows the contract star rating
 * and negotiation points, and it controls an auto-negotiation switch that works only when a CFO is
 * employed.
 */
using Michsky.UI.ModernUIPack;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ContractPanelUI : MonoBehaviour
{
    /// <summary>
    /// Set in InitializePanel, not in Awake, so it stays null until that method has run.
    /// </summary>
    public static ContractPanelUI Instance;

    public bool isDisplayed;
    /// <summary>
    /// Chooses which list GenerateContainers asks BusinessController for. The parameterless
    /// LoadPanel keeps the last choice.
    /// </summary>
    private bool displayAcceptedContracts = false;

    private Transform contractList;
    public GameObject contractContainerPrefab;

    private TMP_Dropdown sortByContractTypeDropdown;
    private TextMeshProUGUI sortByContractTypeDropdownLabel;
    /// <summary>
    /// Unspecified means no filter, so every business type is shown.
    /// </summary>
    private Enums.BusinessType searchCategory = Enums.BusinessType.Unspecified;

    private System.Action<Enums.BusinessClass> setContractStars;
    private NegotiationPointsUI negotiationPointsUI;
    private SwitchManager autoNegotiateToggle;

    /// <summary>
    /// Supplies the entry objects. Entries that are not shown are parented under poolTransform.
    /// </summary>
    private PoolHandler<ContractGridContainerUI> pool;
    private Transform poolTransform;

    public void InitializePanel()
    {
        Instance = this;

        // The interaction bar is found by name from ManagementPanelController, so that controller
        // must be set up before this runs.
        Transform earnInteractionBar = ManagementPanelController.Instance.interactionBarTransforms.Find("EconomyInteractionBar");

        setContractStars = earnInteractionBar.Find("ContractRating").GetComponent<StarRatingUI>().SetContractStars;
        negotiationPointsUI = new NegotiationPointsUI(earnInteractionBar.Find("NegotiationPoints"));
        autoNegotiateToggle = earnInteractionBar.Find("AutoNegotiationSlider/StandardSwitch").GetComponent<SwitchManager>();
        autoNegotiateToggle.toggleEvent = SetAutoNegotiation;

        contractList = transform.Find("ContractDisplay/ScrollView/ContractList");
        poolTransform = transform.Find("PoolTransform");

        sortByContractTypeDropdown = earnInteractionBar.Find("SortByContractTypeDropdown").GetComponent<TMP_Dropdown>();
        sortByContractTypeDropdownLabel = sortByContractTypeDropdown.transform.Find("Label").GetComponent<TextMeshProUGUI>();
        // Any change to the filter rebuilds the list. SortContractsByType reads the new selection
        // during that rebuild.
        sortByContractTypeDropdown.onValueChanged.AddListener(delegate {
            GenerateContainers();
        });

        // The option texts are stored as localization keys and replaced here with their localized
        // text. SortContractsByType compares against localized strings, so the filter only matches
        // after this step.
        for (int i = 0; i < sortByContractTypeDropdown.options.Count; i++)
        {
            sortByContractTypeDropdown.options[i].text = LocalizationManager.GetLocalizedValue(sortByContractTypeDropdown.options[i].text);
        }

        pool = new PoolHandler<ContractGridContainerUI>(contractContainerPrefab, poolTransform, 8, true);
        // Removes any entries already placed under the list in the scene, so only pooled entries
        // show up.
        DestroyContainers();
    }

    public void LoadPanel()
    {
        isDisplayed = true;

        // The Display methods already rebuild the list. The later GenerateContainers call rebuilds
        // it again, and ClearContainers prevents duplicate entries.
        if (displayAcceptedContracts)
        {
            DisplayAcceptedContracts();
        }
        else
        {
            DisplayOfferedContracts();
        }

        setContractStars(SingletonNonDestroy<BusinessController>.Instance.GetHighestBusinessClassByAirportRating());
        // Sets the switch to the stored flag without firing toggleEvent. SetAutoNegoitiationToggle
        // below may then override it, depending on whether a CFO is employed.
        autoNegotiateToggle.ToggleNoInvoke = Singleton<AirportController>.Instance.AirportData.autoNegotiateContracts;

        UpdateNegotiationPoints();
        GenerateContainers();
        SetAutoNegoitiationToggle();
    }

    /// <summary>
    /// Same as LoadPanel(), except the caller picks the list. The Display methods store that choice
    /// for later parameterless loads.
    /// </summary>
    public void LoadPanel(bool displayAcceptedContracts)
    {
        isDisplayed = true;

        if (displayAcceptedContracts)
        {
            DisplayAcceptedContracts();
        }
        else
        {
            DisplayOfferedContracts();
        }

        setContractStars(SingletonNonDestroy<BusinessController>.Instance.GetHighestBusinessClassByAirportRating());
        autoNegotiateToggle.ToggleNoInvoke = Singleton<AirportController>.Instance.AirportData.autoNegotiateContracts;

        UpdateNegotiationPoints();
        GenerateContainers();
        SetAutoNegoitiationToggle();
    }

    public void UpdatePanel()
    {
        // Only the offered list is rebuilt on update. An accepted list that is already shown stays
        // as it is, but the star rating is still refreshed.
        if (isDisplayed && !displayAcceptedContracts)
        {
            GenerateContainers();
        }
        if (isDisplayed)
        {
            setContractStars(SingletonNonDestroy<BusinessController>.Instance.GetHighestBusinessClassByAirportRating());
        }
    }

    private void UpdateNegotiationPoints()
    {
        negotiationPointsUI.SetNegotiationPoints(SingletonNonDestroy<BusinessController>.Instance.globalNegotiationPoints, SingletonNonDestroy<BusinessController>.Instance.NegotiationPoints, true, true);
    }

    private void DisplayAcceptedContracts()
    {
        displayAcceptedContracts = true;
        GenerateContainers();
    }

    private void DisplayOfferedContracts()
    {
        displayAcceptedContracts = false;
        GenerateContainers();
    }

    public void AcceptContract(string businessReferenceID)
    {
        SingletonNonDestroy<BusinessController>.Instance.AcceptContract(businessReferenceID);

        if (isDisplayed)
        {
            GenerateContainers();
        }

        Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.SignContract);
    }

    public void RejectContract(string businessReferenceID)
    {
        // A rejected offer is only removed from the business list. Its CancelContract is not
        // called.
        BusinessModel business = SingletonNonDestroy<BusinessController>.Instance.GetBusinessModelByReferenceID<BusinessModel>(businessReferenceID);
        SingletonNonDestroy<BusinessController>.Instance.RemoveFromBusinessList(business);
        Singleton<UIController>.Instance.HideAllObjectPanels();

        if (isDisplayed)
        {
            GenerateContainers();
        }

        Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.CancelContract);
    }

    public void CancelContract(string businessReferenceID)
    {
        BusinessModel business = SingletonNonDestroy<BusinessController>.Instance.GetBusinessModelByReferenceID<BusinessModel>(businessReferenceID);

        // A reference ID with no matching business just closes the dialog.
        if (business == null)
        {
            DialogPanel.Instance.HidePanel();
        }
        else if (business.CanCancelContract())
        {
            business.CancelContract();
            Singleton<UIController>.Instance.HideAllObjectPanels();

            if (isDisplayed)
            {
                GenerateContainers();
            }

            Singleton<AudioController>.Instance.PlayAudio(Enums.AudioClip.CancelContract);
        }
        else
        {
            // When cancelling is not allowed, a warning appears. Contractors get their own message
            // key, and every other type gets a shared one.
            if (business is ContractorModel)
            {
                GameMessagePanelUI.Instance.ShowTextMiddle(LocalizationManager.GetLocalizedValue("ContractPanelUI.cs.key.0"), Color.white, true, SingletonNonDestroy<DataPlaceholderColors>.Instance.NotLegalOverlayColor, 4f);
            }
            else
            {
                GameMessagePanelUI.Instance.ShowTextMiddle(LocalizationManager.GetLocalizedValue("ContractPanelUI.cs.key.7"), Color.white, true, SingletonNonDestroy<DataPlaceholderColors>.Instance.NotLegalOverlayColor, 4f);
            }
        }
    }

    private void SetAutoNegoitiationToggle()
    {
        // Auto-negotiation needs a CFO. Without one, the switch is locked off and the stored flag
        // is cleared.
        if (Singleton<AirportController>.Instance.GetExecutiveByType(Enums.EmployeeType.CFO) != null)
        {
            autoNegotiateToggle.Interactable = true;
            autoNegotiateToggle.Toggle = Singleton<AirportController>.Instance.AirportData.autoNegotiateContracts;
        }
        else
        {
            autoNegotiateToggle.Interactable = false;
            autoNegotiateToggle.Toggle = false;
            Singleton<AirportController>.Instance.AirportData.autoNegotiateContracts = false;
        }
    }

    private void SetAutoNegotiation(bool value)
    {
        Singleton<AirportController>.Instance.AirportData.autoNegotiateContracts = value;
    }

    private readonly List<ContractGridContainerUI> currentlyDisplayedContracts = new List<ContractGridContainerUI>();

    /// <summary>
    /// Clears the list first, refreshes the filter from the dropdown, then adds one pooled entry
    /// per business that passes the filter, in the order BusinessController returns them. If the
    /// pool cannot supply an object, that business is skipped.
    /// </summary>
    private void GenerateContainers()
    {
        ClearContainers();
        SortContractsByType();
        List<BusinessModel> contractsToGenerate = SingletonNonDestroy<BusinessController>.Instance.GetArrayOfBusinessesForContractList(displayAcceptedContracts);

        for (int i = 0; i < contractsToGenerate.Count; i++)
        {
            if (searchCategory == contractsToGenerate[i].businessType || searchCategory == Enums.BusinessType.Unspecified)
            {
                if (pool.TryGetPoolObject(true, out ContractGridContainerUI container))
                {
                    container.SetContainerValues(contractsToGenerate[i]);
                    container.transform.SetParent(contractList);
                    container.transform.SetAsLastSibling();
                    container.transform.localScale = Vector3.one;

                    currentlyDisplayedContracts.Add(container);
                }
            }
        }
    }

    private void ClearContainers()
    {
        // The count is read once before the loop. The list is emptied only after every entry has
        // gone back to the pool.
        for (int i = currentlyDisplayedContracts.Count, j = 0; j < i; j++)
        {
            currentlyDisplayedContracts[j].transform.SetParent(poolTransform);
            pool.ReturnPoolObject(currentlyDisplayedContracts[j]);
        }

        currentlyDisplayedContracts.Clear();
    }

    private void DestroyContainers()
    {
        for (int i = 0; i < contractList.childCount; i++)
        {
            Destroy(contractList.GetChild(i).gameObject);
        }
    }

    private void SortContractsByType()
    {
        // Reads the selected option's text and also writes it into the dropdown label, after a
        // localized prefix.
        string sortBy = sortByContractTypeDropdown.options[sortByContractTypeDropdown.value].text;
        sortByContractTypeDropdownLabel.text = LocalizationManager.GetLocalizedValue("ContractPanelUI.cs.key.8") + sortBy;

        // Matches the localized text against each category's key. Text that matches none leaves
        // the previous filter in place.
        if (sortBy.Equals(LocalizationManager.GetLocalizedValue("generic.key.all")))
        {
            searchCategory = Enums.BusinessType.Unspecified;
        }
        else if (sortBy.Equals(LocalizationManager.GetLocalizedValue("generic.key.contractors")))
        {
            searchCategory = Enums.BusinessType.Contractor;
        }
        else if (sortBy.Equals(LocalizationManager.GetLocalizedValue("generic.key.airlines")))
        {
            searchCategory = Enums.BusinessType.Airline;
        }
        else if (sortBy.Equals(LocalizationManager.GetLocalizedValue("generic.key.fuel-suppliers")))
        {
            searchCategory = Enums.BusinessType.AviationFuelSupplier;
        }
        else if (sortBy.Equals(LocalizationManager.GetLocalizedValue("generic.key.catering-food-suppliers")))
        {
            searchCategory = Enums.BusinessType.CateringFoodSupplier;
        }
        else if (sortBy.Equals(LocalizationManager.GetLocalizedValue("generic.key.de-icing-fluid-suppliers")))
        {
            searchCategory = Enums.BusinessType.DeicingFluidSupplier;
        }
    }
}
