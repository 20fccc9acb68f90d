using UnityEngine;

/// <summary>
/// Plain data holder for one user in a room and the avatar that shows them.
/// </summary>
public class UserClass {

	public int myID;
	public string myName;
	public GameObject myAvatarObject;

	public UserClass(int tmpID, string tmpName, GameObject tmpAvatarObject) {
		myID = tmpID;
		myName = tmpName;
		myAvatarObject = tmpAvatarObject;
	}
}
