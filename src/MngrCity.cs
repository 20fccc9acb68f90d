/*
 * Drives the main city map scene. It wires the UI buttons, checks that a server connection already
 * exists and attaches event listeners to it, then joins the lobby or goes straight to a pending
 * room. Two timers keep the connection busy and poll the client room list for user counts. Those
 * counts feed the venue badge and the room selector panel. Update turns taps and mouse input into
 * map dragging, zooming and venue taps. Venue taps open the selector, and picking a numbered room
 * hands control to the location scene through static fields.
 */
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Requests.Buddylist;
using Sfs2X.Util;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//
// MngrCity
// v1.2
// Game manager (specific for Main City)
//

public class MngrCity : MonoBehaviour
{
	/// <summary>
	/// Awake reassigns each of these from components on the same GameObject, so any reference set
	/// in the Inspector is replaced, with null if the component is absent.
	/// </summary>
	public MngrCityVars v;
	public MngrCityUI g;
	public MyAvatarPanelClass a;
	public IAPManager iap;
	public ShopPanelClass s;
	public FriendsManager f;
		
	//-------------------------
	// Vars
	//-------------------------
	
	private SmartFox smartFox;
	/// <summary>
	/// Set by JoinRoom so that a second call returns early once a join request has gone out.
	/// </summary>
	private bool isJoining = false;
	/// <summary>
	/// Maps a tapped collider's object name to a venue base room name and display title.
	/// RoomSelectorManager adds "1" to "5" to the base name to form the server room names.
	/// </summary>
	public Dictionary<string, CityRoomNames> cityRooms = new Dictionary<string, CityRoomNames>();
	/// <summary>
	/// Keyed by server room name. It is seeded with zero for the numbered instances in Awake, and
	/// the polling adds a key for any other room name it sees.
	/// </summary>
	public Dictionary<string, int> cityRoomsUsrCount = new Dictionary<string, int>();
	/// <summary>
	/// Base room name of the venue whose selector panel is open, or empty while it is closed. The
	/// polling compares room names against it to decide which panel counts to refresh.
	/// </summary>
	private string RoomSelectorOpened = string.Empty;


	//-------------------------
	// On Awake
	//-------------------------
	void Awake()
	{
		// Awake runs before Start, so these references and both dictionaries are ready when Start
		// builds the UI.
		v = gameObject.GetComponent<MngrCityVars>();
		g = gameObject.GetComponent<MngrCityUI>();
		a = gameObject.GetComponent<MyAvatarPanelClass>();
		s = gameObject.GetComponent<ShopPanelClass>();
		f = gameObject.GetComponent<FriendsManager>();
		iap = gameObject.GetComponent<IAPManager>();
		// For example, "Collider_Pub" gives base name "Pub" and title "Eagle Eye Pub", and its
		// selector buttons then load "Pub1" to "Pub5".
		cityRooms["Collider_Restaurant"] = new CityRoomNames("Restaurant","Restaurant");
		cityRooms["Collider_FastFood"] = new CityRoomNames("FastFood","Burger Bar");
		cityRooms["Collider_Bowling"] = new CityRoomNames("Bowling","Bowling Alley");
		cityRooms["Collider_Casino"] = new CityRoomNames("Casino","Casino");
		cityRooms["Collider_Pub"] = new CityRoomNames("Pub","Eagle Eye Pub");
		cityRooms["Collider_Park"] = new CityRoomNames("Park","Park Square");
		cityRooms["Collider_CakeShop"] = new CityRoomNames("CakeShop","Cake Shop");
		cityRooms["Collider_BeachBar"] = new CityRoomNames("BeachBar","Beach Bar");
		cityRooms["Collider_Pool"] = new CityRoomNames("Pool","Swimming Pool");
		cityRooms["Collider_Stadium"] = new CityRoomNames("Stadium","Soccer Stadium");
		cityRooms["Collider_RetroClub"] = new CityRoomNames("RetroClub","Retro Club");
		cityRooms["Collider_KartingTrack"] = new CityRoomNames("Karting","Karting Track");
		// The zero entries let the count lookups in RoomSelectorManager find their keys before the
		// first poll has stored any real count.
		cityRoomsUsrCount["Restaurant1"] = 0;
		cityRoomsUsrCount["Restaurant2"] = 0;
		cityRoomsUsrCount["Restaurant3"] = 0;
		cityRoomsUsrCount["Restaurant4"] = 0;
		cityRoomsUsrCount["Restaurant5"] = 0;
		cityRoomsUsrCount["FastFood1"] = 0;
		cityRoomsUsrCount["FastFood2"] = 0;
		cityRoomsUsrCount["FastFood3"] = 0;
		cityRoomsUsrCount["FastFood4"] = 0;
		cityRoomsUsrCount["FastFood5"] = 0;
		cityRoomsUsrCount["Bowling1"] = 0;
		cityRoomsUsrCount["Bowling2"] = 0;
		cityRoomsUsrCount["Bowling3"] = 0;
		cityRoomsUsrCount["Bowling4"] = 0;
		cityRoomsUsrCount["Bowling5"] = 0;
		cityRoomsUsrCount["Casino1"] = 0;
		cityRoomsUsrCount["Casino2"] = 0;
		cityRoomsUsrCount["Casino3"] = 0;
		cityRoomsUsrCount["Casino4"] = 0;
		cityRoomsUsrCount["Casino5"] = 0;
		cityRoomsUsrCount["Pub1"] = 0;
		cityRoomsUsrCount["Pub2"] = 0;
		cityRoomsUsrCount["Pub3"] = 0;
		cityRoomsUsrCount["Pub4"] = 0;
		cityRoomsUsrCount["Pub5"] = 0;
		cityRoomsUsrCount["Park1"] = 0;
		cityRoomsUsrCount["Park2"] = 0;
		cityRoomsUsrCount["Park3"] = 0;
		cityRoomsUsrCount["Park4"] = 0;
		cityRoomsUsrCount["Park5"] = 0;
		cityRoomsUsrCount["CakeShop1"] = 0;
		cityRoomsUsrCount["CakeShop2"] = 0;
		cityRoomsUsrCount["CakeShop3"] = 0;
		cityRoomsUsrCount["CakeShop4"] = 0;
		cityRoomsUsrCount["CakeShop5"] = 0;
		cityRoomsUsrCount["BeachBar1"] = 0;
		cityRoomsUsrCount["BeachBar2"] = 0;
		cityRoomsUsrCount["BeachBar3"] = 0;
		cityRoomsUsrCount["BeachBar4"] = 0;
		cityRoomsUsrCount["BeachBar5"] = 0;
		cityRoomsUsrCount["Stadium1"] = 0;
		cityRoomsUsrCount["Stadium2"] = 0;
		cityRoomsUsrCount["Stadium3"] = 0;
		cityRoomsUsrCount["Stadium4"] = 0;
		cityRoomsUsrCount["Stadium5"] = 0;
		cityRoomsUsrCount["RetroClub1"] = 0;
		cityRoomsUsrCount["RetroClub2"] = 0;
		cityRoomsUsrCount["RetroClub3"] = 0;
		cityRoomsUsrCount["RetroClub4"] = 0;
		cityRoomsUsrCount["RetroClub5"] = 0;
		cityRoomsUsrCount["Karting1"] = 0;
		cityRoomsUsrCount["Karting2"] = 0;
		cityRoomsUsrCount["Karting3"] = 0;
		cityRoomsUsrCount["Karting4"] = 0;
		cityRoomsUsrCount["Karting5"] = 0;
	}

	

