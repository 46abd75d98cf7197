/*
 * Binds the board panel's seven executive slots, found as named child objects, and fills them with
 * the airport's current executives. InitializePanel looks up each ExecutiveUI component, keeps it
 * both in its own field and in a shared list, and then initializes every slot once. LoadPanel
 * reads those fields, so it needs InitializePanel to have run first. The CEO slot uses its own
 * setter, while each other slot gets the executive that AirportController returns for its
 * EmployeeType.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoardPanelUI : MonoBehaviour
{
    /// <summary>
    /// Holds the same seven slots as the fields below, in lookup order; it is read only by the
    /// initialization loop.
    /// </summary>
    private List<ExecutiveUI> executiveSlosts;
    private ExecutiveUI CEO;
    private ExecutiveUI CFO;
    private ExecutiveUI CIO;
    private ExecutiveUI COO;
    private ExecutiveUI HRDirector;
    private ExecutiveUI procurementDirector;
    private ExecutiveUI strategyDirector;

    public void InitializePanel()
    {
        executiveSlosts = new List<ExecutiveUI>();
        // Each name must match a direct child exactly, because a null from Find makes the
        // GetComponent call throw.
        CEO = transform.Find("CEO").GetComponent<ExecutiveUI>();
        executiveSlosts.Add(CEO);
        CFO = transform.Find("CFO").GetComponent<ExecutiveUI>();
        executiveSlosts.Add(CFO);
        CIO = transform.Find("CIO").GetComponent<ExecutiveUI>();
        executiveSlosts.Add(CIO);
        COO = transform.Find("COO").GetComponent<ExecutiveUI>();
        executiveSlosts.Add(COO);
        HRDirector = transform.Find("HRDirector").GetComponent<ExecutiveUI>();
        executiveSlosts.Add(HRDirector);
        procurementDirector = transform.Find("ProcurementDirector").GetComponent<ExecutiveUI>();
        executiveSlosts.Add(procurementDirector);
        strategyDirector = transform.Find("StrategyDirector").GetComponent<ExecutiveUI>();
        executiveSlosts.Add(strategyDirector);

        // Runs only after all seven lookups succeed, so every slot is initialized exactly once per
        // call.
        for (int i = 0; i < executiveSlosts.Count; i++)
        {
            executiveSlosts[i].InitializeExecutiveSlot();
        }
    }

    public void LoadPanel()
    {
        // The CEO slot is filled without an executive argument, unlike every other slot.
        CEO.SetExecutiveSlotValueAsCEO();

        CFO.SetExecutiveSlotValues(Singleton<AirportController>.Instance.GetExecutiveByType(Enums.EmployeeType.CFO));
        COO.SetExecutiveSlotValues(Singleton<AirportController>.Instance.GetExecutiveByType(Enums.EmployeeType.COO));
        CIO.SetExecutiveSlotValues(Singleton<AirportController>.Instance.GetExecutiveByType(Enums.EmployeeType.CIO));
        HRDirector.SetExecutiveSlotValues(Singleton<AirportController>.Instance.GetExecutiveByType(Enums.EmployeeType.HRDirector));
        procurementDirector.SetExecutiveSlotValues(Singleton<AirportController>.Instance.GetExecutiveByType(Enums.EmployeeType.ProcurementDirector));
        strategyDirector.SetExecutiveSlotValues(Singleton<AirportController>.Instance.GetExecutiveByType(Enums.EmployeeType.StrategyDirector));
    }
}
