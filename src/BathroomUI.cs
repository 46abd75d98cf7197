/*
 * Extends the room panel for bathrooms. It adds an entry fee display and three controls: allowed
 * gender, allowed person type, and an executives-only toggle. LoadPanel sets the controls from the
 * room while isLoadingSliders is true, so the mid-screen message is suppressed during that sync.
 * Each handler writes its value to every selected room when there is a multiple selection,
 * otherwise to the panel's room, and then re-syncs the control from the panel's room. Choosing any
 * person type other than Employee forces executives-only off and hides that toggle.
 */
using UnityEngine;
using TMPro;

public class BathroomUI : RoomUI
{
    TextMeshProUGUI entryFeeText;
	GenericSliderToggleHandler allowedGenderSlider;
	GenericSliderToggleHandler allowedPersonSlider;
    GenericSliderToggleHandler executivesOnlySlider;
	/// <summary>
	/// This flag is true only while LoadPanel sets the controls.
	/// </summary>
	bool isLoadingSliders;

    public override void Initialize()
    {
        base.Initialize();
		entryFeeText = dataDisplay.Find ("EntryFeeRow/FeeValueText").GetComponent<TextMeshProUGUI>();
		allowedGenderSlider = new GenericSliderToggleHandler (dataDisplay.Find ("AllowedGenderSlider"), SetAllowedGenderSliderValue);
		allowedPersonSlider = new GenericSliderToggleHandler (dataDisplay.Find ("AllowedPersonSlider"), SetAllowedPersonSliderValue);
		executivesOnlySlider = new GenericSliderToggleHandler (dataDisplay.Find ("ExecutivesOnlySlider"), SetExecutivesOnlySliderValue);
    }

	public override void LoadPanel (PlaceableRoom room) {
		base.LoadPanel (room);
		ObjectPanelUI.Instance.Width = 0;
		isLoadingSliders = true;
		UpdateAllowedGenderSlider (room);
		UpdateAllowedPersonSlider (room);
		UpdateExecutivesOnlySlider (room);
		isLoadingSliders = false;
		// The executives-only control is visible only when the room admits employees.
		Utils.AttemptEnableDisableGameObject (executivesOnlySlider.Transform.gameObject, room.allowedPerson == Enums.PersonType.Employee);
    }

    public override void UpdatePanel()
    {
        base.UpdatePanel();
        // Approximately treats a fee that is nearly 0 as free.
        if (Mathf.Approximately(EconomyController.Instance.economyData.bathroomEntranceFee, 0f))
        {
            entryFeeText.text = LocalizationManager.GetLocalizedValue("generic.key.free");
        }
        else
        {
            entryFeeText.text = Utils.GetCurrencyFormat(EconomyController.Instance.economyData.bathroomEntranceFee);
        }
    }

	void UpdateAllowedGenderSlider (PlaceableRoom room) {
		// The slider holds the enum's underlying int, while the setter maps the value back by its
		// position in Enum.GetValues. The two agree only while the values run consecutively from
		// 0.
		allowedGenderSlider.Value = (int)room.allowedGender;
        allowedGenderSlider.SetHandleImage(SingletonNonDestroy<DataPlaceholderUI>.Instance.GetGenderSprite(room.allowedGender));
	}
	void UpdateAllowedPersonSlider (PlaceableRoom room) {
		allowedPersonSlider.Value = (int)room.allowedPerson;
        allowedPersonSlider.SetHandleImage(SingletonNonDestroy<DataPlaceholderUI>.Instance.GetPersonSprite(room.allowedPerson));
	}
	void UpdateExecutivesOnlySlider (PlaceableRoom room) {
		// The toggle is on only for the High wealth class.
		executivesOnlySlider.Toggle = room.allowedWealthClass == Enums.PersonWealthClass.High;
	}

