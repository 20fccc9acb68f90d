/*
 * Cross-fades the door's Animation to "open" on trigger entry, "close" on exit.
 */
using UnityEngine;

public class HomeDoorClass : MonoBehaviour {

    public Transform myDoor;

    private void OnTriggerEnter()
    {
        myDoor.GetComponent<Animation>().CrossFade("open", 0.3f);
    }

    private void OnTriggerExit()
    {
        myDoor.GetComponent<Animation>().CrossFade("close", 0.3f);
    }
}
