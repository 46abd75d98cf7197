/*
 * Keeps the set of vehicle categories currently shown and wires the filter menu buttons to it.
 * Each category button toggles its own entry and dims itself when off. The All button clears the
 * set if anything is active and otherwise selects all five. Every change fires the callback
 * registered through SetFilterType so the listening list can rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VehicleFilter : MonoBehaviour
{
    /// <summary>
    /// Active categories in click order. Callers read this list directly through GetVehicleFilters.
    /// </summary>
    readonly List<Enums.VehicleFilter> vehicleFilter = new List<Enums.VehicleFilter>();

    Action updateFilter;

    /// <summary>
    /// Color multiplier that dims an inactive button; active buttons use 1.
    /// </summary>
    float DeactivatedValue => 0.65f;

    void Awake()
    {
        Transform FilterMenu = transform.Find("FilterMenu");

        Button showAll = FilterMenu.Find("All").GetComponent<Button>();
        Button filterEmergency = FilterMenu.Find("Filter/Emergency").GetComponent<Button>();
        Button filterBaggage = FilterMenu.Find("Filter/Baggage").GetComponent<Button>();
        Button filterTransit = FilterMenu.Find("Filter/Transit").GetComponent<Button>();
        Button filterAircraft = FilterMenu.Find("Filter/Aircraft").GetComponent<Button>();
        Button filterFuel = FilterMenu.Find("Filter/Fuel").GetComponent<Button>();

        void InvokeUpdateFilter() => updateFilter?.Invoke();

        showAll.onClick.AddListener(() =>
        {
            float multiplier = 1f;
            // With any category active, All empties the set and dims every button. Only when
            // nothing is active does it select all five and brighten them. So two active
            // categories go to none, not to all.
            if (vehicleFilter.Count > 0)
            {
                vehicleFilter.Clear();
                multiplier = DeactivatedValue;
                InvokeUpdateFilter();
            }
            else
            {
                SetFilter(Enums.VehicleFilter.Emergency, Enums.VehicleFilter.Baggage, Enums.VehicleFilter.Transit, Enums.VehicleFilter.Aircraft, Enums.VehicleFilter.Fuel);
            }

            SetButtonColorMultiplier(filterEmergency, multiplier);
            SetButtonColorMultiplier(filterBaggage, multiplier);
            SetButtonColorMultiplier(filterTransit, multiplier);
            SetButtonColorMultiplier(filterAircraft, multiplier);
            SetButtonColorMultiplier(filterFuel, multiplier);
        });

        filterEmergency.onClick.AddListener(() => ToggleFilter(Enums.VehicleFilter.Emergency, filterEmergency));
        filterBaggage.onClick.AddListener(() => ToggleFilter(Enums.VehicleFilter.Baggage, filterBaggage));
        filterTransit.onClick.AddListener(() => ToggleFilter(Enums.VehicleFilter.Transit, filterTransit));
        filterAircraft.onClick.AddListener(() => ToggleFilter(Enums.VehicleFilter.Aircraft, filterAircraft));
        filterFuel.onClick.AddListener(() => ToggleFilter(Enums.VehicleFilter.Fuel, filterFuel));

        // All five categories start active. If no callback is registered yet, nothing is notified.
        SetFilter(Enums.VehicleFilter.Emergency, Enums.VehicleFilter.Baggage, Enums.VehicleFilter.Transit, Enums.VehicleFilter.Aircraft, Enums.VehicleFilter.Fuel);
    }

    public void SetFilterType(Action updateFilter)
    {
        this.updateFilter = updateFilter;
    }

    /// <summary>
    /// Replaces the set rather than adding to it, then notifies once.
    /// </summary>
    void SetFilter(params Enums.VehicleFilter[] filter)
    {
        vehicleFilter.Clear();
        for (int i = 0; i < filter.Length; i++)
        {
            vehicleFilter.Add(filter[i]);
        }

        updateFilter?.Invoke();
    }

    public List<Enums.VehicleFilter> GetVehicleFilters()
    {
        // Returns the live list, so callers see later changes without calling again.
        return vehicleFilter;
    }

    void ToggleFilter(Enums.VehicleFilter filter, Button button)
    {
        float multiplier = 1f;
        // Removing an active category dims its button; adding one restores full color.
        if (vehicleFilter.Contains(filter))
        {
            vehicleFilter.Remove(filter);
            multiplier = DeactivatedValue;
        }
        else
        {
            vehicleFilter.Add(filter);
        }

        SetButtonColorMultiplier(button, multiplier);
        updateFilter?.Invoke();
    }

    void SetButtonColorMultiplier(Button button, float value)
    {
        ColorBlock colors = button.colors;
        colors.colorMultiplier = value;
        button.colors = colors;
    }
}