	//-------------------------
	// On Start
	//-------------------------
	void Start()
	{
		// The UI is set up before the connection check, so the panels are in their main state even
		// on the path that immediately leaves for the login scene.
		SetupTranslationsUI();
		SetupMainUIButtons();
		UpdateMyCashPointsValues();
		
		ChangeUIPanel("main");
		
		//-----
		
		if (SmartFoxConnection.IsInitialized == false)
		{
			// this is happening when start from map!
			SceneManager.LoadScene("SceneLogin");
			// Returning here leaves smartFox null and starts no timers; FixedUpdate and
			// OnApplicationQuit test for null for this case.
			return;	
		}
		
		// Listeners go on the shared connection object; LoadRoomScene removes them all before
		// leaving, so they do not outlive this scene.
		smartFox = SmartFoxConnection.Connection;
		smartFox.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
		smartFox.AddEventListener(SFSEvent.LOGOUT, OnLogout);
		smartFox.AddEventListener(SFSEvent.PRIVATE_MESSAGE, OnPrivateMessage);
		smartFox.AddLogListener(Sfs2X.Logging.LogLevel.DEBUG, OnDebugMessage);
		
		// Sets the buddy variable "l" to the same "city" string that is stored as the current room
		// name just below.
		List<BuddyVariable> buddyVars = new List<BuddyVariable>();
		buddyVars.Add(new SFSBuddyVariable("l", "city"));
		smartFox.Send(new SetBuddyVariablesRequest(buddyVars));
		
		MyGeneralVarsContainer.myCurrentRoomName = "city";
		
		// Both timers first fire after one second, then the ping repeats every 60 seconds and the
		// count poll every 5 seconds. They are named by string, so renaming either method stops
		// its timer without any compile error.
		InvokeRepeating("KeepSmartfoxAlive", 1.0f, 60.0f);
		InvokeRepeating("ReadRoomListAndCountUsers", 1.0f, 5.0f);
		
		// A pending room name skips the lobby and loads that room's scene at once. It is cleared
		// afterward, so the next time the city loads it joins the lobby instead.
		if (MyGeneralVarsContainer.myGoToRoomName == string.Empty)
		{
			JoinMainLobby();
		} else {
			LoadRoomScene(MyGeneralVarsContainer.myGoToRoomName);
			MyGeneralVarsContainer.myGoToRoomName = string.Empty;
		}
	}
	
	
	//-------------------------
	private void KeepSmartfoxAlive()
	//-------------------------
	{
		// Sends the extension command "ping" with an empty SFSObject as the periodic traffic
		// started in Start.
		smartFox.Send(new ExtensionRequest("ping",SFSObject.NewInstance()));
	}
	


