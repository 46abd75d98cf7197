/*
 * Makes a button fold or unfold every list in allTogglers at once, and rotates an optional
 * indicator to match the chosen direction.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ToggleAllFoldableList : MonoBehaviour
{
    public FoldableList[] allTogglers;
    public bool value;
    public bool shouldForce;
    public RectTransform foldIndicator;

    private void Awake()
    {
        transform.GetComponent<Button>().onClick.AddListener(() =>
        {
            // With shouldForce the direction comes from the value field; otherwise a majority of
            // open lists closes them all, and a tie or closed majority opens them.
            bool forceValue = shouldForce ? !value : CheckStates();
            for (int i = 0; i < allTogglers.Length; i++)
            {
                allTogglers[i].ForceToggle(!forceValue);
            }

            if (foldIndicator != null)
            {
                foldIndicator.localRotation = Quaternion.Euler(0, 0, forceValue ? 0 : 180);
            }
        });
    }

    private bool CheckStates()
    {
        int openCounter = 0;
        int closedCounter = 0;
        for (int i = 0; i < allTogglers.Length; i++)
        {
            if (allTogglers[i].State)
            {
                openCounter++;
            }
            else
            {
                closedCounter++;
            }
        }

        // A tie counts as not mostly open, so the button then unfolds every list.
        return openCounter > closedCounter;
    }
}
