using UnityEngine;

public class LockToParent : MonoBehaviour
{
    private void Update()
    {
        // The parent's rotation is copied onto the child every frame.
        transform.eulerAngles = transform.parent.eulerAngles;
    }
}
