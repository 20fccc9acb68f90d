/*
 * Static player state shared across the whole process: room names, avatar gender and mood, cash,
 * points, gender, and a friend list keyed by int, each with its start value.
 */
using UnityEngine;
using System.Collections.Generic;

public	class MyGeneralVarsContainer : MonoBehaviour {
	public	static	string	myCurrentRoomName = string.Empty;
	public	static	string	myGoToRoomName = string.Empty;

	public	static	int	myAvtrVarsGender = 1;
	public	static	int	myAvatarMood = 1;

	public	static	int	myCash = 0;
	public	static	int	myPoints = 0;
	public	static	int	myGender = 0;

	public	static	Dictionary<int,MsgrFriendObject>	FriendList = new Dictionary<int, MsgrFriendObject>();
}