	//-------------------------
	private void SetupTranslationsUI()
	//-------------------------
	{
		// Each label takes its text from the locale table by key; all five buy buttons share the
		// "Buy" key.
		g.guiButtonTextMyAvatar.text = MyLocale.GetText("BtnMyAvatar");
		g.guiButtonTextMyHome.text = MyLocale.GetText("BtnMyHome");
		g.guiButtonTextMyFriends.text = MyLocale.GetText("BtnMyFriends");
		
		g.uiIAP_HeaderText.text = MyLocale.GetText("IAPPanelHeader");
		g.uiIAP_DisclaimerText.text = MyLocale.GetText("IAPPanelDisclaimer");
		
		g.uiIAP_PriceText_tier1.text = MyLocale.GetText("uiIAP_PriceText_tier1");
		g.uiIAP_PriceText_tier2.text = MyLocale.GetText("uiIAP_PriceText_tier2");
		g.uiIAP_PriceText_tier3.text = MyLocale.GetText("uiIAP_PriceText_tier3");
		g.uiIAP_PriceText_tier4.text = MyLocale.GetText("uiIAP_PriceText_tier4");
		g.uiIAP_PriceText_tier5.text = MyLocale.GetText("uiIAP_PriceText_tier5");
		
		g.uiIAP_btnBuy_Tier1text.text = MyLocale.GetText("Buy");
		g.uiIAP_btnBuy_Tier2text.text = MyLocale.GetText("Buy");
		g.uiIAP_btnBuy_Tier3text.text = MyLocale.GetText("Buy");
		g.uiIAP_btnBuy_Tier4text.text = MyLocale.GetText("Buy");
		g.uiIAP_btnBuy_Tier5text.text = MyLocale.GetText("Buy");
	}
	
	
	
	//-------------------------
	private void SetupMainUIButtons()
	//-------------------------
	{
		// Clearing before adding keeps handlers from stacking if this runs again, and it also
		// drops any listeners wired in the Inspector.
		g.guiButtonCloseRoomSelector.onClick.RemoveAllListeners();
		g.guiButtonCloseRoomSelector.onClick.AddListener( () => {
			
			CloseRoomSelectorPanel();
			
		});
		
		g.guiButtonMyAvatar.onClick.RemoveAllListeners();
		g.guiButtonMyAvatar.onClick.AddListener( () => {

			LoadMyAvatarPanel();
			
		});
		
		g.guiButtonMyFriends.onClick.RemoveAllListeners();
		g.guiButtonMyFriends.onClick.AddListener( () => {

			OpenFriendManager();
			
		});
		
		g.guiButtonShop.onClick.RemoveAllListeners();
		g.guiButtonShop.onClick.AddListener( () => {

			LoadShopPanel();
			
		});
		
		// The cash button and the IAP button both open the same "iap" panel.
		g.guiButtonCash.onClick.RemoveAllListeners();
		g.guiButtonCash.onClick.AddListener( () => {

			ChangeUIPanel("iap");
			
		});

		g.guiButtonIAP.onClick.RemoveAllListeners();
		g.guiButtonIAP.onClick.AddListener( () => {

			ChangeUIPanel("iap");
			
		});

		g.guiButtonMessengerClose.onClick.RemoveAllListeners();
		g.guiButtonMessengerClose.onClick.AddListener( () => {

			ChangeUIPanel("main");
			
		});
		
		g.uiIAP_btnClose.onClick.RemoveAllListeners();
		g.uiIAP_btnClose.onClick.AddListener( () => {
			
			ChangeUIPanel("main");
			
		});
		
		g.uiIAP_btnMessageOK.onClick.RemoveAllListeners();
		g.uiIAP_btnMessageOK.onClick.AddListener( () => {
			
			IAP_SwitchSubPanels("buttons");
			
		});

		// Each tier has a button and a clickable block, and both send the same product id, so
		// either one starts the same purchase.
		g.uiIAP_btnBuy_Tier1.onClick.RemoveAllListeners();
		g.uiIAP_btnBuy_Tier1.onClick.AddListener( () => {
			
			IAP_Buy_Cash("gleamville_tier_1");

		});

		g.uiIAP_btnBuy_Tier2.onClick.RemoveAllListeners();
		g.uiIAP_btnBuy_Tier2.onClick.AddListener( () => {
			
			IAP_Buy_Cash("gleamville_tier_2");

		});

		g.uiIAP_btnBuy_Tier3.onClick.RemoveAllListeners();
		g.uiIAP_btnBuy_Tier3.onClick.AddListener( () => {
			
			IAP_Buy_Cash("gleamville_tier_3");

		});

		g.uiIAP_btnBuy_Tier4.onClick.RemoveAllListeners();
		g.uiIAP_btnBuy_Tier4.onClick.AddListener( () => {
			
			IAP_Buy_Cash("gleamville_tier_4");

		});

		g.uiIAP_btnBuy_Tier5.onClick.RemoveAllListeners();
		g.uiIAP_btnBuy_Tier5.onClick.AddListener( () => {
			
			IAP_Buy_Cash("gleamville_tier_5");

		});

		g.uiIAP_blockBuy_Tier1.onClick.RemoveAllListeners();
		g.uiIAP_blockBuy_Tier1.onClick.AddListener( () => {
			
			IAP_Buy_Cash("gleamville_tier_1");

		});

		g.uiIAP_blockBuy_Tier2.onClick.RemoveAllListeners();
		g.uiIAP_blockBuy_Tier2.onClick.AddListener( () => {
			
			IAP_Buy_Cash("gleamville_tier_2");

		});

		g.uiIAP_blockBuy_Tier3.onClick.RemoveAllListeners();
		g.uiIAP_blockBuy_Tier3.onClick.AddListener( () => {
			
			IAP_Buy_Cash("gleamville_tier_3");

		});

		g.uiIAP_blockBuy_Tier4.onClick.RemoveAllListeners();
		g.uiIAP_blockBuy_Tier4.onClick.AddListener( () => {
			
			IAP_Buy_Cash("gleamville_tier_4");

		});

		g.uiIAP_blockBuy_Tier5.onClick.RemoveAllListeners();
		g.uiIAP_blockBuy_Tier5.onClick.AddListener( () => {
			
			IAP_Buy_Cash("gleamville_tier_5");

		});
	}
	
