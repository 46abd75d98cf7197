/*
 * Panel for a world entrance tunnel that lets the player set its travel direction with a
 * three-position slider, where 0 is Departure, 1 is Unspecified and 2 is Arrival. Initialize
 * registers the slider listener, and LoadPanel stores the tunnel and syncs the slider, arrows and
 * text to its current direction. If the tunnel rejects a new direction, the slider is moved back
 * to the direction the tunnel reports. UpdatePanel and HidePanel do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class WorldEntranceUI : MonoBehaviour, IObjectPanel<WorldEntranceTunnel>
{
    /// <summary>
    /// Returns the tunnel captured by the last LoadPanel call; it is null before then.
    /// </summary>
    private System.Func<WorldEntranceTunnel> getWorldEntranceTunnel;
    private Slider directionSlider;
    private Image entranceArrow;
    private Image exitArrow;
    private TextMeshProUGUI directionText;

    public void Initialize()
    {
        entranceArrow = transform.Find("InteractionDisplay/EntranceArrow").GetComponent<Image>();
        exitArrow = transform.Find("InteractionDisplay/ExitArrow").GetComponent<Image>();
        directionText = transform.Find("InteractionDisplay/DirectionText").GetComponent<TextMeshProUGUI>();
        directionSlider = GetComponentInChildren<Slider>(true);
        directionSlider.onValueChanged.AddListener((float value) =>
        {
            // The slider value is turned into an index by Utils and then mapped to a direction by
            // GetTravelDirection.
            int index = Utils.RoundToIntLikeANormalPerson(value);
            Enums.TravelDirection direction = GetTravelDirection(index);
            // The arrows and text change only when the tunnel accepts the new direction.
            if (getWorldEntranceTunnel().SetTravelDirection(direction))
            {
                SetArrows(direction);
                SetText(direction);
            }
            else
            {
                // On rejection, the slider is set back to the position of the tunnel's current
                // direction, so the display stays consistent with the tunnel.
                directionSlider.value = SetTravelDirectionSlider(getWorldEntranceTunnel().TravelDirection);
            }
        });
    }

    public void LoadPanel(WorldEntranceTunnel worldEntranceTunnel)
    {
        getWorldEntranceTunnel = () => worldEntranceTunnel;

        //directionSlider
        Enums.TravelDirection direction = worldEntranceTunnel.TravelDirection;
        directionSlider.value = SetTravelDirectionSlider(direction);
        //Arrows and texts
        SetArrows(direction);
        SetText(direction);

        Utils.AttemptEnableDisableGameObject(gameObject, true);
    }

    public void UpdatePanel()
    {

    }
    public void HidePanel()
    {

    }

    #region Utils
    public bool ObjectExistsInWorld()
    {
        if (getWorldEntranceTunnel() == null) return false;

        return Singleton<BuildingController>.Instance.DoesObjectExistByReferenceID(getWorldEntranceTunnel().ReferenceID);
    }

    private Enums.TravelDirection GetTravelDirection(int i)
    {
        // Index 0 maps to Departure and 1 to Unspecified; any other index, such as 2 or -1, maps
        // to Arrival.
        return i == 0 ? Enums.TravelDirection.Departure : (i == 1 ? Enums.TravelDirection.Unspecified : Enums.TravelDirection.Arrival);
    }

    private float SetTravelDirectionSlider(Enums.TravelDirection direction)
    {
        // Inverse of GetTravelDirection: any direction other than Departure or Unspecified gives
        // position 2.
        return (direction == Enums.TravelDirection.Departure) ? 0 : (direction == Enums.TravelDirection.Unspecified ? 1 : 2);
    }

    private void SetArrows(Enums.TravelDirection direction)
    {
        // Departure darkens the entrance arrow and Arrival darkens the exit arrow; Unspecified
        // leaves both arrows white.
        entranceArrow.color = direction == Enums.TravelDirection.Departure ? SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGray : Color.white;
        exitArrow.color = direction == Enums.TravelDirection.Arrival ? SingletonNonDestroy<DataPlaceholderColors>.Instance.darkGray : Color.white;
    }

    private void SetText(Enums.TravelDirection direction)
    {
        // Departure reuses a localization key from the runway entrance panel; any direction other
        // than Departure or Unspecified gets the Arrival text.
        if (direction == Enums.TravelDirection.Departure)
        {
            directionText.text = LocalizationManager.GetLocalizedValue("RunwayEntranceUI.cs.key.4");
        }
        else if (direction == Enums.TravelDirection.Unspecified)
        {
            directionText.text = LocalizationManager.GetLocalizedValue("WorldEntranceUI.cs.key.0");
        }
        else
        {
            directionText.text = LocalizationManager.GetLocalizedValue("WorldEntranceUI.cs.key.1");
        }
    }
    #endregion
}
