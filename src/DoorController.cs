/*
 * Drives the Animator's "OpenDoors" bool so that a door opens on request and closes itself after a
 * wait. A request while the door is already open only sets a flag, and the running coroutine sees
 * it after its wait and keeps the door open.
 */
using System.Collections;
using UnityEngine;

public class DoorController : MonoBehaviour
{
    public Animator animator;

    bool doorShouldOpen;
    bool doorIsOpen;

    private void Awake()
    {
        // Overwrites any animator assigned in the Inspector with the one on this GameObject.
        animator = GetComponent<Animator>();
    }

    public void RequestDoorOpening()
    {
        doorShouldOpen = true;
        AttemptOpenDoor();
    }

    public void AttemptOpenDoor()
    {
        if (gameObject.activeInHierarchy == true && doorIsOpen == false)
        {
            StartCoroutine(ControlDoor());
        }
    }

    IEnumerator ControlDoor()
    {
        //Open the door
        while (doorShouldOpen == true)
        {
            doorShouldOpen = false;
            doorIsOpen = true;

            //Automatically close the doors after some time
            animator.SetBool("OpenDoors", true);
            yield return Utils.threeSecondWait;
            if (doorShouldOpen == false)
            {
                animator.SetBool("OpenDoors", false);
                doorIsOpen = false;
                yield return Utils.halfSecondWait;
            }
        }
    }

    public void ForceOpenCloseDoor(bool status)
    {
        // Sets the state directly and leaves doorShouldOpen unchanged.
        doorIsOpen = status;
        animator?.SetBool("OpenDoors", status);
    }
}