	// ------------------------------------------------------
	public void DisplayModalMessagePopup(string tMsg)
	// ------------------------------------------------------
	{
		// Only the exact string "update" has an effect, and it only writes an error to the log;
		// any other value is ignored.
		if (tMsg == "update")
		{
			Debug.LogError(" PLEASE UPDATE... ");
		}
	}




	//-------------------------
	private void OpenFriendManager()
	//-------------------------
	{
		ChangeUIPanel("friends");
	}
	
	
	
	//-------------------------
	private void IAP_Buy_Cash(string tProduct)
	//-------------------------
	{
		// The purchase is started first, and then the message sub-panel is shown with the "buying"
		// text. The outcome text is set later through the public IAP_TransactionMessage.
		iap.BuyConsumable(tProduct);
		IAP_SwitchSubPanels("message");
		IAP_TransactionMessage("buying");
	}
	
	
	//-------------------------
	public void IAP_TransactionMessage(string tMsg)
	//-------------------------
	{
		// "ok" shows the completion text and "buying" the progress text. Any other value, null
		// included, shows the error text.
		if (tMsg == "ok") {
			g.uiIAP_HeaderMessage.text = MyLocale.GetText("uiIAP_Header_Complete");
			g.uiIAP_MessageText.text = MyLocale.GetText("uiIAP_MessageComplete");
		} else if (tMsg == "buying") {
			g.uiIAP_HeaderMessage.text = MyLocale.GetText("uiIAP_Header_Buying");
			g.uiIAP_MessageText.text = MyLocale.GetText("uiIAP_MessageBuying");
		} else {
			g.uiIAP_HeaderMessage.text = MyLocale.GetText("uiIAP_Header_Error");
			g.uiIAP_MessageText.text = MyLocale.GetText("uiIAP_MessageError");
		}
	}
	

	//-------------------------
	void IAP_SwitchSubPanels(string tPanel)
	//-------------------------
	{
		// Any value other than "buttons" shows the message sub-panel, so the two sub-panels are
		// never both visible.
		if (tPanel == "buttons")
		{
			g.uiIAP_subPanelButtons.SetActive(true);
			g.uiIAP_subPanelMessage.SetActive(false);
		} else {
			g.uiIAP_subPanelButtons.SetActive(false);
			g.uiIAP_subPanelMessage.SetActive(true);
		}
	}
	
	
	//-------------------------
	public void UpdateMyCashPointsValues()
	//-------------------------
	{
		// Reads the shared static cash and points values; it is public so that other code can
		// refresh the labels after those values change.
		g.guiCashValueText.text = MyGeneralVarsContainer.myCash.ToString();
		g.guiCoinsValueText.text = MyGeneralVarsContainer.myPoints.ToString();
	}
	
	


	//-------------------------
	private void LoadMyAvatarPanel()
	//-------------------------
	{
		ChangeUIPanel("avatar");
		a.SetupMyAvatarPanel();
	}




	//-------------------------
	private void LoadShopPanel()
	//-------------------------
	{
		ChangeUIPanel("shop");
		s.SetupShopPanel();
	}


	//-------------------------
	public void CloseMyAvatarPanel()
	//-------------------------
	{
		ChangeUIPanel("main");
	}


	
	//-------------------------
	public void CloseShopPanel()
	//-------------------------
	{
		ChangeUIPanel("main");
	}
	
	

	//-------------------------
	void ChangeUIPanel(string tmpPanel)
	//-------------------------
	{
		// All seven panels are hidden first, then only those for the requested name are shown. An
		// unknown name leaves everything hidden and v.currentMenuOpen unchanged.
		g.guiPanelRoomSelector.SetActive(false);
		g.guiPanelIAP.SetActive(false);
		a.guiPanelAvatarCustomize.SetActive(false);
		a.guiPanelAvatarWindow.SetActive(false);
		s.guiPanelShop.SetActive(false);
		g.guiPanelMainButtons.SetActive(false);
		g.guiPanelMessenger.SetActive(false);
		
		// Update handles map input only while v.currentMenuOpen is "main", so every other branch
		// here also disables map tapping and dragging.
		if (tmpPanel == "main")
		{
			v.currentMenuOpen = "main";
			g.guiPanelMainButtons.SetActive(true);	
		}

		if (tmpPanel == "avatar")
		{
			v.currentMenuOpen = "avatar";
			a.guiPanelAvatarCustomize.SetActive(true);	
			a.guiPanelAvatarWindow.SetActive(true);
		}
		
		if (tmpPanel == "shop")
		{
			v.currentMenuOpen = "shop";
			s.guiPanelShop.SetActive(true);	
			// The shop reuses the avatar window beside the shop panel, so both are enabled.
			a.guiPanelAvatarWindow.SetActive(true);
		}
		
		if (tmpPanel == "iap")
		{
			v.currentMenuOpen = "iap";
			IAP_SwitchSubPanels("buttons");
			g.guiPanelIAP.SetActive(true);	
		}
		
		if (tmpPanel == "friends")
		{
			v.currentMenuOpen = "friends";
			g.guiPanelMessenger.SetActive(true);
			// Empties the friends component's current panel string before asking it to change to
			// "friends".
			f.currentPanelUI = string.Empty;
			f.ChangePanelUI("friends");
		}
	}

	
	//-------------------------
	public void LoadRoomScene(string tmpRoomName)
	//-------------------------
	{
		// Hiding the room buttons prevents a second click while the scene changes. The room name
		// is stored statically for the next scene to read.
		RoomSelectorActivateButtons(false);
		MyGeneralVarsContainer.myCurrentRoomName = tmpRoomName;

		// Listeners must come off the shared connection before the scene unloads, or its events
		// would still call into this destroyed component.
		smartFox.RemoveAllEventListeners();
		SceneManager.LoadScene("SceneLocation");
	}
	

