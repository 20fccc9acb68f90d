/*
 * Runs one room scene of a SmartFox-based multiplayer world: it joins the room named in
 * MyGeneralVarsContainer, spawns an avatar for this client and for every other user, and keeps
 * them in step through user variables. Local moves, rotations and mood changes are sent as user
 * variables, and OnUserVariableUpdate applies the same variables to remote avatars. All avatars
 * live in playersList under their SmartFox user id, and each SmartFox handler runs only when
 * FixedUpdate calls ProcessEvents. Friend requests travel as private-message tokens, are queued in
 * privMsgsList and shown one at a time in a request panel. Leaving the room, a join error or a
 * lost connection moves to another scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Requests.Buddylist;
using Sfs2X.Util;
using Sfs2X.Logging;
using Sfs2X.Entities.Variables;
using System.Collections;
using System.Collections.Generic;
using System;

public class MngrLocation : MonoBehaviour {
	/// <summary>
	/// The three components below are fetched from this same GameObject in Awake.
	/// </summary>
	public MngrLocationUI g;
	public FriendsManager f;
	public TextBubbleManager tbm;
	public GameObject myAvatar;
	public GameObject prefabAvatar;
	public GameObject prefabTextBubble;
	public GameObject groupTextBubbles;	
	public GameObject ROOM_GO;
	private SmartFox smartFox;
	//messages
	private Dictionary<int, PrivateMessageRequestClass> privMsgsList = new Dictionary<int, PrivateMessageRequestClass>();
	private int privMsgsListCount;
	/// <summary>
	/// Sender of the message now shown in the request panel; the Yes and No handlers read this
	/// field when clicked, not when they are wired.
	/// </summary>
	private int privMsgsSender;
	/// <summary>
	/// Starts at 0; SendFriendsRequest compares against it to drop repeats.
	/// </summary>
	private int privMsgLastFriendRequestSentToID;
	/// <summary>
	/// Every spawned avatar, this client's own included, keyed by SmartFox user id.
	/// </summary>
	private Dictionary<int, UserClass> playersList = new Dictionary<int, UserClass>();
	//start pole positioning
	private int initPositionPoleX = 26; //26
	private int initPositionPoleY = 32; //32

	void Awake() {
		g = gameObject.GetComponent<MngrLocationUI>();
		f = gameObject.GetComponent<FriendsManager>();
		tbm = gameObject.GetComponent<TextBubbleManager>();
		FurniDefinitions.CreateFurniDefinitions();
	}

	/// <summary>
	/// Without an initialized connection the scene hands over to login before smartFox is set, so
	/// FixedUpdate then processes nothing.
	/// </summary>
	void Start(){
		//call login screen
		if(!SmartFoxConnection.IsInitialized){
			SceneManager.LoadScene("SceneLogin");
			return;
		}
		smartFox = SmartFoxConnection.Connection;
		// Register required callbacks
		smartFox.AddLogListener(LogLevel.DEBUG, OnDebugMessage);
		// Listeners are registered before the join request is sent, so the ROOM_JOIN reply finds
		// its handler.
		smartFox.AddEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);
		smartFox.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnJoinRoomError);
		smartFox.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
		smartFox.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
		smartFox.AddEventListener(SFSEvent.LOGOUT, OnLogout);
		smartFox.AddEventListener(SFSEvent.OBJECT_MESSAGE, OnObjectMessage);
		smartFox.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVariableUpdate);
		smartFox.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
		smartFox.AddEventListener(SFSEvent.PRIVATE_MESSAGE, OnPrivateMessage);
		//Do things...
		SetupInRoomGUI();
		UpdateMyCashPointsValues();
		ROOM_GO.GetComponent<BuildLocalPub>().InitMe();
		SmartFoxJoinTheRoom();
		List<BuddyVariable> bVars = new List<BuddyVariable>();
		// Publishes the current room name as a buddy variable so that buddies can read it.
		bVars.Add(new SFSBuddyVariable("l", MyGeneralVarsContainer.myCurrentRoomName));
		smartFox.Send(new SetBuddyVariablesRequest(bVars));
		//keep alive
		InvokeRepeating("KeepSmartfoxAlive", 1.0f, 60.0f);
	}
	
	void UpdateMyCashPointsValues() {
		g.guiCashValueText.text = MyGeneralVarsContainer.myCash.ToString();
		g.guiCoinsValueText.text = MyGeneralVarsContainer.myPoints.ToString();
	}
	
	/// <summary>
	/// Each button drops its old listeners before gaining one, so repeated setup never stacks
	/// handlers.
	/// </summary>
	void SetupInRoomGUI() {
		ChangePanelsUI("normal");
		g.guiButtonLeaveRoom.onClick.RemoveAllListeners();
		g.guiButtonLeaveRoom.onClick.AddListener(() => LeaveRoom() );
		g.uiButtonMessenger.onClick.RemoveAllListeners();
		g.uiButtonMessenger.onClick.AddListener(() => ChangePanelsUI("messenger") );
		g.uiButtonEmote.onClick.RemoveAllListeners();
		g.uiButtonEmote.onClick.AddListener(() => ChangePanelsUI("smileys") );
		g.uiButton_Smiley_Cool.onClick.RemoveAllListeners();
		// Only moods 1, 2, 4 and 5 are wired to buttons.
		g.uiButton_Smiley_Cool.onClick.AddListener(() => ChangeAvatarMood(1) );
		g.uiButton_Smiley_Smile.onClick.RemoveAllListeners();
		g.uiButton_Smiley_Smile.onClick.AddListener(() => ChangeAvatarMood(2) );
		g.uiButton_Smiley_Sad.onClick.RemoveAllListeners();
		g.uiButton_Smiley_Sad.onClick.AddListener(() => ChangeAvatarMood(4) );
		g.uiButton_Smiley_Angry.onClick.RemoveAllListeners();
		g.uiButton_Smiley_Angry.onClick.AddListener(() => ChangeAvatarMood(5) );
	}
	
	/// <summary>
	/// The local head changes at once; the stored mood is what OnJoinRoom sends on the next room
	/// join, and the "m" variable reaches other clients through OnUserVariableUpdate.
	/// </summary>
	void ChangeAvatarMood(int tmpSmiley) {
		myAvatar.GetComponent<AvatarMain>().ChangeHeadMood(tmpSmiley);
		MyGeneralVarsContainer.myAvatarMood = tmpSmiley;
		ChangePanelsUI("normal");
		//SFS
		List<UserVariable> userVars = new List<UserVariable>();
		userVars.Add(new SFSUserVariable("m", tmpSmiley)); //mood
		smartFox.Send(new SetUserVariablesRequest(userVars));
	}
	
	void ChangePanelsUI(string tPanel) {
		//close rest panels
		AvatarButtonsShowPanel(false, null);
		if (tPanel == "normal") {
			g.uiPanel_MessagePopup.SetActive(false);
			g.uiPanel_Messenger.SetActive(false);
			g.uiPanel_Smileys.SetActive(false);
			g.uiPanel_TopBar.SetActive(true);
			g.uiPanel_BottomBar.SetActive(true);
		} else if (tPanel == "message") {
			g.uiPanel_MessagePopup.SetActive(true);
			g.uiPanel_TopBar.SetActive(false);
			g.uiPanel_BottomBar.SetActive(false);
			g.uiPanel_Smileys.SetActive(false);
			g.uiPanel_MessagePopup_ButtonOK.onClick.RemoveAllListeners();
			g.uiPanel_MessagePopup_ButtonOK.onClick.AddListener(() => ChangePanelsUI("normal") );
		} else if (tPanel == "messenger") {
			g.uiPanel_TopBar.SetActive(false);
			g.uiPanel_BottomBar.SetActive(false);
			g.uiPanel_Smileys.SetActive(false);
			g.uiPanel_Messenger.SetActive(true);
			// Clearing currentPanelUI first lets ChangePanelUI("friends") run even if friends was
			// the last panel.
			f.currentPanelUI = string.Empty;
			f.ChangePanelUI("friends");
			g.uiButton_MessengerClose.onClick.RemoveAllListeners();
			g.uiButton_MessengerClose.onClick.AddListener(() => ChangePanelsUI("normal") );
		} else if (tPanel == "smileys") {
			// Unlike the other panels, smileys keep both bars visible.
			g.uiPanel_TopBar.SetActive(true);
			g.uiPanel_BottomBar.SetActive(true);
			g.uiPanel_Messenger.SetActive(false);
			g.uiPanel_Smileys.SetActive(true);
		}	
	}
	
	/// <summary>
	/// Finds the avatar that was clicked by matching its GameObject in playersList, then fills in
	/// its name and points the request button at its user id.
	/// </summary>
	public void AvatarButtonsShowPanel(bool tmpBool, GameObject tmpGO) {
		g.uiPanel_AvatarButtons.SetActive(tmpBool);		
		if (tmpBool) {
			foreach (KeyValuePair<int, UserClass> user in playersList) {
				if (tmpGO == user.Value.myAvatarObject) {
					g.uiPanel_AvatarButtons_Nickname.text = user.Value.myName;
					g.uiButton_RequestFriends.onClick.RemoveAllListeners();
					// The foreach variable is new on each pass, so the lambda keeps this entry's
					// key.
					g.uiButton_RequestFriends.onClick.AddListener(() => SendFriendsRequest(user.Key) );
				}
			}
		}
	}
	
	void SendFriendsRequest(int tmpID) {
		AvatarButtonsShowPanel(false,null);
		bool friendsExists = false;
		// A target already in this client's buddy list gets no request.
		foreach (Buddy b in smartFox.BuddyManager.BuddyList) {
			if (tmpID == b.Id ) {
				friendsExists = true; //no need to send, already friends
			}
		}			
		if (!friendsExists) {
			// Repeated requests to the same avatar send only one; a request to another avatar
			// allows a new send.
			if (privMsgLastFriendRequestSentToID != tmpID) {
				smartFox.Send( new PrivateMessageRequest("#f~r*", tmpID) );
			}
			privMsgLastFriendRequestSentToID = tmpID;
		}
	}

	// only friend request
	void OnPrivateMessage(BaseEvent evt) {
		Debug.Log("OnPrivateMessage");
		User sender = (User)evt.Params["sender"];
		// Messages from this client itself are ignored, and only the four friend tokens are
		// queued.
		if (sender != smartFox.MySelf) {
			if ((string)evt.Params["message"] == "#f~r*" ||
				(string)evt.Params["message"] == "#f~r*a" ||
				(string)evt.Params["message"] == "#f~r*r" ||
				(string)evt.Params["message"] == "#f~r*x") {
				privMsgsListCount++;
				privMsgsList.Add(privMsgsListCount, new PrivateMessageRequestClass(sender.Id, sender.Name, (string)evt.Params["message"]) );
				// While the request panel is open, new messages just wait; CloseRequestPanel or
				// AcceptFriendsRequest shows the next one.
				if (!g.uiPanel_Request.activeSelf) {
					DisplayPrivateMessage();
				}
			}
		}
	}
	
	/// <summary>
	/// Shows only the first entry the enumeration yields, removes it and stops; the break keeps the
	/// loop from moving on after the Remove. The plain token asks Yes or No, the "a" and "x" tokens
	/// show a notice with an OK button, and the "a" token also reloads friends.
	/// </summary>
	void DisplayPrivateMessage() {
		foreach (KeyValuePair<int, PrivateMessageRequestClass> m in privMsgsList) {
			//check message type
			if (m.Value.theMessage == "#f~r*") {
				g.ui_RequestHeader.text = MyLocale.GetText("MSGR_FriendRequestHeader");
				g.ui_RequestMessage.text = m.Value.senderName + MyLocale.GetText("MSGR_FriendRequestInvite");
				privMsgsSender = m.Value.senderID;
				g.uiButton_RequestYes.gameObject.SetActive(true);
				g.uiButton_RequestNo.gameObject.SetActive(true);
				g.uiButton_RequestOK.gameObject.SetActive(false);
				g.uiButton_RequestYes.onClick.RemoveAllListeners();
				g.uiButton_RequestYes.onClick.AddListener(() => AcceptFriendsRequest(privMsgsSender,true) );
				g.uiButton_RequestNo.onClick.RemoveAllListeners();
				g.uiButton_RequestNo.onClick.AddListener(() => AcceptFriendsRequest(privMsgsSender,false) );
				g.uiPanel_Request.SetActive(true);
			}
			if (m.Value.theMessage == "#f~r*a" ||
				m.Value.theMessage == "#f~r*x" ) {
				g.ui_RequestHeader.text = MyLocale.GetText("MSGR_FriendRequestHeader");
				if (m.Value.theMessage == "#f~r*a") {
					g.ui_RequestMessage.text = m.Value.senderName + MyLocale.GetText("MSGR_FriendRequestAccept");
					// The other side accepted, so the friends list is fetched again.
					f.ReLoadFriends();
				} else {
					g.ui_RequestMessage.text = m.Value.senderName + MyLocale.GetText("MSGR_FriendRequestReject");
				}
				privMsgsSender = m.Value.senderID;
				g.uiButton_RequestYes.gameObject.SetActive(false);
				g.uiButton_RequestNo.gameObject.SetActive(false);
				g.uiButton_RequestOK.gameObject.SetActive(true);
				g.uiButton_RequestOK.onClick.RemoveAllListeners();
				g.uiButton_RequestOK.onClick.AddListener(() => CloseRequestPanel() );
				g.uiPanel_Request.SetActive(true);
			}	
			// A removal notice opens no panel, so the user sees nothing for it and the next queued
			// message is shown at once, after this entry is removed.
			if (m.Value.theMessage == "#f~r*r") {
				f.DeleteBuddyFromListSilent(m.Value.senderName);
			}
		
			//remove
			privMsgsList.Remove(m.Key);
			if (m.Value.theMessage == "#f~r*r") DisplayPrivateMessage();
			break;
		}
	}
	
	/// <summary>
	/// The panel is hidden before the next queued message is shown, which may open it again.
	/// Accepting starts an HTTP coroutine, so the next message can show before that request
	/// returns.
	/// </summary>
	void AcceptFriendsRequest(int tmpID, bool tmpAccepted) {
		//hide panel
		g.uiPanel_Request.SetActive(false);
		//accept button
		if (tmpAccepted) {
			// The sender must still be known to the UserManager for its name to be read here.
			StartCoroutine(AddFriends(smartFox.UserManager.GetUserById(tmpID).Name, tmpID)); //friends UI
		} else {
			// Refusing sends the "x" token, which the asker shows as a rejection notice.
			smartFox.Send( new PrivateMessageRequest("#f~r*x", tmpID) );
		}
		DisplayPrivateMessage();
	}
	
	void CloseRequestPanel() {
		//hide panel
		g.uiPanel_Request.SetActive(false);
		DisplayPrivateMessage();
	}
	
	public void DisplayMessagePopup(string tMsg) {
		// Only "update" sets new texts; any other value opens the popup with whatever header and
		// message it already holds.
		if (tMsg == "update") {
			g.uiPanel_MessagePopup_Header.text = MyLocale.GetText("UpdateApp_Header");
			g.uiPanel_MessagePopup_Message.text = MyLocale.GetText("UpdateApp_Message");
		}
		ChangePanelsUI("message");
	}

	private void KeepSmartfoxAlive () {
		// An empty extension request, sent only to keep the session active.
		smartFox.Send( new ExtensionRequest("ping", new SFSObject()) );
	}	

	// room events
	private void OnJoinRoom(BaseEvent evt) {
		Room room = (Room)evt.Params["room"];
		print("OnJoinRoom " + room.Name);
		//join myself
		SpawnNewAvatar(smartFox.MySelf.Id, LoginCredentials.username, LoginCredentials.bazaUserID, MyGeneralVarsContainer.myGender, "home_"+initPositionPoleX+"_"+initPositionPoleY, 0.0f, MyGeneralVarsContainer.myAvatarMood);
		//send my vars about me
		List<UserVariable> userVars = new List<UserVariable>();
		userVars.Add(new SFSUserVariable("i", LoginCredentials.bazaUserID)); //id
		// Action 0 goes out with the start pole, so on remote clients MoveAvatarOther leaves the
		// new avatar where it spawned.
		userVars.Add(new SFSUserVariable("t", "home_"+initPositionPoleX.ToString()+"_"+initPositionPoleY.ToString())); //home_X_Y
		userVars.Add(new SFSUserVariable("a", 0)); //action
		userVars.Add(new SFSUserVariable("r", 0.0 )); //rotation
		userVars.Add(new SFSUserVariable("g", MyGeneralVarsContainer.myGender)); //gender
		userVars.Add(new SFSUserVariable("m", MyGeneralVarsContainer.myAvatarMood )); //mood
		smartFox.Send(new SetUserVariablesRequest(userVars));		
		//join rest players
		List<User> userList = room.UserList;
		for (int i = 0; i < userList.Count; i++) {
			// Users who do not yet have all avatar variables are skipped here;
			// OnUserVariableUpdate spawns them once their variables arrive.
			if (userList[i].Id != smartFox.MySelf.Id && HasAvatarVariables(userList[i])) { //this is not me
				SpawnNewAvatar(userList[i].Id, userList[i].Name, userList[i].GetVariable("i").GetStringValue(), userList[i].GetVariable("g").GetIntValue(), userList[i].GetVariable("t").GetStringValue(), (float)userList[i].GetVariable("r").GetDoubleValue(), userList[i].GetVariable("m").GetIntValue() );
			}
		}
	}
	
	private void OnJoinRoomError(BaseEvent evt) {
		//get back to city?
		Debug.LogError("OnJoinRoomError " + evt.Params["errorMessage"]);
		// Passing this client itself makes RemoveRemotePlayer drop all listeners and load the city
		// scene.
		RemoveRemotePlayer( (SFSUser)smartFox.MySelf );
	}
	
	public void OnUserVariableUpdate(BaseEvent evt) { //only for remote players
		ArrayList changedVars = (ArrayList)evt.Params["changedVars"];
		SFSUser user = (SFSUser)evt.Params["user"];
		if (user == smartFox.MySelf) { return; } //this is me
		// The first update that completes a user's variables spawns the avatar from their current
		// values and returns, so that update needs no other handling.
		if (!playersList.ContainsKey(user.Id)) { //no such player yet
			if (!HasAvatarVariables(user)) { return; }
			SpawnNewAvatar(user.Id, user.Name, user.GetVariable("i").GetStringValue(), user.GetVariable("g").GetIntValue(), user.GetVariable("t").GetStringValue(), (float)user.GetVariable("r").GetDoubleValue(), user.GetVariable("m").GetIntValue());
			return;
		}
		//mood
		if (changedVars.Contains("m") && user.GetVariable("m") != null) { 
			playersList[user.Id].myAvatarObject.GetComponent<AvatarMain>().ChangeHeadMood(user.GetVariable("m").GetIntValue());
		}
		//pole position
		if (changedVars.Contains("t") && user.GetVariable("t") != null && user.GetVariable("a") != null) {
			MoveAvatarOther(playersList[user.Id].myAvatarObject, user.GetVariable("t").GetStringValue(), user.GetVariable("a").GetIntValue() );
		}
		//rotation
		if (changedVars.Contains("r") && user.GetVariable("r") != null) {
			RotateAvatarOther(playersList[user.Id].myAvatarObject, (float)user.GetVariable("r").GetDoubleValue() );
		}
	}
	
	/// <summary>
	/// True only if all six avatar variables are set and "t" names a pole in PolaMngr.polaList; for
	/// example, a user who has set only "m" is false.
	/// </summary>
	private bool HasAvatarVariables(User u) {
		if (u.GetVariable("i") == null || u.GetVariable("g") == null || u.GetVariable("t") == null ||
			u.GetVariable("r") == null || u.GetVariable("m") == null || u.GetVariable("a") == null) {
			return false;
		}
		return PolaMngr.polaList.ContainsKey(u.GetVariable("t").GetStringValue());
	}

	/// <summary>
	/// Places the avatar at the named pole and records it in playersList. A remote avatar is then
	/// sent walking to its stored "t" pole with its "a" action and turned to the given angle.
	/// </summary>
	private void SpawnNewAvatar(int tmpID, string tmpName, string tBazaID, int tGender, string tmpPosition, float tmpRotation, int tMood) { //this is for ALL including ME
		GameObject tmpAvatar = Instantiate (prefabAvatar, PolaMngr.polaList[tmpPosition].transform.position, Quaternion.identity);
		SFSUser user = (SFSUser) smartFox.UserManager.GetUserById(tmpID);
		if (tmpID == smartFox.MySelf.Id) {
			myAvatar = tmpAvatar;
		}
		tmpAvatar.name = tmpName;
		playersList.Add(tmpID, new UserClass( tmpID, tmpAvatar.name, tmpAvatar ) );
		tmpAvatar.GetComponent<AvatarMain>().SetUpAvatar(tBazaID, tmpID, tGender, tmpPosition, tMood);
		//remote player
		if (tmpID != smartFox.MySelf.Id) {
			// Reads "t" and "a" from the user's stored variables rather than from the parameters;
			// action 0 leaves it at the spawn pole.
			MoveAvatarOther(playersList[tmpID].myAvatarObject, user.GetVariable("t").GetStringValue(), user.GetVariable("a").GetIntValue() );
			RotateAvatarOther(playersList[tmpID].myAvatarObject, tmpRotation);
		}
	}

	public void OnObjectMessage(BaseEvent evt) {
		ISFSObject dataObj = (SFSObject)evt.Params["message"];
		SFSUser sender = (SFSUser)evt.Params["sender"];
		if (dataObj.ContainsKey("cmd")) {
			string cmd = dataObj.GetUtfString("cmd");
			switch (cmd) {
			// An "rm" command removes the sender's avatar in the same way as a room exit.
			case "rm":
                Debug.Log("Removing player unit " + sender.Id);
                RemoveRemotePlayer(sender);
				break;
			}
		}
	}
	
	public void SFSsendPublicMessage(string tmpString) {
		smartFox.Send( new PublicMessageRequest(tmpString) );
	}

	/// <summary>
	/// No scene change happens here; it follows when the room exit reaches OnUserExitRoom and
	/// RemoveRemotePlayer for this client itself.
	/// </summary>
	public void LeaveRoom() {
		Debug.Log("LeaveRoom LeaveRoomRequest");
		smartFox.Send(new LeaveRoomRequest());
	}
	
	public void OnUserExitRoom(BaseEvent evt) {
		Room room = (Room)evt.Params["room"];
		Debug.Log("OnUserExitRoom = " + room.Name);
		// Exits from rooms other than the current one are ignored.
		if (MyGeneralVarsContainer.myCurrentRoomName == room.Name) {
			SFSUser user = (SFSUser)evt.Params["user"];
			RemoveRemotePlayer(user);
		}
	}
	
	/// <summary>
	/// For this client itself, it leaves the scene instead; for others, it frees the pole recorded
	/// on their avatar, destroys the avatar and drops its entry. Ids not in playersList are
	/// ignored.
	/// </summary>
	private void RemoveRemotePlayer(SFSUser user) {
		if (user == smartFox.MySelf) {
			smartFox.RemoveAllEventListeners();
			SceneManager.LoadScene("SceneCity");
			return;
		}
		if(playersList.ContainsKey(user.Id)){
            HomePoleClass tmpPoleClass = PolaMngr.polaList[playersList[user.Id].myAvatarObject.GetComponent<AvatarMain>().poleTakenByMe].GetComponent<HomePoleClass>();
            tmpPoleClass.transform.gameObject.GetComponent<HomePoleClass>().isTaken = false;
            Destroy(playersList[user.Id].myAvatarObject);
			playersList.Remove(user.Id);
		}
	}
	
	public void OnConnectionLost (BaseEvent evt) {
		Debug.Log("Connection lost; reason: " + (string)evt.Params["reason"]);
		// Any loss of connection goes back to the login scene.
		SceneManager.LoadScene("SceneLogin");
	}

	private void OnLogout(BaseEvent evt) {
		Debug.Log("OnLogout");
	}

	void SmartFoxJoinTheRoom () {
		print("SmartFoxJoinTheRoom...");
		smartFox.Send(new JoinRoomRequest(MyGeneralVarsContainer.myCurrentRoomName));
	}
	
	void OnPublicMessage(BaseEvent evt) {
		string message = (string)evt.Params["message"];
		User sender = (User)evt.Params["sender"];
		// Text from users without a spawned avatar is dropped; if the server sends this client's
		// own message back, its own avatar is in playersList and shows the bubble too.
		if (!playersList.ContainsKey(sender.Id)) { return; }
		tbm.DisplayBubble(sender.Name, message, playersList[sender.Id].myAvatarObject);
		playersList[sender.Id].myAvatarObject.GetComponent<AvatarMain>().ChangeAnim(5); // talk
	}	
	
	// Debug message
	public void OnDebugMessage(BaseEvent evt) {
		string message = (string)evt.Params["message"];
		Debug.Log("[SFS DEBUG] " + message);
	}

	public int GetMySFSID() {
		return smartFox.MySelf.Id;
	}
	
	// process the SmartFox events
	void FixedUpdate() {
		if (smartFox != null) {
			smartFox.ProcessEvents();
		}
	}

	public void RotateAvatarOther(GameObject avatarGO, float tmpAngle) {
		print("SFS RotateAvatarOther r changed = " + tmpAngle.ToString());
		// Only the Y angle is replaced; X and Z keep their values.
		avatarGO.transform.eulerAngles = new Vector3(avatarGO.transform.eulerAngles.x, tmpAngle, avatarGO.transform.eulerAngles.z);
	}
	
	/// <summary>
	/// Only this client's own id causes a send; the angle goes out as a double because remote
	/// clients read "r" with GetDoubleValue.
	/// </summary>
	public void RotateAvatar(float tmpAngle, int tSFSID) {
		if (smartFox.MySelf.Id == tSFSID) {
			print("RotateAvatar SFS r changed = " + tmpAngle.ToString());
			List<UserVariable> userVars = new List<UserVariable>();
			userVars.Add(new SFSUserVariable("r", (double)tmpAngle ));
			smartFox.Send(new SetUserVariablesRequest(userVars));
		}
	}
	
	public void MoveAvatarOther(GameObject avatarGO, string tmpPoleName, int tmpAction) {
		// Only action 1 (stand) and 2 (sit) start a walk; any other action value leaves the avatar
		// where it is.
		if (tmpAction == 1 || tmpAction == 2) { // stand or sit
			// A missing, unknown or taken pole is ignored, so the avatar keeps its place.
			if (tmpPoleName != null && PolaMngr.polaList.ContainsKey(tmpPoleName) && !PolaMngr.polaList[tmpPoleName].GetComponent<HomePoleClass>().isTaken) {
				//start moving
				avatarGO.GetComponent<AvatarMain>().ChangeAnim(2); //walken
				avatarGO.GetComponent<AvatarMain>().SetAction(tmpAction);
				avatarGO.GetComponent<AvatarMain>().SetTarget(tmpPoleName);
				avatarGO.GetComponent<AvatarMain>().WalkMeTo(tmpPoleName);
			}
		}
	}
	
	/// <summary>
	/// Moves this client's avatar and then publishes "t" and "a" in one request, so remote clients
	/// get both in the same update. The pole name must exist in PolaMngr.polaList, since it is
	/// looked up directly.
	/// </summary>
	public void MoveAvatar(string tmpPoleName, int tmpAction) {
		if (tmpAction == 1 || tmpAction == 2) { // stand or sit
			if (!PolaMngr.polaList[tmpPoleName].GetComponent<HomePoleClass>().isTaken) {
				//start moving
				myAvatar.GetComponent<AvatarMain>().ChangeAnim(2); //walken
				myAvatar.GetComponent<AvatarMain>().SetAction(tmpAction);
				myAvatar.GetComponent<AvatarMain>().SetTarget(tmpPoleName);
				myAvatar.GetComponent<AvatarMain>().WalkMeTo(tmpPoleName);
				List<UserVariable> userVars = new List<UserVariable>();
				userVars.Add(new SFSUserVariable("t", tmpPoleName)); //pole name: POSITION
				userVars.Add(new SFSUserVariable("a", tmpAction)); //action: anim
				smartFox.Send(new SetUserVariablesRequest(userVars));
			}
		}
	}
	
	/// <summary>
	/// Posts the sender's nickname with this session's id; only a body of exactly "OK" notifies the
	/// asker and reloads this client's friends, and any other body does nothing more.
	/// </summary>
	IEnumerator AddFriends(string tmpNickname, int tmpID) {
		WWWForm myForm = new WWWForm();
		myForm.AddField("n",tmpNickname);
		WWW www = new WWW("https://www.game-host.example/acon/uty_FAdd.php?I=" + LoginCredentials.sessionID, myForm);
		yield return www;
		if(string.IsNullOrEmpty(www.error)){
			Debug.Log("Reading AddFriends Data... : " + www.text);
			if (www.text == "OK") {
				smartFox.Send( new PrivateMessageRequest("#f~r*a", tmpID) ); // the asker reloads its list on this notice
				f.ReLoadFriends();
				yield return null;
			}
		}else{	
			Debug.LogError("RegistrationCheckUsername : " + www.error);
			Debug.LogWarning(www.text);
			Debug.LogWarning(www.responseHeaders);
		}
		yield return null;
	}
	
	void OnApplicationQuit () {
		// Disconnects only when a connection was made in Start and is still open.
		if (smartFox != null && smartFox.IsConnected) {
			smartFox.Disconnect();
		}
	}
	
}
