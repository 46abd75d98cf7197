/*
 * Every frame, turns rect 270 degrees about Z when parentTransform's X scale is below two thirds
 * of its Y scale, e.g. (1, 2), and otherwise resets its rotation.
 */
using TMPro;
using UnityEngine;

public class TextRotaterHandler : MonoBehaviour
{
    public Transform parentTransform;

    public RectTransform rect;

    void Update()
    {
        if(parentTransform != null)
        {
            if (parentTransform.localScale.x < parentTransform.localScale.y / 1.5f)
            {
                rect.rotation = Quaternion.Euler(new Vector3(0, 0, 270));
            }
            else
            {
                rect.rotation = Quaternion.Euler(Vector3.zero);
            }
        }
        
    }
}
