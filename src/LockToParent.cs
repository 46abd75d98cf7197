using UnityEngine;

public class LockToParent : MonoBehaviour
{
    private void Update()
    {
        // The child's rotation is copied onto its parent every frame.
        transform.parent.eulerAngles = transform.eulerAngles;
    }
}
