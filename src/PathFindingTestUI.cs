/*
 * Every frame shows the legacy person path queue count from the PathRequestManagerPerson singleton
 * in a UI Text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using TMPro;

public class PathFindingTestUI : MonoBehaviour
{
    public Button button;
    public Button buttonRefresh;
    public Text text;

    void Awake()
    {
        button.onClick.AddListener(() =>
        {
        });
    }

    void Update()
    {
        StringBuilder sb = new StringBuilder();

        sb.AppendLine("Legacy path queue: " + Singleton<PathRequestManagerPerson>.Instance.currentPathQueue);

        text.text = sb.ToString();
    }
}
