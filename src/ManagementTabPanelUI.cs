/*
 * Fades the management tab panel's CanvasGroup as the pointer enters or leaves it, passing 1 on
 * enter and 0.3 on exit to UIController.FadeCanvasGroup. InitializePanel must run before any
 * pointer event, because it caches the CanvasGroup and activates the object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class ManagementTabPanelUI : Singleton<ManagementTabPanelUI>, IPointerExitHandler, IPointerEnterHandler
{
    bool isDisplayed = false;
    CanvasGroup canvasGroup;
    private IEnumerator fadeCoroutine;

    private void Awake()
    {
        base.Awake();
    }
    public void InitializePanel()
    {
        canvasGroup = transform.GetComponent<CanvasGroup>();
        gameObject.SetActive(true);
    }
    public void ShowHidePanel(bool status)
    {
        // Any fade in progress is stopped first so that two fades never run at once. A repeated
        // call with the same status still stops the running fade without starting a new one.
        if (fadeCoroutine != null)
        {
            StopCoroutine(fadeCoroutine);
        }

        if (status == true && isDisplayed == false)
        {
            isDisplayed = true;
            fadeCoroutine = UIController.Instance.FadeCanvasGroup(canvasGroup, 1f);
            StartCoroutine(fadeCoroutine);
        }
        else if (status == false && isDisplayed == true)
        {
            isDisplayed = false;
            fadeCoroutine = UIController.Instance.FadeCanvasGroup(canvasGroup, 0.3f);
            StartCoroutine(fadeCoroutine);
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowHidePanel(true);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        ShowHidePanel(false);
    }
}
