/*
 * Fills one row of an elevator panel for a single floor: a floor label, a status icon for the
 * elevator part on that floor, and one action button. The button's text, colors and click handler
 * depend on that part. Initialize caches the child components and has to run before SetRowValues.
 * A click runs the floor action, if there is one, and then reloads the object panel for the
 * elevator.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ElevatorRowContainerUI : MonoBehaviour
{
    private Image floorImage;
    private TextMeshProUGUI floorText;
    private Image floorStatusIcon;
    private Button button;
    private TextMeshProUGUI buttonText;

    public void Initialize()
    {
        floorImage = transform.Find("FloorLabel").GetComponent<Image>();
        floorText = floorImage.transform.Find("Text").GetComponent<TextMeshProUGUI>();
        floorStatusIcon = transform.Find("FloorStatusIcon").GetComponent<Image>();
        button = transform.Find("FloorButton").GetComponent<Button>();
        buttonText = button.transform.Find("Text").GetComponent<TextMeshProUGUI>();

        // A white target graphic keeps the ColorBlock tints applied per row from being darkened by
        // the base color.
        button.targetGraphic.color = Color.white;
    }

    public void SetRowValues(Elevator elevator, int floor, ColorBlock removeColor, ColorBlock addColor, ColorBlock entranceColor)
    {
        // The floor is mapped to an index into elevatorTypes, and the type's enum value then picks
        // the status sprite.
        var type = elevator.elevatorTypes[elevator.GetIndexByFloor(floor)];

        floorText.text = floor.ToString();
        floorStatusIcon.sprite = DataPlaceholderUI.Instance.elevatorStatusSprites[(int)type];

        var c = floorStatusIcon.color;
        // An enum value of 0 hides the icon by setting its alpha to 0; any other value shows it
        // fully opaque.
        c.a = (int)type == 0 ? 0 : 1;
        floorStatusIcon.color = c;

        SetButton(elevator, floor, type, removeColor, addColor, entranceColor);
    }

    private void SetButton(Elevator elevator, int floor, Elevator.ElevatorType type, ColorBlock removeColor, ColorBlock addColor, ColorBlock entranceColor)
    {
        // Cleared so a refreshed row doesn't keep handlers from its earlier state.
        button.onClick.RemoveAllListeners();

        if (type != Elevator.ElevatorType.None) // REMOVE / MAKE ENTRANCE
        {
            // On the top or bottom floor a part can be removed only while more than two floors
            // hold the Elevator type. Otherwise the button shows the entrance label with entrance
            // colors and has no floor action, only the panel reload.
            if (floor == elevator.GetHighestFloor() || floor == elevator.GetLowestFloor())
            {
                if (elevator.GetNbrByType(Elevator.ElevatorType.Elevator) > 2)
                {
                    buttonText.text = LocalizationManager.GetLocalizedValue("ElevatorRowContainerUI.cs.key.0");
                    buttonText.color = Color.white;
                    button.colors = removeColor;
                    button.onClick.AddListener(() =>
                    {
                        // remove elevator on floor
                        elevator.RemoveOnFloor(floor, true);
                    });
                }
                else
                {
                    buttonText.text = LocalizationManager.GetLocalizedValue("ElevatorRowContainerUI.cs.key.1");
                    buttonText.color = DataPlaceholderColors.Instance.softBlack;
                    button.colors = entranceColor;
                }
            }
            else
            {
                // On middle floors the button toggles the part: an Elevator floor is turned into a
                // Shaft, and any other type is built back into an Elevator.
                if (elevator.GetNbrOfFloors() > 2)
                {
                    if (type == Elevator.ElevatorType.Elevator)
                    {
                        buttonText.text = LocalizationManager.GetLocalizedValue("ElevatorRowContainerUI.cs.key.0");
                        buttonText.color = Color.white;
                        button.colors = removeColor;
                        button.onClick.AddListener(() =>
                        {
                            // make elevator into a shaft
                            elevator.TryBuildOnFloor(floor, Elevator.ElevatorType.Shaft, false, false);
                        });
                    }
                    else
                    {
                        buttonText.text = LocalizationManager.GetLocalizedValue("ElevatorRowContainerUI.cs.key.2");
                        buttonText.color = Color.white;
                        button.colors = addColor;
                        button.onClick.AddListener(() =>
                        {
                            // add onto the elevator
                            elevator.TryBuildOnFloor(floor, Elevator.ElevatorType.Elevator, false, false);
                        });
                    }
                }
            }
        }
        else // ADD ELEVATOR
        {
            buttonText.text = LocalizationManager.GetLocalizedValue("ElevatorRowContainerUI.cs.key.3");
            buttonText.color = Color.white;
            button.colors = addColor;
            // True is passed here only when building on a floor with no elevator part; the
            // middle-floor changes pass false.
            button.onClick.AddListener(() =>
            {
                // create an elevator on the floor
                elevator.TryBuildOnFloor(floor, Elevator.ElevatorType.Elevator, true, false);
            });
        }

        // Added last, so UnityEvent runs it after any floor-action listener added above.
        button.onClick.AddListener(() => { ObjectPanelUI.Instance.ReloadPanel(elevator); });
        floorImage.color = type == Elevator.ElevatorType.Elevator ? DataPlaceholderColors.Instance.airportCEOYellow : DataPlaceholderColors.Instance.lightGray; // color elevators a bit differently
    }
}
