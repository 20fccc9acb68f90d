/*
 * Runs one avatar in a room. SetUpAvatar picks the male or female rig and its table of animation
 * state names. It then fetches the outfit as XML over HTTP and shows and colours the matching mesh
 * parts. GetAvatarOutfit fills myAvtrDescr, and DressUpTheAvatar replays each stored item through
 * ClothItemClicked, which sets which parts are visible before it applies materials. For movement,
 * SetTarget reserves a pole, WalkMeTo switches the NavMeshAgent on, and FixedUpdate detects
 * arrival, switches the agent off, picks the animation from myAction and snaps the avatar into
 * place. A repeating invoke drives random eye blinks.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities.Data;
using Sfs2X.Requests.Buddylist;
using UnityEngine.SceneManagement;
using System.Xml;

/// <summary>
/// Expects an AvatarPartsGrabber and a NavMeshAgent on the same GameObject. SetUpAvatar must run
/// before FixedUpdate, the clothing methods or movement, because it sets myTr, myTargetTrans,
/// myAnimator and the gender path strings they all use.
/// </summary>
public class AvatarMain : MonoBehaviour
{
    MngrLocation ml;
    Transform inGameCamera;
    Animator myAnimator;    
    AvatarPartsGrabber apg;
    int mySFSID;
    int myGender;
	/// <summary>
	/// Beyond 1, the value 2 is also used: on arrival it plays sit-down and turns the avatar toward
	/// the chair, and it is the only state in which talk animations start. Other values leave the
	/// current animation playing on arrival.
	/// </summary>
	public int myAction;    // 1=stay checkers
    /// <summary>
    /// Scratch reference shared by the clothing and head methods; each use overwrites it, so it
    /// carries nothing between calls.
    /// </summary>
    GameObject go; //general gameobject

    Transform myTr;
    /// <summary>
    /// The pole the avatar stands at or is walking to. FixedUpdate measures arrival against it, and
    /// SetTarget replaces it.
    /// </summary>
    Transform myTargetTrans;
    /// <summary>
    /// Only used inside SetTarget, to hold the previous pole while it is released.
    /// </summary>
    Transform myCurrentTrans;        
    float myDistanceToTarget;

    /// <summary>
    /// Holds a reference to one of the two tables below, not a copy. Keys anim_001 to anim_007 map
    /// to Animator state names, and each lookup throws if a key is missing.
    /// </summary>
    Dictionary<string, string> myAnimationsSet = new Dictionary<string, string>(); 
    Dictionary<string, string> myMaleAnimations = new Dictionary<string, string>();
    Dictionary<string, string> myFeMaleAnimations = new Dictionary<string, string>();

    /// <summary>
    /// Keyed by slot name and filled by GetAvatarOutfit. ChangeSkinColor and ChangeHeadMood read
    /// "myAvatarHead", so they throw KeyNotFoundException if called before the outfit has loaded.
    /// </summary>
    Dictionary<string, ClothesItem> myAvtrDescr = new Dictionary<string, ClothesItem>();
    
    /// <summary>
    /// Replaced by attribute a of the outfit XML; used as the suffix of the head material path.
    /// </summary>
    int myAvtrSkin = 1;    
    string myBazaID = string.Empty;
    /// <summary>
    /// Head variant, 1 to 5, applied by ChangeHeadMood.
    /// </summary>
    int myMood = 1;
    
    XmlDocument xmlDoc = new XmlDocument();

    /// <summary>
    /// Folder name and file prefix for Resources paths. For example, a male avatar with skin 2
    /// loads "3DModels/AVATARS/MALE/BODY/maleBody_1_mat_2".
    /// </summary>
    string gdC = "MALE";
    string gdS = "male";

    public GameObject prefabMale_FBX, prefabFemale_FBX;
    public GameObject myAvatarNameParentGO;
    public TextMesh myAvatarNameText3D;
    /// <summary>
    /// True while the name tag is shown; it keeps a second timer from starting and turns the tag
    /// toward the camera in FixedUpdate.
    /// </summary>
    bool isAvatarNameDisplayed;
    /// <summary>
    /// Name of the pole this avatar has reserved; set first by SetUpAvatar and replaced by
    /// SetTarget.
    /// </summary>
    public string poleTakenByMe = string.Empty;
    NavMeshAgent myAvatarNavMeshAgent;

    void Awake()
    {
        // GameObject.Find returns null when no object has the given name, so these two lines throw
        // if the scene lacks MAIN_GAME or CameraInGame.
        ml = GameObject.Find("MAIN_GAME").GetComponent<MngrLocation>();
        inGameCamera = GameObject.Find("CameraInGame").transform;
        apg = gameObject.GetComponent<AvatarPartsGrabber>();
        myAvatarNavMeshAgent = gameObject.GetComponent<NavMeshAgent>();
        myMaleAnimations.Add("anim_001", "maleAnim_001_idle");
        myMaleAnimations.Add("anim_002", "maleAnim_002_walk");
        myMaleAnimations.Add("anim_003", "maleAnim_003_sitDown");
        myMaleAnimations.Add("anim_004", "maleAnim_004_sit");
        myMaleAnimations.Add("anim_005", "maleAnim_005_sitTalk_A");
        myMaleAnimations.Add("anim_006", "maleAnim_006_sitTalk_B");
        myMaleAnimations.Add("anim_007", "maleAnim_007_sitTalk_C");
        //
        myFeMaleAnimations.Add("anim_001", "femAnim_001_idle");
        myFeMaleAnimations.Add("anim_002", "femAnim_002_walk");
        myFeMaleAnimations.Add("anim_003", "femAnim_003_sitDown");
        myFeMaleAnimations.Add("anim_004", "femAnim_004_sit");
        // The three female talk entries use the same state names as the male table, so the female
        // Animator needs states with those names.
        myFeMaleAnimations.Add("anim_005", "maleAnim_005_sitTalk_A");
        myFeMaleAnimations.Add("anim_006", "maleAnim_006_sitTalk_B");
        myFeMaleAnimations.Add("anim_007", "maleAnim_007_sitTalk_C");
    }

    /// <summary>
    /// tGender 1 selects the male rig and any other value the female rig. tTarget must name an
    /// object in the scene, because GameObject.Find is used to locate the starting pole.
    /// </summary>
    public void SetUpAvatar(string tBazaID, int tSFSID, int tGender, string tTarget, int tMood)
    {        
        myBazaID = tBazaID;        
        mySFSID = tSFSID;
        myGender = tGender;
        poleTakenByMe = tTarget;
        myMood = tMood;
        // The tag shows the GameObject's name and stays hidden until DisplayOverheadAvatarName is
        // called.
        myAvatarNameText3D.text = gameObject.name;
        myAvatarNameParentGO.SetActive(false);

        if (myGender == 1)
        {
            apg.avatarMaleRIG.gameObject.SetActive(true);
            apg.avatarFemaleRIG.gameObject.SetActive(false);

            myAnimator = apg.avatarMaleRIG.GetComponent<Animator>();
            myAnimationsSet = myMaleAnimations;
            gdC = "MALE";
            gdS = "male";
        }
        else
        {
            apg.avatarMaleRIG.gameObject.SetActive(false);
            apg.avatarFemaleRIG.gameObject.SetActive(true);

            myAnimator = apg.avatarFemaleRIG.GetComponent<Animator>();
            myAnimationsSet = myFeMaleAnimations;
            gdC = "FEMALE";
            gdS = "female";            
        }
        // Starts idle at once on the new Animator; ChangeAnim(1) below then cross-fades into the
        // same state.
        myAnimator.Play(myAnimationsSet["anim_001"]);
        apg.GrabAvatarParts(tGender);

        myTr = transform;
        myTargetTrans = GameObject.Find(tTarget).transform;
        // Current and target start as the same pole, so nothing is released until the first
        // SetTarget.
        myCurrentTrans = myTargetTrans;
        ChangeAnim(1);  // idle
        SetAction(1);        
        // Emptied before the fetch so the Add calls in GetAvatarOutfit do not hit keys left from
        // an earlier setup.
        myAvtrDescr.Clear();
        
        StartCoroutine("GetAvatarOutfit");       
        // First blink check after 4 s, then one every 3 s.
        InvokeRepeating("EyeBlinker", 4f, 3f);
    }    

    /// <summary>
    /// Posts the avatar id as field i, with the session id in the query string, and waits for the
    /// reply. Only a body that starts with "&lt;?xml" is parsed. Any other body is logged and the
    /// coroutine ends after one more frame. A transport error logs the error, body and headers.
    /// Nothing gets dressed in either failure case.
    /// </summary>
    IEnumerator GetAvatarOutfit()
    {
        Debug.Log (" Start GetAvatarOutfits...");
        //uty_AvtrRead always returns a whole clothed avatar, BUT %all null parameters in case none was chosen : r/d/@a  r/d/@b  r/d/@c  r/d/@d  r/d/@e  r/d/@f @g @h @i @j @k @l @m @n @o
        WWWForm myForm = new WWWForm();
        myForm.AddField("i", myBazaID);
        WWW www = new WWW("https://www.avatar-host.example/acon/uty_AvtrReadE.php?I=" + LoginCredentials.sessionID, myForm);
        yield return www;        
        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Reading Avatar Data... : " + www.text);
            
            if (!www.text.StartsWith("<?xml", System.StringComparison.Ordinal)) {
                Debug.LogError("WWW READ ERROR RETURNED: " + www.text);
                yield return null;
            }
            else
            {
                //PARSE XML PROFILE
                Debug.Log("Parse XML");
                // With no resolver, LoadXml does not fetch external resources that the document
                // refers to.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(www.text);            
                Debug.Log ("WWW = " + www.text);            
                foreach (XmlNode node in xmlDoc.SelectNodes("r/d")) {
                    // A missing attribute makes GetNamedItem return null, and a non-numeric value
                    // makes int.Parse throw, so either aborts the coroutine before dressing.
                    myAvtrSkin = int.Parse(node.Attributes.GetNamedItem("a").Value);                
                    // Attributes b to o each feed one slot. The reply is expected to hold a single
                    // r/d element, because a second one would repeat these keys and Add would
                    // throw.
                    myAvtrDescr.Add("myAvatarHead", ParseClothItem(node, "b"));
                    myAvtrDescr.Add("myAvatarEyes", ParseClothItem(node, "c"));
                    myAvtrDescr.Add("myAvatarHairShort", ParseClothItem(node, "d"));
                    myAvtrDescr.Add("myAvatarHairLong", ParseClothItem(node, "e"));
                    myAvtrDescr.Add("myAvatarHairWear", ParseClothItem(node, "f"));
                    myAvtrDescr.Add("myAvatarTshirt", ParseClothItem(node, "g"));
                    myAvtrDescr.Add("myAvatarShirt", ParseClothItem(node, "h"));
                    myAvtrDescr.Add("myAvatarPullover", ParseClothItem(node, "i"));
                    myAvtrDescr.Add("myAvatarSweatShirt", ParseClothItem(node, "j"));
                    myAvtrDescr.Add("myAvatarJacket", ParseClothItem(node, "k"));
                    myAvtrDescr.Add("myAvatarDress", ParseClothItem(node, "l"));
                    myAvtrDescr.Add("myAvatarLegsShort", ParseClothItem(node, "m"));
                    myAvtrDescr.Add("myAvatarLegsLong", ParseClothItem(node, "n"));
                    myAvtrDescr.Add("myAvatarShoes", ParseClothItem(node, "o"));                
                }
                // Dressing waits until every slot is parsed, because ChangeSkinColor reads the
                // head slot.
                DressUpTheAvatar();
            }
        }
        else
        {
            Debug.LogError("uty_AvtrRead : " + www.error);
            Debug.LogWarning(www.text);
            Debug.LogWarning(www.responseHeaders);
        }
    }

    /// <summary>
    /// Skin comes first, then every stored item is replayed. Some categories hide others (for
    /// example, a pullover hides T-shirts and a T-shirt hides pullovers), so when both are set,
    /// whichever comes out of the dictionary later is the one shown.
    /// </summary>
    void DressUpTheAvatar()
    {
        ChangeSkinColor(myAvtrSkin);
        foreach (ClothesItem item in myAvtrDescr.Values) { 
            ClothItemClicked(item.categoryMain, item.categorySub, item.itemID, item.itemColorID);         
        }
    }

    /// <summary>
    /// Loads the body material for the given skin number; for example, a female avatar with skin 3
    /// loads "femaleBody_1_mat_3". The head is then reapplied, because its material path includes a
    /// skin suffix. That path is built from the myAvtrSkin field, which this method does not
    /// change.
    /// </summary>
    public void ChangeSkinColor(int tmpSkinColor)
    {
        Material tmpMaterialBody = Resources.Load("3DModels/AVATARS/" + gdC + "/BODY/" + gdS + "Body_1_mat_" + (tmpSkinColor), typeof(Material)) as Material;
        apg.myBody.GetComponent<SkinnedMeshRenderer>().material = tmpMaterialBody;        
        //REAPPLY HEAD
        ClothesItem tmpHeadObj = myAvtrDescr["myAvatarHead"];
        ClothItemClicked(tmpHeadObj.categoryMain, tmpHeadObj.categorySub, tmpHeadObj.itemID, tmpHeadObj.itemColorID);
    }

    /// <summary>
    /// Hides every head, then shows the variant for the stored head item. For example, item 4 with
    /// mood 3 shows "headModel_4_laugh". Values outside 1 to 5 leave the key empty. The closed
    /// eyelids get the same material as the head so blinks match the face.
    /// </summary>
    public void ChangeHeadMood(int tmpSmiley)
    {
        ClothesItem tmpHeadObj = myAvtrDescr["myAvatarHead"];
        TurnOffHeads();
        //CHANGING MATERIAL - NOW (DUE TO NEW SMILE BS ON iOS) SAFER TO USE SKIN AS WELL
        Material tmpMaterial = Resources.Load("3DModels/AVATARS/" + gdC + "/FACE/" + gdS + "Head_" + tmpHeadObj.itemColorID + "_mat_" + myAvtrSkin, typeof(Material)) as Material;
        
        //FIND AND ACTIVATE THE HEAD
        string tmpHeadNameID = string.Empty;
        if (tmpSmiley == 1 ) {
            tmpHeadNameID = "headModel_" + tmpHeadObj.itemID; 
        }
        else if (tmpSmiley == 2 ) {
            tmpHeadNameID = "headModel_" + tmpHeadObj.itemID + "_smile"; 
        }
        else if (tmpSmiley == 3 ) {
            tmpHeadNameID = "headModel_" + tmpHeadObj.itemID + "_laugh"; 
        }
        else if (tmpSmiley == 4 ) {
            tmpHeadNameID = "headModel_" + tmpHeadObj.itemID + "_sad"; 
        }
        else if (tmpSmiley == 5 ) {
            tmpHeadNameID = "headModel_" + tmpHeadObj.itemID + "_angry"; 
        }

        go = apg.GetHeads()[tmpHeadNameID] as GameObject;
        go.GetComponent<Renderer>().material = tmpMaterial;        
        apg.avtrEyeCloseL.GetComponent<Renderer>().material = tmpMaterial;
        apg.avtrEyeCloseR.GetComponent<Renderer>().material = tmpMaterial;
        go.SetActive(true);
    }


    /// <summary>
    /// Visibility is settled first, and then the material for the chosen part is applied. The
    /// material starts as the missing-indicator material, so when the specific material cannot be
    /// loaded, the part shows that material and ml shows its "update" popup. Main category 1 covers
    /// head and eyes, 2 hair, 3 torso, 4 legs and 5 shoes (any sub). Outside the head and eyes,
    /// item ID 0 means none and gets no material.
    /// </summary>
    void ClothItemClicked(int tmpCategoryMain, int tmpCategorySub, int tmpItemID, int tmpItemColorID ) {
        //FIRST TURN OFF ANY OBJECT from the given tmpCategory and tmpSubCategory and then check to turn back on only needed object.
        TurnOffAndDisplaySelectedItem(tmpCategoryMain, tmpCategorySub, tmpItemID);
        
        Material tmpMaterial = Resources.Load("3DModels/AVATARS/Materials/mat_missing_indicator", typeof(Material)) as Material;
        
        //EVALUATE AND CHANGE MATERIALS
        if (tmpCategoryMain == 1 && tmpCategorySub == 1) { //head
            // Resources.Load is used as a test here; a loaded Object converts to true. The
            // material is then loaded again as a Material. For example, a male avatar with colour
            // 2 and skin 1 uses "MALE/FACE/maleHead_2_mat_1".
            if (Resources.Load("3DModels/AVATARS/" + gdC + "/FACE/" + gdS + "Head_" + tmpItemColorID + "_mat_" + myAvtrSkin)) {
                tmpMaterial = Resources.Load("3DModels/AVATARS/" + gdC + "/FACE/" + gdS + "Head_" + tmpItemColorID + "_mat_" + myAvtrSkin, typeof(Material)) as Material;
            } else {            
                ml.DisplayMessagePopup("update");
            }
            go = apg.GetHeads()["headModel_" + tmpItemID] as GameObject;
            
            go.GetComponent<Renderer>().material = tmpMaterial;
            apg.avtrEyeCloseL.GetComponent<Renderer>().material = tmpMaterial;
            apg.avtrEyeCloseR.GetComponent<Renderer>().material = tmpMaterial;
            apg.avtrTeeth.GetComponent<Renderer>().material = tmpMaterial;                      
            // ChangeHeadMood then hides all heads and shows the mood variant with its own freshly
            // loaded material, so the neutral head set above stays visible only for mood 1.
            ChangeHeadMood(myMood);
        }    
        if (tmpCategoryMain == 1 && tmpCategorySub == 2) { //eyes
            // Eye materials are shared by both genders, so this path has no gdC folder.
            if (Resources.Load("3DModels/AVATARS/Materials/eye_color_" + tmpItemColorID)) {
                tmpMaterial = Resources.Load("3DModels/AVATARS/Materials/eye_color_" + tmpItemColorID, typeof(Material)) as Material;
            } else {            
                ml.DisplayMessagePopup("update");
            }
            apg.avtrEyeL.GetComponent<Renderer>().material = tmpMaterial;    
            apg.avtrEyeR.GetComponent<Renderer>().material = tmpMaterial;
        }
        if (tmpCategoryMain == 2 && tmpCategorySub == 1 && tmpItemID != 0) { //hair short        
            // Hair, torso, leg and shoe paths combine item ID and colour ID; for example, item 3
            // in colour 2 gives "shortHair_3_mat_2".
            if (Resources.Load("3DModels/AVATARS/" + gdC + "/HAIR/shortHair_" + tmpItemID + "_mat_" + tmpItemColorID)) {
                tmpMaterial = Resources.Load("3DModels/AVATARS/" + gdC + "/HAIR/shortHair_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            } else {
                ml.DisplayMessagePopup("update");
            }
            go = apg.GetHairShort()["shortHair_" + tmpItemID] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tmpMaterial;                      
        }            
        if (tmpCategoryMain == 2 && tmpCategorySub == 2 && tmpItemID != 0) { //hair long
            if (Resources.Load("3DModels/AVATARS/" + gdC + "/HAIR/longHair_" + tmpItemID + "_mat_" + tmpItemColorID)) {
                tmpMaterial = Resources.Load("3DModels/AVATARS/" + gdC + "/HAIR/longHair_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            } else {
                ml.DisplayMessagePopup("update");
            }
            go = apg.GetHairLong()["longHair_" + tmpItemID] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tmpMaterial;
        }
        if (tmpCategoryMain == 3 && tmpCategorySub == 1 && tmpItemID != 0) { //T-shirt
            if (Resources.Load("3DModels/AVATARS/" + gdC + "/TORSO/Tshirts/tshirt_" + tmpItemID + "_mat_" + tmpItemColorID)) {
                tmpMaterial = Resources.Load("3DModels/AVATARS/" + gdC + "/TORSO/Tshirts/tshirt_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            } else {
                ml.DisplayMessagePopup("update");
            }
            go = apg.GetTshirts()["tshirt_" + tmpItemID] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tmpMaterial;
        }
        if (tmpCategoryMain == 3 && tmpCategorySub == 2 && tmpItemID != 0) { //shirt
            if (Resources.Load("3DModels/AVATARS/" + gdC + "/TORSO/Shirts/shirt_" + tmpItemID + "_mat_" + tmpItemColorID)) {
                tmpMaterial = Resources.Load("3DModels/AVATARS/" + gdC + "/TORSO/Shirts/shirt_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            } else {
                ml.DisplayMessagePopup("update");
            }
            go = apg.GetShirts()["shirt_" + tmpItemID] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tmpMaterial;
        }
        if (tmpCategoryMain == 3 && tmpCategorySub == 3 && tmpItemID != 0) { //pullover
            if (Resources.Load("3DModels/AVATARS/" + gdC + "/TORSO/Pullovers/pullover_" + tmpItemID + "_mat_" + tmpItemColorID)) {
                tmpMaterial = Resources.Load("3DModels/AVATARS/" + gdC + "/TORSO/Pullovers/pullover_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            } else {
                ml.DisplayMessagePopup("update");
            }
            go = apg.GetPullovers()["pullover_" + tmpItemID] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tmpMaterial;
        }
        if (tmpCategoryMain == 3 && tmpCategorySub == 4 && tmpItemID != 0) { //sweatshirt
            if (Resources.Load("3DModels/AVATARS/" + gdC + "/TORSO/Sweatshirts/sweatshirt_" + tmpItemID + "_mat_" + tmpItemColorID)) {
                tmpMaterial = Resources.Load("3DModels/AVATARS/" + gdC + "/TORSO/Sweatshirts/sweatshirt_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            } else {
                ml.DisplayMessagePopup("update");
            }
            go = apg.GetSweatshirts()["sweatshirt_" + tmpItemID] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tmpMaterial;
        }
        if (tmpCategoryMain == 4 && tmpCategorySub == 1 && tmpItemID != 0) { //short pants
            if (Resources.Load("3DModels/AVATARS/" + gdC + "/LEGS/legsShort_" + tmpItemID + "_mat_" + tmpItemColorID)) {
                tmpMaterial = Resources.Load("3DModels/AVATARS/" + gdC + "/LEGS/legsShort_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            } else {
                ml.DisplayMessagePopup("update");
            }
            go = apg.GetLegsShort()["legsShort_" + tmpItemID] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tmpMaterial;
        }
        if (tmpCategoryMain == 4 && tmpCategorySub == 2 && tmpItemID != 0) { //long pants
            if (Resources.Load("3DModels/AVATARS/" + gdC + "/LEGS/legsLong_" + tmpItemID + "_mat_" + tmpItemColorID)) {
                tmpMaterial = Resources.Load("3DModels/AVATARS/" + gdC + "/LEGS/legsLong_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            } else {
                ml.DisplayMessagePopup("update");
            }
            go = apg.GetLegsLong()["legsLong_" + tmpItemID] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tmpMaterial;
        }
        if (tmpCategoryMain == 5 && tmpItemID != 0) { //shoes
            if (Resources.Load("3DModels/AVATARS/" + gdC + "/SHOES/shoe_" + tmpItemID + "_mat_" + tmpItemColorID)) {
                tmpMaterial = Resources.Load("3DModels/AVATARS/" + gdC + "/SHOES/shoe_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            } else {
                ml.DisplayMessagePopup("update");
            }
            // Shoes are two objects, _L and _R, and both get the same material.
            go = apg.GetShoes()["shoe_" + tmpItemID + "_L"] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tmpMaterial;
            go = apg.GetShoes()["shoe_" + tmpItemID + "_R"] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tmpMaterial;
        }
    }    
    
    /// <summary>
    /// Enforces which parts may show together. Exactly one head is shown. Short and long hair
    /// exclude each other, and so do short and long legs. T-shirt, shirt and pullover exclude each
    /// other. A pullover also hides sweatshirts. Item ID 0 hides only its own category and shows
    /// nothing new.
    /// </summary>
    void TurnOffAndDisplaySelectedItem(int tmpCategoryMain, int tmpCategorySub, int tmpItemID) {        
        if (tmpCategoryMain == 1 && tmpCategorySub == 1) { //head
            TurnOffHeads();
            go = apg.GetHeads()["headModel_" + tmpItemID] as GameObject;
            CheckIfExistAndTurnON(go);
        }
        if (tmpCategoryMain == 2 && tmpCategorySub == 1) { //hair short
            if (tmpItemID != 0) {
                TurnOffHairShort();
                TurnOffHairLong();
                go = apg.GetHairShort()["shortHair_" + tmpItemID] as GameObject;
                CheckIfExistAndTurnON(go);
            } else {
                TurnOffHairShort();
            }
        }
        if (tmpCategoryMain == 2 && tmpCategorySub == 2) { //hair long
            if (tmpItemID != 0) {
                TurnOffHairShort();
                TurnOffHairLong();
                go = apg.GetHairLong()["longHair_" + tmpItemID] as GameObject;
                CheckIfExistAndTurnON(go);
            } else {
                TurnOffHairLong();
            }
        }
        if (tmpCategoryMain == 3 && tmpCategorySub == 1) { //tshirt
            if (tmpItemID != 0) {
                //wipe out others
                TurnOffTshirts();
                TurnOffShirts();
                TurnOffPullovers();
                //sweatshirts and leatherJackets are fine
                go = apg.GetTshirts()["tshirt_" + tmpItemID] as GameObject;
                CheckIfExistAndTurnON(go);
            } else {
                TurnOffTshirts();
            }
        }            
        if (tmpCategoryMain == 3 && tmpCategorySub == 2) { //shirt
            if (tmpItemID != 0) {
                //wipe out others
                TurnOffTshirts();
                TurnOffShirts();
                TurnOffPullovers();
                //sweatshirts and leatherJackets are fine
                go = apg.GetShirts()["shirt_" + tmpItemID] as GameObject;
                CheckIfExistAndTurnON(go);
            } else {
                TurnOffShirts();
            }
        }            
        if (tmpCategoryMain == 3 && tmpCategorySub == 3) { //pullover
            if (tmpItemID != 0) {
                //wipe out others
                TurnOffTshirts();
                TurnOffShirts();
                TurnOffPullovers();
                TurnOffSweatshirts();
                go = apg.GetPullovers()["pullover_" + tmpItemID] as GameObject;
                CheckIfExistAndTurnON(go);
            } else {
                TurnOffPullovers();
            }
        }            
        // A sweatshirt hides pullovers and shirts but leaves T-shirts visible, so a T-shirt can
        // show with it.
        if (tmpCategoryMain == 3 && tmpCategorySub == 4) { //sweatshirt
            if (tmpItemID != 0) {
                //wipe out others
                TurnOffPullovers();
                TurnOffShirts();
                TurnOffSweatshirts();
                //Allow
                go = apg.GetSweatshirts()["sweatshirt_" + tmpItemID] as GameObject;
                CheckIfExistAndTurnON(go);
            } else {
                TurnOffSweatshirts();
            }
        }            
        if (tmpCategoryMain == 4 && tmpCategorySub == 1) { //legsShort
            if (tmpItemID != 0) {
                TurnOffLegsShort();
                TurnOffLegsLong();
                go = apg.GetLegsShort()["legsShort_" + tmpItemID] as GameObject;
                CheckIfExistAndTurnON(go);
            } else {
                TurnOffLegsShort();
            }
        }            
        if (tmpCategoryMain == 4 && tmpCategorySub == 2) { //legsLong
            if (tmpItemID != 0) {
                TurnOffLegsShort();
                TurnOffLegsLong();
                go = apg.GetLegsLong()["legsLong_" + tmpItemID] as GameObject;
                CheckIfExistAndTurnON(go);
            } else {
                TurnOffLegsLong();
            }
        }
        if (tmpCategoryMain == 5) { // shoes
            if (tmpItemID != 0) {
                TurnOffShoes();
                go = apg.GetShoes()["shoe_" + tmpItemID + "_L"] as GameObject;
                CheckIfExistAndTurnON(go);
                go = apg.GetShoes()["shoe_" + tmpItemID + "_R"] as GameObject;
                CheckIfExistAndTurnON(go);
            } else {
                TurnOffShoes();
            }
        }
    }   
    
    /// <summary>
    /// The Unity null check counts destroyed objects as missing. A missing part asks ml to show the
    /// "update" popup instead of throwing.
    /// </summary>
    void CheckIfExistAndTurnON(GameObject tGO)
    {
        if (tGO) {
            tGO.SetActive(true);
        } else {            
            ml.DisplayMessagePopup("update");
        }
    }
    
    /// <summary>
    /// Each TurnOff helper hides every part the grabber returns for one category; callers use them
    /// before showing the chosen part.
    /// </summary>
    void TurnOffHeads() {
        foreach (GameObject tmpItemToTurnOff in apg.GetHeads().Values)
        {
            tmpItemToTurnOff.SetActive(false);
        }
    }
    void TurnOffHairShort() {
        foreach (GameObject tmpItemToTurnOff in apg.GetHairShort().Values)
        {
            tmpItemToTurnOff.SetActive(false);
        }
    }
    void TurnOffHairLong() {
        foreach (GameObject tmpItemToTurnOff in apg.GetHairLong().Values)
        {
            tmpItemToTurnOff.SetActive(false);
        }
    }
    void TurnOffTshirts() {
        foreach (GameObject tmpItemToTurnOff in apg.GetTshirts().Values)
        {
            tmpItemToTurnOff.SetActive(false);
        }
    }
    void TurnOffShirts() {
        foreach (GameObject tmpItemToTurnOff in apg.GetShirts().Values)
        {
            tmpItemToTurnOff.SetActive(false);
        }
    }
    void TurnOffSweatshirts() {
        foreach (GameObject tmpItemToTurnOff in apg.GetSweatshirts().Values)
        {
            tmpItemToTurnOff.SetActive(false);
        }
    }
    void TurnOffPullovers() {
        foreach (GameObject tmpItemToTurnOff in apg.GetPullovers().Values)
        {
            tmpItemToTurnOff.SetActive(false);
        }
    }
    void TurnOffLegsShort() {
        foreach (GameObject tmpItemToTurnOff in apg.GetLegsShort().Values)
        {
            tmpItemToTurnOff.SetActive(false);
        }
    }
    void TurnOffLegsLong() {
        foreach (GameObject tmpItemToTurnOff in apg.GetLegsLong().Values)
        {
            tmpItemToTurnOff.SetActive(false);
        }
    }
    void TurnOffShoes() {
        foreach (GameObject tmpItemToTurnOff in apg.GetShoes().Values)
        {
            tmpItemToTurnOff.SetActive(false);
        }
    }   

    /// <summary>
    /// Splits the attribute value with SplitClothesArrayString and passes its first five elements
    /// to the ClothesItem constructor. The split runs once per element. A value with fewer than
    /// five parts throws IndexOutOfRangeException, and a missing attribute throws
    /// NullReferenceException.
    /// </summary>
    ClothesItem ParseClothItem(XmlNode tNode, string tStr)
    {
        return new ClothesItem(MultiPurposeFunctions.SplitClothesArrayString(tNode.Attributes.GetNamedItem(tStr).Value)[0], MultiPurposeFunctions.SplitClothesArrayString(tNode.Attributes.GetNamedItem(tStr).Value)[1], MultiPurposeFunctions.SplitClothesArrayString(tNode.Attributes.GetNamedItem(tStr).Value)[2], MultiPurposeFunctions.SplitClothesArrayString(tNode.Attributes.GetNamedItem(tStr).Value)[3], MultiPurposeFunctions.SplitClothesArrayString(tNode.Attributes.GetNamedItem(tStr).Value)[4]
        );
    }

    /// <summary>
    /// Arrival means the agent is enabled and the avatar is within 0.1 units of myTargetTrans.
    /// Switching the agent off at that point means this block runs once per walk, until WalkMeTo
    /// enables the agent again.
    /// </summary>
    void FixedUpdate()
    {        
        if (myAvatarNavMeshAgent.enabled == true && Vector3.Distance(myTr.position, myTargetTrans.position) <= 0.100f)
        {
            if (myAction == 1)
            {
                ChangeAnim(1);
            }
            else if (myAction == 2)
            {
                ChangeAnim(3);
            }
            myAvatarNavMeshAgent.enabled = false;
            ChangeMyTransforms();            
        }
        if (isAvatarNameDisplayed) {
            //make avatar name face the camera at all times while shifting through palce
            myAvatarNameParentGO.transform.LookAt(inGameCamera);
        }
    }
    
    //Display avatar name above head
    public void DisplayOverheadAvatarName()
    {
        // Only starts when the tag is hidden, so calls made during the 5 s display do not extend
        // it. The wait uses real time, so it ignores Time.timeScale.
        if (!isAvatarNameDisplayed) {
            isAvatarNameDisplayed = true;
            myAvatarNameParentGO.SetActive(true);
            StartCoroutine("CountTimeAvatarNameDisplay");
        }
    }
    IEnumerator CountTimeAvatarNameDisplay() {
        yield return new WaitForSecondsRealtime(5);
        myAvatarNameParentGO.SetActive(false);
        isAvatarNameDisplayed = false;
    }

    public void ImClicked() {
    }

    /// <summary>
    /// 2 walks, with a 0.3 s fade. 3 sits down, and a coroutine switches to the sit loop. 5 starts
    /// one of three talk clips, chosen by Random.Range(0, 3), which returns 0, 1 or 2, but only
    /// while myAction is 2. Every other number, 4 included, fades to idle.
    /// </summary>
    public void ChangeAnim(int tmpAnimNr)
    {
        if (tmpAnimNr == 2) {           //walk        
            myAnimator.CrossFadeInFixedTime(myAnimationsSet["anim_002"], 0.30f, 0); 
        }
        else if (tmpAnimNr == 3) {      //sit down        
            myAnimator.CrossFadeInFixedTime(myAnimationsSet["anim_003"], 0.40f, 0);
            StartCoroutine("AnimStart_SitDownLoop");
        }
        else if (tmpAnimNr == 5) {      //talk sitted loop        
            if (myAction == 2)
            {
                int tmpAnimTalkSitNr = Random.Range(0, 3);
                if (tmpAnimTalkSitNr == 0) {
                    StartCoroutine(AnimStart_TalkSit("anim_005"));                    
                }
                else if (tmpAnimTalkSitNr == 1) {
                    StartCoroutine(AnimStart_TalkSit("anim_006"));
                }
                else {
                    StartCoroutine(AnimStart_TalkSit("anim_007"));
                }
            }
        }
        else {
            myAnimator.CrossFadeInFixedTime(myAnimationsSet["anim_001"], 0.25f, 0);
        }
    }

    /// <summary>
    /// The talk clip plays on layer 1, so layer 0 keeps the sit pose underneath. After 4 s of
    /// scaled time, layer 1 fades to an empty state, and if the avatar is still sitting, layer 0
    /// fades back to the sit loop over 1 s.
    /// </summary>
    IEnumerator AnimStart_TalkSit(string animName) {        
        myAnimator.CrossFadeInFixedTime(myAnimationsSet[animName], 0.4f, 1);
        yield return new WaitForSeconds(4); // long animation with pauses in the middle, thats a total of 4 sec                                           
        Debug.LogError("change the animation to idle after talk!!!");
        myAnimator.CrossFadeInFixedTime("EmptyState_NoMotion", 0.50f, 1);
        if (myAction == 2) {
            myAnimator.CrossFadeInFixedTime(myAnimationsSet["anim_004"], 1f, 0);    // return to sit -------   
        }
    }

    IEnumerator AnimStart_SitDownLoop()
    {
        // The sit-down clip gets 1 s of scaled time before the base layer fades into the sit loop.
        yield return new WaitForSeconds(1);
        myAnimator.CrossFadeInFixedTime(myAnimationsSet["anim_004"], 0.40f, 0); //sit loop
    }

    public void ChangeMyTransforms()  // used for teleport in home room and reset when falling from chair
    {
        // Moves the avatar exactly onto the pole, because arrival only brought it within 0.1
        // units.
        myTr.position = myTargetTrans.position;  // reset the position
        if (myAction == 2) {
            StartCoroutine("RotateTowardChair");  // set the rotatation toward the chair or pole that avatar walks and sits onto
        }
        else {
            // Passes the current yaw and this avatar's SFS id to ml.
            ml.RotateAvatar(myTr.rotation.eulerAngles.y, mySFSID);                      // set the rotatation away from the chair or pole
        }
    }

    /// <summary>
    /// Each step lerps from the current rotation, not the start, with a growing factor, so the turn
    /// eases out. Each step waits at least one frame, so the duration depends on frame rate. The
    /// final assignment removes any leftover error.
    /// </summary>
    IEnumerator RotateTowardChair()
    {
        Quaternion tmpTargetRotation = myTargetTrans.GetComponent<HomePoleClass>().myChairRotation;
        for (float tmpSkip = 0; tmpSkip <= 1; tmpSkip += 0.005f)
        {            
            myTr.rotation = Quaternion.Lerp(myTr.rotation, tmpTargetRotation, tmpSkip);
            yield return new WaitForSeconds(0.01f);
        }
        myTr.rotation = tmpTargetRotation;
    }

    public void SetAction(int tmpAction) {
        myAction = tmpAction;
    }

    /// <summary>
    /// The old pole is released before the new one is reserved, so passing the current pole's name
    /// leaves it reserved. The old target needs a HomePoleClass, and tmpPoleName must be a key in
    /// PolaMngr.polaList.
    /// </summary>
    public void SetTarget(string tmpPoleName)  // this is for supporting the home teleportation when your avatar is standing next to your couch -- then we just need to say go to the chair, and avatar is already there....
    {
        myCurrentTrans = myTargetTrans;
        myCurrentTrans.gameObject.GetComponent<HomePoleClass>().isTaken = false;
        poleTakenByMe = string.Empty;

        if (myCurrentTrans.GetComponent<ObstacleCurver>()) {
            myCurrentTrans.GetComponent<ObstacleCurver>().obstacleTurnOn(true);
        }

        myTargetTrans = PolaMngr.polaList[tmpPoleName].GetComponent<HomePoleClass>().transform;
        myTargetTrans.gameObject.GetComponent<HomePoleClass>().isTaken = true;
        poleTakenByMe = tmpPoleName;
        if (myTargetTrans.GetComponent<ObstacleCurver>())
        {
            myTargetTrans.GetComponent<ObstacleCurver>().obstacleTurnOn(false);
        }
    }
       
    /// <summary>
    /// Stopping the turn keeps the coroutine from fighting the agent, and StopCoroutine by name
    /// works because the turn was started by name. Enabling the agent re-arms the arrival check in
    /// FixedUpdate. That check measures against myTargetTrans, so the walk only ends near the pole
    /// last set by SetTarget.
    /// </summary>
    public void WalkMeTo(string tmpPoleName)
    {
        StopCoroutine("RotateTowardChair");
        myAvatarNavMeshAgent.enabled = true;
        myAvatarNavMeshAgent.SetDestination(PolaMngr.polaList[tmpPoleName].GetComponent<HomePoleClass>().transform.position);
    }

    /// <summary>
    /// Returns true when the target pole is not taken. When it is free and less than 10 units away,
    /// its obstacle is also switched off, which requires an ObstacleCurver on the pole.
    /// </summary>
    bool CheckTargetVacancy()
    {
        myDistanceToTarget = Vector3.Distance(myTargetTrans.position, myTr.position);   //Check if to Curve
        if (myTargetTrans.gameObject.GetComponent<HomePoleClass>().isTaken == false) { 
            if (myDistanceToTarget < 10) {
                myTargetTrans.GetComponent<ObstacleCurver>().obstacleTurnOn(false);
            }
            return true;    //Target is FREE
        }
        return false;   //Target is NOT Free
    }
        
    void EyeBlinker() {
        // Random.Range with ints excludes the upper bound, so this gives 0 or 1, a one-in-two
        // chance per call.
        if (Random.Range(0,2) == 1)
        {
            StartCoroutine("InitiateEyeBlink");
        }
    }

    IEnumerator InitiateEyeBlink()
    {
        CloseOpenEyes(true);
        yield return new WaitForSeconds(0.12f);
        CloseOpenEyes(false);
        // A one-in-six chance of a second blink 0.3 s after the first.
        if (Random.Range(0, 6) == 1)
        {
            yield return new WaitForSeconds(0.30f);
            CloseOpenEyes(true);
            yield return new WaitForSeconds(0.12f);
            CloseOpenEyes(false);
        }
    }

    /// <summary>
    /// true shows the closed lids and closed lashes and hides the open lashes; false reverses all
    /// six.
    /// </summary>
    void CloseOpenEyes(bool tmpActive)
    {
        if (tmpActive == true) {
            apg.avtrEyeCloseL.SetActive(true);
            apg.avtrEyeLasheL.SetActive(false);
            apg.avtrEyeLasheCloseL.SetActive(true);
            apg.avtrEyeCloseR.SetActive(true);
            apg.avtrEyeLasheR.SetActive(false);
            apg.avtrEyeLasheCloseR.SetActive(true);
        } else {
            apg.avtrEyeCloseL.SetActive(false);
            apg.avtrEyeLasheL.SetActive(true);
            apg.avtrEyeLasheCloseL.SetActive(false);
            apg.avtrEyeCloseR.SetActive(false);
            apg.avtrEyeLasheR.SetActive(true);
            apg.avtrEyeLasheCloseR.SetActive(false);
        }
    }


   

}
