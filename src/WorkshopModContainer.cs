/*
 * Populates a list row for a subscribed Steam Workshop item from its ModData: texts, an
 * unsubscribe button, and either an activation toggle or, for playable mods, a play button that
 * loads the item's installed folder. Unsubscribing deactivates the mod, then calls the stored
 * refresh callback when Steam reports the change. A preview image is downloaded into the RawImage
 * only when it has no texture yet.
 */
using LapinerTools.Steam;
using LapinerTools.Steam.Data;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WorkshopModContainer : MonoBehaviour {

    public Text modNameText;
    public Text modDescText;
    public RawImage image;
    public Button playButton;
    public Button unSubscribeButton;
    public Toggle activatedToggle;
    public Image crossmarkImage;

    private WorkshopItem item;
    private Action refreshPanel;
    private ModData modData;

    private ActivationToggle activationToggle;

    public void SetModContainer(WorkshopItem item, Action refreshPanel, Action hidePanel, ModData modData) {
        this.item = item;
        this.modData = modData;
        this.refreshPanel = refreshPanel;
        modNameText.text = modData.name;
        modDescText.text = modData.description;
        unSubscribeButton.onClick.AddListener(() => {
            Unsubscribe();
        });
        activationToggle = new ActivationToggle(ToggleMod, activatedToggle, crossmarkImage, ModManager.IsModActivated(modData.id));
        if (modData.IsPlayable) {
            // Playable mods hide the activation toggle and use the play button instead.
            activationToggle.ToggleActivationToggle(false);
            playButton.onClick.AddListener(() => {
                Play(item.InstalledLocalFolder);
                hidePanel();
            });
        }
        Utils.AttemptEnableDisableGameObject(unSubscribeButton.gameObject, true);
        Utils.AttemptEnableDisableGameObject(playButton.gameObject, modData.IsPlayable);

        // Skips the download if a texture is already set, so a repeated setup does not fetch the
        // preview again.
        if (image != null && image.texture == null) {
            StartCoroutine(DownloadImagePreviewCoroutine(item.PreviewImageURL, image));
        }
    }

    private void Unsubscribe() {
        // The mod is deactivated before the unsubscribe request, so it is already off before the
        // Steam callback arrives.
        ToggleMod(false);
        SteamWorkshopMain.Instance.Unsubscribe(item, OnSubscribeChange);
    }

    private void Play(string loadPath) {
        ContinueGamePanel.Instance.SetSelected(loadPath);
        ContinueGamePanel.Instance.InitiateLoadGame(true);
    }

    private void OnSubscribeChange(WorkshopItemEventArgs obj) {
        refreshPanel();
    }

    private void ToggleMod(bool value) {
        if(value) {
            ModManager.ActivateMod(modData.id);
        } else {
            ModManager.DeactivateMod(modData.id);
        }
        crossmarkImage.enabled = !value;
    }

    private IEnumerator DownloadImagePreviewCoroutine(string url, RawImage image) {
        if (!string.IsNullOrEmpty(url)) {
            WWW pendingImageDownload = new WWW(url);
            // Yielding a WWW suspends the coroutine until the request completes.
            yield return pendingImageDownload;
            if (pendingImageDownload != null) {
                if (pendingImageDownload.isDone && string.IsNullOrEmpty(pendingImageDownload.error)) {
                    // The RawImage may have been destroyed while the download ran.
                    if (image != null) {
                        image.texture = pendingImageDownload.texture;
                    }
                } else {
                    Debug.LogError("SteamWorkshopItemNode: DownloadPreview: could not load preview image at '" + url + "'\n" + pendingImageDownload.error);
                }
                pendingImageDownload = null;
            }
        }
    }
}
