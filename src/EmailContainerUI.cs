/*
 * Displays one EmailModel as a row in an inbox list and lets the player act on it.
 * InitializeContainer caches the child references and must run before SetContainerValues, which
 * fills the texts from the model. Pointer enter and exit switch between a lighter hover tint, with
 * the flag and trash buttons shown, and a resting tint, and a click opens the email through
 * EmailPanelUI. The flag and read actions change the model in place and repaint the row, while
 * opening and trashing are handed to the shared EmailPanelUI singleton.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class EmailContainerUI : MonoBehaviour,IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    /// <summary>
    /// Alpha applied to every background tint of the row, hover and resting alike, so read and
    /// unread colors are always drawn half transparent.
    /// </summary>
    private float ContainerOpacity
    {
        get
        {
            return 0.5f;
        }
    }

    public EmailModel emailModel;

    //visibles
    Image containerBackground;
    TextMeshProUGUI subjectText;
    TextMeshProUGUI fromText;
    TextMeshProUGUI sentTimeText;
    TextMeshProUGUI sentDateText;
    TextMeshProUGUI messageText;

    //invisibles
    Image flagButtonImage;
    Image markAsUnReadButtonImage;
    GameObject flagButton;
    GameObject markAsUnReadButton;
    GameObject trashButton;
    public void InitializeContainer()
    {
        // Child names must match the prefab hierarchy; a missing child makes Find return null and
        // the following GetComponent throw. If this runs before a model is assigned, the two icon
        // calls at the end do nothing because emailModel is null.
        containerBackground = transform.GetComponent<Image>();
        subjectText = transform.Find("SubjectText").GetComponent<TextMeshProUGUI>();
        fromText = transform.Find("FromText").GetComponent<TextMeshProUGUI>();
        sentTimeText = transform.Find("SentTimeText").GetComponent<TextMeshProUGUI>();
        sentDateText = transform.Find("SentDateText").GetComponent<TextMeshProUGUI>();
        messageText = transform.Find("MessageText").GetComponent<TextMeshProUGUI>();

        flagButton = transform.Find("FlagButton").gameObject;
        flagButtonImage = flagButton.GetComponent<Image>();

        markAsUnReadButton = transform.Find("MarkAsUnReadButton").gameObject;
        markAsUnReadButtonImage = markAsUnReadButton.GetComponent<Image>();

        trashButton = transform.Find("TrashButton").gameObject;

        // Starting visibility: flag and trash stay hidden until hover or flagging, while the
        // read/unread toggle is visible from the start.
        flagButton.SetActive(false);
        markAsUnReadButton.SetActive(true);
        trashButton.SetActive(false);

        SetFlagIcon();
        SetReadIcon();
    }
    public void SetContainerValues(EmailModel email)
    {
        emailModel = email;

        // Sender and preview pass through Utils.SafeSubstring with lengths 150 and 200. The
        // preview first drops every CR and LF character, so "Hi\r\nthere" becomes "Hithere" and
        // stays on one line.
        fromText.text = Utils.SafeSubstring(emailModel.from,0,150);
        sentTimeText.text = Utils.GetTimeBasedOnUnitSystem(emailModel.sentWorldTime.Time,GameSettingManager.AmPM,false);
        sentDateText.text = emailModel.sentWorldTime.ToShortDateString();
        subjectText.text = emailModel.subject;
        messageText.text = Utils.SafeSubstring(emailModel.message1.Replace("\n", "").Replace("\r", ""),0,200);

        // Repaint the icons and the resting background now that a model is set.
        SetFlagIcon();
        SetReadIcon();
    }

    public void DisplayOptions()
    {
        if(emailModel != null)
        {
            // Hover tints are the lighter variants of the resting ones: veryLightGray instead of
            // lightGray for read mail, and lightGreen instead of green for unread mail.
            containerBackground.color = emailModel.isRead ? Utils.Opacity(DataPlaceholderColors.Instance.veryLightGray, ContainerOpacity) : Utils.Opacity(DataPlaceholderColors.Instance.lightGreen, ContainerOpacity);
            Utils.AttemptEnableDisableGameObject(flagButton, true);
            Utils.AttemptEnableDisableGameObject(trashButton, true);
        }
    }
    public void HideOptions()
    {
        if (emailModel!= null)
        {
            if (emailModel.isRead)
            {
                containerBackground.color = Utils.Opacity(DataPlaceholderColors.Instance.lightGray, ContainerOpacity);
            }
            else
            {
                containerBackground.color = Utils.Opacity(DataPlaceholderColors.Instance.green, ContainerOpacity);
            }
            // After the pointer leaves, the flag stays visible only if the email is flagged; trash
            // is shown only while hovering.
            Utils.AttemptEnableDisableGameObject(flagButton, emailModel.isFlagged);
            Utils.AttemptEnableDisableGameObject(trashButton, false);
        }
        
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        DisplayOptions();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        HideOptions();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OpenEmail();
    }
    public void OpenEmail()
    {
        // Reset to the resting look first so the row is not left highlighted while the panel shows
        // the email.
        HideOptions();
        EmailPanelUI.Instance?.DisplayEmail(this);
    }
    public void FlagUnflagEmail()
    {
        if (emailModel != null)
        {
            emailModel.isFlagged = !emailModel.isFlagged;
            // Unflagging only recolors the button. It stays visible while the pointer is over the
            // row, and HideOptions hides it on exit.
            SetFlagIcon();
        }

    }
    public void MarkEmailAsReadUnread()
    {
        if (emailModel != null)
        {
            emailModel.isRead = !emailModel.isRead;
            // SetReadIcon also sets the resting background, so toggling while hovered replaces the
            // hover tint until the pointer enters again.
            SetReadIcon();
        }

    }

    public void TrashEmail()
    {
        if (emailModel != null)
        {
            // Options are hidden before the model is handed to the trash and the panel refreshes
            // its list.
            HideOptions();
            EmailPanelUI.Instance?.AddEmailToTrash(emailModel);
            EmailPanelUI.Instance?.UpdatePanel();
        }
    }

    public void SetFlagIcon()
    {
        if (emailModel != null)
        {
            // A flagged email forces the flag button on and colors it lightRed; an unflagged one
            // gets red without any change to visibility.
            if (emailModel.isFlagged)
            {
                Utils.AttemptEnableDisableGameObject(flagButton, true);
                flagButtonImage.color = DataPlaceholderColors.Instance.lightRed;
            }
            else
            {
                flagButtonImage.color = DataPlaceholderColors.Instance.red;
            }
        }

    }
    public void SetReadIcon()
    {
        if (emailModel != null)
        {
            if (emailModel.isRead)
            {
                markAsUnReadButtonImage.sprite = DataPlaceholder.Instance.readEmailIcon;
                containerBackground.color = Utils.Opacity(DataPlaceholderColors.Instance.lightGray, ContainerOpacity);
            }
            else
            {
                markAsUnReadButtonImage.sprite = DataPlaceholder.Instance.unreadEmailIcon;
                containerBackground.color = Utils.Opacity(DataPlaceholderColors.Instance.green, ContainerOpacity);
            }
        }
    }
}
