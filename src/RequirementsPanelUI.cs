/*
 * Lists the business requirements from BusinessController, grouped into one folder per business
 * class, with each line grayed until its condition holds. The list is built lazily on the first
 * ShowPanel, and every show re-runs each container's condition so that the colors match the
 * current state. Requirement is the plain record that carries a description, a class and the
 * condition delegate into the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RequirementsPanelUI : MonoBehaviour
{
    public Transform cheapRequirementFolder;

    public Transform smallRequirementFolder;

    public Transform mediumRequirementFolder;

    public Transform largeRequirementFolder;

    public Transform execlusiveRequirementFolder;

    public List<RequirementContainerUI> requirementContainers = new List<RequirementContainerUI>();

    public GameObject requirementContainer;

    /// <summary>
    /// Guards Initialize so that the containers are created once; calling Initialize directly again
    /// would add duplicates.
    /// </summary>
    private bool postInitialized = false;

    public void Initialize()
    {
        List<Requirement> reflection = BusinessController.Instance.requirements;

        // Each business class has a case that places its requirements in that class's folder.
        for (int i = 0; i < reflection.Count; i++)
        {
            Transform folder = null;
            switch (reflection[i].businessClass)
            {
                case Enums.BusinessClass.Cheap:

                    folder = cheapRequirementFolder;

                    break;

                case Enums.BusinessClass.Small:

                    folder = smallRequirementFolder;

                    break;

                case Enums.BusinessClass.Medium:

                    folder = mediumRequirementFolder;

                    break;

                case Enums.BusinessClass.Large:

                    folder = largeRequirementFolder;

                    break;

                case Enums.BusinessClass.Exclusive:

                    folder = execlusiveRequirementFolder;

                    break;
            }

            GameObject reqContainer = Instantiate(requirementContainer);

            reqContainer.transform.SetParent(folder);

            RequirementContainerUI reqContainerUI = reqContainer.GetComponent<RequirementContainerUI>();

            reqContainerUI.requirementCondition = reflection[i].requirementFulfillment;

            reqContainerUI.SetText("- " + reflection[i].description);

            requirementContainers.Add(reqContainerUI);

            // SetParent keeps the world scale by default, so the local scale is reset to one to
            // undo that adjustment.
            reqContainer.transform.localScale = Vector3.one;
        }

        // Initialize leaves the panel hidden; ShowPanel enables it right after.
        Utils.AttemptEnableDisableGameObject(base.gameObject, false);
    }

    public void ShowPanel()
    {
        if (!postInitialized)
        {
            Initialize();

            postInitialized = true;
        }

        UpdateAllContainers();

        Utils.AttemptEnableDisableGameObject(base.gameObject, true);
    }

    public void UpdateAllContainers()
    {
        for (int i = 0; i < requirementContainers.Count; i++)
        {
            requirementContainers[i].UpdateContainer();
        }
    }

    public void HidePanel()
    {
        Utils.AttemptEnableDisableGameObject(base.gameObject, false);
    }
}

/// <summary>
/// The condition is a delegate evaluated each time the panel refreshes, not a stored result.
/// </summary>
public struct Requirement
{
    public string description;

    public Enums.BusinessClass businessClass;

    public RequirementFulfillmentCondition requirementFulfillment;

    public Requirement(string description, Enums.BusinessClass businessClass, RequirementFulfillmentCondition requirmentFulfillment)
    {
        this.description = description;

        this.businessClass = businessClass;

        this.requirementFulfillment = requirmentFulfillment;
    }
}
