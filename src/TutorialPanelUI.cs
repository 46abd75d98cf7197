using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Management tutorial screen. It lists the tutorials of the branch the player is on, each marked
/// as completed or not.
/// </summary>
public class TutorialPanelUI : ManagementPanelUI
{
    [Header("--- Tutorial Panel UI ---")]
    public GameObject tutorialContainerPrefab;

    private Transform tutorialList;
    private readonly List<GameObject> spawnedContainers = new List<GameObject>();

    public override void LoadPanel()
    {
        if (!initialLoadPerformed)
        {
            tutorialList = transform.Find("TutorialDisplay/ScrollView/TutorialList");
            initialLoadPerformed = true;
        }

        base.LoadPanel();
    }

    /// <summary>
    /// Rebuilds the list from the current branch; a branch not yet set up leaves the list empty.
    /// </summary>
    public void DisplayTutorialBranchPanel()
    {
        for (int i = 0; i < spawnedContainers.Count; i++)
        {
            Destroy(spawnedContainers[i]);
        }
        spawnedContainers.Clear();

        List<Tutorial> branch = Singleton<TutorialController>.Instance.GetCurrentBranch();
        if (branch == null)
        {
            return;
        }

        for (int i = 0; i < branch.Count; i++)
        {
            GameObject container = Instantiate(tutorialContainerPrefab, tutorialList);
            container.transform.localScale = Vector3.one;
            container.GetComponentInChildren<TextMeshProUGUI>(true).text = branch[i].headerText;

            Transform completedIcon = container.transform.Find("CompletedIcon");
            if (completedIcon != null)
            {
                Utils.AttemptEnableDisableGameObject(completedIcon.gameObject, branch[i].isCompleted);
            }

            spawnedContainers.Add(container);
        }
    }
}
