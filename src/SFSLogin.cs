/*
 * Drives a Unity login screen with three sliding panels: welcome, sign-in and a four-step
 * registration wizard. On start it hides and localizes the panels, picks which one to show from
 * PlayerPrefs, and fetches the SmartFox server address, port and zone over HTTP. A sign-in click
 * only raises a connect flag. FixedUpdate turns that flag into a SmartFox connect once the address
 * has arrived, and after the connection callback it sends the login request on the next step. A
 * successful login starts a chain of coroutines, each started by the one before it on success,
 * that loads session, profile, outfits, wardrobe, shop and friends before the city scene loads.
 * Every XML reply is parsed into one shared XmlDocument and read as r/d rows with short attribute
 * names.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Logging;
using Sfs2X.Entities;

using System.Xml; 

public class SFSLogin : MonoBehaviour {
	/// <summary>
	/// Filled from the "p" attribute by GetServerIPs and stays zero until then.
	/// </summary>
	private int 		serverPort;
	/// <summary>
	/// Created in Start. FixedUpdate calls ProcessEvents on it every physics step, so every
	/// SmartFox callback below runs inside that call on Unity's main thread.
	/// </summary>
	private SmartFox 	smartFox;
	/// <summary>
	/// Holds a placeholder until GetServerIPs writes the "i" attribute here. FixedUpdate does not
	/// call Connect before isIPReceived is true.
	/// </summary>
	private string 		serverName 	= "null";
	/// <summary>
	/// Overwritten from the sign-in fields on every click. After login it is copied into
	/// LoginCredentials and posted again to get the session.
	/// </summary>
	private string 		username 	= "SampleUser";
	private string 		password 	= "myPass";
	/// <summary>
	/// Connect state: 0 is idle, 1 means SmartFoxLogin wants a connection, 2 means Connect has been
	/// sent. FixedUpdate moves 1 to 2 once the address is known, and moves 2 back to 0 whenever the
	/// client reports it is not connected.
	/// </summary>
	private int 		isConnecting 	= 0;
	/// <summary>
	/// Set by OnConnection on success and consumed once by FixedUpdate, which then sends the login.
	/// The login therefore goes out from the polling loop, not from inside the callback.
	/// </summary>
	private bool 		isJoining = false;
	/// <summary>
	/// Set only after GetServerIPs has parsed an XML reply. Until then a sign-in click leaves
	/// isConnecting at 1 with no connect sent.
	/// </summary>
	private bool		isIPReceived = false;
	/// <summary>
	/// True from a sign-in click until a connection failure or login error. While connected and not
	/// joining, FixedUpdate hides the sign-in button whenever this is true.
	/// </summary>
	private bool		isLoggingIn = false;
	/// <summary>
	/// Taken from the "z" attribute and passed as the zone of the LoginRequest.
	/// </summary>
	private string 		zone = "null";
	public static string sessionId;

	/// <summary>
	/// One document shared by every coroutine; each LoadXml replaces whatever an earlier reply left
	/// in it. With a null XmlResolver, parsing does not fetch external DTDs or entities.
	/// </summary>
	XmlDocument xmlDoc = new XmlDocument { XmlResolver = null };

	//UI
	//Welcome Panel
	public GameObject 	uiPanelWelcome;
	/// <summary>
	/// Each panel rect is moved between -1100 (below), 0 (shown) and 1100 (above) by the slide
	/// coroutines.
	/// </summary>
	public RectTransform	uiPanelWelcomeRect;
	/// <summary>
	/// Shows the current stage of connecting, login and the data-loading chain, and also any
	/// connection or login error.
	/// </summary>
	public Text StatusField 	= null;
	public Text GameVersionField	= null;
	//Panel Welcome - Elements
	public Button 		uiButtonCreateAccount;
	public Text 		uiButtonCreateAccountText;
	public Button 		uiButtonSignIn;
	public Text 		uiButtonSignInText;
	public 	Text 		HeaderWelcome;
	public 	Text 		TextWelcomeCreateAccount;
	public 	Text 		TextWelcomeSignIn;

	//Register Panel
	public GameObject 	uiPanelRegister;
	public RectTransform	uiPanelRegisterRect;
	//Panel Register - Elements
	public Text 		HeaderRegister;
	public Text 		SubHeaderProgress;
	public Text 		uiTextRegistering;
	public Text 		uiTextRegisterComplete;
	/// <summary>
	/// Only one of the gender, username, password and email pages is active at a time; the message
	/// panel opens over them.
	/// </summary>
	public GameObject 	uiPanelRegSubGender;
	public GameObject 	uiPanelRegSubUsername;
	public GameObject 	uiPanelRegSubPassword;
	public GameObject 	uiPanelRegSubEmail;
	public GameObject 	uiPanelRegMessage;
	//Panel Register - Buttons
	public Button 		uiButtonRegNext;    // NEXT
	public Text 		uiButtonRegNextText;
	public Button 		uiButtonRegBack;    // BACK
	public Text 		uiButtonRegBackText;
	public Button 		uiButtonClosePanelRegister;
	/// <summary>
	/// Shown only after the final registration reply reports success. It then opens the sign-in
	/// panel.
	/// </summary>
	public Button 		uiButtonRegComplete; // Complete
	public Text 		uiButtonRegCompleteText;
	//Panel Register - Elements
	public Text 		RegSubHeaderGender;
	public Text 		RegDisclaimerGender;
	/// <summary>
	/// Step 1 maps male to registerGender 1 and female to 2. If both are on, male wins.
	/// </summary>
	public Toggle 		uiToggleGenderFemale;
	public Toggle 		uiToggleGenderMale;
	public Text 		ToggleTextGenderFemale;
	public Text 		ToggleTextGenderMale;
	public Text 		RegSubHeaderUsername;
	public Text 		RegDisclaimerUsername;
	public InputField 	uiFieldRegUsername;
	public Text 		uiFieldRegUsernameText;
	public Text 		RegSubHeaderPassword;
	public Text 		RegDisclaimerPassword;
	public InputField 	uiFieldRegPassword;
	public Text 		uiFieldRegPasswordText;
	/// <summary>
	/// Compared with the first password field at step 3, and only after the length check has
	/// passed.
	/// </summary>
	public InputField 	uiFieldRegPasswordRepeat;
	public Text 		uiFieldRegPasswordRepeatText;
	public Text 		RegSubHeaderEmail;
	public Text 		RegDisclaimerEmail;
	public InputField 	uiFieldRegEmail;
	public Text 		uiFieldRegEmailText;
	public Text 		RegMessageHeader;
	public Text 		RegMessageText;
	public Button 		uiButtonMessageOK;

	//LogIn Panel
	public GameObject 	uiPanelLogIn;
	public RectTransform	uiPanelLogInRect;
	//Panel LogIn - Elements
	public Text 		HeaderLogin;
	public Text 		SubHeaderLogin;
	public Text 		SubHeaderPassword;
	public Text 		TextRememberLogin;
	public Text 		TextRememberPassword;
	/// <summary>
	/// The password is stored only when both toggles are on. Remember-password alone stores
	/// nothing.
	/// </summary>
	public Toggle 		uiToggleRememberLogin;
	public Toggle 		uiToggleRememberPassword;
	public InputField 	uiFieldLogin;
	public Text 		uiFieldLoginText;
	public InputField 	uiFieldPassword;
	public Text 		uiFieldPasswordText;
	public Button uiButtonLogin;
	public Text uiButtonLoginText;
	public Button uiButtonClosePanelLogIn;

	//Vars
	private string uiCurrentPanel = "none";
	/// <summary>
	/// Stays 0 until step 1 passes, then becomes 1 (male) or 2 (female); it is sent as field "g" on
	/// final submission.
	/// </summary>
	private int registerGender = 0;
	/// <summary>
	/// Values 1 to 4 are the wizard pages and 5 means the final submission is running. Next and
	/// Back both branch on this value.
	/// </summary>
	private int RegisterProgressStep = 1;
	/// <summary>
	/// Each value is captured only once its step passes the local checks. It is sent to the server
	/// for that step's check and again on final submission.
	/// </summary>
	private string registerUsername = string.Empty;
	private string registerPassword = string.Empty;
	private string registerEmail = string.Empty;

	//smartfox	connection ping

	void FixedUpdate(){
		// Dispatches queued SmartFox events here, so OnConnection and OnLogin can change the flags
		// before the checks below read them in the same step.
		if (smartFox != null) {
			smartFox.ProcessEvents ();
		}
		// A connect needs both a pending sign-in and the server address. A click made before
		// GetServerIPs finishes is held until the address arrives.
		if (isConnecting == 1 && isIPReceived) {
			isConnecting = 2;
			smartFox.Connect (serverName, serverPort);
		}

		// smartFox is assigned in Start, which Unity runs before the first FixedUpdate. While
		// connected, a pending isJoining is consumed exactly once and the button is hidden before
		// the login goes out.
		if (smartFox.IsConnected) {
			if (!isJoining) {
				uiButtonLogin.gameObject.SetActive (!isLoggingIn);
			} else {
				isJoining = false;
				uiButtonLogin.gameObject.SetActive (false);
				SmartFoxLogin ();
			}
		} else if (isConnecting == 2) {
			isConnecting = 0;
		}
	} // FixedUpdate

	//LOGIN
	void ActionClickedLogin() {
		// The button stays hidden and isLoggingIn stays set while the request is pending. A
		// connection failure or OnLoginError shows the button again.
		uiButtonLogin.gameObject.SetActive (false);
		isLoggingIn = true;
		username = uiFieldLogin.text;
		password = uiFieldPassword.text;

		// "USRL" holds the remembered name, and an empty string means none. ReadPlayerPrefs and
		// ChangeUIPanel both test for that empty string.
		if (uiToggleRememberLogin.isOn == true) {
			PlayerPrefs.SetString ("USRL", username);
		} else {
			PlayerPrefs.SetString ("USRL", string.Empty);
		}

		// "USRHASH" receives the password text exactly as typed, but only when both remember
		// toggles are on; in every other case it is cleared.
		if ((uiToggleRememberPassword.isOn == true) && (uiToggleRememberLogin.isOn == true)) {
			PlayerPrefs.SetString ("USRHASH", password);
		} else {
			PlayerPrefs.SetString ("USRHASH", string.Empty);
		}
		// Sends the login at once if a connection already exists, otherwise queues a connect
		// through isConnecting.
		SmartFoxLogin ();
	}
	//LOGIN SMARTFOX
	void SmartFoxLogin ()	
	{
		StatusField.text = "Log-In...";
		// When not connected, only the flag is set. FixedUpdate connects, OnConnection sets
		// isJoining, and the next FixedUpdate calls this method again with the connection up.
		if (smartFox.IsConnected) {
			smartFox.Send (new Sfs2X.Requests.LoginRequest (username, password, zone));
		} else {
			isConnecting = 1;
		}
	}
	//CALLBACK CONNECTION PASSED
	void OnConnection(BaseEvent evt) {
		// Check if the connection was successful
		bool success = (bool)evt.Params ["success"];
		// On success the client is stored in SmartFoxConnection.Connection and the login is left
		// to FixedUpdate. On failure the login state is cleared and the button is shown again for
		// a retry.
		if (success) {
			SmartFoxConnection.Connection = smartFox;
			isJoining = true;
			StatusField.text = "On smartFox Connection callback: success = " + success;
		} else {
			StatusField.text = "Connection callback got: " + success + " (error : <" + (string)evt.Params ["errorMessage"] + ">)";
			isLoggingIn = false;
			uiButtonLogin.gameObject.SetActive (true);
			Debug.LogError ("On smartFox Connection callback got: " + success + " (error : <" + (string)evt.Params ["errorMessage"] + ">)");
		}
	} // OnConnection

	/// <summary>
	/// Runs before Start. It caps the frame rate at 30, keeps the app running while unfocused so
	/// downloads and SmartFox events continue, and stops the screen from sleeping.
	/// </summary>
	void Awake() {
		Application.targetFrameRate = 30;
		Application.runInBackground = true;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	// Use this for initialization
	void Start () {
		//HIDE ALL PANELS
		uiPanelWelcome.SetActive(false);
		// All three panels start 1100 units below their anchor, which is the position the slide-in
		// coroutines animate from.
		uiPanelWelcomeRect.anchoredPosition3D = 
						new Vector3 (0f,Mathf.Round(-1100f)); 
		uiPanelLogIn.SetActive(false);
		uiPanelLogInRect.anchoredPosition3D = 
			new Vector3 (0f,Mathf.Round(-1100f)); 
		uiPanelRegister.SetActive(false);
		uiPanelRegisterRect.anchoredPosition3D = 
			new Vector3 (0f,Mathf.Round(-1100f)); 

		// Translations must be loaded before SetupTranslationsUI reads labels through
		// MyLocale.GetText.
		MyLocale.SetupTranslations ();
		SetupTranslationsUI ();

		GameVersionField.text = "Ver. 0.1008";
		// The client is created and its listeners registered before any connect can be requested,
		// so the first connection event always has a handler.
		smartFox = new SmartFox (true);
		// Add SmartFoxServer event listeners
		smartFox.AddLogListener(LogLevel.DEBUG,OnDebugMessage);
		smartFox.AddEventListener( SFSEvent.CONNECTION, OnConnection);
		smartFox.AddEventListener( SFSEvent.CONNECTION_LOST, OnConnectionLost);
		smartFox.AddEventListener( SFSEvent.LOGIN, OnLogin);
		smartFox.AddEventListener( SFSEvent.LOGIN_ERROR, OnLoginError);

		// ReadPlayerPrefs then picks the first panel. The server address download runs alongside
		// it, and isIPReceived links its result to the sign-in flow.
		MyAvatarDescriptions.SetupAvatarPartsNames ();
		ReadPlayerPrefs ();
		StartCoroutine ("GetServerIPs");
	} // Start


	//THIS BLOCK HANDLES SHOWING START PANELS (REGISTER / LOGIN)
	void ReadPlayerPrefs() {
		// "Visited" is 0 only on the first run: a missing key is created as 0, and any run that
		// finds the key writes 1. Example: first launch gives 0 and the welcome panel; the second
		// launch gives 1.
		if (PlayerPrefs.HasKey ("Visited") == false) {
			PlayerPrefs.SetInt ("Visited", 0);
		} else {	
			PlayerPrefs.SetInt ("Visited", 1);
		}
		// Missing keys are seeded with empty or zero values, so the later GetString and GetInt
		// calls read defined values.
		if (PlayerPrefs.HasKey ("USRL") == false) {
			PlayerPrefs.SetString ("USRL", string.Empty);
		}
		if (PlayerPrefs.HasKey ("USRHASH") == false) {
			PlayerPrefs.SetString ("USRHASH", string.Empty);
		}
		if (PlayerPrefs.HasKey ("AutoSignIn") == false) {
			PlayerPrefs.SetInt ("AutoSignIn", 0);
		}
		if (PlayerPrefs.GetInt ("Visited") == 0) {
			ChangeUIPanel ("welcome");
		} else {
			// With "AutoSignIn" at 1 this returns without choosing a panel, so all three panels
			// stay hidden below the screen.
			if (PlayerPrefs.GetInt ("AutoSignIn") == 1) {
				return;
			} else {
				// A returning user with a remembered name goes to sign-in; anyone else goes to
				// welcome.
				if (PlayerPrefs.GetString ("USRL") != string.Empty) {
					ChangeUIPanel ("login");
				} else {
					ChangeUIPanel ("welcome");
				}
			}
		}
	} //ReadPlayerPrefs

	// CHANGE UI PANEL METHOD
	void ChangeUIPanel(string tPanel) {
		// Each branch removes a button's listeners before adding its own, so reopening a panel
		// never stacks duplicate handlers. A name other than the three known ones does nothing.
		if (tPanel == "welcome") {
			uiButtonSignIn.onClick.RemoveAllListeners ();
			uiButtonSignIn.onClick.AddListener (delegate {ChangeUIPanel("login");});

			uiButtonCreateAccount.onClick.RemoveAllListeners ();
			uiButtonCreateAccount.onClick.AddListener (delegate {ChangeUIPanel("register");});

			SwitchPanels ("welcome");
		}

		if (tPanel == "login") {
			uiButtonLogin.onClick.RemoveAllListeners ();
			uiButtonLogin.onClick.AddListener (delegate {ActionClickedLogin();});

			uiButtonClosePanelLogIn.onClick.RemoveAllListeners ();
			uiButtonClosePanelLogIn.onClick.AddListener (delegate {ChangeUIPanel("welcome");});

			// Both fields and toggles are refilled from PlayerPrefs each time the panel opens. An
			// empty stored value clears the field and unticks its toggle.
			if (PlayerPrefs.GetString ("USRL") != string.Empty) {
				uiFieldLogin.text = PlayerPrefs.GetString ("USRL");
				uiToggleRememberLogin.isOn = true;
			} else {
				uiFieldLogin.text = string.Empty;
				uiToggleRememberLogin.isOn = false;
			}
			if (PlayerPrefs.GetString ("USRHASH") != string.Empty) {
				uiFieldPassword.text = PlayerPrefs.GetString ("USRHASH");
				uiToggleRememberPassword.isOn = true;
			} else {
				uiFieldPassword.text = string.Empty;
				uiToggleRememberPassword.isOn = false;
			}

			SwitchPanels ("login");
		}

		if (tPanel == "register") {
			uiButtonClosePanelRegister.onClick.RemoveAllListeners ();
			uiButtonClosePanelRegister.onClick.AddListener (delegate {ChangeUIPanel("welcome");});

			uiButtonRegComplete.onClick.RemoveAllListeners ();
			uiButtonRegComplete.onClick.AddListener (delegate {ChangeUIPanel("login");});

			uiButtonRegNext.onClick.RemoveAllListeners ();
			uiButtonRegNext.onClick.AddListener (delegate {ChangeRegisterPanel("next");});

			uiButtonRegBack.onClick.RemoveAllListeners ();
			uiButtonRegBack.onClick.AddListener (delegate {ChangeRegisterPanel("back");});

			uiButtonMessageOK.onClick.RemoveAllListeners ();
			uiButtonMessageOK.onClick.AddListener (delegate {DisplayMessageWindow("close");});

			// The wizard always reopens on the gender page with both toggles off. The text typed
			// into the username, password and email fields is kept.
			uiPanelRegSubGender.SetActive (true);
			uiPanelRegSubUsername.SetActive (false);
			uiPanelRegSubPassword.SetActive (false);
			uiPanelRegSubEmail.SetActive (false);
			uiPanelRegMessage.SetActive (false);


			uiToggleGenderFemale.isOn = false;
			uiToggleGenderMale.isOn = false;

			uiTextRegistering.gameObject.SetActive (false);
			uiTextRegisterComplete.gameObject.SetActive (false);

			// Back is hidden on step 1 because there is no earlier page.
			uiButtonRegNext.gameObject.SetActive (true);
			uiButtonRegBack.gameObject.SetActive (false);
			uiButtonRegComplete.gameObject.SetActive (false);
			uiButtonClosePanelRegister.gameObject.SetActive (true);

			RegisterProgressStep = 1;
			SubHeaderProgress.gameObject.SetActive (true);
			DisplayProgressStep (RegisterProgressStep);
			SwitchPanels ("register");

		}
	} // ChangeUIPanel

	//DISPLAY PROGRESS PANEL
	void DisplayProgressStep(int tStep) {
		// Shows the step out of four. For example, RegisterProgressStep 3 displays "3/4".
		SubHeaderProgress.text = RegisterProgressStep.ToString() + "/4";
	}

	//CHANGE REGISTER PANE
	void ChangeRegisterPanel(string tButton) {
		if (tButton == "next") {
			// Step 1 is checked only locally and advances at once. Every later step waits for a
			// server reply before it advances.
			if (RegisterProgressStep == 1) { // STEP 1 : Check if Gender selected
				if ((uiToggleGenderFemale.isOn == false) && (uiToggleGenderMale.isOn == false)) {
					DisplayMessageWindow ("set_gender");
					return;
				} else {
					if (uiToggleGenderMale.isOn == true) {
						registerGender = 1;
					} else if (uiToggleGenderFemale.isOn == true) {
						registerGender = 2;
					}
					uiPanelRegSubGender.SetActive (false);
					uiPanelRegSubUsername.SetActive (true);
					uiButtonRegBack.gameObject.SetActive (true);
					RegisterProgressStep = 2;
					DisplayProgressStep (RegisterProgressStep);
					return;
				}
			} else if (RegisterProgressStep == 2) { // STEP 2 : Username
				// Example: "abc" (3 characters) gets reg_username_short, while a 6 to 20 character
				// name is posted. The page changes only in SanityCheckUsername, after the reply.
				if (uiFieldRegUsername.text.Length == 0) {
					DisplayMessageWindow ("reg_username_input");
				} else if ((uiFieldRegUsername.text.Length < 6) || (uiFieldRegUsername.text.Length > 20)) {
					DisplayMessageWindow ("reg_username_short");
				} else {
					registerUsername = uiFieldRegUsername.text;
					StartCoroutine ("RegistrationCheckUsername");
				}
			} else if (RegisterProgressStep == 3) { // STEP 3 : Password
				if (uiFieldRegPassword.text.Length == 0) {
					DisplayMessageWindow ("reg_password_input");
				} else if ((uiFieldRegPassword.text.Length < 8) || (uiFieldRegPassword.text.Length > 36)) {
					DisplayMessageWindow ("reg_password_short");
				} else if (uiFieldRegPassword.text != uiFieldRegPasswordRepeat.text) {
					DisplayMessageWindow ("reg_password_match");
				} else {
					registerPassword = uiFieldRegPassword.text;
					StartCoroutine ("RegistrationCheckPassword");
				}
			} else if (RegisterProgressStep == 4) { // STEP 4 : EMAIL
				// Only emptiness is checked here. Format and duplicates are judged from the
				// server's error code.
				if (uiFieldRegEmail.text.Length == 0) {
					DisplayMessageWindow ("reg_email_input");
				} else {
					registerEmail = uiFieldRegEmail.text;
					StartCoroutine ("RegistrationCheckEmail");
				}
			}
		}

		// Back moves exactly one page down. Step 1 hides Back, and step 5 hides it as well, so
		// neither needs a branch.
		if (tButton == "back") {
			if (RegisterProgressStep == 2) {
				uiPanelRegSubGender.SetActive (true);
				uiPanelRegSubUsername.SetActive (false);
				uiButtonRegBack.gameObject.SetActive (false);
				RegisterProgressStep = 1;
				DisplayProgressStep (RegisterProgressStep);
			} else if (RegisterProgressStep == 3) {
				uiPanelRegSubPassword.SetActive(false);
				uiPanelRegSubUsername.SetActive (true);
				RegisterProgressStep = 2;
				DisplayProgressStep (RegisterProgressStep);
			} else if (RegisterProgressStep == 4) {
				uiPanelRegSubEmail.SetActive(false);
				uiPanelRegSubPassword.SetActive (true);
				RegisterProgressStep = 3;
				DisplayProgressStep (RegisterProgressStep);
			}
		}
	} // Change Register Panel

	//USERNAME SANITY CHECK ERROR DISPLAYED
	void SanityCheckUsername(int tErrorCode) {
		// Codes 1 to 5 show a message and keep the user on the username page. Code 0, or any other
		// value, moves to the password page.
		if (tErrorCode == 1) {
			DisplayMessageWindow ("reg_username_alphanumeric");
		} else if (tErrorCode == 2) {
			DisplayMessageWindow ("reg_username_short");
		} else if (tErrorCode == 3) {
			DisplayMessageWindow ("reg_username_exists");
		} else  if (tErrorCode == 4) {
			DisplayMessageWindow ("reg_username_curse");
		} else if (tErrorCode == 5) {
				DisplayMessageWindow ("reg_username_letter");	
		} else {
			uiPanelRegSubUsername.SetActive (false);
			uiPanelRegSubPassword.SetActive (true);
			RegisterProgressStep = 3;
			DisplayProgressStep (RegisterProgressStep);
		}
	} // SanityCheckUsername

	//PASSWORD SANITY CHECK ERROR DISPLAYED
	void SanityCheckPassword(int tErrorCode) {
		// Codes 1 to 3 show a message and stay on the page. Any other value opens the email page
		// at step 4.
		if (tErrorCode == 1) {
			DisplayMessageWindow ("reg_password_short");
		} else if (tErrorCode == 2) {
			DisplayMessageWindow ("reg_password_character");
		} else if (tErrorCode == 3) {
			DisplayMessageWindow ("reg_password_loginlike");
		} else {
			uiPanelRegSubPassword.SetActive (false);
			uiPanelRegSubEmail.SetActive (true);
			RegisterProgressStep = 4;
			DisplayProgressStep (RegisterProgressStep);
		}
	} // SanityCheckPassword

	//EMAIL SANITY CHECK ERROR DISPLAYED
	void SanityCheckEmail(int tErrorCode) {
		// Codes 1 and 2 keep the user on the email page. Any other value begins the final
		// submission.
		if (tErrorCode == 1) {
			DisplayMessageWindow ("reg_email_format");
		} else if (tErrorCode == 2) {
			DisplayMessageWindow ("reg_email_duplicate");
		} else {
			// Navigation and the close button are hidden and the step becomes 5, so no page can
			// change while RegistrationFinalize waits for its reply.
			uiPanelRegSubEmail.SetActive (false);
			uiButtonRegNext.gameObject.SetActive (false);
			uiButtonRegBack.gameObject.SetActive (false);
			RegisterProgressStep = 5;
			SubHeaderProgress.gameObject.SetActive (false);
			uiTextRegistering.gameObject.SetActive (true);
			uiButtonClosePanelRegister.gameObject.SetActive (false);
			StartCoroutine ("RegistrationFinalize");
		}
	} // SanityCheckEmail

	//DISPLAY COMPLETE OR ERROR SCREEN AFTER REGISTRATION
	void SanityCheckRegistration(int tLogin, int tPassword, int tEmail, int tRegister) {
		// The first nonzero code among username, password and email picks the page to reopen, with
		// the navigation that SanityCheckEmail hid restored. Example: (0,2,0,0) shows
		// reg_password_character and returns to step 3.
		uiTextRegistering.gameObject.SetActive (false);
		if (tLogin != 0) {
			if (tLogin == 1) {
				DisplayMessageWindow ("reg_username_alphanumeric");
			} else if (tLogin == 2) {
				DisplayMessageWindow ("reg_username_short");
			} else if (tLogin == 3) {
				DisplayMessageWindow ("reg_username_exists");
			} else  if (tLogin == 4) {
				DisplayMessageWindow ("reg_username_curse");
			} else if (tLogin == 5) {
				DisplayMessageWindow ("reg_username_letter");	
			}
			uiPanelRegSubUsername.SetActive (true);
			uiButtonRegNext.gameObject.SetActive (true);
			uiButtonRegBack.gameObject.SetActive (true);
			uiButtonClosePanelRegister.gameObject.SetActive (true);
			SubHeaderProgress.gameObject.SetActive (true);
			RegisterProgressStep = 2;
			DisplayProgressStep (RegisterProgressStep);
			return;
		} else if (tPassword != 0) {
			if (tPassword == 1) {
				DisplayMessageWindow ("reg_password_short");
			} else if (tPassword == 2) {
				DisplayMessageWindow ("reg_password_character");
			} else if (tPassword == 3) {
				DisplayMessageWindow ("reg_password_loginlike");
			}
			uiPanelRegSubPassword.SetActive (true);
			uiButtonRegNext.gameObject.SetActive (true);
			uiButtonRegBack.gameObject.SetActive (true);
			uiButtonClosePanelRegister.gameObject.SetActive (true);
			SubHeaderProgress.gameObject.SetActive (true);
			RegisterProgressStep = 3;
			DisplayProgressStep (RegisterProgressStep);
			return;
		} else if (tEmail != 0) {
			if (tEmail == 1) {
				DisplayMessageWindow ("reg_email_format");
			} else if (tEmail == 2) {
				DisplayMessageWindow ("reg_email_duplicate");
			}
			uiPanelRegSubEmail.SetActive (true);
			uiButtonRegNext.gameObject.SetActive (true);
			uiButtonRegBack.gameObject.SetActive (true);
			uiButtonClosePanelRegister.gameObject.SetActive (true);
			SubHeaderProgress.gameObject.SetActive (true);
			RegisterProgressStep = 4;
			DisplayProgressStep (RegisterProgressStep);
			return;
		} 
		// tRegister is read only when the first three codes are all 0. A value of 1 shows
		// completion and the sign-in button; anything else, including the all-zero call made on a
		// network error, restarts at step 1 with an error.
		if (tRegister == 1) {
			uiTextRegisterComplete.gameObject.SetActive (true);
			uiButtonRegComplete.gameObject.SetActive (true);
		} else  {
			uiPanelRegSubGender.SetActive (true);
			uiButtonRegBack.gameObject.SetActive (false);
			uiButtonRegNext.gameObject.SetActive (true);
			uiButtonClosePanelRegister.gameObject.SetActive (true);
			SubHeaderProgress.gameObject.SetActive (true);
			RegisterProgressStep = 1;
			DisplayProgressStep (RegisterProgressStep);
			DisplayMessageWindow ("reg_error_creating_account");
		}
	} // SanityCheckRegistration

	// DISPLAY MESSAGE WINDOW
	void DisplayMessageWindow (string tMessage) {
		// ERROR STRING MESSAGES
		if (tMessage == "close") {
			// "close" only hides the window. Every other key sets the header and body, then shows
			// the window; an unrecognised key shows whatever text was set last.
			uiPanelRegMessage.SetActive (false);
			return;
		}
		if (tMessage == "reg_error_creating_account") {
			RegMessageHeader.text = MyLocale.GetText ("message_header_register_error");
			RegMessageText.text = MyLocale.GetText ("reg_error_creating_account");
		}
		if (tMessage == "reg_email_format") {
			RegMessageHeader.text = MyLocale.GetText ("message_header_admin");
			RegMessageText.text = MyLocale.GetText ("reg_email_format");
		}
		if (tMessage == "reg_email_duplicate") {
			RegMessageHeader.text = MyLocale.GetText ("message_header_admin");
			// Unlike the other messages, this body text is written directly here rather than
			// looked up through MyLocale.
			RegMessageText.text = "An Account with this e-Mail address\nis already registered...";
		}
		if (tMessage == "set_gender") {
			RegMessageHeader.text = MyLocale.GetText ("message_header_admin");
			RegMessageText.text = MyLocale.GetText ("set_gender");
		}
		if (tMessage == "reg_username_input") {
			RegMessageHeader.text = MyLocale.GetText ("message_header_admin");
			RegMessageText.text = MyLocale.GetText ("reg_username_input");
		}
		if (tMessage == "reg_username_short") {
			RegMessageHeader.text = MyLocale.GetText ("message_header_admin");
			RegMessageText.text = MyLocale.GetText ("reg_username_short");
		}
		if (tMessage == "reg_username_letter") {
			RegMessageHeader.text = MyLocale.GetText ("message_header_admin");
			RegMessageText.text = MyLocale.GetText ("reg_username_letter");
		}
		if (tMessage == "reg_username_alphanumeric") {
			RegMessageHeader.text = MyLocale.GetText ("message_header_admin");
			RegMessageText.text = MyLocale.GetText ("reg_username_alphanumeric");
		}
		if (tMessage == "reg_username_exists") {
			RegMessageHeader.text = MyLocale.GetText ("message_header_admin");
			// The submitted name is placed between the localized label and the localized suffix.
			// For example, "player01" gives the label, then ": player01", then the suffix.
			RegMessageText.text = MyLocale.GetText ("Username") + ": " + registerUsername + MyLocale.GetText ("reg_username_exists");
		}
		if (tMessage == "reg_username_curse") {
			RegMessageHeader.text = MyLocale.GetText ("message_header_admin");
			RegMessageText.text = MyLocale.GetText ("Username") + ": " + registerUsername + MyLocale.GetText ("reg_username_curse");
		}
		if (tMessage == "reg_password_input") {
			RegMessageHeader.text = MyLocale.GetText ("message_header_admin");
			RegMessageText.text = MyLocale.GetText ("reg_password_input");
		}
		if (tMessage == "reg_password_short") {
			RegMessageHeader.text = MyLocale.GetText ("message_header_admin");
			RegMessageText.text = MyLocale.GetText ("reg_password_short");
		}
		if (tMessage == "reg_password_match") {
			RegMessageHeader.text = MyLocale.GetText ("message_header_admin");
			RegMessageText.text = MyLocale.GetText ("reg_password_match");
		}
		if (tMessage == "reg_password_character") {
			RegMessageHeader.text = MyLocale.GetText ("message_header_admin");
			RegMessageText.text = MyLocale.GetText ("reg_password_character");
		}
		if (tMessage == "reg_password_loginlike") {
			RegMessageHeader.text = MyLocale.GetText ("message_header_admin");
			RegMessageText.text = MyLocale.GetText ("reg_password_loginlike");
		}
		if (tMessage == "reg_email_input") {
			RegMessageHeader.text = MyLocale.GetText ("message_header_admin");
			RegMessageText.text = MyLocale.GetText ("reg_email_input");
		}

		uiPanelRegMessage.SetActive (true);
	} // DisplayMessageWindow

	//SWITCH UI PANELS
	void SwitchPanels(string tPanel) {
		// The outgoing and incoming slides run as separate coroutines at the same time.
		// uiCurrentPanel is updated only after both have been started.
		if (uiCurrentPanel == "welcome") {
			StartCoroutine ("SlidePanelWelcome_Out");
		}
		if (uiCurrentPanel == "login") {
			StartCoroutine ("SlidePanelLogin_Out");
		}
		if (uiCurrentPanel == "register") {
			StartCoroutine ("SlidePanelRegister_Out");
		}

		if (tPanel == "welcome") {
			StartCoroutine ("SlidePanelWelcome_In");
		}
		if (tPanel == "login") {
			StartCoroutine ("SlidePanelLogin_In");
		}
		if (tPanel == "register") {
			StartCoroutine ("SlidePanelRegister_In");
		}
		uiCurrentPanel = tPanel;
	} // SwitchPanels

	//ACTION REGISTER
	void ActionClickedRegister() {		
		// Unlike ChangeUIPanel("register"), this only slides the panel in and leaves its listeners
		// and page state as they were.
		SwitchPanels ("register");
	} // ActionClickedRegister

	/// <summary>
	/// Fills every fixed label from MyLocale. It must run after MyLocale.SetupTranslations, which
	/// is the order Start uses.
	/// </summary>
	void SetupTranslationsUI() {
		uiButtonCreateAccountText.text = MyLocale.GetText ("BtnCreateAccount");
		uiButtonSignInText.text = MyLocale.GetText ("BtnSignIn");
		HeaderWelcome.text = MyLocale.GetText ("HeaderWelcome");
		TextWelcomeCreateAccount.text = MyLocale.GetText ("TextWelcomeCreateAccount");
		TextWelcomeSignIn.text = MyLocale.GetText ("TextWelcomeSignIn");

		// The sign-in header reuses the welcome header key. The colon after sub-headers is added
		// here in code, not taken from the translation.
		HeaderLogin.text = MyLocale.GetText ("HeaderWelcome");
		SubHeaderLogin.text = MyLocale.GetText ("SubHeaderLogin") + ":";
		SubHeaderPassword.text = MyLocale.GetText ("SubHeaderPassword") + ":";
		TextRememberLogin.text = MyLocale.GetText ("TextRememberLogin");
		TextRememberPassword.text = MyLocale.GetText ("TextRememberPassword");

		uiFieldLoginText.text = MyLocale.GetText ("FieldLoginText");
		uiFieldPasswordText.text = MyLocale.GetText ("FieldPasswordText");

		uiButtonLoginText.text = MyLocale.GetText ("BtnSignIn");

		HeaderRegister.text = MyLocale.GetText ("HeaderRegister");
		//Step 1 Gender
		//Step 2 Username
		//Step 3 Password
		//Step 4 Email
		//Step 5 Submit
		uiButtonRegNextText.text = MyLocale.GetText ("BtnNext");
		uiButtonRegBackText.text = MyLocale.GetText ("BtnBack");

		RegSubHeaderGender.text = MyLocale.GetText ("RegSubHeaderGender") + ":";
		RegDisclaimerGender.text = MyLocale.GetText ("RegDisclaimerGender");
			ToggleTextGenderMale.text = MyLocale.GetText ("RegSubGenderMale");
			ToggleTextGenderFemale.text = MyLocale.GetText ("RegSubGenderFeMale");
		RegSubHeaderUsername.text = MyLocale.GetText ("RegSubHeaderUsername") + ":";
		RegDisclaimerUsername.text = MyLocale.GetText ("RegDisclaimerUsername");
		uiFieldRegUsernameText.text = MyLocale.GetText ("uiFieldRegUsernameText");					
		RegSubHeaderPassword.text = MyLocale.GetText ("RegSubHeaderPassword") + ":";			
		RegDisclaimerPassword.text = MyLocale.GetText ("RegDisclaimerPassword");
		uiFieldRegPasswordText.text = MyLocale.GetText ("uiFieldRegPasswordText");
		uiFieldRegPasswordRepeatText.text = MyLocale.GetText ("uiFieldRegPasswordRepeatText");
		
		RegSubHeaderEmail.text = MyLocale.GetText ("RegSubHeaderEmail") + ":";
		RegDisclaimerEmail.text = MyLocale.GetText ("RegDisclaimerEmail");
		uiFieldRegEmailText.text = MyLocale.GetText ("uiFieldRegEmailText");
		uiTextRegistering.text = MyLocale.GetText ("uiTextRegistering"); // Registration in progress ...
		uiTextRegisterComplete.text = MyLocale.GetText ("uiTextRegisterComplete"); // Registration Complete
		// The completion button reuses the sign-in label, because it leads to the sign-in panel.
		uiButtonRegCompleteText.text = MyLocale.GetText ("BtnSignIn"); 				// SIGN IN BUTTON
	} // SetupTranslationsUI


	/// <summary>
	/// Posts the name as field "u" and waits for the reply. Each r/d row's "e" attribute is parsed
	/// as an integer error code and passed to SanityCheckUsername.
	/// </summary>
	IEnumerator RegistrationCheckUsername() {
		WWWForm myForm = new WWWForm();
		myForm.AddField ("u", registerUsername);
		WWW www = new WWW ("https://www.gameserver.example/acon/uty_RegUN.php", myForm);
		yield return www;
		// If no error, read www.text
		if (String.IsNullOrEmpty (www.error)) {
			Debug.Log ("Reading RegistrationCheckUsername Data... : " + www.text);
			// A reply counts as XML only if its first five characters are "<?xml". Anything else
			// is logged, and the wizard stays on the same page.
			if (www.text.Substring (0, 5) != "<?xml") {
				Debug.LogError ("WWW READ ERROR RETURNED: " + www.text);
				// This only pauses for one frame. The method then runs on to its end without
				// parsing anything.
				yield return null;
			} else {
				xmlDoc.LoadXml (www.text); 
				XmlNodeList rowData = xmlDoc.SelectNodes ("r/d");
				// SanityCheckUsername is called once per row. A reply with no rows changes
				// nothing, so the page stays where it is.
				foreach (XmlNode rowDetail in rowData) {
					int	usernameError 	= int.Parse( rowDetail.Attributes.GetNamedItem ("e").Value);
					SanityCheckUsername (usernameError);
				}
			}
		} else {
			Debug.LogError ("RegistrationCheckUsername : " + www.error);
			Debug.LogWarning (www.text);
			Debug.LogWarning (www.responseHeaders);
		}
		yield return null;
	} // RegistrationCheckUsername

	/// <summary>
	/// Sends the name together with the password, and the reply's "e" code goes to
	/// SanityCheckPassword.
	/// </summary>
	IEnumerator RegistrationCheckPassword() {
		WWWForm myForm = new WWWForm();
		myForm.AddField ("u", registerUsername);
		myForm.AddField ("p", registerPassword);
		WWW www = new WWW ("https://www.gameserver.example/acon/uty_RegPD.php", myForm);
		yield return www;
		// If no error, read www.text
		if (String.IsNullOrEmpty (www.error)) {
			Debug.Log ("Reading RegistrationCheckPassword Data... : " + www.text);
			if (www.text.Substring (0, 5) != "<?xml") {
				Debug.LogError ("WWW READ ERROR RETURNED: " + www.text);
				yield return null;
			} else {
				xmlDoc.LoadXml (www.text); 
				XmlNodeList rowData = xmlDoc.SelectNodes ("r/d");
				foreach (XmlNode rowDetail in rowData) {
					int	passwordError 	= int.Parse( rowDetail.Attributes.GetNamedItem ("e").Value);
					SanityCheckPassword (passwordError);
				}
			}
		} else {
			Debug.LogError ("RegistrationCheckPassword : " + www.error);
			Debug.LogWarning (www.text);
			Debug.LogWarning (www.responseHeaders);
		}
		yield return null;
	} // RegistrationCheckPassword

	/// <summary>
	/// Sends only the email, as field "e"; the reply's code decides between a message and the final
	/// submission.
	/// </summary>
	IEnumerator RegistrationCheckEmail() {
		WWWForm myForm = new WWWForm();
		myForm.AddField ("e", registerEmail);
		WWW www = new WWW ("https://www.gameserver.example/acon/uty_RegE.php", myForm);
		yield return www;
		// If no error, read www.text
		if (String.IsNullOrEmpty (www.error)) {
			Debug.Log ("Reading RegistrationCheckEmail Data... : " + www.text);
			if (www.text.Substring (0, 5) != "<?xml") {
				Debug.LogError ("WWW READ ERROR RETURNED: " + www.text);
				yield return null;
			} else {
				xmlDoc.LoadXml (www.text); 
				XmlNodeList rowData = xmlDoc.SelectNodes ("r/d");
				foreach (XmlNode rowDetail in rowData) {
					int	emailError 	= int.Parse( rowDetail.Attributes.GetNamedItem ("e").Value);
					SanityCheckEmail (emailError);
				}
			}
		} else {
			Debug.LogError ("RegistrationCheckEmail : " + www.error);
			Debug.LogWarning (www.text);
			Debug.LogWarning (www.responseHeaders);
		}
		yield return null;
	} // RegistrationCheckEmail

	/// <summary>
	/// Submits every collected value plus the GUI language. Each row carries four codes, "u", "p",
	/// "e" and "x", which are passed together to SanityCheckRegistration.
	/// </summary>
	IEnumerator RegistrationFinalize() {
		WWWForm myForm = new WWWForm();
		myForm.AddField ("g", registerGender);
		myForm.AddField ("u", registerUsername);
		myForm.AddField ("p", registerPassword);
		myForm.AddField ("e", registerEmail);
		myForm.AddField ("l", MyLocale.myLanguageGUI);
		WWW www = new WWW ("https://www.gameserver.example/acon/uty_RegX.php", myForm);
		yield return www;
		// If no error, read www.text
		if (String.IsNullOrEmpty (www.error)) {
			Debug.Log ("Reading RegistrationFinalize Data... : " + www.text);
			if (www.text.Substring (0, 5) != "<?xml") {
				Debug.LogError ("WWW READ ERROR RETURNED: " + www.text);
				yield return null;
			} else {
				xmlDoc.LoadXml (www.text); 
				XmlNodeList rowData = xmlDoc.SelectNodes ("r/d");
				foreach (XmlNode rowDetail in rowData) {
					int	usernameError 	= int.Parse( rowDetail.Attributes.GetNamedItem ("u").Value);
					int	passwordError 	= int.Parse( rowDetail.Attributes.GetNamedItem ("p").Value);
					int emailError 		= int.Parse( rowDetail.Attributes.GetNamedItem ("e").Value);
					int registerError 	= int.Parse( rowDetail.Attributes.GetNamedItem ("x").Value);

					SanityCheckRegistration (usernameError, passwordError, emailError, registerError);
				}
			}
		} else {
			Debug.LogError ("RegistrationCheckEmail : " + www.error);
			Debug.LogWarning (www.text);
			Debug.LogWarning (www.responseHeaders);
			// On a network error all-zero codes are passed, which reopens step 1 with the
			// account-creation error instead of leaving the "registering" text on screen.
			SanityCheckRegistration (0, 0, 0, 0);
		}
		yield return null;
	} // RegistrationFinalize

	//SANITY CHECK READS SERVER FOR IP DATA
	IEnumerator GetServerIPs() {
		WWWForm myForm = new WWWForm();
		myForm.AddField ("l", MyLocale.myLanguageGUI);
		WWW www = new WWW ("https://www.gameserver.example/acon/uty_GetSIP.php", myForm);
		yield return www;
		// If no error, read www.text
		if (String.IsNullOrEmpty (www.error)) {
			Debug.Log ("Reading Avatar Data... : " + www.text);
			if (www.text.Substring (0, 5) != "<?xml") {
				Debug.LogError ("WWW READ ERROR RETURNED: " + www.text);
				yield return null;
			} else {
				Debug.Log ("Parse XML");
				xmlDoc.LoadXml (www.text); 
				Debug.Log ("WWW = " + www.text);
				XmlNodeList rowData = xmlDoc.SelectNodes ("r/d");

				foreach (XmlNode rowDetail in rowData) {
					serverName = rowDetail.Attributes.GetNamedItem ("i").Value;
					serverPort = int.Parse( rowDetail.Attributes.GetNamedItem ("p").Value);
					zone = rowDetail.Attributes.GetNamedItem ("z").Value;
				}
				// Set even when the reply has no rows, in which case the placeholder host and zone
				// remain.
				isIPReceived = true;
			}
		} else {
			// On failure isIPReceived stays false, so a later sign-in click only sets isConnecting
			// to 1 and never connects.
			Debug.LogError ("uty_GetSIP : " + www.error);
			Debug.LogWarning (www.text);
			Debug.LogWarning (www.responseHeaders);
		}
		yield return null;
	} // GetServerIPs


	// Callback when in-game
	void OnLogin(BaseEvent evt) {
		Debug.Log ("Logged in successfully");
		// All listeners are removed first, so later connection-lost or login events are no longer
		// handled by this object. Then the buddy list is initialised and the credentials are
		// copied to LoginCredentials.
		smartFox.RemoveAllEventListeners ();
		smartFox.Send (new Sfs2X.Requests.Buddylist.InitBuddyListRequest ());
		LoginCredentials.username = username;
		LoginCredentials.password = password;

		StatusField.text = "Log-In Successfull!";
		// Starts the HTTP chain: session, then profile, outfits, wardrobe, shop, friend list and
		// finally the scene load. Each step starts the next only on success, so a failure stops
		// the chain with a message in StatusField.
		StartCoroutine ("GetUserSession");
	} // OnLogin

	//PLAY THE INGAME SCENE
	void LoadTheCityScene() {
		// Listeners are cleared again before the asynchronous scene load.
		smartFox.RemoveAllEventListeners ();
		SceneManager.LoadSceneAsync ("SceneCity");
	} // LoadTheCityScene

	void OnDebugMessage(BaseEvent evt) {
		// Forwards each SmartFox log line to the Unity console with a prefix.
		string message = (string)evt.Params ["message"];
		Debug.Log ("[SFS DEBUG] " + message);
	}

	// GET USER SESSION ID FROM PHP SERVER WHETHER THE LOGIN AND PASS MATCH
	IEnumerator GetUserSession() {
		Debug.Log (" Start Loading uty_SignIn...");
		StatusField.text = "Setting Up Connection...";
		WWWForm myForm = new WWWForm();
		myForm.AddField ("ul", username);
		myForm.AddField ("up", password);
		WWW www = new WWW ("https://www.gameserver.example/acon/uty_SignIn.php", myForm);
		yield return www;
		// If no error, read www.text
		if (String.IsNullOrEmpty (www.error) && www.text.Length >= 26) {
			StatusField.text = "Connected!";
			Debug.Log ("GetUserSession : session received");
			LoginCredentials.sessionID = www.text.Substring(0,26);

			StartCoroutine ("GetUserProfile");
		} else {
			StatusField.text = "Session Connection Error!";
			Debug.LogError ("GetUserSession : " + www.error);
			Debug.LogWarning (www.text);
			Debug.LogWarning (www.responseHeaders);
		}
	} // GetUserSession

	// GET USER PROFILE AND BAZZAR DATA FROM PHP SERVER
	IEnumerator GetUserProfile() {
		Debug.Log (" Start GetUserProfile...");
		StatusField.text = "Loading Profile...";
		// The session ID is sent as query parameter "I" on a GET request. The later loaders in the
		// chain send it the same way.
		WWW www = new WWW ("https://www.gameserver.example/acon/uty_ProfileRead.php?I=" +
			LoginCredentials.sessionID);
		yield return www;
		// If no error, read www.text
		if (String.IsNullOrEmpty (www.error)) {
			StatusField.text = "Reading Data...";
			Debug.Log ("GetUserProfile : " + www.text);
			if (www.text.Substring (0, 5) != "<?xml") {
				Debug.LogError ("WWW READ ERROR RETURNED: " + www.text);
				yield return null;
			} else {
				Debug.Log ("Parse XML");
				xmlDoc.LoadXml (www.text); 
				XmlNodeList rowData = xmlDoc.SelectNodes ("r/d");
				// Each row overwrites the profile values, so the last row wins. The "g", "c" and
				// "p" attributes must parse as integers.
				foreach (XmlNode rowDetail in rowData) {
					LoginCredentials.bazaUserID  = rowDetail.Attributes.GetNamedItem ("i").Value;
					MyGeneralVarsContainer.myGender 	= int.Parse(rowDetail.Attributes.GetNamedItem ("g").Value);
					MyGeneralVarsContainer.myCash    	= int.Parse(rowDetail.Attributes.GetNamedItem ("c").Value);
					MyGeneralVarsContainer.myPoints 	= int.Parse(rowDetail.Attributes.GetNamedItem ("p").Value);
				}
				// The next step starts only after the XML has been parsed, even if it contained no
				// rows.
				StartCoroutine ("GetAvatarOutfits");
			}
		} else {
			StatusField.text = "Loading Profile Error!";
			Debug.LogError ("uty_ProfileRead : " + www.error);
			Debug.LogWarning (www.text);
			Debug.LogWarning (www.responseHeaders);
		}
	} // GetUserProfile

	// GET USER AVATAR OUTFITS DATA FROM PHP SERVER
	IEnumerator GetAvatarOutfits() {
		Debug.Log (" Start GetAvatarOutfits...");
		StatusField.text = "Loading Avatar...";
		WWW www = new WWW ("https://www.gameserver.example/acon/uty_AvtrRead.php?I=" +
			LoginCredentials.sessionID);
		yield return www;
		// If no error, read www.text
		if (String.IsNullOrEmpty (www.error)) {
			StatusField.text = "Reading Avatar Data...";
			Debug.Log ("Reading Avatar Data... : " + www.text);
			if (www.text.Substring (0, 5) != "<?xml") {
				StatusField.text = "Loading Avatar Error!";
				Debug.LogError ("WWW READ ERROR RETURNED: " + www.text);
				yield return null;
			} else {
				Debug.Log ("Parse XML");
				xmlDoc.LoadXml (www.text); 

				XmlNodeList rowData = xmlDoc.SelectNodes ("r/d");

				foreach (XmlNode rowDetail in rowData) {
					// The "a" attribute is parsed as the skin. Attributes "b" through "o" are then
					// each turned into a ClothesItem, fourteen in all, and added in that order;
					// every row uses 1 as the first argument.
					MyAvatarDescriptions.AddSkinToDescription(1,int.Parse(rowDetail.Attributes.GetNamedItem ("a").Value));

					MyAvatarDescriptions.AddItemToDescription(1,ParseClothItem(rowDetail, "b"));
					MyAvatarDescriptions.AddItemToDescription(1,ParseClothItem(rowDetail, "c"));
					MyAvatarDescriptions.AddItemToDescription(1,ParseClothItem(rowDetail, "d"));
					MyAvatarDescriptions.AddItemToDescription(1,ParseClothItem(rowDetail, "e"));
					MyAvatarDescriptions.AddItemToDescription(1,ParseClothItem(rowDetail, "f"));
					MyAvatarDescriptions.AddItemToDescription(1,ParseClothItem(rowDetail, "g"));
					MyAvatarDescriptions.AddItemToDescription(1,ParseClothItem(rowDetail, "h"));
					MyAvatarDescriptions.AddItemToDescription(1,ParseClothItem(rowDetail, "i"));
					MyAvatarDescriptions.AddItemToDescription(1,ParseClothItem(rowDetail, "j"));
					MyAvatarDescriptions.AddItemToDescription(1,ParseClothItem(rowDetail, "k"));
					MyAvatarDescriptions.AddItemToDescription(1,ParseClothItem(rowDetail, "l"));
					MyAvatarDescriptions.AddItemToDescription(1,ParseClothItem(rowDetail, "m"));
					MyAvatarDescriptions.AddItemToDescription(1,ParseClothItem(rowDetail, "n"));
					MyAvatarDescriptions.AddItemToDescription(1,ParseClothItem(rowDetail, "o"));
				}

				StartCoroutine ("GetAvatarClothItemsList");
				}
		} else {
			StatusField.text = "Loading Avatar Error!";
			Debug.LogError ("uty_AvtrRead : " + www.error);
			Debug.LogWarning (www.text);
			Debug.LogWarning (www.responseHeaders);
		}
	} // GetAvatarOutfits

	// GET USER WARDROBE CLOTHES DATA FROM PHP SERVER
	IEnumerator GetAvatarClothItemsList() {
		Debug.Log (" Start GetAvatarClothItemsList...");
		StatusField.text = "Loading My Clothes...";
		WWW www = new WWW ("https://www.gameserver.example/acon/uty_AvtrReadWD.php?I=" +
			LoginCredentials.sessionID);
		yield return www;
		// If no error, read www.text
		if (String.IsNullOrEmpty (www.error)) {
			StatusField.text = "Reading Clothes Data...";
			Debug.Log ("Reading Clothes Data... : " + www.text);
			if (www.text.Substring (0, 5) != "<?xml") {
				StatusField.text = "Loading Clothes Error!";
				Debug.LogError ("WWW READ ERROR RETURNED: " + www.text);
				yield return null;
			} else {
				Debug.Log ("Parse XML");
				xmlDoc.LoadXml (www.text); 

				XmlNodeList rowData = xmlDoc.SelectNodes ("r/d");
				// The list is cleared before it is filled, so running this again does not
				// duplicate items. Each row contributes the item in its "i" attribute.
				MyClothesListClass.ClearClothItemList ();
				foreach (XmlNode rowDetail in rowData) {
					MyClothesListClass.AddClothItemToList(ParseClothItem (rowDetail, "i"));
				}
				StartCoroutine ("GetShopClothesList");

			}
		} else {
			StatusField.text = "Loading Clothes Error!";
			Debug.LogError ("uty_AvtrReadWD : " + www.error);
			Debug.LogWarning (www.text);
			Debug.LogWarning (www.responseHeaders);
		}
	} // GetAvatarClothItemsList


	// GET USER CASH SHOP CLOTHES DATA FROM PHP SERVER
	IEnumerator GetShopClothesList() {
		Debug.Log (" Start GetShopClothesList...");
		StatusField.text = "Loading Avatar Shop...";
		WWW www = new WWW ("https://www.gameserver.example/acon/uty_ShopCR.php?I=" +
			LoginCredentials.sessionID);
		yield return www;
		// If no error, read www.text
		if (String.IsNullOrEmpty (www.error)) {
			StatusField.text = "Reading Avatar Shop Data...";
			Debug.Log ("Reading Avatar Shop Data... : " + www.text);
			if (www.text.Substring (0, 5) != "<?xml") {
				StatusField.text = "Loading Avatar Shop Error!";
				Debug.LogError ("WWW READ ERROR RETURNED: " + www.text);
				yield return null;
			} else {
				Debug.Log ("Parse XML");
				xmlDoc.LoadXml (www.text); 

				XmlNodeList rowData = xmlDoc.SelectNodes ("r/d");
				// Also cleared first. Each row's cash "c" and points "p" are added to the fields
				// of the parsed item to build a ShopClothesItem.
				ShopAvatarItemListClass.ClearClothItemList ();
				foreach (XmlNode rowDetail in rowData) {
					int tCash = int.Parse(rowDetail.Attributes.GetNamedItem ("c").Value);
					int tPoints = int.Parse(rowDetail.Attributes.GetNamedItem ("p").Value);
					ClothesItem tClothesItem = ParseClothItem (rowDetail, "i");
					ShopAvatarItemListClass.AddClothItemToList(new ShopClothesItem(tClothesItem.categoryMain,
																tClothesItem.categorySub, tClothesItem.itemID, 
																tClothesItem.itemColorID, tClothesItem.itemStyle,tCash, tPoints));
				}
				// Started with the enumerator rather than by name, unlike the earlier steps, so a
				// StopCoroutine call with the name string would not stop it.
				StartCoroutine (ReadFriendList ());
			}
		} else {
			StatusField.text = "Loading Avatar Shop Error!";
			Debug.LogError ("uty_ShopCR : " + www.error);
			Debug.LogWarning (www.text);
			Debug.LogWarning (www.responseHeaders);
		}
	} // GetShopClothesList

	// PARSE CLOTH ITEM STRING
	ClothesItem ParseClothItem(XmlNode tNode, string tStr) {
		// Splits the named attribute with SplitClothesArrayString and passes elements 0 to 4, in
		// order, to the ClothesItem constructor. The attribute must exist and split into at least
		// five parts.
		return new ClothesItem (MultiPurposeFunctions.SplitClothesArrayString (tNode.Attributes.GetNamedItem (tStr).Value)[0], 
			MultiPurposeFunctions.SplitClothesArrayString (tNode.Attributes.GetNamedItem (tStr).Value)[1],
			MultiPurposeFunctions.SplitClothesArrayString (tNode.Attributes.GetNamedItem (tStr).Value)[2],
			MultiPurposeFunctions.SplitClothesArrayString (tNode.Attributes.GetNamedItem (tStr).Value)[3],
			MultiPurposeFunctions.SplitClothesArrayString (tNode.Attributes.GetNamedItem (tStr).Value)[4]);
	} // ParseClothItem

	// GET Friend List
	IEnumerator ReadFriendList() {
		Debug.Log (" Start ReadFriendList...");
		StatusField.text = "Reading Friend List Data...";
		WWW www = new WWW ("https://www.gameserver.example/acon/uty_FLRead.php?I=" +
			LoginCredentials.sessionID);
		yield return www;
		// If no error, read www.text
		if (String.IsNullOrEmpty (www.error)) {
			Debug.Log ("Reading Avatar Data... : " + www.text);
			// A reply of exactly "e" means no friends and empties the list. Replies shorter than
			// five characters that are not "e" are ignored, and longer ones must be XML.
			if (www.text == "e") {
				MyGeneralVarsContainer.FriendList.Clear ();
			} else if (www.text.Length >= 5) {
				if (www.text.Substring (0, 5) != "<?xml") {
					Debug.LogError ("WWW READ ERROR RETURNED: " + www.text);
				} else {
					Debug.Log ("Parse XML");
					xmlDoc.LoadXml (www.text); 

					XmlNodeList rowData = xmlDoc.SelectNodes ("r/d");
					// The list is cleared before filling. Each row is keyed by its "f" id parsed
					// as an integer, and an add-buddy request is sent to SmartFox with the "n"
					// name.
					MyGeneralVarsContainer.FriendList.Clear ();
					foreach (XmlNode rowDetail in rowData) {
						MyGeneralVarsContainer.FriendList.Add (int.Parse (rowDetail.Attributes.GetNamedItem ("f").Value), 
							new MsgrFriendObject (int.Parse (rowDetail.Attributes.GetNamedItem ("f").Value),
								rowDetail.Attributes.GetNamedItem ("n").Value));
						smartFox.Send (new Sfs2X.Requests.Buddylist.AddBuddyRequest (rowDetail.Attributes.GetNamedItem ("n").Value));
					}
				}
			}
		} else {
			Debug.LogError ("uty_AvtrRead : " + www.error);
			Debug.LogWarning (www.text);
			Debug.LogWarning (www.responseHeaders);
		}
		// Every buddy SmartFox currently holds whose name is missing from FriendList is removed,
		// so its list follows the HTTP list. After an HTTP error, FriendList keeps its earlier
		// content and that is what gets compared.
		foreach (Buddy myActiveBuddy in smartFox.BuddyManager.BuddyList) {
			bool currentBuddyOnPhpList = false;
			string myActiveBuddyName = myActiveBuddy.Name;
			foreach (KeyValuePair<int, MsgrFriendObject> entry in MyGeneralVarsContainer.FriendList) {
				if (entry.Value.myName == myActiveBuddyName) {
					currentBuddyOnPhpList = true;
				}
			}
			if (currentBuddyOnPhpList == false) {
				smartFox.Send (new Sfs2X.Requests.Buddylist.RemoveBuddyRequest (myActiveBuddyName));
			}
		}
		// The scene loads whether or not the friend list arrived. This is the only call to
		// LoadTheCityScene.
		LoadTheCityScene ();
		yield return null;
	} // ReadFriendList
										
	// On login Error callback
	void OnLoginError(BaseEvent evt) {
		// The sign-in button is re-enabled. The connection is left open, so the next click goes
		// straight to a LoginRequest through SmartFoxLogin.
		isLoggingIn = false;
		uiButtonLogin.gameObject.SetActive (true);
		StatusField.text = "Login error: " + evt.Params ["errorMessage"];
		Debug.Log ("Login error: " + evt.Params ["errorMessage"]);
		
		Debug.Log ("Login error: " + evt.Params ["errorCode"].ToString());
	} // OnLoginError

	//PANEL SLIDES FROM BOTTOM
	IEnumerator SlidePanelLogin_In() {
		// The panel is activated before it moves. It then steps from -1100 to 0 in steps of 50,
		// which is 23 positions; each wait lasts at least one frame, roughly 0.77 s at 30 fps.
		uiPanelLogIn.SetActive(true);
		for (float i = -1100f; i <= 0f; i += 50f) {
			uiPanelLogInRect.anchoredPosition3D = new Vector3 (0f,Mathf.Round(i)); 
			yield return new WaitForSeconds(.01f);
		}
	} //SlidePanelLogin_In

	//PANEL SLIDES TO BOTTOM
	IEnumerator SlidePanelLogin_Out() {
		// Moves the panel from 0 up to 1100 in steps of 50. The panel is deactivated only after
		// the last step, so it stays visible while it moves off screen.
		for (float i = 0f; i <= 1100f; i += 50f) {
			uiPanelLogInRect.anchoredPosition3D = new Vector3 (0f,Mathf.Round(i)); 
			yield return new WaitForSeconds(.01f);
		}
		uiPanelLogIn.SetActive(false);
	} //SlidePanelLogin_Out
					

	//WELCOME PANEL SLIDE
	IEnumerator SlidePanelWelcome_In() {
		// Same slide-in as the sign-in panel, from -1100 to 0, applied to the welcome panel.
		uiPanelWelcome.SetActive(true);
		for (float i = -1100f; i <= 0f; i += 50f) {
			uiPanelWelcomeRect.anchoredPosition3D = new Vector3 (0f,Mathf.Round(i)); 
			yield return new WaitForSeconds(.01f);
		}
	} // SlidePanelWelcome_In

	//WELCOM PANEL BACK
	IEnumerator SlidePanelWelcome_Out() {
		// Same slide-out as the sign-in panel, from 0 to 1100, ending by deactivating the welcome
		// panel.
		for (float i = 0f; i <= 1100f; i += 50f) {
			uiPanelWelcomeRect.anchoredPosition3D = new Vector3 (0f,Mathf.Round(i)); 
			yield return new WaitForSeconds(.01f);
		}
		uiPanelWelcome.SetActive(false);
	} // SlidePanelWelcome_Out

	// REGISTER PANEL SLIDE
	IEnumerator SlidePanelRegister_In() {
		// Same slide-in as the sign-in panel, applied to the register panel.
		uiPanelRegister.SetActive(true);
		for (float i = -1100f; i <= 0f; i += 50f) {
			uiPanelRegisterRect.anchoredPosition3D = new Vector3 (0f,Mathf.Round(i)); 
			yield return new WaitForSeconds(.01f);
		}
	} // SlidePanelRegister_In

	// REGISTER PANEL BACK
	IEnumerator SlidePanelRegister_Out() {
		// Same slide-out as the sign-in panel, ending with the register panel deactivated.
		for (float i = 0f; i <= 1100f; i += 50f) {
			uiPanelRegisterRect.anchoredPosition3D = new Vector3 (0f,Mathf.Round(i)); 
			yield return new WaitForSeconds(.01f);
		}
		uiPanelRegister.SetActive(false);
	} // SlidePanelRegister_Out

	//CONNECTION WITH SERVER LOST
	void OnConnectionLost(BaseEvent evt) {
		// Disconnects and returns the connect state to idle, so a later sign-in starts again from
		// a fresh connect request.
		StatusField.text = "SmartFox OnConnectionLost callback... Please RESTART...";
		smartFox.Disconnect ();
		isConnecting = 0;
	}

	void OnApplicationQuit() {
		// Disconnects the SmartFox client when the application quits.
		if (smartFox.IsConnected || smartFox != null ) {
			smartFox.Disconnect ();
		}
	} // OnApplicationQuit
} // SFSLogin
