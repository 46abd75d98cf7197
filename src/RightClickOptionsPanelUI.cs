/*
 * Builds a context menu of options for one PlaceableObject. LoadPanel stores the object, clears
 * old rows and turns the list from GetObjectOptions into a gray header row plus one instantiated
 * prefab row per remaining option, then shows the panel. ReloadOptions and UpdateLoadedPanel
 * rebuild the rows from a fresh option list, and HidePanel clears them. When the header is
 * skipped, every option, including the first, becomes a row. RightClickOption carries either a
 * plain callback or a switch callback with its current value.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class RightClickOptionsPanelUI : GenericObjectPanelUI
{
    /// <summary>
    /// Header row found as the "CurrentSelectedOption" child; it shows the first option's title and
    /// is hidden when ignoreFirstOptionHeader is set.
    /// </summary>
    RightClickOptionContainerUI currentSelectedOption;
    Transform optionsListTransform;
    public GameObject rightClickOptionContainerPrefab;

    PlaceableObject currentPlaceableObject;
    /// <summary>
    /// True from LoadPanel until HidePanel; UpdateLoadedPanel does nothing while it is false.
    /// </summary>
    bool isLoaded;

    bool ignoreFirstOptionHeader = false;

    private void Awake()
    {
        base.Awake();
        currentSelectedOption = transform.Find("CurrentSelectedOption").GetComponent<RightClickOptionContainerUI>();
        currentSelectedOption.InitializeContainer();
        optionsListTransform = transform.Find("OptionsList");

        // Clears any rows left under the OptionsList child; the panel then starts hidden until
        // LoadPanel shows it.
        DestroyContiners();
        gameObject.SetActive(false);
    }

    public void LoadPanel(PlaceableObject placeableObject, bool ignoreFirstOptionHeader = false)
    {
        currentPlaceableObject = placeableObject;
        // Stored because ReloadOptions and UpdateLoadedPanel rebuild later without being passed
        // the flag.
        this.ignoreFirstOptionHeader = ignoreFirstOptionHeader;

        DestroyContiners();

        LoadOptions(placeableObject.GetObjectOptions());

        // The base-class placement fields are filled before ShowPanel(true) is called.
        positionUpdated = placeableObject;
        highlighter = placeableObject;
        offsetX = 150;
        offsetY = 0;

        ShowPanel(true);

        isLoaded = true;
    }

    public void UpdateLoadedPanel()
    {
        if (!isLoaded || currentPlaceableObject == null)
        {
            return;
        }

        LoadPanel(currentPlaceableObject, ignoreFirstOptionHeader);
    }

    public void LoadOptions(List<RightClickOption> options)
    {
        // An empty list gets one entry with a localized title and no callback, added to the list
        // the caller passed in. With the header shown, that entry becomes the header and no rows
        // are built.
        if (options.Count == 0)
        {
            options.Add(new RightClickOption(LocalizationManager.GetLocalizedValue("RightClickOptionsPanelUI.cs.key.2"), null));
        }

        if (!ignoreFirstOptionHeader)
        {
            currentSelectedOption.SetContainerValues(options[0].optionTitle, null, null, Enums.Colors.gray);
        }

        currentSelectedOption.gameObject.SetActive(!ignoreFirstOptionHeader);

        LoadOptionContainers(options);
    }

    private void LoadOptionContainers(List<RightClickOption> options)
    {
        // With the header shown, options[0] is already used as the header, so rows start at index
        // 1. For three options, rows are built for indices 1 and 2; with the header skipped, all
        // three get rows.
        for (int i = ignoreFirstOptionHeader ? 0 : 1; i < options.Count; i++)
        {
            RightClickOptionContainerUI rightClickOptionContainer = Instantiate(rightClickOptionContainerPrefab,
                                                                                optionsListTransform)
                                                                               .GetComponent<RightClickOptionContainerUI>();
            RightClickOption rightClickOption = options[i];

            rightClickOptionContainer.InitializeContainer();
            // The switch overload is chosen only when there is no plain callback but there is a
            // switch callback. Every other option, even one with neither callback, goes through
            // the plain overload. Each row also receives ReloadOptions.
            if (rightClickOption.optionActionCallback == null && rightClickOption.switchOptionActionCallback != null)
            {
                rightClickOptionContainer.SetContainerValues(rightClickOption.optionTitle,
                                                             rightClickOption.switchOptionActionCallback, ReloadOptions, rightClickOption.switchValue, rightClickOption.colors);
                continue;
            }

            rightClickOptionContainer.SetContainerValues(rightClickOption.optionTitle,
                                                         rightClickOption.optionActionCallback, ReloadOptions, rightClickOption.colors);
        }
    }

    public void ReloadOptions()
    {
        DestroyContiners();
        LoadOptions(currentPlaceableObject.GetObjectOptions());
    }

    private void DestroyContiners()
    {
        // Destroy is deferred to the end of the frame, so childCount and the child indexes stay
        // fixed while this loop runs.
        for (int i = 0; i < optionsListTransform.childCount; i++)
        {
            Destroy(optionsListTransform.GetChild(i).gameObject);
        }
    }

    public override void HidePanel()
    {
        DestroyContiners();
        // Rows are cleared on every call, but the base hide and the reset of isLoaded happen only
        // once per load.
        if (isLoaded)
        {
            base.HidePanel();

            isLoaded = false;
        }
    }
}

/// <summary>
/// Menu entry: the first constructor fills the plain callback, the second fills the switch callback
/// and its starting value. colors stays white unless it is set after construction.
/// </summary>
public class RightClickOption
{
    // For normal Option
    public string optionTitle;
    public Action optionActionCallback;

    // For switch Option
    public Action<bool> switchOptionActionCallback;
    public bool switchValue;

    // Color
    public Enums.Colors colors = Enums.Colors.white;

    // For normal Option
    public RightClickOption(string optionTitle, Action optionActionCallback)
    {
        this.optionTitle = optionTitle;
        this.optionActionCallback = optionActionCallback;
    }

    // For switch Option
    public RightClickOption(string optionTitle, Action<bool> optionActionCallback, bool switchValue)
    {
        this.optionTitle = optionTitle;
        switchOptionActionCallback = optionActionCallback;
        this.switchValue = switchValue;
    }
}
