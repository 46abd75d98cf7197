/*
 * Shows one executive seat on the staff screen. InitializeExecutiveSlot must be called first to
 * find the child UI elements and set the title from executiveType. After that, the CEO seat is
 * filled from the player's profile. Other seats show an assigned EmployeeController or "vacant",
 * and a click on a filled non-CEO seat opens that employee in SelectedEmployeeUI.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class ExecutiveUI : MonoBehaviour, IPointerClickHandler
{
    EmployeeController executive;
    public Enums.EmployeeType executiveType;
    /// <summary>
    /// True only while SetExecutiveSlotValues holds a non-null employee; DisableExecutiveSlot
    /// resets it.
    /// </summary>
    bool isOccupied;

    PersonPhotoUI personPhotoUI;
    TextMeshProUGUI title;
    TextMeshProUGUI executiveName;
    Image frameImage;
    Image defaultPhotoImage;

    public void InitializeExecutiveSlot()
    {
        this.personPhotoUI = transform.Find("PersonPhoto").GetComponent<PersonPhotoUI>();
        this.personPhotoUI.InitializePersonPhoto();

        this.title = transform.Find("TitleText").GetComponent<TextMeshProUGUI>();
        this.executiveName = transform.Find("ExecutiveNameText").GetComponent<TextMeshProUGUI>();
        this.frameImage = transform.Find("FrameImage").GetComponent<Image>();
        this.defaultPhotoImage = transform.Find("DefaultPhoto").GetComponent<Image>();

        string s = executiveType.ToString();
        // Type names of three characters or fewer, such as "CEO", are shown unchanged; longer
        // names are made readable.
        this.title.text = s.Length > 3 ? Utils.ConvertEnumStringToReadableString(s) : s;

        // Only the CEO seat starts with a photo and frame; the other seats start with the default
        // placeholder image.
        bool isCeo = this.executiveType == Enums.EmployeeType.CEO;

        Utils.AttemptEnableDisableGameObject(this.personPhotoUI.gameObject, isCeo);
        Utils.AttemptEnableDisableGameObject(this.frameImage.gameObject, isCeo);
        Utils.AttemptEnableDisableGameObject(this.defaultPhotoImage.gameObject, !isCeo);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The CEO seat and empty seats ignore clicks.
        if (this.executiveType != Enums.EmployeeType.CEO && this.isOccupied)
        {
            SelectedEmployeeUI.Instance.LoadPanel(this.executive);
        }
    }

    public void SetExecutiveSlotValueAsCEO()
    {
        // Reads the player profile again on each call, so changes to appearance or name show up.
        var playerProfileData = GameDataController.GetUpdatedPlayerSessionProfileData();
        this.personPhotoUI.SetPhotoSprites(playerProfileData.playerAppearance);
        this.executiveName.text = playerProfileData.PlayerFullName;
    }

    public void SetExecutiveSlotValues(EmployeeController executive)
    {
        if (executive != null)
        {
            this.executive = executive;
            this.isOccupied = true;

            this.personPhotoUI.gameObject.SetActive(true);
            this.frameImage.gameObject.SetActive(true);
            this.defaultPhotoImage.gameObject.SetActive(false);
            this.personPhotoUI.SetPhotoSprites(executive.EmployeeModel.personApperance);
            this.executiveName.text = executive.EmployeeModel.FullName;
        }
        else
        {
            // The reference is dropped here, and DisableExecutiveSlot turns off isOccupied, so a
            // later click on this empty seat does nothing.
            this.executive = null;
            DisableExecutiveSlot();
        }
    }

    public void DisableExecutiveSlot()
    {
        this.personPhotoUI.gameObject.SetActive(false);
        this.frameImage.gameObject.SetActive(false);
        this.defaultPhotoImage.gameObject.SetActive(true);
        this.executiveName.text = LocalizationManager.GetLocalizedValue("generic.key.vacant");
        isOccupied = false;
    }

}
