/*
 * Builds and maintains an upgrade panel listing the options for a selected runway, stand or runway
 * entrance. A caller first passes the selection to a SetUpgradePanel overload, which records the
 * first item and rebuilds the list. TogglePanel then opens the panel under a given transform and
 * starts a coroutine that calls RefreshPanel every three seconds. RefreshPanel re-reads the
 * multi-selection from SelectionController, so the listed options and summed costs follow the
 * current selection. Each option is a clone of a prefab, given a cost, a localized label and an
 * action to run when chosen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StructureUpgradeUI : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to whichever instance woke last; other code reaches the panel
    /// through it.
    /// </summary>
    public static StructureUpgradeUI Instance;
    /// <summary>
    /// Holds the first item passed to SetUpgradePanel; RefreshPanel checks its runtime type to
    /// decide which builder to run.
    /// </summary>
    private PlaceableObject currentStructure;
    /// <summary>
    /// Parent for every cloned option; DestroyAllContainers clears its children before each
    /// rebuild.
    /// </summary>
    private Transform upgradeList;
    private RectTransform rect;
    /// <summary>
    /// Prefab cloned once per option; it must carry a StructureUpgradeContainerUI component, or the
    /// GetComponent call in InstantiateUpdgradeContainer returns null.
    /// </summary>
    public GameObject upgradeContainer;

    void Awake()
    {
        Instance = this;
        // The list is found by a fixed child path; if the hierarchy changes, Find returns null and
        // reading its transform throws here.
        upgradeList = transform.Find("DataDisplay/Upgrades/ContainerList/List").transform;
        rect = GetComponent<RectTransform>();
        // Runs after upgradeList is assigned, because HidePanel calls DestroyAllContainers, which
        // reads upgradeList. The panel therefore starts hidden and empty.
        HidePanel();
    }

    public void TogglePanel(Transform currentTransform)
    {
        // Opening reparents the panel under the given transform and starts the refresh loop.
        // Closing leaves currentStructure and the listed options in place.
        if (!gameObject.activeInHierarchy)
        {
            Utils.AttemptEnableDisableGameObject(gameObject, true);
            transform.SetParent(currentTransform);
            // A new refresh coroutine is started on each opening. Unity stops a GameObject's
            // coroutines when it is deactivated, so the loops do not pile up across toggles.
            StartCoroutine(UpdateStatus());
        }
        else
        {
            transform.SetParent(transform.parent);
            Utils.AttemptEnableDisableGameObject(gameObject, false);
        }
        // Runs on both opening and closing, resetting the panel's local offset and size delta
        // relative to whatever parent it now has.
        rect.localPosition = Vector3.zero;
        rect.sizeDelta = Vector2.zero;
    }

    public void SetUpgradePanel(params RunwayModel[] rm)
    {
        // The array must hold at least one runway, or rm[0] throws. The whole array is still
        // passed on so that costs can be summed over every selected runway.
        currentStructure = rm[0];
        DestroyAllContainers();
        AddUpgradeContainers(rm);
    }

    public void SetUpgradePanel(params StandModel[] sm)
    {
        // As with runways, the first stand decides which options are shown, and all stands feed
        // the cost sums.
        currentStructure = sm[0];
        DestroyAllContainers();
        AddUpgradeContainers(sm);
    }

    public void SetUpgradePanel(RunwayEntrance entrance)
    {
        // Entrances are handled one at a time; RefreshPanel never looks up a multi-selection for
        // them.
        currentStructure = entrance;
        DestroyAllContainers();
        AddUpgradeContainers(entrance);
    }

    private void AddUpgradeContainers(params RunwayModel[] runways)
    {
        // stuff is always the same within this array due to how its selected
        RunwayModel runway = runways[0];
        // A null first runway yields an empty list, since DestroyAllContainers has already run.
        if (runway == null) { return; }
        // This project gates every option that moves a foundation or entrance to its highest tier.
        bool hasStructuralEngineering = Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.StructuralEngineering);
        {
            // This project unlocks the bird strike option at a flat cost of 15000, whatever the
            // foundation.
            bool birdStrikePreventionSystemUnlocked = Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.EmergencyUnits);
            if (birdStrikePreventionSystemUnlocked)
            {
                InstantiateUpdgradeContainer(15000, LocalizationManager.GetLocalizedValue("object-name.key.bsps"), runway.BuildBirdStrikePreventionSystem);
            }
        }
        // Grass runways are offered only upgrades. Every other foundation gets the lights and PAPI
        // options, plus a branch for concrete and one for everything else.
        switch (runway.Foundation)
        {
            case Enums.FoundationType.Grass:
                // The label joins two localized strings. The second is filled with a sign and a
                // percentage, where 0.5f with format "P0" renders as 50 percent in the current
                // culture.
                InstantiateUpdgradeContainer(GetRunwaysUpgradeCost(Enums.FoundationType.Asphalt, runways), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.6") + " " + LocalizationManager.GetLocalizedValueVariables("StructureUpgradeUI.cs.key.3", new string[] { "+", 0.5f.ToString("P0") }), delegate { runway.UpgradeRunway(Enums.FoundationType.Asphalt); }); // to Asphalt
                {
                    // Entrance costs are summed across all selected runways for the quality this
                    // foundation pairs with, which is Low for grass.
                    float totalRunwaysEntranceUpgradeCost = 0;
                    for (int i = 0; i < runways.Length; i++)
                    {
                        totalRunwaysEntranceUpgradeCost += runways[i].GetEntranceUpgradeCost(Enums.QualityType.Low);
                    }
                    // The entrance option is left out when the summed cost is exactly zero.
                    if (totalRunwaysEntranceUpgradeCost != 0)
                    {
                        InstantiateUpdgradeContainer(totalRunwaysEntranceUpgradeCost, LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.2"), delegate { runway.UpgradeEntrances(Enums.QualityType.Low); }); // upgrade all entrances to low quality
                    }
                }
                if (hasStructuralEngineering)
                {
                    InstantiateUpdgradeContainer(GetRunwaysUpgradeCost(Enums.FoundationType.Concrete, runways), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.7") + " " + LocalizationManager.GetLocalizedValueVariables("StructureUpgradeUI.cs.key.3", new string[] { "+", 0.75f.ToString("P0") }), delegate { runway.UpgradeRunway(Enums.FoundationType.Concrete); }); // to Concrete
                }
                break;
            default:
                // Base cost of approach lights. Adding them costs 10000, and removing them is
                // listed at a tenth of that, 1000, with the refund flag set.
                float cost = 10000f;
                if (!runway.hasApproachLights)
                {
                    // Lights can only be added once the advanced runway lights project is
                    // complete; removing them has no such gate.
                    if (Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.AdvanceRunwayLights))
                    {
                        InstantiateUpdgradeContainer(cost, LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.0"), () => { runway.AddApproachLights(cost); }); // Add approach lights for landing aircraft
                    }
                }
                else
                {
                    // The displayed amount is cast to int, so 10000 / 10 shows as 1000. The action
                    // receives the float value cost / 10.
                    InstantiateUpdgradeContainer((int)(cost / 10), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.1"), () => { runway.RemoveApproachLights(cost / 10); }, true); // Remove approach lights refund a small portion of the lights cost once the user does remove it
                }
                {
                    // The PAPI price comes from the shared object description for that structure
                    // type rather than from the runway.
                    float papiCost = ObjectDescriptionController.GetObjectDescription(Enums.StructureType.PAPI).ObjectCost;
                    InstantiateUpdgradeContainer(papiCost, LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.8"), runway.BuildPapiLights); // Add approach lights for landing aircraft
                }
                // Concrete runways may drop to asphalt, or to grass when small, and their
                // entrances pair with High quality.
                if (runway.Foundation == Enums.FoundationType.Concrete)
                {
                    InstantiateUpdgradeContainer(GetRunwaysUpgradeCost(Enums.FoundationType.Asphalt, runways), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.9") + " " + LocalizationManager.GetLocalizedValueVariables("StructureUpgradeUI.cs.key.3", new string[] { "-", 0.5f.ToString("P0") }), delegate { runway.UpgradeRunway(Enums.FoundationType.Asphalt); }); // downgrade to asphalt
                    if (runway.objectSize == Enums.ThreeStepScale.Small)
                    {
                        // The grass downgrade is shown as minus 75 percent from concrete, while
                        // the same move from asphalt further down is shown as minus 50 percent.
                        InstantiateUpdgradeContainer(GetRunwaysUpgradeCost(Enums.FoundationType.Grass, runways), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.11") + " " + LocalizationManager.GetLocalizedValueVariables("StructureUpgradeUI.cs.key.3", new string[] { "-", 0.75f.ToString("P0") }), delegate { runway.UpgradeRunway(Enums.FoundationType.Grass); }); // downgrade to grass
                    }
                    {
                        float totalRunwaysEntranceUpgradeCost = 0;
                        for (int i = 0; i < runways.Length; i++)
                        {
                            totalRunwaysEntranceUpgradeCost += runways[i].GetEntranceUpgradeCost(Enums.QualityType.High);
                        }
                        if (totalRunwaysEntranceUpgradeCost != 0)
                        {
                            InstantiateUpdgradeContainer(totalRunwaysEntranceUpgradeCost, LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.2"), delegate { runway.UpgradeEntrances(Enums.QualityType.High); }); // upgrade all entrances to high quality
                        }
                    }
                }
                else
                {
                    {
                        // Non-concrete, non-grass foundations, such as asphalt, pair with
                        // Medium-quality entrances.
                        float totalRunwaysEntranceUpgradeCost = 0;
                        for (int i = 0; i < runways.Length; i++)
                        {
                            totalRunwaysEntranceUpgradeCost += runways[i].GetEntranceUpgradeCost(Enums.QualityType.Medium);
                        }
                        if (totalRunwaysEntranceUpgradeCost != 0)
                        {
                            InstantiateUpdgradeContainer(totalRunwaysEntranceUpgradeCost, LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.2"), delegate { runway.UpgradeEntrances(Enums.QualityType.Medium); }); // upgrade all entrances to medium quality
                        }
                    }
                    // Only small runways may be taken down to grass.
                    if (runway.objectSize == Enums.ThreeStepScale.Small)
                    {
                        InstantiateUpdgradeContainer(GetRunwaysUpgradeCost(Enums.FoundationType.Grass, runways), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.11") + " " + LocalizationManager.GetLocalizedValueVariables("StructureUpgradeUI.cs.key.3", new string[] { "-", 0.5f.ToString("P0") }), delegate { runway.UpgradeRunway(Enums.FoundationType.Grass); }); // downgrade to grass
                    }
                    if (hasStructuralEngineering)
                    {
                        InstantiateUpdgradeContainer(GetRunwaysUpgradeCost(Enums.FoundationType.Concrete, runways), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.10") + " " + LocalizationManager.GetLocalizedValueVariables("StructureUpgradeUI.cs.key.3", new string[] { "+", 0.5f.ToString("P0") }), delegate { runway.UpgradeRunway(Enums.FoundationType.Concrete); }); // to Concrete
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Sums the cost of moving each runway to upgradeType and skips runways already on it. For
    /// example, with one grass and one asphalt runway and a target of Asphalt, only the grass
    /// runway's GetUpgradeCost(Asphalt) is counted.
    /// </summary>
    float GetRunwaysUpgradeCost(Enums.FoundationType upgradeType, params RunwayModel[] runways)
    {
        float totalRunwaysUpgradeType = 0;
        for (int i = 0; i < runways.Length; i++)
        {
            if (runways[i].Foundation != upgradeType)
            {
                totalRunwaysUpgradeType += runways[i].GetUpgradeCost(upgradeType);
            }
        }
        return totalRunwaysUpgradeType;
    }

    /// <summary>
    /// Stands have no null guard, so an empty array or a null first stand throws here. Options
    /// depend on the first stand's size and then its foundation.
    /// </summary>
    private void AddUpgradeContainers(params StandModel[] stands)
    {
        bool hasStructuralEngineering = Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.StructuralEngineering);
        var stand = stands[0];
        // Small stands can move between all three foundations. Every other size switches only
        // between asphalt and concrete, and may also be offered the jetway option.
        switch (stand.objectSize)
        {
            case Enums.ThreeStepScale.Small:
                switch (stand.Foundation)
                {
                    case Enums.FoundationType.Grass:
                        // Each foundation change also sets a quality: asphalt goes with Medium,
                        // concrete with High and grass with Low.
                        InstantiateUpdgradeContainer(GetStandsFoundationCost(Enums.FoundationType.Asphalt, stands), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.6") + " " + LocalizationManager.GetLocalizedValueVariables("StructureUpgradeUI.cs.key.3", new string[] { "+", 0.2f.ToString("P0") }), delegate { stand.UpgradeFoundation(Enums.FoundationType.Asphalt, Enums.QualityType.Medium); }); // to Asphalt medium
                        if (hasStructuralEngineering)
                        {
                            InstantiateUpdgradeContainer(GetStandsFoundationCost(Enums.FoundationType.Concrete, stands), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.7") + " " + LocalizationManager.GetLocalizedValueVariables("StructureUpgradeUI.cs.key.3", new string[] { "+", 0.4f.ToString("P0") }), delegate { stand.UpgradeFoundation(Enums.FoundationType.Concrete, Enums.QualityType.High); }); // to Concrete
                        }
                        break;
                    case Enums.FoundationType.Asphalt:
                        InstantiateUpdgradeContainer(GetStandsFoundationCost(Enums.FoundationType.Grass, stands), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.11") + " " + LocalizationManager.GetLocalizedValueVariables("StructureUpgradeUI.cs.key.3", new string[] { "-", 0.2f.ToString("P0") }), delegate { stand.UpgradeFoundation(Enums.FoundationType.Grass, Enums.QualityType.Low); }); // downgrade to grass low
                        if (hasStructuralEngineering)
                        {
                            InstantiateUpdgradeContainer(GetStandsFoundationCost(Enums.FoundationType.Concrete, stands), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.10") + " " + LocalizationManager.GetLocalizedValueVariables("StructureUpgradeUI.cs.key.3", new string[] { "+", 0.25f.ToString("P0") }), delegate { stand.UpgradeFoundation(Enums.FoundationType.Concrete, Enums.QualityType.High); }); // to Concrete
                        }
                        break;
                    case Enums.FoundationType.Concrete:
                        InstantiateUpdgradeContainer(GetStandsFoundationCost(Enums.FoundationType.Grass, stands), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.11") + " " + LocalizationManager.GetLocalizedValueVariables("StructureUpgradeUI.cs.key.3", new string[] { "-", 0.4f.ToString("P0") }), delegate { stand.UpgradeFoundation(Enums.FoundationType.Grass, Enums.QualityType.Low); }); // downgrade to grass low
                        InstantiateUpdgradeContainer(GetStandsFoundationCost(Enums.FoundationType.Asphalt, stands), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.9") + " " + LocalizationManager.GetLocalizedValueVariables("StructureUpgradeUI.cs.key.3", new string[] { "-", 0.25f.ToString("P0") }), delegate { stand.UpgradeFoundation(Enums.FoundationType.Asphalt, Enums.QualityType.Medium); }); // downgrade to asphalt medium
                        break;
                }
                break;
            default:
                // A non-small stand on grass matches no case here and gets no foundation option,
                // though it can still reach the jetway option below.
                switch (stand.Foundation)
                {
                    case Enums.FoundationType.Asphalt:
                        if (hasStructuralEngineering)
                        {
                            InstantiateUpdgradeContainer(GetStandsFoundationCost(Enums.FoundationType.Concrete, stands), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.10"), delegate { stand.UpgradeFoundation(Enums.FoundationType.Concrete, Enums.QualityType.High); }); // to Concrete
                        }
                        break;
                    case Enums.FoundationType.Concrete:
                        InstantiateUpdgradeContainer(GetStandsFoundationCost(Enums.FoundationType.Asphalt, stands), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.9"), delegate { stand.UpgradeFoundation(Enums.FoundationType.Asphalt, Enums.QualityType.Medium); }); // downgrade to asphalt medium 
                        break;
                }
                // Holds the jetway option's label, chosen by whether the first stand already has a
                // jetway.
                string jetwayRemote = "";
                // Remote stands never get the jetway option, and the floor construction permit
                // project must be complete.
                if (!stand.isRemote && Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.FloorConstructionPermit))
                {
                    if (stand.hasJetway)
                    {
                        jetwayRemote = LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.21");
                    }
                    else
                    {
                        jetwayRemote = LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.22");
                    }
                    float totalStandsJetwayAlterationCost = 0;
                    for (int i = 0; i < stands.Length; i++)
                    {
                        // The cost counts only non-remote stands whose jetway state matches the
                        // first stand's. For example, with stands A and B having jetways and C
                        // lacking one, A's state is used and only A and B are summed.
                        if (stand.hasJetway == stands[i].hasJetway && !stands[i].isRemote)
                        {
                            totalStandsJetwayAlterationCost += stands[i].JetwayAlterationCost;
                        }
                    }
                    // The option is added even when the summed cost is zero, unlike the runway
                    // entrance options.
                    InstantiateUpdgradeContainer(totalStandsJetwayAlterationCost, jetwayRemote, stand.ToggleJetway);
                }
                break;
        }
    }
    

    /// <summary>
    /// Works like GetRunwaysUpgradeCost: stands already on upgradeType add nothing, so the total
    /// covers only stands that would actually change.
    /// </summary>
    float GetStandsFoundationCost(Enums.FoundationType upgradeType, params StandModel[] stands)
    {
        float totalStandsUpgradeType = 0;
        for (int i = 0; i < stands.Length; i++)
        {
            if (stands[i].Foundation != upgradeType)
            {
                totalStandsUpgradeType += stands[i].GetFoundationUpgradeCost(upgradeType);
            }
        }
        return totalStandsUpgradeType;
    }

    private void AddUpgradeContainers(params RunwayEntrance[] entrances)
    {
        var entrance = entrances[0];
        // Returns with an empty list if the entrance is null.
        if (entrance == null) { return; }
        bool hasStructuralEngineering = Singleton<ProgressionManager>.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.StructuralEngineering);
        // Low and Medium have their own cases, and any other quality falls to default, which
        // offers only downgrades.
        switch (entrance.objectQuality)
        {
            case Enums.QualityType.Low:
                // From Low, Medium is always offered and High only with structural engineering.
                InstantiateUpdgradeContainer(entrance.GetEntranceCost(Enums.QualityType.Medium), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.6"), delegate { entrance.UpgradeEntrance(Enums.QualityType.Medium); }); // to medium
                if (hasStructuralEngineering)
                {
                    InstantiateUpdgradeContainer(entrance.GetEntranceCost(Enums.QualityType.High), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.7"), delegate { entrance.UpgradeEntrance(Enums.QualityType.High); }); // to high
                }
                break;
            case Enums.QualityType.Medium:
                // As with runways, only small entrances may go down to Low.
                if (entrance.objectSize == Enums.ThreeStepScale.Small)
                {
                    InstantiateUpdgradeContainer(entrance.GetEntranceCost(Enums.QualityType.Low), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.11"), delegate { entrance.UpgradeEntrance(Enums.QualityType.Low); }); // downgrade to low
                }
                if (hasStructuralEngineering)
                {
                    InstantiateUpdgradeContainer(entrance.GetEntranceCost(Enums.QualityType.High), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.7"), delegate { entrance.UpgradeEntrance(Enums.QualityType.High); }); // upgrade to high
                }
                break;
            default:
                if (entrance.objectSize == Enums.ThreeStepScale.Small)
                {
                    InstantiateUpdgradeContainer(entrance.GetEntranceCost(Enums.QualityType.Low), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.11"), delegate { entrance.UpgradeEntrance(Enums.QualityType.Low); }); // downgrade to low
                }
                // From the default case, Medium is always offered as the downgrade, with Low added
                // for small entrances.
                InstantiateUpdgradeContainer(entrance.GetEntranceCost(Enums.QualityType.Medium), LocalizationManager.GetLocalizedValue("StructureUpgradeUI.cs.key.9"), delegate { entrance.UpgradeEntrance(Enums.QualityType.Medium); }); // downgrade to medium
                break;
        }
    }

    /// <summary>
    /// Clones the prefab under the list and hands it the cost, label and action. The isRefund flag
    /// is passed through unchanged, so the container decides how a refund is shown.
    /// </summary>
    private void InstantiateUpdgradeContainer(float upgradeCost, string text, Action upgradeAction, bool isRefund = false)
    {
        var container = Instantiate(upgradeContainer, upgradeList);
        container.GetComponent<StructureUpgradeContainerUI>().SetUpgradeContainer(upgradeCost, text, upgradeAction, isRefund);
    }

    /// <summary>
    /// Rebuilds the list every three seconds while the panel is active. This keeps costs and
    /// unlocks current as the selection or progression changes.
    /// </summary>
    IEnumerator UpdateStatus()
    {
        while (gameObject.activeInHierarchy)
        {
            yield return new WaitForSeconds(3f);
            RefreshPanel();
        }

        // Reached only if the object stays enabled but becomes inactive in the hierarchy, since
        // deactivating the panel itself stops the coroutine first.
        yield return null;
    }

    /// <summary>
    /// Clears the list and rebuilds it from currentStructure's type. Runways and stands prefer the
    /// live multi-selection of that type and fall back to the single stored structure.
    /// </summary>
    public void RefreshPanel()
    {
        DestroyAllContainers();
        // When currentStructure is null or of any other type, none of these branches runs and the
        // list stays empty.
        if (currentStructure is RunwayModel)
        {
            if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<RunwayModel>(out RunwayModel[] rm))
            {
                AddUpgradeContainers(rm);
            }
            else
            {
                // The single runway is wrapped into a one-element params array, so the summing
                // loops still work.
                AddUpgradeContainers(currentStructure as RunwayModel);
            }
        }
        else if (currentStructure is StandModel)
        {
            if (Singleton<SelectionController>.Instance.TryGetMultipleSelectedOfType<StandModel>(out StandModel[] sm))
            {
                AddUpgradeContainers(sm);
            }
            else
            {
                AddUpgradeContainers(currentStructure as StandModel);
            }
        }
        else if (currentStructure is RunwayEntrance)
        {
            AddUpgradeContainers(currentStructure as RunwayEntrance);
        }
    }

    private void DestroyAllContainers()
    {
        // Destroy is deferred to the end of the frame, so childCount stays fixed while this loop
        // runs and every child is visited. Containers added in the same frame are not affected.
        for (int i = 0; i < upgradeList.childCount; i++)
        {
            Destroy(upgradeList.GetChild(i).gameObject);
        }
    }

    public void HidePanel()
    {
        transform.SetParent(transform.parent);
        // The panel is deactivated before its children are queued for destruction. This also stops
        // any running refresh coroutine.
        gameObject.SetActive(false);
        DestroyAllContainers();
    }

}