	//-------------------------
	private void CloseRoomSelectorPanel()
	//-------------------------
	{
		// Clearing RoomSelectorOpened stops the polling from writing counts into the hidden panel,
		// and unblocking colliders lets EventClickUp open selectors again.
		RoomSelectorOpened = string.Empty;
		g.guiPanelRoomSelector.SetActive(false);
		g.blockMapColliders = false;
	}
	
	


	
	//-------------------------
	// On Private Message
	//-------------------------
	void OnPrivateMessage(BaseEvent evt)
	{
		Debug.Log("OnPrivateMessage");
		// Messages sent by this user are ignored. Only a message equal to the fixed marker string
		// makes the friends component reload.
		User sender = (User)evt.Params["sender"];
		if (sender != smartFox.MySelf)
		{
			string message = (string)evt.Params["message"];
			if (message ==  "#f~r*r") {
				f.ReLoadFriends();
			}
		}
	}
	

	//-------------------------
	// On Connection Lost
	//-------------------------
	void OnConnectionLost(BaseEvent evt)
	{
		// A lost connection leaves this scene for the login scene; the reason parameter is cast to
		// string for the log.
		Debug.LogError("Connection lost; reason: " + (string)evt.Params["reason"]);
		SceneManager.LoadScene("SceneLogin");
	}
	
	
	//-------------------------
	// On Log out
	//-------------------------
	void OnLogout(BaseEvent evt)
	{
		Debug.Log("OnLogout");
	}
	

	//-------------------------
	// Join Main Lobby Room
	//-------------------------
	void JoinMainLobby()
	{
		// Joins the room named "Lobby" without leaving any other room first.
		smartFox.Send(new JoinRoomRequest("Lobby"));
	}
	
	
	//-------------------------
	// On Debug Message
	//-------------------------
	void OnDebugMessage(BaseEvent evt)
	{
		// Forwards the client's DEBUG-level log lines to the Unity console with a prefix.
		string message = (string)evt.Params["message"];
		Debug.Log("[SFS DEBUG] " + message);
	}






