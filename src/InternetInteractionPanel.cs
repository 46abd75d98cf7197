/*
 * Singleton loading panel: SetText shows it with a message and starts one coroutine that cycles
 * trailing dots every half second until the panel is hidden. loadingInProgress keeps a second
 * coroutine from starting, and hiding the panel clears it so the next SetText starts a fresh one.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class InternetInteractionPanel : MonoBehaviour {

    public static InternetInteractionPanel Instance;

    private bool loadingInProgress = false;

    private TextMeshProUGUI loadingText;

    public void Awake() {
        Instance = this;
        loadingText = transform.Find("DownloadingText").GetComponent<TextMeshProUGUI>();
        TogglePanel(false);
    }

    public void TogglePanel(bool value) {
        Utils.AttemptEnableDisableGameObject(this.gameObject, value);
        // Deactivating the GameObject stops its coroutines, so the flag is cleared here instead of
        // relying on Loading reaching its end.
        if(!value) {
            loadingInProgress = false;
        }
    }

    private IEnumerator Loading() {
        loadingInProgress = true;
        string originalText = loadingText.text;
        while (this.gameObject.activeInHierarchy) {
            loadingText.text = originalText + "...";
            yield return Utils.halfSecondWait;
            loadingText.text = originalText + ".";
            yield return Utils.halfSecondWait;
            loadingText.text = originalText + "..";
            yield return Utils.halfSecondWait;
        }
        loadingInProgress = false;
    }

    public void SetText(string text) {
        TogglePanel(true);
        loadingText.text = text;
        if (!loadingInProgress) {
            if(!this.gameObject.activeInHierarchy) {
                this.gameObject.SetActive(true);
            }
            StartCoroutine(Loading());
        }
    }
}
