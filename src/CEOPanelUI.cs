/*
 * Fills a management panel with the player's name, age and airport details, draws the airport logo
 * with its optional IATA code and extra texts, and loads the map for this panel. InitializePanel
 * looks up the child UI elements once and builds a closure that copies profile fields into them.
 * UpdatePanel runs that closure with fresh profile data. LoadPanel ties these together in a fixed
 * order: initialize, update the texts, load the map, rebuild the logo, then force the aspect ratio
 * fitter to lay out again. Logo texts created by earlier loads are kept in a list so the next
 * rebuild can destroy them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// Sets up the in-game CEO panel and provides the logic for displaying information about the player and their company
/// </summary>
public class CEOPanelUI : ManagementPanelUI
{
    private AspectRatioFitter aspectRationFitter;
    /// <summary>
    /// Built in InitializePanel, where it captures the local text components so they need no fields
    /// of their own. It stays null until then, which makes UpdatePanel do nothing.
    /// </summary>
    private Action<PlayerSessionProfileData> onUpdate;

    private Image airportLogo;
    private Text logoIATACode;

    /// <summary>
    /// Holds the copies of additionalTextPrefab made by SetLogo, so the next SetLogo call can
    /// destroy them before it creates replacements.
    /// </summary>
    private List<GameObject> additionalTexts;
    public GameObject additionalTextPrefab;

    /// <summary>
    /// Initializes the panel by setting up its dependencies
    /// </summary>
    public void InitializePanel()
    {
        // initialLoadPerformed comes from the base class. Once it is set, repeated calls from
        // LoadPanel skip every lookup and keep the first closure and list.
        if (initialLoadPerformed)
            return;

        // Each Find below expects the named child to exist in the panel hierarchy, and the
        // GetComponent call that follows depends on it.
        Transform informationDisplay = transform.Find("InformationDisplay").transform;
        Transform ceoDisplay = informationDisplay.Find("CEOInformationDisplay").transform;
        Transform airportDisplay = informationDisplay.Find("AirportInformationDisplay").transform;

        aspectRationFitter = transform.GetComponentInChildren<AspectRatioFitter>();

        TextMeshProUGUI fullNameValueText = ceoDisplay.Find("FullNameValueText").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI ageValueText = ceoDisplay.Find("AgeValueText").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI nationalityValueText = ceoDisplay.Find("NationalityValueText").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI homeCityValueText = ceoDisplay.Find("HomeCityValueText").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI airportNameValueText = airportDisplay.Find("AirportNameValueText").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI closestCityValueText = airportDisplay.Find("ClosestCityValueText").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI countryValueText = airportDisplay.Find("CountryValueText").GetComponent<TextMeshProUGUI>();
        TextMeshProUGUI continentValueText = airportDisplay.Find("ContinentValueText").GetComponent<TextMeshProUGUI>();

        airportLogo = informationDisplay.Find("AirportLogo").GetComponent<Image>();
        logoIATACode = airportLogo.transform.Find("LogoIATACode").GetComponent<Text>();

        additionalTexts = new List<GameObject>();
        // Nationality and country both show the airport's country name, and home city and closest
        // city both show the airport's city name.
        onUpdate = (PlayerSessionProfileData profileData) =>
        {
            fullNameValueText.text = profileData.PlayerFullName;
            ageValueText.text = profileData.playerAge.ToString();
            nationalityValueText.text = profileData.playerAirport.CountryName;
            homeCityValueText.text = profileData.playerAirport.city.cityName;
            airportNameValueText.text = profileData.playerAirport.airportName;
            closestCityValueText.text = profileData.playerAirport.city.cityName;
            countryValueText.text = profileData.playerAirport.CountryName;
            continentValueText.text = profileData.playerAirport.Country.continent.continentName;
        };

        initialLoadPerformed = true;
    }

    /// <summary>
    /// Reads the logo settings from the latest profile data and applies them to the logo image, to
    /// the IATA code text and to a newly built set of additional texts. InitializePanel must run
    /// first, because it sets airportLogo, logoIATACode and the additionalTexts list.
    /// </summary>
    private void SetLogo()
    {
        LogoSettings logoSettings = GameDataController.GetUpdatedPlayerSessionProfileData().playerAirportLogoSettings;
        airportLogo.sprite = SingletonNonDestroy<DataPlaceholder>.Instance.GetAirportLogo();

        // Hiding the IATA code only disables its text; additional logo texts are still rebuilt
        // below in that case.
        if (!logoSettings.shouldShowIATA)
        {
            Utils.AttemptEnableDisableGameObject(logoIATACode.gameObject, false);
        }

        else
        {
            Utils.AttemptEnableDisableGameObject(logoIATACode.gameObject, true);
            logoIATACode.text = GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.airportIATACode;
            logoIATACode.font = logoSettings.textSettingsIATA.TextFont;
            logoIATACode.fontSize = logoSettings.textSettingsIATA.fontSize;
            logoIATACode.color = logoSettings.textSettingsIATA.color;
            // textPos is read as insets: x is left, y is top, z is right and w is bottom.
            // offsetMin takes (left, bottom) and offsetMax takes the negated (right, top). For
            // textPos (10, 5, 20, 8) this gives offsetMin (10, 8) and offsetMax (-20, -5).
            logoIATACode.rectTransform.offsetMin = new Vector2(logoSettings.textSettingsIATA.textPos.x, logoSettings.textSettingsIATA.textPos.w);
            logoIATACode.rectTransform.offsetMax = new Vector2(-logoSettings.textSettingsIATA.textPos.z, -logoSettings.textSettingsIATA.textPos.y);
            logoIATACode.alignment = logoSettings.textSettingsIATA.textAlignment;
            logoIATACode.GetComponent<LetterSpacing>().spacing = logoSettings.textSettingsIATA.letterSpacing;
        }

        // When there is no additional text array, the method stops here, so texts made by an
        // earlier call stay on the logo.
        if (logoSettings.additionalText == null)
            return;

        // Remove previously instantiated text

        for (int i = 0; i < additionalTexts.Count; i++)
        {
            Destroy(additionalTexts[i]);
        }

        // Destroy only schedules removal, so the list is emptied here to drop the old references
        // before new texts are added.
        additionalTexts.Clear();

        for (int i = 0; i < logoSettings.additionalText.Length; i++)
        {
            TextSettings textSetting = logoSettings.additionalText[i];

            // Each copy is parented next to the IATA text, so its offsets are measured inside the
            // same logo rectangle.
            Text additionalText = Instantiate(additionalTextPrefab, logoIATACode.transform.parent).GetComponent<Text>();
            additionalTexts.Add(additionalText.gameObject);

            // The setting stores a localization key, and the displayed string is looked up from
            // that key.
            additionalText.text = LocalizationManager.GetLocalizedValue(textSetting.logoKey);
            additionalText.font = textSetting.TextFont;
            additionalText.color = textSetting.color;
            additionalText.rectTransform.offsetMin = new Vector2(textSetting.textPos.x, textSetting.textPos.w);
            additionalText.rectTransform.offsetMax = new Vector2(-textSetting.textPos.z, -textSetting.textPos.y);
            additionalText.alignment = textSetting.textAlignment;
        }
    }

    /// <summary>
    /// Loads the in-game panel
    /// </summary>
    public override void LoadPanel()
    {
        base.LoadPanel();

        // InitializePanel must run before UpdatePanel and SetLogo, because both read the
        // references and the closure it sets up.
        InitializePanel();
        UpdatePanel();
        Singleton<MapController>.Instance.LoadMap(Enums.MapDisplayType.CEOPanel, transform.Find("MapContainer").transform, new Vector2(640, 640));
        SetLogo();

        // Turning the fitter off and then on runs its enable handling again, so the layout is
        // recomputed after the logo and texts have changed.
        aspectRationFitter.enabled = false;
        aspectRationFitter.enabled = true;
    } 

    /// <summary>
    /// Updates the panel by displaying relevant information about the player's information
    /// </summary>
    public void UpdatePanel()
    {
        // Fetches updated profile data on every call. The null check skips the update until
        // InitializePanel has built the closure.
        onUpdate?.Invoke(GameDataController.GetUpdatedPlayerSessionProfileData());
    }
}