	//-------------------------
	// Read Listed Rooms and count users for each room and total
	//-------------------------
	void ReadRoomListAndCountUsers()
	{
		// Recomputes the total from zero on each poll, so rooms that drop out of the list stop
		// counting. The per-room counts are stored even when no panel is open.
		List<Room> rooms = smartFox.RoomManager.GetRoomList();
		v.usersCount = 0;
		foreach (Room room in rooms)
		{
			v.usersCount = v.usersCount + room.UserCount;
			cityRoomsUsrCount[room.Name] = room.UserCount;
			// Strips the last character to get a base name, so "Pub3" gives "Pub". If "Pub" is
			// open, slot 3 shows, for example, "7/30". A two-digit name such as "Pub12" gives
			// "Pub1" and never matches.
			if (room.Name.Substring(0,room.Name.Length-1) == RoomSelectorOpened)
			{
				if (room.Name == RoomSelectorOpened+"1")
				{
					g.guiPanelRoom1_uCountText.text = room.UserCount.ToString()+"/30";
				}
				if (room.Name == RoomSelectorOpened+"2")
				{
					g.guiPanelRoom2_uCountText.text = room.UserCount.ToString()+"/30";
				}
				if (room.Name == RoomSelectorOpened+"3")
				{
					g.guiPanelRoom3_uCountText.text = room.UserCount.ToString()+"/30";
				}
				if (room.Name == RoomSelectorOpened+"4")
				{
					g.guiPanelRoom4_uCountText.text = room.UserCount.ToString()+"/30";
				}
				if (room.Name == RoomSelectorOpened+"5")
				{
					g.guiPanelRoom5_uCountText.text = room.UserCount.ToString()+"/30";
				}
			}
		}
		
		// The badge is the sum of the five Restaurant instances. For example, 2+0+1+0+0 shows "3",
		// and a sum of 0 hides the badge.
		if (cityRoomsUsrCount["Restaurant1"]+cityRoomsUsrCount["Restaurant2"]+cityRoomsUsrCount["Restaurant3"]+cityRoomsUsrCount["Restaurant4"]+cityRoomsUsrCount["Restaurant5"] > 0) {
			g.guiUCount_Restaurant.SetActive(true);
			g.guiUCount_RestaurantText.text = (cityRoomsUsrCount["Restaurant1"]+cityRoomsUsrCount["Restaurant2"]+cityRoomsUsrCount["Restaurant3"]+cityRoomsUsrCount["Restaurant4"]+cityRoomsUsrCount["Restaurant5"]).ToString();
		} else {
			g.guiUCount_Restaurant.SetActive(false);
		}
		
		// This is the sum over every room in the client list, the lobby included, not only the
		// venue instances.
		g.guiUsersOnlineValueText.text = v.usersCount.ToString();
	}
	
	
	//-------------------------
	// Join Room
	//-------------------------
	void JoinRoom(string roomName)
	{
		// isJoining is not reset in this method, so the guard stays on after the first request.
		if (isJoining)
		{
			return;
		}

		isJoining = true;
		Debug.Log("Joining room: " + roomName);
		
		// With a previous room, its Id is passed as the room to leave, with an empty password, so
		// one request moves the user from that room to the new one.
		if (smartFox.LastJoinedRoom == null)
		{
			smartFox.Send(new JoinRoomRequest(roomName));
		} else {	
			smartFox.Send(new JoinRoomRequest(roomName,"",smartFox.LastJoinedRoom.Id));
		}
	}




	
	//-------------------------
	// Room Selector Panel - manager it
	//-------------------------
	void RoomSelectorManager(string tmpColliderName)
	{
		// tmpColliderName must be a key of cityRooms, otherwise the indexer throws
		// KeyNotFoundException.
		g.guiPanelRoomName.text = cityRooms[tmpColliderName].displayName;

		// Listeners are cleared first so that handlers from an earlier venue do not stack. Each
		// lambda captures tmpColliderName and builds the room name, for example "Pub" + "1" gives
		// "Pub1".
		g.guiButtonRoom1.onClick.RemoveAllListeners();
		g.guiButtonRoom1.onClick.AddListener( () => {

			LoadRoomScene(cityRooms[tmpColliderName].roomName+"1");
			
		});

		g.guiButtonRoom2.onClick.RemoveAllListeners();
		g.guiButtonRoom2.onClick.AddListener( () => {

			LoadRoomScene(cityRooms[tmpColliderName].roomName+"2");
			
		});

		g.guiButtonRoom3.onClick.RemoveAllListeners();
		g.guiButtonRoom3.onClick.AddListener( () => {

			LoadRoomScene(cityRooms[tmpColliderName].roomName+"3");
			
		});

		g.guiButtonRoom4.onClick.RemoveAllListeners();
		g.guiButtonRoom4.onClick.AddListener( () => {

			LoadRoomScene(cityRooms[tmpColliderName].roomName+"4");
			
		});

		g.guiButtonRoom5.onClick.RemoveAllListeners();
		g.guiButtonRoom5.onClick.AddListener( () => {

			LoadRoomScene(cityRooms[tmpColliderName].roomName+"5");
			
		});
	
		// The buttons must be reactivated here because LoadRoomScene hides them when a room is
		// chosen.
		RoomSelectorActivateButtons(true);
		
		// Counts are filled from the cache at once so the panel is not blank until the next
		// five-second poll. Each lookup needs a key for base name plus digit to exist.
		g.guiPanelRoom1_uCountText.text = cityRoomsUsrCount[cityRooms[tmpColliderName].roomName+"1"].ToString()+"/30";
		g.guiPanelRoom2_uCountText.text = cityRoomsUsrCount[cityRooms[tmpColliderName].roomName+"2"].ToString()+"/30";
		g.guiPanelRoom3_uCountText.text = cityRoomsUsrCount[cityRooms[tmpColliderName].roomName+"3"].ToString()+"/30";
		g.guiPanelRoom4_uCountText.text = cityRoomsUsrCount[cityRooms[tmpColliderName].roomName+"4"].ToString()+"/30";
		g.guiPanelRoom5_uCountText.text = cityRoomsUsrCount[cityRooms[tmpColliderName].roomName+"5"].ToString()+"/30";
		
		// Setting this lets the polling keep the open panel current. Blocking colliders stops
		// further map taps from reopening or changing the selector.
		RoomSelectorOpened = cityRooms[tmpColliderName].roomName;
		g.blockMapColliders = true;
		g.guiPanelRoomSelector.SetActive(true);
	}
	
	
	//-------------------------
	// Room Selector Panel - activate or deactivate buttons
	//-------------------------
	void RoomSelectorActivateButtons(bool tActivate)
	{
		// The five room buttons and the close button are toggled together, so while a room loads
		// the panel cannot be closed either.
		g.guiButtonRoom1.gameObject.SetActive(tActivate);
		g.guiButtonRoom2.gameObject.SetActive(tActivate);
		g.guiButtonRoom3.gameObject.SetActive(tActivate);
		g.guiButtonRoom4.gameObject.SetActive(tActivate);
		g.guiButtonRoom5.gameObject.SetActive(tActivate);
		g.guiButtonCloseRoomSelector.gameObject.SetActive(tActivate);
	}

	
	
