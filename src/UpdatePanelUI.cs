/*
 * Runs the main menu's update-notes panel: a row of buttons, each opening the panel with a fixed
 * banner and localized text, plus a close button that returns to showing only the buttons. Awake
 * localizes the texts, wires the buttons and, from the application's major and minor version, sets
 * which buttons show and which edge sprites they use. ShowHidePanel can also open the panel on its
 * own, but only when the major version differs from the most recently launched one in settings and
 * the current version has a content index. Text visibility is handled apart by
 * EnableDisableUpdateText, which holds text back while the panel animation is moving.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpdatePanelUI : MonoBehaviour
{
    public static UpdatePanelUI Instance;

    [TextArea]
    public string[] updateTexts;
    public Sprite[] updateBanners;

    /// <summary>
    /// Tracks whether the full panel is open. ShowHidePanel changes sprites and animation only when
    /// the requested state differs from this.
    /// </summary>
    public bool isDisplayed;

    private Transform displayGraphicsTransform;
    /// <summary>
    /// Counted to choose edge sprites: with one button or fewer, button A uses the single-button
    /// sprites.
    /// </summary>
    private List<Button> majorUpdateButtons;
    private Button updateButtonA;
    private Button updateButtonB;
    private Button updateButtonC;
    private Button updateButtonD;
    private Button closeButton;
    private Image updateImage;
    private TextMeshProUGUI updateText;
    private Image updateTextOverlayImage;

    private PanelAnimationHandler panelAnimationHandler;

    public Sprite leftSingleEdgeBackground;
    public Sprite rightSingleEdgeBackground;
    public Sprite noEdgeBackground;
    public Sprite doubleEdbgeBackground;

    private void Awake()
    {
        Instance = this;

        for (int i = 0; i < updateTexts.Length; i++)
            updateTexts[i] = LocalizationManager.GetLocalizedValue(updateTexts[i]);

        displayGraphicsTransform = transform.Find("Display").transform;

        updateButtonA = displayGraphicsTransform.Find("DisplayGraphics/UpdateButtonA").GetComponent<Button>();
        updateButtonB = displayGraphicsTransform.Find("DisplayGraphics/UpdateButtonB").GetComponent<Button>();
        updateButtonC = displayGraphicsTransform.Find("DisplayGraphics/UpdateButtonC").GetComponent<Button>();
        updateButtonD = displayGraphicsTransform.Find("DisplayGraphics/UpdateButtonD").GetComponent<Button>();
        
        majorUpdateButtons = new List<Button> { updateButtonA, updateButtonB, updateButtonC, updateButtonD };
        
        closeButton = displayGraphicsTransform.Find("DisplayGraphics/CloseButton").GetComponent<Button>();

        updateImage = displayGraphicsTransform.Find("DisplayGraphics/UpdateImage").GetComponent<Image>();
        updateText = updateImage.transform.Find("UpdateText").GetComponent<TextMeshProUGUI>();
        updateTextOverlayImage = updateImage.transform.Find("UpdateTextOverlayImage").GetComponent<Image>();

        panelAnimationHandler = transform.GetComponent<PanelAnimationHandler>();

        // Each button first resets the airport creation launch sequence, then opens the panel with
        // a fixed content index from 9 to 12. So updateTexts and updateBanners need at least 13
        // entries.
        updateButtonA.onClick.AddListener(() => {
            AirportCreationMenuUI.Instance.ResetLaunchSequence();
            ShowHidePanel(true);
            SetUpdateContent(9);
        });
        updateButtonB.onClick.AddListener(() =>
        {
            AirportCreationMenuUI.Instance.ResetLaunchSequence();
            ShowHidePanel(true);
            SetUpdateContent(10);
        });
        updateButtonC.onClick.AddListener(() =>
        {
            AirportCreationMenuUI.Instance.ResetLaunchSequence();
            ShowHidePanel(true);
            SetUpdateContent(11);
        });
        updateButtonD.onClick.AddListener(() =>
        {
            AirportCreationMenuUI.Instance.ResetLaunchSequence();
            ShowHidePanel(true);
            SetUpdateContent(12);
        });
        closeButton.onClick.AddListener(() =>
        {
            ShowHidePanel(false);
        });
        gameObject.SetActive(true);

        VerifyActivatedUpdateContent();
        // Text starts hidden. Within this class, EnableDisableUpdateText is called only here.
        EnableDisableUpdateText(false);
    }
    public void DisplayOnlyUpdateButtons(bool checkIfAlreadyOpen)
    {
        if (checkIfAlreadyOpen)
        {
            if (isDisplayed)
                return;
        }
        // In the closed state, button A shows the double-edge sprite when alone and the right-edge
        // sprite otherwise. The open state in ShowHidePanel uses the left-edge and no-edge sprites
        // instead.
        if (majorUpdateButtons.Count <= 1)
            updateButtonA.image.sprite = doubleEdbgeBackground;
        else
            updateButtonA.image.sprite = rightSingleEdgeBackground;
        // This is the same animation call that opening uses, but with 0 as the last argument where
        // opening passes 1.
        panelAnimationHandler.EnableDisableAnimation(true, 50, 0);
    }

    public void ShowHidePanel(bool status, bool attemptSetUpdateContenent = false, bool hidePerimanently = false)
    {
        // On the automatic path, it returns without touching the panel when the major version is
        // unchanged since the last launch or the version has no content. For example, Alpha 34
        // loads content index 4.
        if (attemptSetUpdateContenent)
        {
            if (!ShouldDisplayUpdatePanel())
                return;

            if (GetUpdateContentIndex() > -1)
                SetUpdateContent(GetUpdateContentIndex());
            else
                return;
        }
        // A repeated request for the current state skips all sprite and animation changes.
        if (status != isDisplayed)
        {
            isDisplayed = status;
            if (status)
            {
                closeButton.gameObject.SetActive(true);

                if (majorUpdateButtons.Count <= 1)
                    updateButtonA.image.sprite = leftSingleEdgeBackground;
                else
                    updateButtonA.image.sprite = noEdgeBackground;
                panelAnimationHandler.EnableDisableAnimation(true, 50, 1);
            }
            else
            {
                closeButton.gameObject.SetActive(false);

                if (majorUpdateButtons.Count <= 1)
                    updateButtonA.image.sprite = doubleEdbgeBackground;
                else
                    updateButtonA.image.sprite = rightSingleEdgeBackground;
                // Closing replays the buttons-only layout without that method's already-open
                // check.
                DisplayOnlyUpdateButtons(false);
            }
        }
        // Security in case user quickly activate and deactivate the panel
        if (hidePerimanently)
        {
            panelAnimationHandler.EnableDisableAnimation(false);
        }
    }
    public void EnableDisableUpdateText(bool status)
    {
        //Security that prevents the text from showing up if player spam enabling and disabeling the update display while the panel is moving.
        //Once player stop opening and closing the panel or it reach it's destination, the text will finally be shown.
        if (!status || !panelAnimationHandler.IsMoving)
        {
            updateTextOverlayImage.enabled = status;
            updateText.enabled = status;
        }
    }
    private void SetUpdateContent(int index)
    {
        updateImage.sprite = GetUpdateImage(index);
        updateText.text = GetUpdateText(index);
    }


    /// <summary>
    /// Can hide specific update content depending on in wich release name wes at while it was seen by the player.
    /// </summary>
    private void VerifyActivatedUpdateContent()
    {
        // Alpha 30 keeps only button A in majorUpdateButtons and hides B and C, and Alpha 31 hides
        // only C. Button D's active state is never changed here. Alpha 33 to 36, Beta and an empty
        // major version all give C and D the same sprites.
        switch (ApplicationVersionHandler.Instance.ApplicationMajorVersion)
        {
            case "Alpha":
                switch (ApplicationVersionHandler.Instance.ApplicationMinorVersion)
                {
                    case 30:
                        majorUpdateButtons = new List<Button> { updateButtonA };
                        updateButtonB.image.sprite = doubleEdbgeBackground;
                        updateButtonB.gameObject.SetActive(false);
                        updateButtonC.gameObject.SetActive(false);
                        break;
                    case 31:
                        updateButtonB.image.sprite = leftSingleEdgeBackground;
                        updateButtonC.gameObject.SetActive(false);
                        break;
                    case 32:
                        updateButtonB.image.sprite = noEdgeBackground;
                        updateButtonC.image.sprite = leftSingleEdgeBackground;
                        break;
                    case 33:
                        updateButtonC.image.sprite = noEdgeBackground;
                        updateButtonD.image.sprite = leftSingleEdgeBackground;
                        break;
                    case 34:
                    case 35:
                    case 36:
                        updateButtonC.image.sprite = noEdgeBackground;
                        updateButtonD.image.sprite = leftSingleEdgeBackground;
                        break;
                }
                break;
            case "Beta":
            case "":
                updateButtonC.image.sprite = noEdgeBackground;
                updateButtonD.image.sprite = leftSingleEdgeBackground;
                break;
        }
    }

    private bool ShouldDisplayUpdatePanel()
    {
        string mostRecentLaunchedMajorVersion = GameSettingManager.MostRecentLaunchedMajorVersion;
        string applicationMajorVersion = ApplicationVersionHandler.Instance.ApplicationMajorVersion;
        print(mostRecentLaunchedMajorVersion);
        print(applicationMajorVersion);
        // Any difference counts as a change, not only a newer version. Both values are also
        // printed to the console.
        return !mostRecentLaunchedMajorVersion.Equals(applicationMajorVersion);
    }

    /// <summary>
    /// Maps the version to a content index. Alpha 30 to 36 gives 0 to 6 and Beta gives 7. An empty
    /// major version gives 11 for minor 23 and 10 for any other minor of at least 1. Anything else,
    /// such as Alpha 29 or minor 0, returns -1, which ShowHidePanel treats as no content.
    /// </summary>
    private int GetUpdateContentIndex()
    {
        switch (ApplicationVersionHandler.Instance.ApplicationMajorVersion)
        {
            case "Alpha":
                switch (ApplicationVersionHandler.Instance.ApplicationMinorVersion)
                {
                    case 30:
                        return 0;
                    case 31:
                        return 1;
                    case 32:
                        return 2;
                    case 33:
                        return 3;
                    case 34:
                        return 4;
                    case 35:
                        return 5;
                    case 36:
                        return 6;
                }
                break;
            case "Beta":
                return 7;
            case "":
                if (ApplicationVersionHandler.Instance.ApplicationMinorVersion >= 1)
                {
                    if (ApplicationVersionHandler.Instance.ApplicationMinorVersion == 23)
                        return 11;
                    return 10;
                }
                break;
        }
        return -1;
    }

    private Sprite GetUpdateImage(int index)
    {
        // The index must lie within updateBanners. ShowHidePanel filters out -1 before calling
        // SetUpdateContent.
        return updateBanners[index];
    }
    private string GetUpdateText(int index)
    {
        return updateTexts[index];
    }

}
