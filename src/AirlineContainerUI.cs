/*
 * A pooled UI tile that shows one airline's rating, unallocated flight count and active-flight
 * ratio, or switches to an emergency tile that opens emergency flights. Initialize caches child
 * components by path and hides the object. Launch shows it again at scale one, and Reset hides it,
 * so the pool can reuse it. SetContainerValues and SetContainerAsEmergency each rebind the shared
 * button after clearing earlier listeners, and each toggles the header and info children so the
 * two modes never show together.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AirlineContainerUI : MonoBehaviour, IPoolableObject
{
    private Image airlineLogo;
    private Image containerImage;
    private Button button;
    private RectTransform rectTransform;

    private Transform headerText;
    private Transform infoTransform;

    private TextMeshProUGUI satisfactionText;
    private TextMeshProUGUI activeFlightRatoText;
    private TextMeshProUGUI allocationRatioText;

    /// <summary>
    /// The getter always reports the UI pool, and the setter discards any assigned value, so the
    /// pool type can't be changed from outside.
    /// </summary>
    public Enums.ObjectPoolType ObjectPoolType
    {
        get
        {
            return Enums.ObjectPoolType.UI;
        }
        set
        {
            // Do nothing.
        }
    }

    /// <summary>
    /// This must run before Launch or either SetContainerValues method, because it fills the cached
    /// references they use.
    /// </summary>
    public void Initialize()
    {
        this.InitializeContainer();

        Utils.AttemptEnableDisableGameObject(this.gameObject, false);
    }

    public void Launch()
    {
        Utils.AttemptEnableDisableGameObject(this.gameObject, true);
        this.rectTransform.localScale = Vector3.one;
    }

    public void InitializeContainer()
    {
        airlineLogo = base.transform.Find("AirlineLogo").GetComponent<Image>();
        containerImage = base.transform.GetComponent<Image>();
        button = base.transform.GetComponent<Button>();
        rectTransform = base.transform.GetComponent<RectTransform>();
        
        headerText = base.transform.Find("HeaderText").transform;
        infoTransform = base.transform.Find("Info");
        satisfactionText = infoTransform.Find("Satisfaction/SatisfactionText").GetComponent<TextMeshProUGUI>();
        activeFlightRatoText = infoTransform.Find("ActiveRatio/ActiveRatioText").GetComponent<TextMeshProUGUI>();
        allocationRatioText = infoTransform.Find("AllocationRatio/AllocationRatioText").GetComponent<TextMeshProUGUI>();

        // A failed check only logs and then continues, so later calls will still reach whichever
        // reference is null.
        if (button == null || rectTransform == null || airlineLogo == null || activeFlightRatoText == null || satisfactionText == null || allocationRatioText == null || containerImage == null)
        {
            Debug.LogError("Check AirlineContainerUI component assignment!");
        }
    }

    public void Reset()
    {
        Utils.AttemptEnableDisableGameObject(this.gameObject, false);
    }

    public void SetContainerValues(AirlineModel airline, System.Action<AirlineModel> loadFlights)
    {
        // Runs before AllocatedCount and UnAllocatedCount are read below, so those counts come
        // after this call on the airline.
        airline.CountAllFlights();

        this.containerImage.color = airline.backgroundColor;
        this.airlineLogo.sprite = airline.BusinessLogoInv;
        // The logo is drawn white when the airline has a logo, and soft black otherwise.
        this.airlineLogo.color = airline.BusienssLogoExists ? Color.white : SingletonNonDestroy<DataPlaceholderColors>.Instance.softBlack;

        Utils.AttemptEnableDisableGameObject(this.headerText.gameObject, false);

        // "P0" renders the rating as a whole percentage, so 0.834 shows as about 83 % (spacing
        // depends on culture).
        this.satisfactionText.text = airline.Rating.ToString("P0");
        this.satisfactionText.color = SingletonNonDestroy<DataPlaceholderColors>.Instance.GetLightColorBasedOnSatisfactionValue(airline.rating);

        this.allocationRatioText.text = airline.UnAllocatedCount.ToString();

        int allocated = airline.AllocatedCount;
        // The cap on active flights is derived from the airline's rating.
        int maxActiveFlights = SingletonNonDestroy<BusinessController>.Instance.GetMaxActiveFlights(airline.rating);

        this.activeFlightRatoText.text = Utils.ClampMax(allocated, maxActiveFlights) + "/" + maxActiveFlights;
        // The test is strictly greater than, so 7 allocated against a cap of 5 turns red, while 5
        // against 5 stays white.
        this.activeFlightRatoText.color = allocated > maxActiveFlights ? SingletonNonDestroy<DataPlaceholderColors>.Instance.red : Color.white;

        Utils.AttemptEnableDisableGameObject(this.infoTransform.gameObject, true);

        // Pooled tiles are reused for different airlines, so old listeners are cleared first.
        // Without this, one click would also run the callback bound for an earlier airline.
        this.button.onClick.RemoveAllListeners();
        // The delegate captures this call's airline, so a click passes exactly this airline to
        // loadFlights.
        this.button.onClick.AddListener(delegate
        {
            loadFlights(airline);
        });
    }

    /// <summary>
    /// In emergency mode the background is red, the logo is the aircraft icon, the header is shown
    /// and the info block is hidden. The button is rebound the same way as in SetContainerValues.
    /// </summary>
    public void SetContainerAsEmergency(System.Action loadEmergnecyFlights)
    {
        this.containerImage.color = Color.red;
        this.airlineLogo.sprite = SingletonNonDestroy<DataPlaceholderUI>.Instance.UIAircraft;
        this.airlineLogo.color = Color.white;

        Utils.AttemptEnableDisableGameObject(this.headerText.gameObject, true);
        Utils.AttemptEnableDisableGameObject(this.infoTransform.gameObject, false);

        this.button.onClick.RemoveAllListeners();
        this.button.onClick.AddListener(delegate
        {
            loadEmergnecyFlights();
        });
    }

}
