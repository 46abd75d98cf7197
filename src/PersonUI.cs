/*
 * Abstract base for a person's info panel, built on GenericObjectPanelUI. Awake sets up the photo
 * and finds the investigate, lock and follow buttons by child name. The lock button flips the
 * inherited lockPanel flag. LoadPanel points the panel at a person, sets offsets and the photo,
 * rebinds the buttons and shows it. HidePanel always stops camera following, but it hides only
 * once a panel has been loaded.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class PersonUI : GenericObjectPanelUI
{
    public PersonPhotoUI personPhotoUI;
    private bool isLoaded;

    protected Button investigateButton,
        lockButton,
        followCameraButton;

    private bool isFollowingPerson;

    protected void Awake()
    {
        base.Awake();

        personPhotoUI.InitializePersonPhoto();
        personPhotoUI.transform.localPosition = Vector3.zero;

        investigateButton = transform.Find("InvestigateButton").GetComponent<Button>();
        lockButton = transform.Find("LockButton").GetComponent<Button>();
        followCameraButton = transform.Find("FollowCameraButton").GetComponent<Button>();

        lockButton.onClick.AddListener(() => { lockPanel = !lockPanel; });
    }

    public void LoadPanel(PersonController person)
    {
        if (person == null) return;

        positionUpdated = person;
        highlighter = person;
        offsetX = 500f;
        offsetY = 0f;
        updateTextFrequency = 1f;
        ObjectPanelUI.Instance.Width = 0f;

        personPhotoUI.SetPhotoSprites(person.PersonModel.personApperance);
        // Loading a new person cancels any camera follow left from the previous one.
        FollowPerson(false, null);
        ShowPanel(true);

        isLoaded = true;

        // Listeners are cleared because LoadPanel runs again for each person. Without this,
        // earlier people's actions would also fire.
        investigateButton.onClick.RemoveAllListeners();
        investigateButton.onClick.AddListener(() => Investigate(person));

        followCameraButton.onClick.RemoveAllListeners();
        // Each click flips following on or off for this person.
        followCameraButton.onClick.AddListener(() => FollowPerson(!isFollowingPerson, person));
    }

    public override void HidePanel()
    {
        FollowPerson(false, null);

        if (isLoaded)
        {
            base.HidePanel();
            isLoaded = false;
        }
    }

    private void Investigate(PersonController person)
    {
        person.InvokeInvestigationState();
    }

    private void FollowPerson(bool status, PersonController person)
    {
        isFollowingPerson = status;

        // Passes null as the target whenever following stops.
        Singleton<CameraController>.Instance.SetTargetToFollow(isFollowingPerson, status ? person : null);
    }
}