	//-------------------------
	// On FixedUpdate
	//-------------------------
	void FixedUpdate() {
	    // Dispatches the events the client has queued, so listeners run on the Unity main thread.
	    // smartFox is null until Start finds a connection.
	    if (smartFox != null) {
		    smartFox.ProcessEvents();
	    }
	}
	
	
	//-------------------------
	// On Update
	//-------------------------
	void Update()
	{
		// check, if is not open any menu (if not, do nothing in the game)
		
		if (v.currentMenuOpen != "main") {
			// Any menu other than "main" consumes no map input; the UI panels still get their
			// clicks through the event system.
			return;
		}
		
		if (Application.platform == RuntimePlatform.Android) {
			// Only a single touch is handled; two or more fingers are ignored.
			if (Input.touches.Length == 1) {
				if (Input.touches[0].phase == TouchPhase.Began)
				{
					if (!EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId))
					{
						EventClickDown(Input.touches[0].position);
					} else {
						// A press that began over UI sets this flag, so its release is not treated
						// as a map tap; the flag is cleared on that release.
						v.isUIclicked = true;
					}
				} else if (Input.touches[0].phase == TouchPhase.Moved || Input.touches[0].phase == TouchPhase.Stationary) {
					if (!EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId))
					{
						// Touch deltas are in pixels and are divided by 20 to bring them near the
						// scale of the mouse axis deltas used in the desktop branch.
						EventClickDraging(Input.touches[0].position,Input.touches[0].deltaPosition/20f);
					}
				} else if (Input.touches[0].phase == TouchPhase.Ended) {
					if (!v.isUIclicked)
					{
						EventClickUp(Input.touches[0].position);
					} else {
						v.isUIclicked = false;
					}
				}
			}
		} else {
			if (Input.GetMouseButtonDown(0))
			{
				if (!EventSystem.current.IsPointerOverGameObject())
				{
					EventClickDown(new Vector2(Input.mousePosition.x,Input.mousePosition.y));
				} else {
					v.isUIclicked = true;
				}
			} else if (Input.GetMouseButton(0)) {
				if (!EventSystem.current.IsPointerOverGameObject())
				{
					// The "Mouse X" and "Mouse Y" axes give the movement since the last frame and
					// serve as the drag delta.
					EventClickDraging(new Vector2(Input.mousePosition.x,Input.mousePosition.y),new Vector2(Input.GetAxis("Mouse X"),Input.GetAxis("Mouse Y")));
				}
			} else if (Input.GetMouseButtonUp(0)) {
				if (!EventSystem.current.IsPointerOverGameObject())
				{
					EventClickUp(new Vector2(Input.mousePosition.x,Input.mousePosition.y));
				} else {
					v.isUIclicked = false;
				}
			} else if (Input.mouseScrollDelta.y != 0) {
				// Scrolling is only checked when no left button event happened this frame.
				EventMouseScroll(Input.mouseScrollDelta.y);
			}
		}
	}

	// event: click or tap down
	//-------------------------
	void EventClickDown(Vector2 clickScrPosition)
	//-------------------------
	{
		// initial position of touch/click
		v.ray = v.inGameCam.ScreenPointToRay(clickScrPosition);
		// The start position is recorded only when the ray hits layer 8 within 100 units;
		// otherwise EventClickDraging records it on the first drag frame.
		if (Physics.Raycast(v.ray, out v.hit, 100, 1 << 8))
		{
			v.initTouchPosition.x = clickScrPosition.x;
			v.initTouchPosition.y = clickScrPosition.y;
		}
	}
	
	// event: click or tap draging (is moving)
	//-------------------------
	void EventClickDraging(Vector2 clickScrPosition, Vector2 dragDelta)
	//-------------------------
	{
		if (v.isMovingCam) {
			MoveCamera(dragDelta);
		} else if (v.initTouchPosition.x == 0) {
			v.initTouchPosition.x = clickScrPosition.x;
			v.initTouchPosition.y = clickScrPosition.y;
		} else if (Mathf.Abs(v.initTouchPosition.x - clickScrPosition.x) > v.camDragTreshold || Mathf.Abs(v.initTouchPosition.y - clickScrPosition.y) > v.camDragTreshold) {
			v.isMovingCam = true;
		}
	}
	
	// event: click or tap up (release)
	//-------------------------
	void EventClickUp(Vector2 clickScrPosition)
	//-------------------------
	{
		// open uroom selector panel
		if (!g.blockMapColliders) {

			// Only layer 10 is tested, up to 1000 units, and a release after a drag never opens a
			// selector.
			v.ray = v.inGameCam.ScreenPointToRay(clickScrPosition);
		
			if (Physics.Raycast(v.ray, out v.hit, 1000, 1 << 10))
			{
				if (!v.isMovingCam) {

					if (v.hit.transform.name != "Collider_Restaurant") {
					
						RoomSelectorManager("Collider_Restaurant");

					} else {
					
						RoomSelectorManager("Collider_Restaurant");

					}
				}
			}
		}
		
		// Reset on every release so the next press starts as a possible tap rather than a drag.
		v.isMovingCam = false;
	}
	
	// event: mouse scrool, zoom camera in or out
	//-------------------------
	void EventMouseScroll(float tmpScrollDelta)
	//-------------------------
	{
		// Positive scroll lowers the orthographic size by 0.3, down to a floor of 3.6, and
		// negative scroll raises it, up to 5.54. For example, 3.8 drops to 3.5 and is clamped to
		// 3.6.
		if (tmpScrollDelta > 0) {
			if (v.inGameCam.orthographicSize > 3.6f)
			{
				v.inGameCam.orthographicSize = v.inGameCam.orthographicSize - 0.3f;
				if (v.inGameCam.orthographicSize < 3.6f)
				{
					v.inGameCam.orthographicSize = 3.6f;
				}
			}
		} else if (v.inGameCam.orthographicSize < 5.54f){
			v.inGameCam.orthographicSize = v.inGameCam.orthographicSize + 0.3f;
			if (v.inGameCam.orthographicSize > 5.54f)
			{
				v.inGameCam.orthographicSize = 5.54f;
			}
		}
		
		// check bondaries
		CheckCameraOffset();
	}



	
	//-------------------------
	// Move Camera
	//-------------------------
	void MoveCamera(Vector2 dragDelta)
	{
		// The offset is the negated drag scaled by speed and frame time, so the camera moves
		// against the drag. For example, a drag of (2,0) at speed 5 and deltaTime 0.02 moves it by
		// (-0.2,0,0).
		v.camMoverOffset = new Vector3(0.0f,0.0f,0.0f);

		v.camMoverOffset = v.camMoverOffset - new Vector3(dragDelta.x*v.camMoverDragSpeed*Time.deltaTime,dragDelta.y*v.camMoverDragSpeed*Time.deltaTime,0.0f);
		
		v.inGameCam.transform.position = v.inGameCam.transform.position + v.camMoverOffset;
		
		// check connors
		CheckCameraOffset();
	}
	
	
	//-------------------------
	// Check all camera connors to see if is visible (not above surrounding collider)
	//-------------------------
	void CheckCameraOffset()
	{
		// check left
		v.ray = v.inGameCam.ScreenPointToRay(new Vector2(0,Screen.height/2));
		// For each screen edge midpoint, a layer 9 hit means that edge is in bounds and nothing
		// moves. Otherwise the layer 8 point under the edge is noted, and the scan moves inward
		// one pixel at a time.
		if (Physics.Raycast(v.ray, out v.hit, 100, 1 << 9))
		{
		} else {
			if (Physics.Raycast(v.ray, out v.hit, 100, 1 << 8))
			{
				v.hitX = v.hit.point.x;
			}
			
			// This can cost up to Screen.width raycasts for one edge. The first layer 9 hit sets
			// how far the camera shifts.
			for (int i = 0; i <= Screen.width; i++)
			{
				v.ray = v.inGameCam.ScreenPointToRay(new Vector2(i,Screen.height/2));
				if (Physics.Raycast(v.ray, out v.hit, 100, 1 << 9))
				{
					// move camera
					v.hitOffsetPoint = v.inGameCam.ScreenToWorldPoint(new Vector3(i,Screen.height/2,v.inGameCam.nearClipPlane));
					// The shift is the world distance from the noted edge point to the first
					// in-bounds point. For example, hitX = -10 and a point at -8 give an offset of
					// 2 along the camera's own x axis.
					v.hitXoffset = -1*(v.hitX - v.hitOffsetPoint.x);
					v.inGameCam.transform.Translate(new Vector3(v.hitXoffset,0,0));
					break;
				}
			}
		}

		// check right
		v.ray = v.inGameCam.ScreenPointToRay(new Vector2(Screen.width,Screen.height/2));
		if (Physics.Raycast(v.ray, out v.hit, 100, 1 << 9))
		{
		} else {
			if (Physics.Raycast(v.ray, out v.hit, 100, 1 << 8))
			{
				v.hitX = v.hit.point.x;
			}

			for (int i = Screen.width; i >= 0; i--)
			{
				v.ray = v.inGameCam.ScreenPointToRay(new Vector2(i,Screen.height/2));
				if (Physics.Raycast(v.ray, out v.hit, 100, 1 << 9))
				{
					// move camera
					v.hitOffsetPoint = v.inGameCam.ScreenToWorldPoint(new Vector3(i,Screen.height/2,v.inGameCam.nearClipPlane));
					v.hitXoffset = -1*(v.hitX - v.hitOffsetPoint.x);
					v.inGameCam.transform.Translate(new Vector3(v.hitXoffset,0,0));
					break;
				}
			}
		}
		
		// check top
		v.ray = v.inGameCam.ScreenPointToRay(new Vector2(Screen.width/2,0));
		// This pass casts from screen row 0 and scans upward. Only the y of the world point is
		// used below, so the x passed to ScreenToWorldPoint has no effect.
		if (Physics.Raycast(v.ray, out v.hit, 100, 1 << 9))
		{
		} else {
			if (Physics.Raycast(v.ray, out v.hit, 100, 1 << 8))
			{
				v.hitY = v.hit.point.y;
			}
			
			for (int i = 0; i <= Screen.height; i++)
			{
				v.ray = v.inGameCam.ScreenPointToRay(new Vector2(Screen.width/2,i));
				if (Physics.Raycast(v.ray, out v.hit, 100, 1 << 9))
				{
					// move camera
					v.hitOffsetPoint = v.inGameCam.ScreenToWorldPoint(new Vector3(Screen.width,i,v.inGameCam.nearClipPlane));
					v.hitYoffset = -1*(v.hitY - v.hitOffsetPoint.y);
					v.inGameCam.transform.Translate(new Vector3(0,v.hitYoffset,0));
					break;
				}
			}
		}

		// check bottom
		v.ray = v.inGameCam.ScreenPointToRay(new Vector2(Screen.width/2,Screen.height));
		// Mirror of the previous pass, starting at the row y = Screen.height and scanning
		// downward.
		if (Physics.Raycast(v.ray, out v.hit, 100, 1 << 9))
		{
		} else {
			if (Physics.Raycast(v.ray, out v.hit, 100, 1 << 8))
			{
				v.hitY = v.hit.point.y;
			}
			
			for (int i = Screen.height; i >= 0; i--)
			{
				v.ray = v.inGameCam.ScreenPointToRay(new Vector2(Screen.width/2,i));
				if (Physics.Raycast(v.ray, out v.hit, 100, 1 << 9))
				{
					// move camera
					v.hitOffsetPoint = v.inGameCam.ScreenToWorldPoint(new Vector3(Screen.width,i,v.inGameCam.nearClipPlane));
					v.hitYoffset = -1*(v.hitY - v.hitOffsetPoint.y);
					v.inGameCam.transform.Translate(new Vector3(0,v.hitYoffset,0));
					break;
				}
			}
		}
	}
	
	
	//-------------------------
	// On app quit
	//-------------------------
	void OnApplicationQuit () {
		// Disconnects only when a connection exists and is still open.
		if (smartFox != null && smartFox.IsConnected) {
		    smartFox.Disconnect();
		}
	}	
}
