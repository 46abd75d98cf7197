/*
 * Populates a list row for a locally stored mod: its name, an activation toggle bound to
 * ModManager, and an upload button. Upload asks for confirmation only when Steam is initialized
 * and otherwise shows a message; a confirmed upload shows the loading panel and hands the mod and
 * its path to ModManager.UploadMod.
 */
using UnityEngine;
using UnityEngine.UI;

public class NativeModContainer : MonoBehaviour {

    public Text modNameText;
    public Button modUploadButton;
    public Toggle activatedToggle;
    public Image crossmarkImage;

    private ModData modData;

    public void SetModContainer(ModData modData) {
        this.modData = modData;
        modNameText.text = modData.name;
        new ActivationToggle(ToggleMod, activatedToggle, crossmarkImage, ModManager.IsModActivated(modData.id));

        modUploadButton.onClick.AddListener(() => {
            if(SteamManager.Initialized) {
                DialogPanel.Instance.ShowQuestionPanel(Upload, LocalizationManager.GetLocalizedValue("NativeModContainer.cs.key.0"), true, false, false);
            } else {
                DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("NativeModContainer.cs.key.1"), false, TMPro.TextAlignmentOptions.Center);
            }
        });
    }

    private void Upload(bool value) {
        if(value) {
            InternetInteractionPanel.Instance.SetText(LocalizationManager.GetLocalizedValue("NativeModContainer.cs.key.2"));
            ModManager.UploadMod(modData, modData.path, false);
        }
    }

    private void ToggleMod(bool value) {
        if(value) {
            ModManager.ActivateMod(modData.id);
        } else {
            ModManager.DeactivateMod(modData.id);
        }
        // SetToggle in ActivationToggle also sets this after the callback returns; both keep the
        // cross visible only while the mod is off.
        crossmarkImage.enabled = !value;
    }
}
