/*
 * Lists up to three bank loans, one container per bank size, and refreshes them every hour while
 * shown. InitializePanel registers the singleton, builds three LoanContainerUI instances from the
 * prefab and subscribes to TimeController. LoadPanel and each hourly notification clear every
 * container and refill them from all BankModel businesses. LoadPanel also runs a short connection
 * animation.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class LoansPanelUI : MonoBehaviour, IObserverHoursTime
{
    public static LoansPanelUI Instance;

    public bool isDisplayed;

    public GameObject loanContainerPrefab;

    Transform connectionDisplay;
    TextMeshProUGUI connectionText;

    Transform loansDisplay;
    LoanContainerUI[] loanContainers;
    public void InitializePanel()
    {
        Instance = this;

        loansDisplay = transform.Find("LoansList");

        connectionDisplay = transform.Find("ConnectionDisplay");
        connectionText = connectionDisplay.GetComponentInChildren<TextMeshProUGUI>();

        // Slots 0, 1 and 2 map to Small, Medium and Large banks in AttemptAddLoan.
        loanContainers = new LoanContainerUI[3];
        for (int i = 0; i < loanContainers.Length; i++)
        {
            var containerObject = Instantiate(loanContainerPrefab, loansDisplay);
            loanContainers[i] = containerObject.GetComponent<LoanContainerUI>();
            loanContainers[i].InitializeContainer();
        }

        TimeController.Instance.Subscribe(this);
    }



    public void LoadPanel()
    {
        if(gameObject.activeInHierarchy)
        {
            // The coroutine runs up to its first yield before the reset and refill, so the list is
            // already hidden while it is filled.
            StartCoroutine(SimulatePanelLoading());
            ResetPanel();
            AttemptAddLoan();
        }
    }
    IEnumerator SimulatePanelLoading()
    {
        Utils.AttemptEnableDisableGameObject(loansDisplay.gameObject, false);
        Utils.AttemptEnableDisableGameObject(connectionDisplay.gameObject, true);

        // Each cycle shows three dot steps of 0.25 s of real time, so one cycle takes 0.75 s,
        // unaffected by Time.timeScale.
        var nbrOfLoadingCycles = Utils.RandomRangeI(1, 2);
        while (nbrOfLoadingCycles > 0)
        {
            connectionText.text = LocalizationManager.GetLocalizedValue("LoansPanelUI.cs.key.4") + ".";
            yield return new WaitForSecondsRealtime(0.25f);

            connectionText.text = LocalizationManager.GetLocalizedValue("LoansPanelUI.cs.key.4") + "..";
            yield return new WaitForSecondsRealtime(0.25f);

            connectionText.text = LocalizationManager.GetLocalizedValue("LoansPanelUI.cs.key.4") + "...";
            yield return new WaitForSecondsRealtime(0.25f);

            nbrOfLoadingCycles--;
        }

        Utils.AttemptEnableDisableGameObject(connectionDisplay.gameObject, false);
        Utils.AttemptEnableDisableGameObject(loansDisplay.gameObject, true);
    }
    public void AttemptAddLoan()
    {
        BankModel[] banks = BusinessController.Instance.GetListOfAllBusinessesByType<BankModel>().ToArray();
        Utils.ShuffleList(banks);

        // Banks of any other class get no slot. Several banks of the same class compete for one
        // slot, and CheckIfContainerCanAcceptValues decides which one stays.
        for (int i = 0; i < banks.Length; i++)
        {
            if(banks[i].businessClass == Enums.BusinessClass.Small)
            {
                CheckIfContainerCanAcceptValues(0, banks[i]);
                continue;
            }
            else if (banks[i].businessClass == Enums.BusinessClass.Medium)
            {
                CheckIfContainerCanAcceptValues(1, banks[i]);
                continue;
            }
            else if (banks[i].businessClass == Enums.BusinessClass.Large)
            {
                CheckIfContainerCanAcceptValues(2, banks[i]);
                continue;
            }
        }
    }


    public void CheckIfContainerCanAcceptValues(int index, BankModel bank)
    {
        // An occupied slot is replaced unless it holds an active loan and the newcomer is an
        // offer. For example, if the slot holds active bank A and inactive bank B arrives, A
        // stays; if B were active, B would replace A.
        if(loanContainers[index].bank != null)
        {
            if(!loanContainers[index].bank.isActive || bank.isActive)
            {
                loanContainers[index].SetContainerValues(bank);
            }
        }
        else
        {
            loanContainers[index].SetContainerValues(bank);
        }
    }

    public void NotifyHourHasPassed()
    {
        // The hourly refresh runs only while isDisplayed is true, and it keeps PaybackLeft and the
        // hours left current on screen.
        if(isDisplayed)
        {
            ResetPanel();
            AttemptAddLoan();
        }
    }
    void ResetPanel()
    {
        for (int i = 0; i < loanContainers.Length; i++)
        {
            loanContainers[i].ResetLoanContainer();
        }
    }
}
