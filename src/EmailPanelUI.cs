/*
 * Runs the email panel of the management UI: it finds its widgets once, lists emails from
 * EmailController as prefab containers for one folder, and switches to a detail view when an email
 * is opened. LoadPanel and each Display method call InitializePanel first, so every transform
 * lookup is done before a list is built. currentEmailFolder is the shared state: the Display
 * methods set it, GenerateContainers filters on it, and GoBack and LoadPanel use it to choose what
 * to reopen. Saving, trashing and deleting go through EmailController, and then
 * ManagementPanelController is asked to show a panel. Search hides or shows the existing
 * containers by subject and does not rebuild them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EmailPanelUI : ManagementPanelUI
{
    /// <summary>
    /// Assigned only inside InitializePanel, so it stays null until the panel has been initialized
    /// once.
    /// </summary>
    public static EmailPanelUI Instance;

    public GameObject emailContainerPrefab;
    private Transform emailDisplay;
    private Transform emailList;

    private Transform interactionBar;
    public InputField searchField;
    private Button emptyTrashButton;
    /// <summary>
    /// Holds the enum's default value until a Display method sets it.
    /// </summary>
    private Enums.EmailFolder currentEmailFolder;

    private Button selectedEmailSaveButton;
    private Transform selectedEmailPanel;
    private Transform selectedEmail;
    private Transform textArea;
    private TextMeshProUGUI selectedEmailToText;
    private TextMeshProUGUI selectedEmailFromText;
    private TextMeshProUGUI selectedEmailSentTimeText;
    private TextMeshProUGUI selectedEmailSentDateText;
    private TextMeshProUGUI selectedEmailSubjectText;
    private TextMeshProUGUI selectedEmailMessageText1;
    private TextMeshProUGUI selectedEmailMessageText2;
    private TextMeshProUGUI selectedEmailSignatureText;
    private Image selectedEmailImage;
    private LayoutElement imageLayout;

    /// <summary>
    /// Refetched from EmailController on every GenerateContainers call.
    /// </summary>
    private List<EmailModel> allEmailsReferenceList;
    /// <summary>
    /// Set only by DisplayEmail; FlagSelectedEmail, SaveSelectedEmail and TrashSelectedEmail
    /// dereference it, so an email must have been opened before they are called.
    /// </summary>
    private EmailModel selectedEmailModel;

    public void InitializePanel()
    {
        // Lets LoadPanel and the Display methods call this every time, while the lookups below run
        // only once.
        if (initialLoadPerformed)
            return;

        Instance = this;
        emailDisplay = gameObject.transform.Find("EmailDisplay");
        emailList = emailDisplay.Find("ScrollView")
            .Find("EmailList");

        // The interaction bar lives under the controller's shared transforms, not under this
        // panel, so ManagementPanelController.Instance must already exist.
        interactionBar = ManagementPanelController.Instance.interactionBarTransforms.Find("EmailInteractionBar");
        searchField = interactionBar.Find("SearchField").GetComponent<InputField>();
        emptyTrashButton = interactionBar.Find("EmptyTrashButton").GetComponent<Button>();

        // Each Find path below must match the prefab hierarchy; a missing node returns null and
        // the chained Find or GetComponent then throws.
        selectedEmailPanel = gameObject.transform.Find("SelectedEmailPanel").transform;
        selectedEmail = selectedEmailPanel.Find("ScrollView").transform;
        selectedEmailSaveButton = selectedEmailPanel.Find("ActionBar/SaveButton")
            .GetComponent<Button>();
        textArea = selectedEmail.Find("TextArea").transform;
        selectedEmailToText = textArea.Find("ToText").GetComponent<TextMeshProUGUI>();
        selectedEmailFromText = textArea.Find("FromText").GetComponent<TextMeshProUGUI>();
        selectedEmailSentTimeText = selectedEmailPanel.Find("ActionBar/SentTimeText")
            .GetComponent<TextMeshProUGUI>();
        selectedEmailSentDateText = selectedEmailPanel.Find("ActionBar/SentDateText")
            .GetComponent<TextMeshProUGUI>();
        selectedEmailSubjectText = textArea.Find("SubjectText").GetComponent<TextMeshProUGUI>();
        selectedEmailMessageText1 = textArea.Find("MessageText1").GetComponent<TextMeshProUGUI>();
        selectedEmailImage = textArea.Find("Image").GetComponent<Image>();
        imageLayout = selectedEmailImage.transform.GetComponent<LayoutElement>();
        selectedEmailMessageText2 = textArea.Find("MessageText2").GetComponent<TextMeshProUGUI>();
        selectedEmailSignatureText = textArea.Find("SignatureText").GetComponent<TextMeshProUGUI>();

        //clean up template example containers
        DestroyContainers();

        // Set last, so an exception during the lookups leaves the flag false and the next call
        // retries initialization.
        initialLoadPerformed = true;
    }

    public override void LoadPanel()
    {
        base.LoadPanel();
        InitializePanel();

        ManagementPanelController.Instance.ScrollBarValue = 0f;

        // Reopens whichever folder was last shown, so returning to the panel restores the previous
        // view.
        switch (currentEmailFolder)
        {
            case Enums.EmailFolder.Inbox:
                DisplayInbox();
                break;
            case Enums.EmailFolder.Saved:
                DisplaySaved();
                break;
            case Enums.EmailFolder.Trash:
                DisplayTrash();
                break;
        }
    }

    public void DisplayInbox()
    {
        // Repeats the base load and initialization because buttons can call this directly; when it
        // is reached through LoadPanel, base.LoadPanel runs twice.
        base.LoadPanel();
        InitializePanel();

        ManagementPanelController.Instance.ScrollBarValue = 0f;
        // Clearing first forces a full rebuild for the new folder, because GenerateContainers only
        // adds containers that are missing.
        DestroyContainers();
        Utils.AttemptEnableDisableGameObject(emptyTrashButton.gameObject, false);
        Utils.AttemptEnableDisableGameObject(emailDisplay.gameObject, true);
        Utils.AttemptEnableDisableGameObject(selectedEmailPanel.gameObject, false);
        currentEmailFolder = Enums.EmailFolder.Inbox;

        GenerateContainers();
    }

    public void DisplaySaved()
    {
        base.LoadPanel();
        InitializePanel();

        ManagementPanelController.Instance.ScrollBarValue = 0f;
        DestroyContainers();
        Utils.AttemptEnableDisableGameObject(emptyTrashButton.gameObject, false);
        Utils.AttemptEnableDisableGameObject(emailDisplay.gameObject, true);
        Utils.AttemptEnableDisableGameObject(selectedEmailPanel.gameObject, false);
        currentEmailFolder = Enums.EmailFolder.Saved;

        GenerateContainers();
    }

    public void DisplayTrash()
    {
        base.LoadPanel();
        InitializePanel();

        DestroyContainers();
        // Trash is the only folder view that shows the empty-trash button.
        Utils.AttemptEnableDisableGameObject(emptyTrashButton.gameObject, true);
        Utils.AttemptEnableDisableGameObject(emailDisplay.gameObject, true);
        Utils.AttemptEnableDisableGameObject(selectedEmailPanel.gameObject, false);
        currentEmailFolder = Enums.EmailFolder.Trash;

        GenerateContainers();
    }

    public void GoBack()
    {
        ManagementPanelController.Instance.ScrollBarValue = 0f;

        // Goes through the controller rather than calling a Display method directly, so the
        // controller's panel state and header are updated as well.
        switch (currentEmailFolder)
        {
            case Enums.EmailFolder.Inbox:
                ManagementPanelController.Instance.DisplayManagementPanel(
                    Enums.ManagementPanelType.Email, Enums.ManagementSpecificPanelType.InboxOverview);
                break;
            case Enums.EmailFolder.Saved:
                ManagementPanelController.Instance.DisplayManagementPanel(
                    Enums.ManagementPanelType.Email, Enums.ManagementSpecificPanelType.SavedEmails);
                break;
            case Enums.EmailFolder.Trash:
                ManagementPanelController.Instance.DisplayManagementPanel(
                    Enums.ManagementPanelType.Email, Enums.ManagementSpecificPanelType.TrashedEmails);
                break;
        }
    }

    public void DisplayEmail(EmailContainerUI emailContainer)
    {
        // The list is emptied while the detail view is open; it is rebuilt the next time a Display
        // method runs.
        DestroyContainers();

        selectedEmailModel = emailContainer.emailModel;

        //activate selected email panel
        Utils.AttemptEnableDisableGameObject(emailDisplay.gameObject, false);
        Utils.AttemptEnableDisableGameObject(emptyTrashButton.gameObject, false);
        Utils.AttemptEnableDisableGameObject(selectedEmailPanel.gameObject, true);
        // Moves the panel to the end of its parent's children, so it draws above its siblings.
        selectedEmailPanel.SetAsLastSibling();

        //override text filler text on selected email panel list item
        selectedEmailToText.text = LocalizationManager.GetLocalizedValue("EmailPanelUI.cs.key.23") +
                                   Utils.SafeSubstring(selectedEmailModel.to, 0, 300);
        selectedEmailFromText.text = LocalizationManager.GetLocalizedValue("EmailPanelUI.cs.key.24") +
                                     Utils.SafeSubstring(selectedEmailModel.from, 0, 300);
        selectedEmailSentTimeText.text = selectedEmailModel.sentWorldTime.FormattedTime;
        selectedEmailSentDateText.text = selectedEmailModel.sentWorldTime.ToShortDateString();
        selectedEmailSubjectText.text = selectedEmailModel.subject;
        selectedEmailMessageText1.text = selectedEmailModel.message1;
        selectedEmailMessageText2.text = selectedEmailModel.message2;
        selectedEmailSignatureText.text = selectedEmailModel.signature;
        // Cleared first so the previous email's sprite is not left behind when this email has no
        // image.
        selectedEmailImage.sprite = null;

        // An email that is already in Saved cannot be saved again.
        selectedEmailSaveButton.interactable = selectedEmailModel.folder != Enums.EmailFolder.Saved;

        if (selectedEmailModel.image != null)
        {
            imageLayout.enabled = true;
            selectedEmailImage.sprite = selectedEmailModel.image;

            // Width and height each go through ClampMax with the same 400 limit, and minHeight
            // takes the resulting height so the layout reserves that vertical space.
            var maxSize = 400f;
            var newWidth = Utils.ClampMax(selectedEmailModel.image.rect.width, maxSize);
            var newHeight = Utils.ClampMax(selectedEmailModel.image.rect.height, maxSize);

            selectedEmailImage.GetComponent<RectTransform>().sizeDelta =
                new Vector2(newWidth, newHeight);
            selectedEmailImage.GetComponent<LayoutElement>().minHeight = newHeight;
        }
        else
        {
            // A disabled LayoutElement is ignored by the layout system, so the minHeight set for
            // an earlier image stops reserving space.
            imageLayout.enabled = false;
        }

        // Opening an email is what marks it as read.
        selectedEmailModel.isRead = true;

        var smpController = ManagementPanelController.Instance;
        // The detail view belongs to none of the folder panel types, so the displayed type is
        // cleared and the header shows the subject.
        smpController.SetSpecificManagementDisplayedTypeAsUnspecified();
        smpController.SetMainHeaderText(selectedEmailModel.subject);
    }

    private void Update()
    {
        // Blocks game keyboard input while the search field has focus, so typing a query does not
        // also control the player.
        if (isDisplayed && initialLoadPerformed && searchField != null)
            PlayerInputController.allowPlayerKeyboardInput = !searchField.isFocused;
    }

    public void UpdatePanel()
    {
        // Skipped while the detail view is open, because that view hides emailDisplay; otherwise
        // only missing containers are added.
        if (emailDisplay.gameObject.activeInHierarchy)
            GenerateContainers();
    }

    /// <summary>
    /// Toggles the flag on the opened email.
    /// </summary>
    public void FlagSelectedEmail() => selectedEmailModel.isFlagged = !selectedEmailModel.isFlagged;

    public void SaveSelectedEmail()
    {
        AddEmailToSaved(selectedEmailModel);
        ManagementPanelController.Instance.DisplayManagementPanel(Enums.ManagementPanelType.Email,
            Enums.ManagementSpecificPanelType.SavedEmails);
    }

    public void TrashSelectedEmail()
    {
        AddEmailToTrash(selectedEmailModel);
        ManagementPanelController.Instance.DisplayManagementPanel(Enums.ManagementPanelType.Email,
            Enums.ManagementSpecificPanelType.InboxOverview);
    }

    public void AddEmailToInbox(EmailModel emailModel) => Singleton<EmailController>.Instance.InboxEmail(emailModel);

    public void AddEmailToSaved(EmailModel emailModel) => Singleton<EmailController>.Instance.SaveEmail(emailModel);

    /// <summary>
    /// The first trash action moves the email to Trash; trashing an email already in Trash deletes
    /// it and reopens the Trash view.
    /// </summary>
    public void AddEmailToTrash(EmailModel emailModel)
    {
        if (!emailModel.isTrashed)
        {
            Singleton<EmailController>.Instance.TrashEmail(emailModel);
        }
        else
        {
            Singleton<EmailController>.Instance.DeleteEmail(emailModel);
            ManagementPanelController.Instance.DisplayManagementPanel(Enums.ManagementPanelType.Email,
                Enums.ManagementSpecificPanelType.TrashedEmails);
        }
    }

    /// <summary>
    /// Removes every container, which matches the view because the button is only visible in Trash.
    /// </summary>
    public void EmptyTrash()
    {
        Singleton<EmailController>.Instance.EmptyTrash();
        DestroyContainers();
    }

    public void GenerateContainers()
    {
        allEmailsReferenceList = Singleton<EmailController>.Instance.GetAllEmails();

        var emails = new List<EmailModel>();

        // Only emails with isSent set are ever listed.
        for (var i = 0; i < allEmailsReferenceList.Count; i++)
            if (allEmailsReferenceList[i].isSent)
                emails.Add(allEmailsReferenceList[i]);

        // Newest first, but only while the list starts empty: new containers are appended as the
        // last child, so a later refresh adds new arrivals at the bottom.
        emails = emails.OrderByDescending(email => email.sentWorldTime.Time)
            .ToList();

        for (var i = 0; i < emails.Count; i++)
        {
            // An email outside the current folder gets no container, and any container it still
            // has is removed.
            if (emails[i].folder != currentEmailFolder)
            {
                var existingContainer = GetEmailContainerByEmailModel(emails[i]);
                if (existingContainer != null &&
                    existingContainer.GetComponent<EmailContainerUI>().emailModel.folder != currentEmailFolder)
                    Destroy(existingContainer);
                continue;
            }

            // Looking the model up first keeps repeated refreshes from creating duplicate
            // containers.
            if (GetEmailContainerByEmailModel(emails[i]) == null)
            {
                var emailContainer = Instantiate(emailContainerPrefab, emailList);
                // Resets the scale after parenting so the container shows at its normal size.
                emailContainer.GetComponent<RectTransform>().localScale = Vector3.one;
                var emailContainerUI = emailContainer.GetComponent<EmailContainerUI>();
                emailContainerUI.InitializeContainer();
                emailContainerUI.SetContainerValues(emails[i]);
            }
        }
    }

    public void SearchEmails()
    {
        var searchString = searchField.text.ToLower();

        // With no query, every container that holds a model is shown again.
        if (searchString.Equals("Search e-mail...") || searchString.Equals(""))
        {
            foreach (Transform child in emailList)
                child.gameObject.SetActive(child.GetComponent<EmailContainerUI>().emailModel != null);
        }
        else
        {
            // The match is a case-insensitive substring test on the subject; for example, the
            // query "inv" shows a container whose subject is "Invoice due".
            foreach (Transform child in emailList)
                child.gameObject.SetActive(child.GetComponent<EmailContainerUI>().emailModel != null &&
                                           child.GetComponent<EmailContainerUI>().emailModel.subject.ToLower()
                                               .Contains(searchString));
        }
    }

    /// <summary>
    /// Compares models by GetHashCode and returns the first matching container, or null if none
    /// matches.
    /// </summary>
    public GameObject GetEmailContainerByEmailModel(EmailModel inputEmail)
    {
        for (var i = 0; i < emailList.childCount; i++)
            if (emailList.GetChild(i).GetComponent<EmailContainerUI>().emailModel.GetHashCode() ==
                inputEmail.GetHashCode())
                return emailList.GetChild(i).gameObject;

        return null;
    }

    private void DestroyContainers()
    {
        var childCount = emailList.childCount;

        if (childCount > 0)
        {
            // Runs from the last child to the first because DestroyImmediate removes each child at
            // once, which shifts the indices of the children after it; immediate destruction also
            // leaves childCount at zero before GenerateContainers looks up existing containers.
            for (var i = childCount; i > 0; i--)
                DestroyImmediate(emailList.GetChild(i - 1).gameObject);

            // Zeroing both offsets snaps the list's rect back to its anchors, so a later list does
            // not inherit the size of an earlier, longer one.
            emailList.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 0f);
            emailList.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
        }
    }
}