	void SetAllowedGenderSliderValue (float value) {
		int sliderValue = (int)value;
		// Enum.GetValues returns the values sorted by their underlying value, so slider value 1.0
		// picks the second one. An index past the end throws.
		Enums.Gender gender = (Enums.Gender)System.Enum.GetValues (typeof (Enums.Gender)).GetValue (sliderValue);
		PlaceableRoom[] multipleSelectedRooms;
		if (SelectionController.Instance.TryGetMultipleSelectedOfType<PlaceableRoom> (out multipleSelectedRooms)) {
			SetMultipleGenderValue (multipleSelectedRooms, gender);
		} else {
			getRoom().allowedGender = gender;
			UpdateAllowedGenderSlider (getRoom ());
		}
		// The message is shown only when the user moves the slider, not during LoadPanel.
		if(!isLoadingSliders) {
			GameMessagePanelUI.Instance.ShowTextMiddle (LocalizationManager.GetLocalizedValue (LocalizationManager.GetGenericKeyFromEnum (gender)), Color.white);
		}		
	}

	void SetMultipleGenderValue (PlaceableRoom[] rooms, Enums.Gender gender) {
		for (int i = 0; i < rooms.Length; i++) {
			if (rooms [i] != null) {
				rooms [i].allowedGender = gender;
			}
		}
		UpdateAllowedGenderSlider (getRoom ());
	}

	void SetAllowedPersonSliderValue (float value) {
		int sliderValue = (int)value;
		Enums.PersonType personType = (Enums.PersonType)System.Enum.GetValues (typeof (Enums.PersonType)).GetValue (sliderValue);
		PlaceableRoom[] multipleSelectedRooms;
		if (SelectionController.Instance.TryGetMultipleSelectedOfType<PlaceableRoom> (out multipleSelectedRooms)) {
			SetMultipleAllowedPersons (multipleSelectedRooms, personType);
		} else {
			getRoom().allowedPerson = personType;
			UpdateAllowedPersonSlider (getRoom ());
		}
		// Any non-Employee choice resets the wealth class to Low, on the whole selection too,
		// through the executives handler.
		if (personType != Enums.PersonType.Employee) {
			SetExecutivesOnlySliderValue (0f);
		}
		executivesOnlySlider.Transform.gameObject.SetActive (personType == Enums.PersonType.Employee);
		if(!isLoadingSliders) {
			GameMessagePanelUI.Instance.ShowTextMiddle (LocalizationManager.GetLocalizedValue(LocalizationManager.GetGenericKeyFromEnum(personType)), Color.white);
		}		
	}

	void SetMultipleAllowedPersons (PlaceableRoom[] rooms, Enums.PersonType personType) {
		for (int i = 0; i < rooms.Length; i++) {
			if (rooms [i] != null) {
				rooms [i].allowedPerson = personType;
			}
		}
		UpdateAllowedPersonSlider (getRoom ());
	}

	void SetExecutivesOnlySliderValue (float value) {
		int sliderValue = (int)value;
		PlaceableRoom[] multipleSelectedRooms;
		if (SelectionController.Instance.TryGetMultipleSelectedOfType<PlaceableRoom> (out multipleSelectedRooms)) {
			SetMultipleExecutivesOnlyValue (multipleSelectedRooms, sliderValue);
		} else {
			// 0 gives Low and any other value gives High; for example, 1.0 gives High.
			getRoom ().allowedWealthClass = sliderValue == 0 ? Enums.PersonWealthClass.Low : Enums.PersonWealthClass.High;
			UpdateExecutivesOnlySlider (getRoom ());
		}
	}

	void SetMultipleExecutivesOnlyValue (PlaceableRoom[] rooms, int value) {
		for (int i = 0; i < rooms.Length; i++) {
			if (rooms [i] != null) {
				rooms [i].allowedWealthClass = value == 0 ? Enums.PersonWealthClass.Low : Enums.PersonWealthClass.High;
			}
		}
		UpdateExecutivesOnlySlider (getRoom ());
	}

	protected override void SetRoomRequirementsText(PlaceableRoom room) {
		if (!room.RoomRequirementsMet ()) {
			requirementsText.text = LocalizationManager.GetLocalizedValue ("RoomUI.cs.key.17");
			return;
		}
		base.SetRoomRequirementsText (room);
	}

	/// <summary>
	/// Because this has no override keyword, it hides the inherited method. A call through a
	/// base-typed reference runs the base HidePanel directly.
	/// </summary>
	public void HidePanel () {
		base.HidePanel ();
	}
}
