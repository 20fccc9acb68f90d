/*
 * Runs the avatar customisation panel. It activates the male or female rig, dresses it from the
 * current stored description, and builds a scrollable menu of category buttons and item buttons
 * whose clicks change the model and post the result to the server. Menu position lives in
 * currentMenuLevel and currentMenuSubLevel: ButtonClicked sets them, then PopulateScrollContainer
 * (category lists) or PopulateScrollContainerWithItems (item lists) rebuilds the buttons from
 * them. Outfit changes go through ClothItemClicked, which settles part visibility, loads a
 * material by a path built from gender, item and colour, and, when asked to save, updates the
 * shared description and starts an upload coroutine. Awake must run before SetupMyAvatarPanel, and
 * setup before any menu click, because the part collections, gender strings and active rig are
 * only filled during setup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

// -------------- MY AVATAR  -----------------------------------------------
public class MyAvatarPanelClass : MonoBehaviour {

	MngrCity m;
	/// <summary>
	/// Supplies the two rigs, the body mesh, the eye and eyelid objects and the per-kind part
	/// collections that every outfit method indexes; its collections are filled by GrabAvatarParts
	/// during setup, so nothing here works before that call.
	/// </summary>
	AvatarPartsGrabber apg;

	/// <summary>
	/// Set in SetupMyAvatarPanel to whichever rig was activated; it is only used there, to start
	/// the idle animation and set the facing angle.
	/// </summary>
	private GameObject myModelRIG;	// MALE or FEMALE rig

	/// <summary>
	/// Scratch reference shared by ClothItemClicked and TurnOffAndDisplaySelectedItem; each lookup
	/// overwrites it, so its value only means something right after its assignment.
	/// </summary>
	private GameObject go;			// temp go
	/// <summary>
	/// Gender folder name and file prefix spliced into every material and icon path, e.g. gdC
	/// "FEMALE" with gdS "female" gives "3DModels/AVATARS/FEMALE/BODY/femaleBody_1_mat_2". They
	/// hold the male values until SetupMyAvatarPanel sets them, and the two must always change
	/// together.
	/// </summary>
	private string gdC = "MALE";
	private string gdS = "male";

	// BUTTON CATEGORIES & PANELS :::::
	public Button guiButtonCloseAvatarCustomize;
	/// <summary>
	/// Its listeners are cleared and rewired on every menu rebuild, so its target always follows
	/// the list currently shown.
	/// </summary>
	public Button guiButtonBack;
	public Text guiTextCategoryLabel;
	/// <summary>
	/// Shown only while the Faces item list is open; setup and every ButtonClicked call hide it
	/// first.
	/// </summary>
	public GameObject guiSkinTonePanel;
	/// <summary>
	/// The four tone buttons are wired in SetupSkinToneButtons to tones 1 to 4 in order.
	/// </summary>
	public Button guiSkinToneButtonColor1;
	public Button guiSkinToneButtonColor2;
	public Button guiSkinToneButtonColor3;
	public Button guiSkinToneButtonColor4;

	/// <summary>
	/// Instantiated for every generated button, category and item alike; each instance must carry a
	/// Button and a MyAvatarPanelButtonCategory, because both are read from it.
	/// </summary>
	public GameObject uiButtonPrefab_MainCategory;

	public GameObject guiPanelAvatarCustomize;
	public GameObject guiPanelAvatarWindow;

	/// <summary>
	/// Parent of all generated buttons; its local position is zeroed after every rebuild.
	/// </summary>
	public GameObject guiPanelAvatarButtonsContainer;

	// scroll container - items
	public List<GameObject> containerButtonsList;	// as array
	/// <summary>
	/// Header text; setup and ButtonClicked set it together with the menu level, and
	/// ChangeCategoryLabel copies it into the label.
	/// </summary>
	string currentMenuCategory = string.Empty;
	/// <summary>
	/// Set only by setup and ButtonClicked; it decides which category keys are fetched, which
	/// clothes are listed and where the back button leads.
	/// </summary>
	int currentMenuLevel = 0;
	/// <summary>
	/// 0 means the category list of the main level is shown rather than items; item buttons appear
	/// only for clothes whose categoryMain and categorySub both match these two fields.
	/// </summary>
	int currentMenuSubLevel = 0;

	Vector3 zeroVect3 = new Vector3 (0,0,0);



	/// <summary>
	/// Runs once per component. The close and skin-tone listeners are wired here; calling
	/// RemoveAllListeners first means any second wiring replaces the old listener instead of adding
	/// a duplicate.
	/// </summary>
	void Awake () {

		m = gameObject.GetComponent<MngrCity> ();
		apg = gameObject.GetComponent<AvatarPartsGrabber> ();

		// Builds the tables that PopulateScrollContainer looks up by menu level; it has to run
		// before the first menu is built in setup.
		CategoryListClass.CreateLists ();

		guiButtonCloseAvatarCustomize.onClick.RemoveAllListeners();
		guiButtonCloseAvatarCustomize.onClick.AddListener(() =>{ CloseAvatarCustomizePanel(); });

		SetupSkinToneButtons ();

	}


	// SETUP
	public void SetupMyAvatarPanel () { 

		//${username}":{"category_main":"1","category_sub":"2","item_id":"1","color_id":"1","item_style":"0"}

		// set to off, is always displayed when head is selected
		guiSkinTonePanel.SetActive (false);

		// main base
		if (MyGeneralVarsContainer.myGender == 1) {
			// MALE
			apg.avatarMaleRIG.SetActive(true);
			apg.avatarFemaleRIG.SetActive(false);
			// Only this rig is touched from here on; the other one was just deactivated.
			myModelRIG = apg.avatarMaleRIG;	// MALE or FEMALE Avtr Gameobj Rig - with pelvis
			myModelRIG.GetComponent<Animator>().Play("maleAnim_001_idle");
			// These strings must switch with the rig, because ChangeSkinColor, ClothItemClicked
			// and the icon code build every path from them; a mismatch would load the other
			// gender's assets onto this rig.
			gdC = "MALE";
			gdS = "male";
		} else {
			// FEMALE
			apg.avatarMaleRIG.SetActive(false);
			// Reached for every myGender value other than 1, so 0 or any unexpected value gives
			// the female rig and female asset folders.
			apg.avatarFemaleRIG.SetActive(true);
			myModelRIG = apg.avatarFemaleRIG;	// MALE or FEMALE Avtr Gameobj Rig - with pelvis
			myModelRIG.GetComponent<Animator>().Play("femAnim_001_idle");
			gdC = "FEMALE";
			gdS = "female";
		}
		// Set on every setup, so a rotation left from an earlier opening is replaced.
		myModelRIG.transform.localEulerAngles = new Vector3 (0, 192, 0);

		// with collider, mouse events, respond, destory if ... with avtrClothesContainer in MngrCity
		apg.GrabAvatarParts (MyGeneralVarsContainer.myGender);	


		// blinking eyes - smaller eyelids go down
		CancelInvoke ("EyeBlinker");
		// The CancelInvoke just above drops a schedule from an earlier setup, so repeated setups
		// keep one blink timer: first tick after 4 s, then one every 3 s.
		InvokeRepeating ("EyeBlinker", 4f, 3f);

		// set default skin color from DB here
		ChangeSkinColor (MyAvatarDescriptions.GetSkinFromDescription(MyAvatarDescriptions.myAvtrDescrCurrent),false);


		// CLOTHES SET TO DEFAULT OR SAVED BY DESCRIPTION
		foreach (ClothesItem c in MyAvatarDescriptions.GetDescriptionNr(MyAvatarDescriptions.myAvtrDescrCurrent).Values) {
			// GrabAvatarParts must have run first, since every call here indexes the part
			// collections. saveToDB is false because these items come from the stored description;
			// with true, each item would rewrite the description and start its own upload. The
			// head item rebuilds its material from the skin applied just above.
			ClothItemClicked(c.categoryMain,c.categorySub,c.itemID,c.itemColorID,c.itemStyle,false);
		}




		// panel reset - first menu
		currentMenuLevel = 0; currentMenuSubLevel = 0;
		// Whatever list was open before, setup always returns the menu to the main category list.
		currentMenuCategory = MyLocale.GetText("AC_SelectCategory") + " :";
		PopulateScrollContainer ();

	}

	// SKIN COLOR CHANGE
	public void SetupSkinToneButtons() {

		// Each lambda passes a fixed tone with saveToDB true, so one click repaints the body,
		// rebuilds the head and uploads both the skin and the full description.
		guiSkinToneButtonColor1.onClick.RemoveAllListeners();
		guiSkinToneButtonColor1.onClick.AddListener(() =>{ 
			ChangeSkinColor(1,true); });

		guiSkinToneButtonColor2.onClick.RemoveAllListeners();
		guiSkinToneButtonColor2.onClick.AddListener(() =>{ 
			ChangeSkinColor(2,true); });

		guiSkinToneButtonColor3.onClick.RemoveAllListeners();
		guiSkinToneButtonColor3.onClick.AddListener(() =>{ 
			ChangeSkinColor(3,true); });

		guiSkinToneButtonColor4.onClick.RemoveAllListeners();
		guiSkinToneButtonColor4.onClick.AddListener(() =>{ 
			ChangeSkinColor(4,true); });

	}
	/// <summary>
	/// tmpSkinColor picks the body material file: tone 2 on the male rig loads
	/// "3DModels/AVATARS/MALE/BODY/maleBody_1_mat_2". Values 1 to 4 come from the tone buttons;
	/// setup passes the stored skin instead.
	/// </summary>
	public void ChangeSkinColor(int tmpSkinColor, bool saveToDB) {

		// 1,2,3,4
		// ressource folder is /Assets/Resources/3DModels/AVATARS/
		Material myMat = Resources.Load ("3DModels/AVATARS/" + gdC + "/BODY/" + gdS + "Body_1_mat_" + tmpSkinColor, typeof(Material)) as Material;

		// main body
		apg.myBody.GetComponent<SkinnedMeshRenderer> ().material = myMat;

		// needed to update as well to remember skin on sel
		if (saveToDB) {
			// The skin has to be in the description before the head refresh below, because
			// ClothItemClicked reads the skin back from the description to build the head material
			// path; otherwise the face would keep the previous tone.
			MyAvatarDescriptions.AddSkinToDescription (MyAvatarDescriptions.myAvtrDescrCurrent, tmpSkinColor);
			// save to DB
			StartCoroutine (SaveSkinToDB (MyAvatarDescriptions.myAvtrDescrCurrent, tmpSkinColor));
		}

		// head - needed to set forhead color
		ClothesItem c = MyAvatarDescriptions.GetItemFromDescription (
			                MyAvatarDescriptions.myAvtrDescrCurrent, "myAvatarHead");
		// Re-applying the stored head item gives the face a material with the new skin. It needs a
		// myAvatarHead entry in the current description, since c is used unchecked. With saveToDB
		// true this also starts a description upload, so one skin click causes two requests.
		ClothItemClicked (c.categoryMain, c.categorySub, c.itemID, c.itemColorID, c.itemStyle, saveToDB);

	}

	/// <summary>
	/// Posts the skin number and the description number as two form fields, with the session id
	/// appended to the query string. The local description and model have already changed before it
	/// starts; the reply is only logged.
	/// </summary>
	public IEnumerator SaveSkinToDB(int tDescr, int tSkin) {

		WWWForm myForm = new WWWForm ();
		myForm.AddField ("s", tSkin.ToString());
		myForm.AddField ("i", tDescr.ToString());

		//Post the URL to the site and create a download object to get the result.
		WWW www = new WWW ("https://www.avatar-city.example/acon/uty_AvtrSaveSkin.php?I=" + LoginCredentials.sessionID, myForm);

		// Suspends until the request completes; error and text are read only after this point.
		yield return www;

		// check for errors
		if (string.IsNullOrEmpty (www.error)) {

			// If the PHP script encounters an error, it echos E_ERROR .. else: OK
			if (www.text == "OK") {
				// Counts as saved only when there is no transport error and the body is exactly
				// OK; any other body, such as an error echo, only logs a warning.
				Debug.Log ("SKIN SAVED : " + www.text);
			} else {
				Debug.LogWarning ("SKIN SAVE LogWarning : " + www.text);
			}
		} else {
			// On a transport failure the error, whatever body arrived and the response headers are
			// all logged.
			Debug.LogError ("SKIN SAVE ERROR : " + www.error);
			Debug.LogWarning (www.text);
			Debug.LogWarning (www.responseHeaders);
		}

		// Waits one more frame before the coroutine ends; it has no other effect.
		yield return null;

	}
	//uty_AvtrSaveDescr.php
	IEnumerator SaveDescriptionToDB() {

		//myAvatarHead , myAvatarEyes , myAvatarHairShort , myAvatarHairLong , myAvatarHairWear , myAvatarTshirt , myAvatarShirt , myAvatarPullover , myAvatarSweatShirt , myAvatarJacket , myAvatarDress , myAvatarLegsShort , myAvatarLegsLong , myAvatarShoes

		WWWForm myForm = new WWWForm ();

		// Sends the current description number plus one string per slot, fourteen slots in all,
		// each built by GetItemFromDescriptionAsString from the slot name; the keys follow the
		// slot order of the comment above.
		myForm.AddField ("id", MyAvatarDescriptions.myAvtrDescrCurrent.ToString());
		myForm.AddField ("b", MyAvatarDescriptions.GetItemFromDescriptionAsString(MyAvatarDescriptions.myAvtrDescrCurrent,"myAvatarHead"));
		myForm.AddField ("c", MyAvatarDescriptions.GetItemFromDescriptionAsString(MyAvatarDescriptions.myAvtrDescrCurrent,"myAvatarEyes"));
		myForm.AddField ("d", MyAvatarDescriptions.GetItemFromDescriptionAsString(MyAvatarDescriptions.myAvtrDescrCurrent,"myAvatarHairShort"));
		myForm.AddField ("e", MyAvatarDescriptions.GetItemFromDescriptionAsString(MyAvatarDescriptions.myAvtrDescrCurrent,"myAvatarHairLong"));
		myForm.AddField ("f", MyAvatarDescriptions.GetItemFromDescriptionAsString(MyAvatarDescriptions.myAvtrDescrCurrent,"myAvatarHairWear"));
		myForm.AddField ("g", MyAvatarDescriptions.GetItemFromDescriptionAsString(MyAvatarDescriptions.myAvtrDescrCurrent,"myAvatarTshirt"));
		myForm.AddField ("h", MyAvatarDescriptions.GetItemFromDescriptionAsString(MyAvatarDescriptions.myAvtrDescrCurrent,"myAvatarShirt"));
		myForm.AddField ("i", MyAvatarDescriptions.GetItemFromDescriptionAsString(MyAvatarDescriptions.myAvtrDescrCurrent,"myAvatarPullover"));
		myForm.AddField ("j", MyAvatarDescriptions.GetItemFromDescriptionAsString(MyAvatarDescriptions.myAvtrDescrCurrent,"myAvatarSweatShirt"));
		myForm.AddField ("k", MyAvatarDescriptions.GetItemFromDescriptionAsString(MyAvatarDescriptions.myAvtrDescrCurrent,"myAvatarJacket"));
		myForm.AddField ("l", MyAvatarDescriptions.GetItemFromDescriptionAsString(MyAvatarDescriptions.myAvtrDescrCurrent,"myAvatarDress"));
		myForm.AddField ("m", MyAvatarDescriptions.GetItemFromDescriptionAsString(MyAvatarDescriptions.myAvtrDescrCurrent,"myAvatarLegsShort"));
		myForm.AddField ("n", MyAvatarDescriptions.GetItemFromDescriptionAsString(MyAvatarDescriptions.myAvtrDescrCurrent,"myAvatarLegsLong"));
		myForm.AddField ("o", MyAvatarDescriptions.GetItemFromDescriptionAsString(MyAvatarDescriptions.myAvtrDescrCurrent,"myAvatarShoes"));

		//Post the URL to the site and create a download object to get the result.
		WWW www = new WWW ("https://www.avatar-city.example/acon/uty_AvtrSaveDescr.php?I=" + LoginCredentials.sessionID, myForm);

		// Handled the same way as the skin upload: only an error-free reply of exactly OK counts
		// as saved, and every outcome is only logged.
		yield return www;


		// check for errors
		if (string.IsNullOrEmpty (www.error)) {

			// If the PHP script encounters an error, it echos E_ERROR .. else: OK
			if (www.text == "OK") {
				Debug.Log ("DESCRIPTION SAVED : " + www.text);
			} else {
				Debug.LogWarning ("DESCRIPTION SAVE LogWarning : " + www.text);
			}
		} else {
			Debug.LogError ("DESCRIPTION SAVE ERROR : " + www.error);
			Debug.LogWarning (www.text);
			Debug.LogWarning (www.responseHeaders);
		}

		yield return null;

	}




	/// <summary>
	/// Single path for outfit changes, called from setup (saveToDB false), the skin-tone buttons
	/// and every item or none button (true). Visibility is settled first; then the branch for the
	/// category pair loads "&lt;folder&gt;/&lt;kind&gt;_&lt;itemID&gt;_mat_&lt;colourID&gt;" and
	/// assigns it to the object stored under "&lt;kind&gt;_&lt;itemID&gt;". Item 0 skips every
	/// material branch except head and eyes, so a none click only hides parts and records item 0.
	/// </summary>
	void ClothItemClicked(int tmpCategoryMain, int tmpCategorySub, int tmpItemID, int tmpItemColorID, int tmpItemStyle, bool saveToDB) {

		// Hides parts that conflict with this item and shows the chosen one; the material below is
		// then assigned to that same object.
		TurnOffAndDisplaySelectedItem (tmpCategoryMain, tmpCategorySub, tmpItemID);

		// HEAD ///////////////////////////////////////////////////////////////////////////////////////////////////////////
		if (tmpCategoryMain == 1 && tmpCategorySub == 1) {

			// The head material depends on both the colour and the stored skin, e.g. colour 2 with
			// skin 3 on the female rig loads "3DModels/AVATARS/FEMALE/FACE/femaleHead_2_mat_3".
			Material myMat;

			// add main skin to head color
			myMat = (Material)Resources.Load(
				"3DModels/AVATARS/" + gdC + "/FACE/" + gdS + "Head_" + tmpItemColorID + "_mat_" +
				MyAvatarDescriptions.GetSkinFromDescription (MyAvatarDescriptions.myAvtrDescrCurrent), typeof(Material));

			// Unlike other kinds, the head has no item-0 guard, so the head id must always exist
			// as "headModel_<id>".
			go = (GameObject)apg.GetHeads () ["headModel_" + tmpItemID];

			// eyes color adaptions to skin type
			apg.avtrEyeCloseL.GetComponent<Renderer> ().material = myMat;
			// The closed-eyelid objects share the head material, so during a blink the lids show
			// the same skin tone as the face.
			apg.avtrEyeCloseR.GetComponent<Renderer> ().material = myMat;

			// renderer, also for skin color change
			go.GetComponent<Renderer> ().material = myMat;

		} else if (tmpCategoryMain == 1 && tmpCategorySub == 2) {

			// EYE COLOR
			Material myMat;
			// Eye colour comes from one shared folder for both genders, and only the colour id
			// picks the file; no part is toggled, only the two eyeball renderers are repainted.
			myMat = (Material)Resources.Load(
				"3DModels/AVATARS/Materials/eye_color_" + tmpItemColorID, typeof(Material));
			apg.avtrEyeL.GetComponent<Renderer> ().material = myMat;
			apg.avtrEyeR.GetComponent<Renderer> ().material = myMat;

		}

		// HAIR //////////////////////////////////////////////////////////////////////////////////////////////////////////
		else if (tmpCategoryMain == 2 && tmpCategorySub == 1 && tmpItemID != 0) {

			// SHORT HAIR
			Material myMat;
			// E.g. item 3, colour 1 on the male rig loads
			// "3DModels/AVATARS/MALE/HAIR/shortHair_3_mat_1" and assigns it to the "shortHair_3"
			// object.
			myMat = (Material)Resources.Load(
				"3DModels/AVATARS/" + gdC + "/HAIR/shortHair_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material));

			go = (GameObject)apg.GetHairShort () ["shortHair_" + tmpItemID];
			go.GetComponent<SkinnedMeshRenderer> ().material = myMat;

			if (saveToDB) {
				// Records an item-0 entry for main 2, sub 2 (long hair), matching
				// TurnOffAndDisplaySelectedItem, which hides long hair when short hair is shown;
				// the chosen short-hair entry is written afterwards at the end of the method.
				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (2, 2, 0, 0, 0));
			}

		} else if (tmpCategoryMain == 2 && tmpCategorySub == 2 && tmpItemID != 0) {

			// LONG HAIR
			Material myMat;
			myMat = (Material)Resources.Load(
				"3DModels/AVATARS/" + gdC + "/HAIR/longHair_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material));

			go = (GameObject)apg.GetHairLong () ["longHair_" + tmpItemID];
			go.GetComponent<SkinnedMeshRenderer> ().material = myMat;

			if (saveToDB) {
				// Mirror of the short-hair case: choosing long hair records an item-0 entry for
				// sub-category 1.
				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (2, 1, 0, 0, 0));
			}

		}

		// TORSO ///////////////////////////////////////////////////////////////////////////////////////////////////////////
		else if (tmpCategoryMain == 3 && tmpCategorySub == 1 && tmpItemID != 0) {

			// T-SHIRTS
			Material myMat;
			// E.g. item 2, colour 3 on the male rig loads
			// "3DModels/AVATARS/MALE/TORSO/Tshirts/tshirt_2_mat_3".
			myMat = (Material)Resources.Load(
				"3DModels/AVATARS/" + gdC + "/TORSO/Tshirts/tshirt_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material));

			go = (GameObject)apg.GetTshirts () ["tshirt_" + tmpItemID];
			go.GetComponent<SkinnedMeshRenderer> ().material = myMat;

			if (saveToDB) {

				// A T-shirt records empty entries for sub-categories 2, 3 and 6; which parts are
				// hidden on the model is decided separately in TurnOffAndDisplaySelectedItem.
				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (3, 2, 0, 0, 0)); // remove shirt

				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (3, 3, 0, 0, 0)); // remove piullover

				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (3, 6, 0, 0, 0)); // remove dress

			}

		} else if (tmpCategoryMain == 3 && tmpCategorySub == 2 && tmpItemID != 0) {

			// SHIRTS
			Material myMat;
			myMat = (Material)Resources.Load(
				"3DModels/AVATARS/" + gdC + "/TORSO/Shirts/shirt_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material));

			go = (GameObject)apg.GetShirts () ["shirt_" + tmpItemID];
			go.GetComponent<SkinnedMeshRenderer> ().material = myMat;

			if (saveToDB) {

				// A shirt records empty entries for sub-categories 1, 3 and 4.
				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (3, 1, 0, 0, 0)); // remove t-shirt

				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (3, 3, 0, 0, 0)); // remove piullover

				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (3, 4, 0, 0, 0)); // remove sweat shirt  

			}

		} else if (tmpCategoryMain == 3 && tmpCategorySub == 3 && tmpItemID != 0) {

			// PULLOVERS
			Material myMat;
			myMat = (Material)Resources.Load(
				"3DModels/AVATARS/" + gdC + "/TORSO/Pullovers/pullover_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material));

			go = (GameObject)apg.GetPullovers () ["pullover_" + tmpItemID];
			go.GetComponent<SkinnedMeshRenderer> ().material = myMat;

			if (saveToDB) {

				// A pullover records empty entries for five other torso sub-categories: 1, 2, 4, 5
				// and 6.
				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (3, 1, 0, 0, 0)); // remove t-shirt

				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (3, 2, 0, 0, 0)); // remove shirt

				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (3, 4, 0, 0, 0)); // remove sweat shirt

				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (3, 5, 0, 0, 0)); // remove jacket

				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (3, 6, 0, 0, 0)); // remove dress

			}

		} else if (tmpCategoryMain == 3 && tmpCategorySub == 4 && tmpItemID != 0) {

			// SWEATSHIRTS
			Material myMat;
			myMat = (Material)Resources.Load(
				"3DModels/AVATARS/" + gdC + "/TORSO/Sweatshirts/sweatshirt_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material));

			go = (GameObject)apg.GetSweatshirts () ["sweatshirt_" + tmpItemID];
			go.GetComponent<SkinnedMeshRenderer> ().material = myMat;

			if (saveToDB) {

				// A sweatshirt records empty entries for 2, 3 and 6, leaving any stored T-shirt in
				// place.
				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (3, 2, 0, 0, 0)); // remove shirt

				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (3, 3, 0, 0, 0)); // remove piullover

				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (3, 6, 0, 0, 0)); // remove dress

			}

		}

		// LEGS ////////////////////////////////////////////////////////////////////////////////////////////////////////////
	
		else if (tmpCategoryMain == 4 && tmpCategorySub == 1 && tmpItemID != 0) {

			// SHORTS
			Material myMat;
			// E.g. item 1, colour 2 on the female rig loads
			// "3DModels/AVATARS/FEMALE/LEGS/legsShort_1_mat_2".
			myMat = (Material)Resources.Load(
				"3DModels/AVATARS/" + gdC + "/LEGS/legsShort_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material));

			go = (GameObject)apg.GetLegsShort () ["legsShort_" + tmpItemID];
			go.GetComponent<SkinnedMeshRenderer> ().material = myMat;

			if (saveToDB) {

				// Short and long legwear exclude each other in the description, as they do on the
				// model, where both kinds are hidden before one is shown.
				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (4, 2, 0, 0, 0)); // remove long

			}

		} else if (tmpCategoryMain == 4 && tmpCategorySub == 2 && tmpItemID != 0) {

			// LONG
			Material myMat;
			myMat = (Material)Resources.Load(
				"3DModels/AVATARS/" + gdC + "/LEGS/legsLong_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material));

			go = (GameObject)apg.GetLegsLong () ["legsLong_" + tmpItemID];
			go.GetComponent<SkinnedMeshRenderer> ().material = myMat;

			if (saveToDB) {

				MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
					new ClothesItem (4, 1, 0, 0, 0)); // remove short
			}

		}

		// SHOES ///////////////////////////////////////////////////////////////////////////////////////////////////////////
		else if (tmpCategoryMain == 5 && tmpItemID != 0) {

			// SHOES
			Material myMat;
			// Shoes match on main category 5 alone, whatever sub-category is passed; one material
			// is loaded and assigned to both the "_L" and "_R" objects of the pair.
			myMat = (Material)Resources.Load(
				"3DModels/AVATARS/" + gdC + "/SHOES/shoe_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material));

			go = (GameObject)apg.GetShoes () ["shoe_" + tmpItemID + "_L"];
			go.GetComponent<SkinnedMeshRenderer> ().material = myMat;
			go = (GameObject)apg.GetShoes () ["shoe_" + tmpItemID + "_R"];
			go.GetComponent<SkinnedMeshRenderer> ().material = myMat;

		}


		// Runs for every category pair, including item 0 from a none button and pairs with no
		// branch above, so those are still stored and uploaded. It comes after the clearing
		// entries above, so the chosen item is the last write. Each saving call starts its own
		// upload coroutine.
		if (saveToDB) {
			MyAvatarDescriptions.AddItemToDescription (MyAvatarDescriptions.myAvtrDescrCurrent,
				new ClothesItem (tmpCategoryMain, tmpCategorySub, tmpItemID, tmpItemColorID, tmpItemStyle));
			StartCoroutine(SaveDescriptionToDB());
		}

	}


	// TURN OFF AND DISPLAY SELECTED ITEM //////////////////////////////////////////////////////////////////////////////////
	void TurnOffAndDisplaySelectedItem (int tmpCategoryMain, int tmpCategorySub, int tmpItemID) {

		// Each block hides the kinds that conflict with a nonzero item and then shows
		// "<kind>_<id>"; item 0 only hides its own kind. Pairs with no block here (eyes, headwear,
		// jackets, dresses) change no visibility. The head always swaps models and has no item-0
		// case.
		if (tmpCategoryMain == 1 && tmpCategorySub == 1) {
			TurnOffHeads ();
			go = (GameObject)apg.GetHeads () ["headModel_" + tmpItemID];
			go.SetActive (true);
		}

		if (tmpCategoryMain == 2 && tmpCategorySub == 1) {
			if (tmpItemID != 0) {
				// default gets 0 -> off
				TurnOffHairShort ();
				TurnOffHairLong();
				go = (GameObject)apg.GetHairShort () ["shortHair_" + tmpItemID];
				go.SetActive (true);
			} else {
				TurnOffHairShort ();
			}
		}

		if (tmpCategoryMain == 2 && tmpCategorySub == 2) {
			if (tmpItemID != 0) {
				// default gets 0 -> off
				TurnOffHairShort ();
				TurnOffHairLong();
				go = (GameObject)apg.GetHairLong () ["longHair_" + tmpItemID];
				go.SetActive (true);
			} else {
				TurnOffHairLong ();
			}
		}

		if (tmpCategoryMain == 3 && tmpCategorySub == 1) {
			if (tmpItemID != 0) {
				// A T-shirt hides T-shirts, shirts and pullovers but leaves any sweatshirt
				// visible.
				TurnOffTshirts ();
				TurnOffShirts ();
				TurnOffPullovers ();
				go = (GameObject)apg.GetTshirts () ["tshirt_" + tmpItemID];
				go.SetActive (true);
			} else {
				TurnOffTshirts ();
			}
		}

		if (tmpCategoryMain == 3 && tmpCategorySub == 2) {
			if (tmpItemID != 0) {
				// Shirts and pullovers hide all four of these torso kinds before showing the
				// chosen one.
				TurnOffTshirts ();
				TurnOffShirts ();
				TurnOffPullovers ();
				TurnOffSweatshirts ();
				go = (GameObject)apg.GetShirts () ["shirt_" + tmpItemID];
				go.SetActive (true);
			} else {
				TurnOffShirts ();
			}
		}

		if (tmpCategoryMain == 3 && tmpCategorySub == 3) {
			// pullovers
			if (tmpItemID != 0) {
				TurnOffTshirts ();
				TurnOffShirts ();
				TurnOffPullovers ();
				TurnOffSweatshirts ();
				go = (GameObject)apg.GetPullovers () ["pullover_" + tmpItemID];
				go.SetActive (true);
			} else {
				TurnOffPullovers ();
			}
		}

		if (tmpCategoryMain == 3 && tmpCategorySub == 4) {
			// sweatshirts
			if (tmpItemID != 0) {
				// A sweatshirt leaves a T-shirt visible, so the two can be worn together.
				TurnOffShirts ();
				TurnOffPullovers ();
				TurnOffSweatshirts ();
				go = (GameObject)apg.GetSweatshirts () ["sweatshirt_" + tmpItemID];
				go.SetActive (true);
			} else {
				TurnOffSweatshirts ();
			}
		}

		if (tmpCategoryMain == 4 && tmpCategorySub == 1) {
			if (tmpItemID != 0) {
				// Short and long legwear are exclusive, as with hair.
				TurnOffLegsShort ();
				TurnOffLegsLong ();
				go = (GameObject)apg.GetLegsShort () ["legsShort_" + tmpItemID];
				go.SetActive (true);
			} else {
				TurnOffLegsShort ();
			}
		}

		if (tmpCategoryMain == 4 && tmpCategorySub == 2) {
			if (tmpItemID != 0) {
				TurnOffLegsShort ();
				TurnOffLegsLong ();
				go = (GameObject)apg.GetLegsLong () ["legsLong_" + tmpItemID];
				go.SetActive (true);
			} else {
				TurnOffLegsLong ();
			}
		}

		if (tmpCategoryMain == 5) {
			if (tmpItemID != 0) {
				// Every shoe object is hidden, then both halves of the chosen pair are shown; the
				// pair must exist as "shoe_<id>_L" and "shoe_<id>_R".
				TurnOffShoes ();
				go = (GameObject)apg.GetShoes () ["shoe_" + tmpItemID + "_L"];
				go.SetActive (true);
				go = (GameObject)apg.GetShoes () ["shoe_" + tmpItemID + "_R"];
				go.SetActive (true);
			} else {
				TurnOffShoes ();
			}
		}

	}



	// AVATAR CLOTHES CHANGE UTILS 
	void TurnOffHeads () {
		// Each helper sets every object in one collection inactive; it hides a whole kind and
		// leaves showing the chosen part to the caller.
		foreach(GameObject go in apg.GetHeads().Values) {
			go.SetActive(false);
		}
	}
	void TurnOffHairShort () {
		foreach(GameObject go in apg.GetHairShort().Values) {
			go.SetActive(false);
		}
	}
	void TurnOffHairLong () {
		foreach(GameObject go in apg.GetHairLong().Values) {
			go.SetActive(false);
		}
	}
	void TurnOffTshirts () {
		foreach(GameObject go in apg.GetTshirts().Values) {
			go.SetActive(false);
		}
	}
	void TurnOffShirts () {
		foreach(GameObject go in apg.GetShirts().Values) {
			go.SetActive(false);
		}
	}
	void TurnOffSweatshirts () {
		foreach(GameObject go in apg.GetSweatshirts().Values) {
			go.SetActive(false);
		}
	}
	void TurnOffPullovers () {
		foreach(GameObject go in apg.GetPullovers().Values) {
			go.SetActive(false);
		}
	}
	void TurnOffLegsShort () {
		foreach(GameObject go in apg.GetLegsShort().Values) {
			go.SetActive(false);
		}
	}
	void TurnOffLegsLong () {
		foreach(GameObject go in apg.GetLegsLong().Values) {
			go.SetActive(false);
		}
	}
	void TurnOffShoes () {
		foreach(GameObject go in apg.GetShoes().Values) {
			go.SetActive(false);
		}
	}



	// SCROLL CONTAINER POPULATION - WITH ITEMS or without - with cat_description /////////////////////////////////////////
	// with main category Scroll    0 = none cat selected, 1= Head, 2=Hair, 3=Torso, 4=Legs, 5=Shoes, 6=Gadgets   
	// with sub category Scroll: currentSubCategory 1 = Face, 2 = eye, 1 = shortHair, 2 = longHair, 3 = Headwear, 
	// 1 = T-Shirts, 2 = Shirts, 3 = Pullovers, 4 = SWeatshirts, 5 = Jackets, 6 = Dresses, 1 = short, 2 = long
	void PopulateScrollContainerWithItems () {

		// Old buttons are removed first, so each rebuild starts empty; the two menu fields read
		// below are set by ButtonClicked just before this call.
		DestroyButtonsList ();

		// Head lists (level 1) get no none button, so a face or eye colour can only be swapped,
		// never cleared.
		if (currentMenuLevel != 1) {
			// non head items get a "none" button
			GameObject tmp_Btn_Avtr_WithImage = Instantiate (uiButtonPrefab_MainCategory);
			tmp_Btn_Avtr_WithImage.transform.SetParent (guiPanelAvatarButtonsContainer.transform, false);
			// E.g. "btn_3_1_none" for the T-shirt list.
			tmp_Btn_Avtr_WithImage.name = "btn_" + currentMenuLevel + "_" + currentMenuSubLevel + "_none";

			// set texts
			tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_BtnNone");
			tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.fontSize = 21;

			// image sprite
			string myNoItem = "3DModels/AVATARS/Textures/noItem_ico";
			tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnThumbnailMain.sprite = Resources.Load (myNoItem, typeof(Sprite)) as Sprite;

			// add no items to list
			containerButtonsList.Add (tmp_Btn_Avtr_WithImage);


			tmp_Btn_Avtr_WithImage.GetComponent<Button>().onClick.RemoveAllListeners();
			// A none click calls ClothItemClicked with item 0 for the open pair, which hides that
			// kind and stores an empty entry; only the pairs listed below get a listener.
			if (currentMenuLevel == 2 && currentMenuSubLevel == 1) {
				tmp_Btn_Avtr_WithImage.GetComponent<Button> ().onClick.AddListener (() => {
					ClothItemClicked (2, 1, 0, 0, 0, true);
				});
			}
			if (currentMenuLevel == 2 && currentMenuSubLevel == 2) {
				tmp_Btn_Avtr_WithImage.GetComponent<Button> ().onClick.AddListener (() => {
					ClothItemClicked (2, 2, 0, 0, 0, true);
				});
			}
			if (currentMenuLevel == 3 && currentMenuSubLevel == 1) {
				tmp_Btn_Avtr_WithImage.GetComponent<Button> ().onClick.AddListener (() => {
					ClothItemClicked (3, 1, 0, 0, 0, true);
				});
			}
			if (currentMenuLevel == 3 && currentMenuSubLevel == 2) {
				tmp_Btn_Avtr_WithImage.GetComponent<Button> ().onClick.AddListener (() => {
					ClothItemClicked (3, 2, 0, 0, 0, true);
				});
			}
			if (currentMenuLevel == 3 && currentMenuSubLevel == 3) {
				tmp_Btn_Avtr_WithImage.GetComponent<Button> ().onClick.AddListener (() => {
					ClothItemClicked (3, 3, 0, 0, 0, true);
				});
			}
			if (currentMenuLevel == 3 && currentMenuSubLevel == 4) {
				tmp_Btn_Avtr_WithImage.GetComponent<Button> ().onClick.AddListener (() => {
					ClothItemClicked (3, 4, 0, 0, 0, true);
				});
			}
			if (currentMenuLevel == 4 && currentMenuSubLevel == 1) {
				tmp_Btn_Avtr_WithImage.GetComponent<Button> ().onClick.AddListener (() => {
					ClothItemClicked (4, 1, 0, 0, 0, true);
				});
			}
			if (currentMenuLevel == 4 && currentMenuSubLevel == 2) {
				tmp_Btn_Avtr_WithImage.GetComponent<Button> ().onClick.AddListener (() => {
					ClothItemClicked (4, 2, 0, 0, 0, true);
				});
			}
			if (currentMenuLevel == 5) {
				tmp_Btn_Avtr_WithImage.GetComponent<Button> ().onClick.AddListener (() => {
					// Shoes pass sub-category 1; ClothItemClicked and
					// TurnOffAndDisplaySelectedItem treat main category 5 the same for any
					// sub-category.
					ClothItemClicked (5, 1, 0, 0, 0, true);
				});
			}



		}



		// ITEMS - .ID  ... with color_id

		foreach (ClothesItem tmpItem in MyClothesListClass.myClothesList) {

			// Only clothes whose two category numbers equal the open list are shown; for shoes
			// that is sub-category 1, the value ButtonClicked sets for SHOES.
			if (tmpItem.categoryMain == currentMenuLevel && tmpItem.categorySub == currentMenuSubLevel) {

				GameObject tmp_Btn_Avtr_WithImage = Instantiate (uiButtonPrefab_MainCategory);
				tmp_Btn_Avtr_WithImage.transform.SetParent (guiPanelAvatarButtonsContainer.transform, false);
				// e.g. btn_1_1_1_1 => main cat _ sub cat _ item id (1 stands for T-Shirts) _ color variant
				tmp_Btn_Avtr_WithImage.name = "btn_" + tmpItem.categoryMain + "_" + tmpItem.categorySub + "_" + tmpItem.itemID + "_" + tmpItem.itemColorID;

				// set texts
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = 
					"Item: " + tmpItem.categoryMain + ". " + tmpItem.categorySub + ". " + tmpItem.itemID + ". " + tmpItem.itemColorID + ". " + tmpItem.itemStyle;
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.fontSize = 21;

				// image sprite
				string mySP = string.Empty;

				// the ico images need to be progammed e.g. head_01_ico_01.png
				if (currentMenuLevel == 1 && currentMenuSubLevel == 1) {	// HEAD Faces
					// E.g. item 2, colour 1 on the male rig gives
					// "3DModels/AVATARS/MALE/FACE/head_2_ico_1"; unlike the other icons, the file
					// name has no gender prefix.
					mySP = "3DModels/AVATARS/" + gdC + "/FACE/head_" + tmpItem.itemID + "_ico_" + tmpItem.itemColorID;
				}
				if (currentMenuLevel == 1 && currentMenuSubLevel == 2) {	// HEAD Eyes
					// Eye icons sit in one shared folder and depend only on the colour id.
					mySP = "3DModels/AVATARS/Textures/eye_ico_" + tmpItem.itemColorID;
				}
				if (currentMenuLevel == 2 && currentMenuSubLevel == 1) {	// HAIR Short
					mySP = "3DModels/AVATARS/" + gdC + "/HAIR/shortHair_" + tmpItem.itemID + "_ico_" + tmpItem.itemColorID;
				}
				if (currentMenuLevel == 2 && currentMenuSubLevel == 2) {	// HAIR Long
					mySP = "3DModels/AVATARS/" + gdC + "/HAIR/longHair_" + tmpItem.itemID + "_ico_" + tmpItem.itemColorID;
				}
				if (currentMenuLevel == 2 && currentMenuSubLevel == 3) {	// HAIR Headwear
					// Headwear icons follow the same pattern, though ClothItemClicked has no
					// branch that applies a headwear material.
					mySP = "3DModels/AVATARS/" + gdC + "/HAIR/headWear_" + tmpItem.itemID + "_ico_" + tmpItem.itemColorID;
				}
				// From here the checks form an else-if chain while the ones above are separate
				// ifs; the level and sub-level pairs are all different, so at most one path is
				// set.
				if (currentMenuLevel == 3 && currentMenuSubLevel == 1) {	// TORSO Tshirts
					mySP = "3DModels/AVATARS/" + gdC + "/TORSO/Tshirts/tshirt_" + tmpItem.itemID + "_ico_" + tmpItem.itemColorID;
				} else if (currentMenuLevel == 3 && currentMenuSubLevel == 2) {	// TORSO Shirts
					mySP = "3DModels/AVATARS/" + gdC + "/TORSO/Shirts/shirt_" + tmpItem.itemID + "_ico_" + tmpItem.itemColorID;
				} else if (currentMenuLevel == 3 && currentMenuSubLevel == 3) {	// TORSO Pullovers
					mySP = "3DModels/AVATARS/" + gdC + "/TORSO/Pullovers/pullover_" + tmpItem.itemID + "_ico_" + tmpItem.itemColorID;
				} else if (currentMenuLevel == 3 && currentMenuSubLevel == 4) {	// TORSO Sweatshirts
					mySP = "3DModels/AVATARS/" + gdC + "/TORSO/Sweatshirts/sweatshirt_" + tmpItem.itemID + "_ico_" + tmpItem.itemColorID;
				} else if (currentMenuLevel == 3 && currentMenuSubLevel == 5) {	// TORSO Jackets
					mySP = "3DModels/AVATARS/" + gdC + "/TORSO/Jackets/jacket_" + tmpItem.itemID + "_ico_" + tmpItem.itemColorID;
				} else if (currentMenuLevel == 4 && currentMenuSubLevel == 1) {	// LEGS Short
					mySP = "3DModels/AVATARS/" + gdC + "/LEGS/legsShort_" + tmpItem.itemID + "_ico_" + tmpItem.itemColorID;
				} else if (currentMenuLevel == 4 && currentMenuSubLevel == 2) {	// LEGS Long
					mySP = "3DModels/AVATARS/" + gdC + "/LEGS/legsLong_" + tmpItem.itemID + "_ico_" + tmpItem.itemColorID;
				} else if (currentMenuLevel == 5) {	// Shoes
					mySP = "3DModels/AVATARS/" + gdC + "/SHOES/shoe_" + tmpItem.itemID + "_ico_" + tmpItem.itemColorID;
				}

				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnThumbnailMain.sprite = Resources.Load (mySP, typeof(Sprite)) as Sprite;

				// add to lists and listener
				containerButtonsList.Add (tmp_Btn_Avtr_WithImage);

				// Each listener calls ClothItemClicked with saveToDB true and the values of the
				// item that created the button.
				tmp_Btn_Avtr_WithImage.GetComponent<Button> ().onClick.RemoveAllListeners ();
				tmp_Btn_Avtr_WithImage.GetComponent<Button> ().onClick.AddListener (() => {
					ClothItemClicked (tmpItem.categoryMain, tmpItem.categorySub, tmpItem.itemID, tmpItem.itemColorID, tmpItem.itemStyle, true);
				});

			}
		}

		guiPanelAvatarButtonsContainer.transform.localPosition = zeroVect3;	// set to top of list
		guiButtonBack.gameObject.SetActive (true);

		// need two intermediate back jumps
		guiButtonBack.onClick.RemoveAllListeners ();
		// A sub-category list on levels 1 to 4 goes back to its parent category list, shoes go to
		// the main list. Of the item lists, only gadgets arrives with sub level 0; it gets the
		// MAIN listener, and no level branch below matches 6.
		if (currentMenuSubLevel == 0) {
			guiButtonBack.onClick.AddListener (() => {
				ButtonClicked ("MAIN");
			});
		}
		if (currentMenuLevel == 1) {
			guiButtonBack.onClick.AddListener (() => {
				ButtonClicked ("HEAD");
			});
		} else if (currentMenuLevel == 2) {
			guiButtonBack.onClick.AddListener (() => {
				ButtonClicked ("HAIR");
			});
		} else if (currentMenuLevel == 3) {
			guiButtonBack.onClick.AddListener (() => {
				ButtonClicked ("TORSO");
			});
		} else if (currentMenuLevel == 4) {
			guiButtonBack.onClick.AddListener (() => {
				ButtonClicked ("LEGS");
			});
		} else if (currentMenuLevel == 5) {
			guiButtonBack.onClick.AddListener (() => {
				ButtonClicked ("MAIN");
			});
		}

		ChangeCategoryLabel ();

	}

	/// <summary>
	/// Builds category buttons for currentMenuLevel from the keys CategoryListClass.ReturnCatList
	/// returns. Each key picks the icon and localised label, and is also the string passed to
	/// ButtonClicked on click, so keys must match the names tested there exactly.
	/// </summary>
	void PopulateScrollContainer () {

		DestroyButtonsList ();

		foreach(string key in CategoryListClass.ReturnCatList(currentMenuLevel).Keys) {

			// Male is myGender 1, the same test setup uses to pick the rig, so only that gender
			// skips the dresses button.
			if (key == "Dresses" && MyGeneralVarsContainer.myGender == 1) {
				// dont display dresses to male users
				continue;
			}

			GameObject tmp_Btn_Avtr_WithImage = Instantiate (uiButtonPrefab_MainCategory);
			tmp_Btn_Avtr_WithImage.transform.SetParent (guiPanelAvatarButtonsContainer.transform, false);
			// E.g. "btn_Short Hair"; the key is used unchanged, spaces included.
			tmp_Btn_Avtr_WithImage.name = "btn_" + key;

			string mySP = string.Empty;

			// Sub-category keys reuse their parent's icon; only the label differs.
			if (key == "HEAD") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryHead";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_CategoryHead");
			}
			if (key == "Faces") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryHead";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryFaces");
			}
			if (key == "Eyes") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryHead";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryEyes");
			}
			if (key == "HAIR") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryHair";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_CategoryHair");
			}
			if (key == "Short Hair") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryHair";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryShortHair");
			}
			if (key == "Long Hair") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryHair";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryLongHair");
			}
			if (key == "Headwear") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryHair";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryHeadwear");
			}
			if (key == "TORSO") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryTorso";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_CategoryTorso");
			}
			if (key == "T-Shirts") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryTorso";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryTorsTshirts");
			}
			if (key == "Shirts") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryTorso";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryTorsShirts");
			}
			if (key == "Pullovers") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryTorso";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryTorsPullovers");
			}
			if (key == "Sweatshirts") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryTorso";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryTorsSweatshirts");
			}
			if (key == "Jackets") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryTorso";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryTorsJackets");
			}
			if (key == "Dresses") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryTorso";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryTorsDresses");
			}
			if (key == "LEGS") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryLegs";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_CategoryLegs");
			}
			if (key == "Short") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryLegs";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryLegsShort");
			}
			if (key == "Long") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryLegs";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryLegsLong");
			}
			if (key == "SHOES") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryShoes";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_CategoryShoes");
			}
			if (key == "GADGETS") {
				mySP = "3DModels/AVATARS/CategoryIcons/categoryGadgets";
				tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnLabelMain.text = MyLocale.GetText("AC_CategoryGadgets");
			}

			tmp_Btn_Avtr_WithImage.GetComponent<MyAvatarPanelButtonCategory> ().btnThumbnailMain.sprite = Resources.Load (mySP, typeof(Sprite)) as Sprite;

			containerButtonsList.Add (tmp_Btn_Avtr_WithImage);

			tmp_Btn_Avtr_WithImage.GetComponent<Button> ().onClick.RemoveAllListeners ();
			tmp_Btn_Avtr_WithImage.GetComponent<Button> ().onClick.AddListener (() => {
				ButtonClicked (key);
			});

		}

		// other GUI elements :::::

		guiPanelAvatarButtonsContainer.transform.localPosition = zeroVect3;	// set to top of list

		// back btn
		if (currentMenuLevel == 0) {
			// The main list has no parent, so the back button is hidden; every other category list
			// goes back to the main list.
			guiButtonBack.gameObject.SetActive (false);
		} else {
			guiButtonBack.gameObject.SetActive (true);
			guiButtonBack.onClick.RemoveAllListeners ();
			guiButtonBack.onClick.AddListener(() =>{ ButtonClicked("MAIN"); });
		}

		// change text
		ChangeCategoryLabel ();

	}

	// GUI OTHER ///////////////////////////////////////////////////////////////////////////////////////////////////////////

	void ChangeCategoryLabel () {
		// add one blank
		guiTextCategoryLabel.text = " " + currentMenuCategory;
	}

	// customize avatar panel buttons
	void ButtonClicked(string tmpName) {

		// default
		guiSkinTonePanel.SetActive (false);

		// Maps a button name to a menu position: MAIN and the upper-case keys open category lists,
		// the others open item lists. A name matching no check leaves the menu unchanged, though
		// the skin-tone panel is still hidden.
		if (tmpName == "MAIN") {
			// Main Category Scroll
			currentMenuLevel = 0; currentMenuSubLevel = 0;
			currentMenuCategory = MyLocale.GetText("AC_SelectCategory") + " :";
			PopulateScrollContainer ();
		}
		if (tmpName == "HEAD") {
			// Main Category Scroll
			currentMenuLevel = 1; currentMenuSubLevel = 0;
			currentMenuCategory = MyLocale.GetText("AC_CategoryHead")  + " :";
			PopulateScrollContainer ();
		} 
		if (tmpName == "Faces") {
			// Faces is the only place the skin-tone panel is shown.
			guiSkinTonePanel.SetActive (true);
			currentMenuLevel = 1; currentMenuSubLevel = 1;
			currentMenuCategory = MyLocale.GetText("AC_CategoryHead") + " / " + MyLocale.GetText("AC_SubCategoryFaces") + " :";
			PopulateScrollContainerWithItems ();
		} 
		if (tmpName == "Eyes") {
			currentMenuLevel = 1; currentMenuSubLevel = 2;
			currentMenuCategory = MyLocale.GetText("AC_CategoryHead") + " / " + MyLocale.GetText("AC_SubCategoryEyes") + " :";
			PopulateScrollContainerWithItems ();
		}
		if (tmpName == "HAIR") {
			// Main Category Scroll
			currentMenuLevel = 2; currentMenuSubLevel = 0;
			currentMenuCategory = MyLocale.GetText("AC_CategoryHair") + " :";
			PopulateScrollContainer ();
		} 
		if (tmpName == "Short Hair") {
			currentMenuLevel = 2; currentMenuSubLevel = 1;
			currentMenuCategory = MyLocale.GetText("AC_CategoryHair") + " / " + MyLocale.GetText("AC_SubCategoryShortHair") + " :";
			PopulateScrollContainerWithItems ();
		}
		if (tmpName == "Long Hair") {
			currentMenuLevel = 2; currentMenuSubLevel = 2;
			currentMenuCategory = MyLocale.GetText("AC_CategoryHair") + " / " + MyLocale.GetText("AC_SubCategoryLongHair") + " :";
			PopulateScrollContainerWithItems ();
		}
		if (tmpName == "Headwear") {
			currentMenuLevel = 2; currentMenuSubLevel = 3;
			currentMenuCategory = MyLocale.GetText("AC_CategoryHair") + " / " + MyLocale.GetText("AC_SubCategoryHeadwear") + " :";
			PopulateScrollContainerWithItems ();
		}
		if (tmpName == "TORSO") {
			// Main Category Scroll
			currentMenuLevel = 3; currentMenuSubLevel = 0;
			currentMenuCategory = MyLocale.GetText("AC_CategoryTorso") + " :";
			PopulateScrollContainer ();
		} 
		if (tmpName == "T-Shirts") {
			currentMenuLevel = 3; currentMenuSubLevel = 1;
			currentMenuCategory = MyLocale.GetText("AC_CategoryTorso") + " / " + MyLocale.GetText("AC_SubCategoryTorsTshirts") + " :";
			PopulateScrollContainerWithItems ();
		}
		if (tmpName == "Shirts") {
			currentMenuLevel = 3; currentMenuSubLevel = 2;
			currentMenuCategory = MyLocale.GetText("AC_CategoryTorso") + " / " + MyLocale.GetText("AC_SubCategoryTorsShirts") + " :";
			PopulateScrollContainerWithItems ();
		}
		if (tmpName == "Pullovers") {
			currentMenuLevel = 3; currentMenuSubLevel = 3;
			currentMenuCategory = MyLocale.GetText("AC_CategoryTorso") + " / " + MyLocale.GetText("AC_SubCategoryTorsPullovers") + " :";
			PopulateScrollContainerWithItems ();
		}
		if (tmpName == "Sweatshirts") {
			currentMenuLevel = 3; currentMenuSubLevel = 4;
			currentMenuCategory = MyLocale.GetText("AC_CategoryTorso") + " / " + MyLocale.GetText("AC_SubCategoryTorsSweatshirts") + " :";
			PopulateScrollContainerWithItems ();
		}
		if (tmpName == "Jackets") {
			currentMenuLevel = 3; currentMenuSubLevel = 5;
			currentMenuCategory = MyLocale.GetText("AC_CategoryTorso") + " / " + MyLocale.GetText("AC_SubCategoryTorsJackets") + " :";
			PopulateScrollContainerWithItems ();
		}
		if (tmpName == "Dresses") {
			currentMenuLevel = 3; currentMenuSubLevel = 6;
			currentMenuCategory = MyLocale.GetText("AC_CategoryTorso") + " / " + MyLocale.GetText("AC_SubCategoryTorsDresses") + " :";
			PopulateScrollContainerWithItems ();
		}
		if (tmpName == "LEGS") {	// BACK to MAIN SCROLL of LEGS
			currentMenuLevel = 4; currentMenuSubLevel = 0;
			currentMenuCategory = MyLocale.GetText("AC_CategoryLegs") + " :";
			PopulateScrollContainer ();
		}
		if (tmpName == "Short") {
			currentMenuLevel = 4; currentMenuSubLevel = 1;
			currentMenuCategory = MyLocale.GetText("AC_CategoryLegs") + " / " + MyLocale.GetText("AC_SubCategoryLegsShort") + " :";
			PopulateScrollContainerWithItems ();
		}
		if (tmpName == "Long") {
			currentMenuLevel = 4; currentMenuSubLevel = 2;
			currentMenuCategory = MyLocale.GetText("AC_CategoryLegs") + " / " + MyLocale.GetText("AC_SubCategoryLegsLong") + " :";
			PopulateScrollContainerWithItems ();
		} 
		if (tmpName == "SHOES") {	// BACK to MAIN SCROLL of SHOES
			// SHOES has no sub-category list: it jumps straight to items with sub level 1, which
			// is why its back button leads to MAIN.
			currentMenuLevel = 5; currentMenuSubLevel = 1;
			currentMenuCategory = MyLocale.GetText("AC_CategoryShoes") + " :";
			PopulateScrollContainerWithItems ();
		}
		if (tmpName == "GADGETS") {
			// Gadgets open the item view with sub level 0, so only clothes with categoryMain 6 and
			// categorySub 0 would be listed.
			currentMenuLevel = 6; currentMenuSubLevel = 0;
			currentMenuCategory = MyLocale.GetText("AC_CategoryGadgets") + " :";
			PopulateScrollContainerWithItems ();
		}
	}

	/// <summary>
	/// Every generated button is tracked in containerButtonsList. Destroy only takes effect at the
	/// end of the frame, but the list is cleared at once, so buttons created in the same frame are
	/// the only ones tracked afterwards.
	/// </summary>
	void DestroyButtonsList () {
		// del the current list for repopulation
		foreach(GameObject tmpGo in containerButtonsList) {
			Destroy(tmpGo);
		}
		containerButtonsList.Clear ();
	}

	// UI BUTTONS //////////////////////////////////////////////////////////////////////////////////////////////////////////
	// Panel Buttons
	void CloseAvatarCustomizePanel () {
		m.CloseMyAvatarPanel ();	
	}


	// BLINKING EYES ///////////////////////////////////////////////////////////////////////////////////////////////////////
	void EyeBlinker() {
		// Range(0, 2) on ints returns 0 or 1, so each 3 s tick starts a blink with a one-in-two
		// chance.
		if (UnityEngine.Random.Range (0, 2) == 1) {
			StartCoroutine ("InitiateEyeBlink");
		}
	}

	/// <summary>
	/// The eyes stay closed for 0.12 s; Range(0, 6) returns 0 to 5, so one blink in six is followed
	/// 0.3 s later by a second one.
	/// </summary>
	IEnumerator InitiateEyeBlink() {
		CloseOpenEyes (true);
		yield return new WaitForSeconds (0.12f);
		CloseOpenEyes (false);
		if (UnityEngine.Random.Range (0, 6) == 1) {
			// and sometimes blink twice ;-)
			yield return new WaitForSeconds (0.3f);
			CloseOpenEyes (true);
			yield return new WaitForSeconds (0.12f);
			CloseOpenEyes (false);
		}
	}

	/// <summary>
	/// Closing shows both lid objects and both closed-lash objects and hides the open lashes; false
	/// reverses all six, so a blink always ends in the open state.
	/// </summary>
	void CloseOpenEyes (bool tmpActive) {
		if (tmpActive) {
			// close
			apg.avtrEyeCloseL.SetActive (true);
			apg.avtrEyeLasheL.SetActive (false);
			apg.avtrEyeLasheCloseL.SetActive (true);
			apg.avtrEyeCloseR.SetActive (true);
			apg.avtrEyeLasheR.SetActive (false);
			apg.avtrEyeLasheCloseR.SetActive (true);
		} else {
			// re-open
			apg.avtrEyeCloseL.SetActive (false);
			apg.avtrEyeLasheL.SetActive (true);
			apg.avtrEyeLasheCloseL.SetActive (false);
			apg.avtrEyeCloseR.SetActive (false);
			apg.avtrEyeLasheR.SetActive (true);
			apg.avtrEyeLasheCloseR.SetActive (false);
		}
	}


}
