/*
 * Holds a button's title and description text as inspector-set strings, with no behavior.
 */
using UnityEngine;

public class BuildButtonTextManager : MonoBehaviour
{
  public string buttonTextField;
  [TextArea]
  public string buttonDescriptionField;
}
