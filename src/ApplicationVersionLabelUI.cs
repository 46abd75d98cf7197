/*
 * Sets the TextMeshPro label on Awake to a fixed title plus the application version.
 */
using TMPro;
using UnityEngine;

public class ApplicationVersionLabelUI : MonoBehaviour
{
  private void Awake()
  {
    this.GetComponent<TextMeshProUGUI>().text = "Airport CEO " + Singleton<ApplicationVersionHandler>.Instance.GetApplicationVersionString();
  }
}
