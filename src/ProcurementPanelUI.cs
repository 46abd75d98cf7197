/*
 * Lists the products that can be procured, as containers created from a prefab under the
 * ScrollView/ProductList child. InitializePanel stores the filter delegate from the owner, finds
 * the list, subscribes to ProgressionManager and clears any existing children; it must run before
 * the other methods. Each LoadPanel rebuilds the whole list from ProcurementController, keeping
 * only products whose prerequisites for display are met, and UpdateFilter then hides containers
 * whose category is not among the current filters. HidePanel destroys the containers, and a
 * completed project rebuilds a panel that is currently shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProcurementPanelUI : ManagementPanelUI, IObserverCompletedProject
{
    public GameObject procurementContainerPrefab;
    private Transform procureableProductListTransform;
    /// <summary>
    /// Called again every time UpdateFilter checks a container, so the filter list is always read
    /// fresh.
    /// </summary>
    public Func<List<Enums.VehicleFilter>> getFilters;

    public void InitializePanel(Func<List<Enums.VehicleFilter>> getFilters)
    {
        this.getFilters = getFilters;
        Transform contentTransform = transform.Find("ProcureableProductPanel");
        procureableProductListTransform = contentTransform.Find("ScrollView/ProductList");
        Singleton<ProgressionManager>.Instance.Subscribe(this);
        DestroyContainers();
    }

    public void UpdateFilter()
    {
        // A container stays visible only if its procurement's FilterCategory equals one of the
        // filters. For example, with filters [A, B], category B is shown and category C is hidden;
        // an empty filter list or a null procurement hides the container.
        for (int i = 0; i < procureableProductListTransform.childCount; i++)
        {
            var obj = procureableProductListTransform.GetChild(i).gameObject;
            bool valid = false;

            var procurement = obj.GetComponent<ProcurementContainerUI>().procurement;
            if (procurement != null)
            {
                var type = procurement.FilterCategory;
                for (int j = 0; j < getFilters().Count; j++)
                {
                    if (type == getFilters()[j])
                    {
                        valid = true;
                        break;
                    }
                }
            }
            Utils.AttemptEnableDisableGameObject(obj.gameObject, valid);
        }
    }

    /// <summary>
    /// Once the first load has happened, reactivating the object marks the panel as displayed and
    /// rebuilds it.
    /// </summary>
    public void OnEnable()
    {
        if(initialLoadPerformed)
        {
            isDisplayed = true;
            LoadPanel();
        }
    }

    public override void LoadPanel()
    {
        // Nothing is built while the panel is inactive in the hierarchy.
        if (!gameObject.activeInHierarchy) return;

        // The first load only sets the flag; later loads also mark the panel displayed and update
        // the existing containers before GenerateAllContainers replaces them.
        if (!initialLoadPerformed)
        {
            initialLoadPerformed = true;
        }
        else
        {
            isDisplayed = true;
            Utils.AttemptEnableDisableGameObject(gameObject, true);
            UpdatePanel();
        }
        GenerateAllContainers();
    }

    public void UpdatePanel()
    {
        for (int i = 0; i < procureableProductListTransform.childCount; i++)
        {
            procureableProductListTransform.GetChild(i).GetComponent<ProcurementContainerUI>().UpdateContainer();
        }
    }

    public void GenerateAllContainers()
    {
        DestroyContainers();

        // Products whose HasPrerequisiteForDisplay returns false get no container.
        List<ProcureableProduct> procs = Singleton<ProcurementController>.Instance.allAvailableProcureableProducts;

        for (int i = 0; i < procs.Count; i++)
        {
            if (procs[i].HasPrerequisiteForDisplay())
                GenerateContainer(procs[i]);
        }

        UpdateFilter();
    }

    private void GenerateContainer(ProcureableProduct product)
    {
        // The container is parented to the list when it is created, then its scale is reset to
        // one. It must be initialized before its values are set.
        ProcurementContainerUI procurementContainer = Instantiate(procurementContainerPrefab, procureableProductListTransform).GetComponent<ProcurementContainerUI>();
        procurementContainer.GetComponent<RectTransform>().localScale = Vector3.one;
        procurementContainer.InitializeContainer();
        procurementContainer.SetContainerValues(product);
    }

    public void DestroyContainers()
    {
        // Indexing by childCount works while destroying, because Unity's Destroy removes the
        // objects only later, not during this loop.
        for (int i = 0; i < procureableProductListTransform.childCount; i++)
        {
            Destroy(procureableProductListTransform.GetChild(i).gameObject);
        }
    }

    public override void HidePanel()
    {
        // Containers are destroyed before the base class hides the panel, so a hidden panel holds
        // none.
        DestroyContainers();
        base.HidePanel();
    }

    /// <summary>
    /// All arguments are ignored; any completed project rebuilds the list when the panel is active
    /// and displayed, so newly available products appear.
    /// </summary>
    public void NotifyProjectCompleted(Enums.SpecificProjectType project, bool status, bool hideNotifications)
    {
        if(gameObject.activeInHierarchy && isDisplayed)
        {
            HidePanel();
            LoadPanel();
        }
    }
}
