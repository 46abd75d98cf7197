/*
 * Wires a pager's Next and Previous buttons, found by child name under root, to change the shared
 * page object's CurrentPage and then run onPageShift; the page label is set from outside through
 * SetText.
 */
using UnityEngine.UI;
using TMPro;

public class PageShifterComponent<T> where T : IPageShifter
{
    private readonly Button nextPageButton;
    private readonly Button previousPageButton;
    private readonly TextMeshProUGUI pageText;
    private readonly System.Action onPageShift;
    private readonly T page;

    public PageShifterComponent(UnityEngine.Transform root, System.Action onPageShift, T page)
    {
        nextPageButton = root.Find("NextPageButton").GetComponent<Button>();
        previousPageButton = root.Find("PreviousPageButton").GetComponent<Button>();
        nextPageButton.onClick.AddListener(() => SwitchPage(1));
        previousPageButton.onClick.AddListener(() => SwitchPage(-1));
        this.onPageShift = onPageShift;
        this.pageText = root.Find("PageText").GetComponent<TextMeshProUGUI>();
        this.page = page;
    }

    private void SwitchPage(int direction)
    {
        // Clamped at 0 from below; the upper bound is applied by UpdateCycle.
        page.CurrentPage = Utils.ClampMin(page.CurrentPage + direction, 0);
        onPageShift();
    }

    public void SetText(string text)
    {
        pageText.text = text;
    }

    /// <summary>
    /// Wraps the page around: above maxPages goes to 0, below 0 goes to maxPages. For example, with
    /// maxPages 3, page 4 becomes 0.
    /// </summary>
    public void UpdateCycle(int maxPages)
    {
        if (page.CurrentPage > maxPages)
        {
            page.CurrentPage = 0;
        }
        else if (page.CurrentPage < 0)
        {
            page.CurrentPage = maxPages;
        }
    }


}
