/*
 * Drives a shop panel where the user browses avatar clothing, previews it on a 3D rig and buys it.
 * SetupShopPanel picks the male or female rig, re-applies the saved skin tone and each worn item
 * from the current avatar description, then fills the scroll container with top-level category
 * buttons. Category buttons call ButtonClicked, which sets currentMenuLevel and
 * currentMenuSubLevel and rebuilds the container either as another category list or as item
 * buttons drawn from the shop item list. Item buttons go through ClothItemClicked, which previews
 * the item and, on a second click of the same unowned item, opens a purchase confirmation. That
 * confirmation posts the item to a server and, on an "OK" reply, deducts funds locally and adds
 * the item to the wardrobe list. While the panel is set up, a repeating invoke makes the avatar's
 * eyes blink at random.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Timers;

/// <summary>
/// Needs MngrCity, AvatarPartsGrabber and MyAvatarPanelClass on the same GameObject, because each
/// is fetched with GetComponent on it. It shares state with the rest of the program through static
/// containers such as MyGeneralVarsContainer, MyAvatarDescriptions, MyClothesListClass and
/// ShopAvatarItemListClass.
/// </summary>
public class ShopPanelClass : MonoBehaviour
{
    //Controllers & global scripts
    private MngrCity m;
    //local ref
    private AvatarPartsGrabber apg;
    /// <summary>
    /// myModelRIG points at whichever rig SetupShopPanel activated for the current gender, and is
    /// used there only to start the idle animation and set the rotation.
    /// </summary>
    private GameObject myModelRIG, go;
    /// <summary>
    /// Navigation state. currentMenuLevel is the main category: 0 for the top list, 1 head, 2 hair,
    /// 3 torso, 4 legs, 5 shoes, 6 gadgets. currentMenuSubLevel is the sub-category within it, and
    /// 0 means a category list is shown. Both drive the item filter, the thumbnail path and the
    /// back button target.
    /// </summary>
    private int currentMenuLevel, currentMenuSubLevel;
    /// <summary>
    /// Text for the category label; ChangeCategoryLabel prefixes it with a space when it writes it.
    /// </summary>
    private string currentMenuCategory = string.Empty;
    /// <summary>
    /// Used to put the button container back to local position zero after every rebuild.
    /// </summary>
    private Vector3 zeroVect3 = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// Every button instantiated into the scroll container is recorded here so DestroyButtonsList
    /// can remove the whole previous page before a rebuild. A button that is never added would
    /// survive the next page change.
    /// </summary>
    private List<GameObject> containerButtonsList = new List<GameObject>();
    /// <summary>
    /// Upper-case and lower-case gender tokens spliced into Resources paths for models, materials
    /// and thumbnails. They start as the male tokens, and SetupShopPanel resets both from
    /// MyGeneralVarsContainer.myGender, so any path built before that call uses the male folders.
    /// </summary>
    private string gdC = "MALE";
    private string gdS = "male";
    /// <summary>
    /// Records each item that already has a button on the current item page. Matching uses
    /// category, sub-category, item ID and style, so colour variants of one item collapse into a
    /// single button. The list is cleared at the start of every item page build.
    /// </summary>
    private List<ClothesItem> clothesDuplicateList = new List<ClothesItem>();

    //GUI LINKS
    public Button guiButtonCloseShop;
    public Button guiButtonBack;
    public Text guiTextCategoryLabel;
    public GameObject guiSkinTonePanel;
    public Button guiSkinToneButtonColor1;
    public Button guiSkinToneButtonColor2;
    public Button guiSkinToneButtonColor3;
    public Button guiSkinToneButtonColor4;
    public Text confPurchaseHeader, confPurchaseDisclaimer, confPurchasePrice, confPurchaseMyCash, confPurchaseMyCoins;
    public Image confPurchasePriceIcon, confPurchaseItemImage;
    public Button confPurchaseBTN_Buy, confPurchaseBTN_Cancel;
    /// <summary>
    /// confDialogPanel is shown over the confirmation during a purchase, together with either
    /// confDialogPleaseWaitText while waiting or confDialogMessage once there is a result to
    /// report.
    /// </summary>
    public GameObject confDialogPanel, confDialogMessage;
    public Text confDialogMessageHeader, confDialogMessageText;
    public Button confDialogMessageButtonOK;
    public Text confDialogPleaseWaitText;
    //PREFABS
    public GameObject uiButtonPrefab_MainCategory;
    public GameObject guiPanelShopConfirmPurchase;
    public GameObject guiPanelShop;
    public GameObject guiPanelAvatarWindow;
    /// <summary>
    /// Parent of every generated button. Buttons are attached with worldPositionStays set to false
    /// so they take the container's local layout rather than keeping their spawn position.
    /// </summary>
    public GameObject guiPanelShopButtonsContainer;

    /// <summary>
    /// Colour-select mode state. When clothForColorCategory is non-zero, the item page lists only
    /// the colour variants of one item, matched on all four fields, and the none button and
    /// back-button rewiring are skipped. In that mode ButtonClicked only clears these fields and
    /// rebuilds the page instead of navigating.
    /// </summary>
    private int clothForColorCategory, clothForColorSubCategory, clothForColorItemID, clothForColorItemStyle;
    /// <summary>
    /// The shop button currently highlighted in 'buy' state, or null. A click on the button already
    /// held here is what opens the purchase confirmation.
    /// </summary>
    private GameObject btnItemSelectedGO;

    /// <summary>
    /// Caches components and builds the category lists once for the component's lifetime. The close
    /// button and the skin tone buttons are wired here and are not rewired on each open.
    /// </summary>
    void Awake()
    {
        m = gameObject.GetComponent<MngrCity>();
        apg = gameObject.GetComponent<AvatarPartsGrabber>();

        // PopulateScrollContainer reads these tables through ReturnCatList, so they must exist
        // before the first page is built.
        CategoryListClass.CreateLists();

        // Clearing listeners before adding one is the pattern used for every button in this class.
        // It ensures a button rewired on a page rebuild or dialog open fires only one handler.
        guiButtonCloseShop.onClick.RemoveAllListeners();
        guiButtonCloseShop.onClick.AddListener(() => { CloseShopPanel(); });

        //Setup Skin tones buttons
        SetupSkinToneButtons();
    }

    public void SetupShopPanel() {
        //Reset local vars
        guiSkinTonePanel.SetActive(false);
        // Hiding both purchase dialogs here means a confirmation left open when the shop was last
        // closed does not reappear on the next open.
        guiPanelShopConfirmPurchase.SetActive(false);
        confDialogPanel.SetActive(false);

        //Webplayer body selection
        if(MyGeneralVarsContainer.myGender == 1) {
            //Male
            apg.avatarMaleRIG.SetActive(true);
            // myGender 1 selects the male rig and the "MALE"/"male" path tokens, and every other
            // value takes the female branch. Only one rig is active at a time, so later lookups
            // through apg act on the visible model.
            apg.avatarFemaleRIG.SetActive(false);
            myModelRIG = apg.avatarMaleRIG;
            myModelRIG.GetComponent<Animator>().Play("maleAnim_001_idle");
            this.gdC = "MALE";
            this.gdS = "male";
        } else {
            //Female
            apg.avatarMaleRIG.SetActive(false);
            apg.avatarFemaleRIG.SetActive(true);
            myModelRIG = apg.avatarFemaleRIG;
            myModelRIG.GetComponent<Animator>().Play("femAnim_001_idle");
            this.gdC = "FEMALE";
            this.gdS = "female";
        }
        // Resets the rig to a fixed yaw of 192 degrees on every open, discarding any rotation left
        // on it.
        myModelRIG.transform.localEulerAngles = new Vector3(0f,192f,0f);

        //Grab used body enums from description.
        apg.GrabAvatarParts(MyGeneralVarsContainer.myGender);
    
        //Reinstate SKin tone base to avatar
        ChangeSkinColor(MyAvatarDescriptions.GetSkinFromDescription(MyAvatarDescriptions.myAvtrDescrCurrent), false);
        
        //Same for clothing
        foreach(ClothesItem tmpItem in MyAvatarDescriptions.GetDescriptionNr(MyAvatarDescriptions.myAvtrDescrCurrent).Values)
        {
            // Each worn item is replayed with a null button and zero prices, which takes
            // ClothItemClicked's no-purchase path and only shows the item and loads its material.
            // Before this loop, the saved skin tone is applied without being saved again (saveToDB
            // false), and the head is reapplied as part of that call.
            this.ClothItemClicked(tmpItem.categoryMain, tmpItem.categorySub, tmpItem.itemID, tmpItem.itemColorID, tmpItem.itemStyle, 0, 0, null);
        }
        currentMenuLevel = 0;
        currentMenuSubLevel = 0;
        // The first label is a fixed English string. Navigating back to MAIN later replaces it
        // with the localised AC_SelectCategory text.
        currentMenuCategory = "Select Category:";
        // Leaving colour-select mode here matters: if clothForColorCategory were still non-zero,
        // ButtonClicked would ignore every category button.
        this.clothForColorCategory = 0; this.clothForColorSubCategory = 0; this.clothForColorItemID = 0; this.clothForColorItemStyle = 0;

        // The top category page is built after the navigation fields are reset, because it reads
        // currentMenuLevel to choose which list to show.
        this.PopulateScrollContainer();

        //Initiate eye blinking
        CancelInvoke("EyeBlinker");
        // Blinks are first checked 4 seconds after setup and then every 3 seconds. The
        // CancelInvoke just before this keeps repeated opens from stacking several schedules.
        InvokeRepeating("EyeBlinker", 4, 3);
    }

    /// <summary>
    /// Fills the confirmation panel for one item and wires Buy and Cancel to it. The price shown is
    /// priceCDT with the cash icon when that is above zero, and otherwise pricePTS with the coin
    /// icon. For example, priceCDT 0 and pricePTS 150 shows 150 with the coin icon. The thumbnail
    /// path comes from the current page, so this is only called from the page that lists the item.
    /// </summary>
    private void OpenPurchaseConfirmPanel(ShopClothesItem tmpItemToBuy, GameObject tmpShopButton) {
        // Hides any overlay, please-wait text or message left from an earlier attempt before the
        // panel is shown.
        confDialogPanel.SetActive(false);
        confDialogMessage.SetActive(false);
        confDialogPleaseWaitText.gameObject.SetActive(false);

        confPurchaseItemImage.sprite = Resources.Load(GetThumbnailImagePath(tmpItemToBuy.itemID, tmpItemToBuy.itemColorID), typeof(Sprite)) as Sprite;
        
        if(tmpItemToBuy.priceCDT>0)
        {
            confPurchasePrice.text = tmpItemToBuy.priceCDT.ToString();
            confPurchasePriceIcon.sprite = Resources.Load("GUI/UI_Sprites/gui_PriceCashBig_icon", typeof(Sprite)) as Sprite;
        } else {
            confPurchasePrice.text = tmpItemToBuy.pricePTS.ToString();
            confPurchasePriceIcon.sprite = Resources.Load("GUI/UI_Sprites/gui_PriceCoinBig_icon", typeof(Sprite)) as Sprite;
        }
        // Refreshes both balance texts so the user sees cash and coins next to the price before
        // deciding.
        UpdateCashShoppingStatus();

        confPurchaseBTN_Buy.onClick.RemoveAllListeners();
        // The lambda captures this item and button, so Buy purchases exactly what was on screen
        // when the panel opened.
        confPurchaseBTN_Buy.onClick.AddListener(() => { PurchaseItem(tmpItemToBuy, tmpShopButton); });
        confPurchaseBTN_Cancel.onClick.RemoveAllListeners();
        // Cancel closes with a status other than "OK", so nothing is deducted and nothing is added
        // to the wardrobe.
        confPurchaseBTN_Cancel.onClick.AddListener(() => { ClosePurchaseConfirmPanel("cancel", null, null); });

        guiPanelShopConfirmPurchase.SetActive(true);
    }

    /// <summary>
    /// Copies the current MyGeneralVarsContainer balances into the dialog texts, then calls
    /// UpdateMyCashPointsValues on m. It only reads the balances, so it has to run after any
    /// deduction, as ClosePurchaseConfirmPanel does.
    /// </summary>
    private void UpdateCashShoppingStatus()
    {
        confPurchaseMyCash.text = MyGeneralVarsContainer.myCash.ToString();
        confPurchaseMyCoins.text = MyGeneralVarsContainer.myPoints.ToString();
        m.UpdateMyCashPointsValues();
    }

    /// <summary>
    /// Buy handler. It shows the overlay with only the please-wait text and starts the server call.
    /// The coroutine then either closes the confirmation or swaps the wait text for a message.
    /// </summary>
    private void PurchaseItem(ShopClothesItem tmpItemToBuy, GameObject tmpShopButton) {
        confDialogPanel.SetActive(true);
        confDialogMessage.SetActive(false);
        confDialogPleaseWaitText.gameObject.SetActive(true);
        Debug.Log(" Start StartCoroutine ...");
        StartCoroutine(PurchaseItemDBCall(tmpItemToBuy,tmpShopButton));
    }

    /// <summary>
    /// Posts the item's category, sub-category, ID, colour and style as form fields a to e, with
    /// the session ID in the query string, and suspends until the request completes. Only a reply
    /// body of exactly "OK" counts as success. Any other body is passed to
    /// DisplayPurchaseDialogMessage as an error code. Local balances change only after that OK,
    /// inside ClosePurchaseConfirmPanel.
    /// </summary>
    private IEnumerator PurchaseItemDBCall(ShopClothesItem tmpItemToBuy, GameObject tmpShopButton)
    {
        Debug.Log(" Start Purchase Item DB Call...");
        WWWForm myForm = new WWWForm();
        myForm.AddField("a", tmpItemToBuy.categoryMain);
        myForm.AddField("b", tmpItemToBuy.categorySub);
        myForm.AddField("c", tmpItemToBuy.itemID);
        myForm.AddField("d", tmpItemToBuy.itemColorID);
        myForm.AddField("e", tmpItemToBuy.itemStyle);
        // Start a download of the given URL
        var www = new WWW("https://api.avatar-shop.example/acon/uty_BuyC.php?I=" + LoginCredentials.sessionID, myForm);
        // Wait for download to complete
        yield return www;
        // A network or HTTP error is logged and shown in the dialog message as its error code.
        if (string.IsNullOrEmpty(www.error))
        {//If error is empty > proceed
            Debug.Log("PurchaseItemDBCall returned : " + www.text);
            // Any other reply text is shown as an error code; for example, "s=4" becomes the
            // insufficient-funds message.
            if (www.text == "OK")
            {
                ClosePurchaseConfirmPanel("OK", tmpItemToBuy, tmpShopButton);
            } else {
                DisplayPurchaseDialogMessage(www.text);
            }
        } else {
            Debug.LogError("GetUserSession : " + www.error);
            Debug.LogWarning(www.text);
            Debug.LogWarning(www.responseHeaders);
            DisplayPurchaseDialogMessage(www.error);
        }
    }

    /// <summary>
    /// Replaces the please-wait text with the message box. A reply of "s=4" gets the
    /// insufficient-funds wording. Any other value, whether server text or a transport error, is
    /// shown verbatim after "Error Code: ". The OK button then closes the message and the whole
    /// confirmation without deducting anything.
    /// </summary>
    private void DisplayPurchaseDialogMessage(string tError)
    {
        confDialogPanel.SetActive(true);
        confDialogMessage.SetActive(true);
        confDialogPleaseWaitText.gameObject.SetActive(false);

        if (tError == "s=4")
        {
            //Insufficient funds
            confDialogMessageHeader.text = "Ups...";
            confDialogMessageText.text = "You don't have enough funds to purchase this item.";
        } else {
            confDialogMessageHeader.text = "Error Code: " + tError;
            confDialogMessageText.text = "Please report the Error Code to MeldaZo Support.";
        }
        confDialogMessageButtonOK.onClick.RemoveAllListeners();
        confDialogMessageButtonOK.onClick.AddListener(() => { ClosePurchaseDialogMessage(); });
    }

    /// <summary>
    /// Hides the overlay and closes the confirmation with status "Error", which
    /// ClosePurchaseConfirmPanel handles the same way as a cancel.
    /// </summary>
    private void ClosePurchaseDialogMessage()
    {
        confDialogPanel.SetActive(false);
        ClosePurchaseConfirmPanel("Error", null, null);
    }

    /// <summary>
    /// Closes the confirmation, and only for status "OK" applies the purchase locally. It deducts
    /// priceCDT from cash when that is non-zero, and otherwise deducts pricePTS from points, so an
    /// item is never charged in both. For example, priceCDT 0 and pricePTS 150 with 400 points
    /// leaves 250. tmpItemToBuy and tmpShopButton are read only on this path, which is why the
    /// cancel and error callers pass null.
    /// </summary>
    private void ClosePurchaseConfirmPanel(string tStatus, ShopClothesItem tmpItemToBuy, GameObject tmpShopButton)
    {
        if(tStatus == "OK") {
            //Shopping successfull > subtract funds and put in wardrobe list.
            if (tmpItemToBuy.priceCDT != 0)
            {
                MyGeneralVarsContainer.myCash -= tmpItemToBuy.priceCDT;
            } else if (tmpItemToBuy.pricePTS != 0) {
                MyGeneralVarsContainer.myPoints -= tmpItemToBuy.pricePTS;
            }

            // Runs after the deduction so the dialog and the values refreshed through m show the
            // new balance.
            UpdateCashShoppingStatus();

            //Save to wardrobe items
            MyClothesListClass.AddClothItemToList(new ClothesItem(tmpItemToBuy.categoryMain, tmpItemToBuy.categorySub, tmpItemToBuy.itemID, tmpItemToBuy.itemColorID, tmpItemToBuy.itemStyle));

            //Update item states for purchasing and color options
            ResetShopButton(tmpShopButton, "item");
            // The button is first returned to the plain item look, then its price is replaced with
            // the owned icon, matching how owned items are built on the item page. The item is now
            // in the wardrobe list, so IfItemAlreadyOwned is true and later clicks on it only
            // preview.
            SetShopButtonOwned(tmpShopButton);
        }

        guiPanelShopConfirmPurchase.SetActive(false);
    }

    //SKIN TONE BUTTONS SECTION
    public void SetupSkinToneButtons() {
        // - 1+ COLORS
        guiSkinToneButtonColor1.onClick.RemoveAllListeners();
        // Each button passes a fixed tone from 1 to 4 with saveToDB true, so a click writes the
        // tone into the current description and saves it. The setup path passes false instead.
        guiSkinToneButtonColor1.onClick.AddListener(() => { ChangeSkinColor(1, true); });
        guiSkinToneButtonColor2.onClick.RemoveAllListeners();
        guiSkinToneButtonColor2.onClick.AddListener(() => { ChangeSkinColor(2, true); });
        guiSkinToneButtonColor3.onClick.RemoveAllListeners();
        guiSkinToneButtonColor3.onClick.AddListener(() => { ChangeSkinColor(3, true); });
        guiSkinToneButtonColor4.onClick.RemoveAllListeners();
        guiSkinToneButtonColor4.onClick.AddListener(() => { ChangeSkinColor(4, true); });
    }

    //MODIFY MasterAvatar model
    public void ChangeSkinColor(int tmpSkinColor, bool saveToDB)
    {
        //Change body colors
        Material tMat = Resources.Load("3DModels/AVATARS/" + this.gdC + "/BODY/" + this.gdS + "Body_1_mat_" + tmpSkinColor, typeof(Material)) as Material;
        // Loads the body material for the gender tokens and the tone; for example, female tone 3
        // loads 3DModels/AVATARS/FEMALE/BODY/femaleBody_1_mat_3.
        apg.myBody.GetComponent<SkinnedMeshRenderer>().material = tMat;
        // The skin goes into the description, and is saved, before the head below reads it.
        if (saveToDB)
        {
            MyAvatarDescriptions.AddSkinToDescription(MyAvatarDescriptions.myAvtrDescrCurrent, tmpSkinColor);
            // The save runs as a coroutine on the MyAvatarPanelClass component of this GameObject,
            // and its outcome is not awaited or checked here.
            StartCoroutine(gameObject.GetComponent<MyAvatarPanelClass>().SaveSkinToDB(MyAvatarDescriptions.myAvtrDescrCurrent, tmpSkinColor));
        }
        //Also change head color - to default face.
        ClothesItem tmpItem = MyAvatarDescriptions.GetItemFromDescription(MyAvatarDescriptions.myAvtrDescrCurrent, "myAvatarHead");
        // Reapplying the current head through ClothItemClicked with a null button reloads the face
        // material for the new tone. It also clears any highlighted shop button.
        ClothItemClicked(tmpItem.categoryMain, tmpItem.categorySub, tmpItem.itemID, tmpItem.itemColorID, tmpItem.itemStyle, 0, 0, null);
    }

    //SMALL BUTTONS RELATED SECTION
    private void ClothItemClicked (int tmpCategoryMain, int tmpCategorySub, int tmpItemID, int tmpItemColorID, int tmpItemStyle, int tmpItemPriceCDT, int tmpItemPriceCoins, GameObject tmpBtnGO)
        {
        // Previews an item on the avatar and manages the buy state of shop buttons. A purchase
        // opens only when this button is already the selected one and this exact colour is not
        // owned. Calls with a null button come from setup, skin changes and the none buttons, and
        // they only clear the highlight. After the selection logic, the item is always shown and
        // its material loaded, with tmpItemColorID choosing the material variant.
        if(tmpBtnGO == btnItemSelectedGO && btnItemSelectedGO != null && !this.IfItemAlreadyOwned(tmpCategoryMain, tmpCategorySub, tmpItemID, tmpItemColorID)) {
            //Open purchase confirmation panel
            OpenPurchaseConfirmPanel(new ShopClothesItem(tmpCategoryMain, tmpCategorySub, tmpItemID, tmpItemColorID, tmpItemStyle, tmpItemPriceCDT, tmpItemPriceCoins), tmpBtnGO);
            //Reset shop button graphics
            ResetShopButton(tmpBtnGO, "item");
            // Clearing the selection means a later click starts over with the highlight instead of
            // opening another confirmation straight away.
            btnItemSelectedGO = null;
        } else {
            //Standard graphics management for Shop buttons.
            if(tmpBtnGO == null && btnItemSelectedGO == null)
            {
                //No button pressed - nothing to reset
            } else if(tmpBtnGO == null && btnItemSelectedGO != null) {
                //Reset last pressed button and clear pressed button
                ResetShopButton(btnItemSelectedGO, "item");
                // tmpBtnGO is null here, so this empties the selection after the old button is
                // reset.
                btnItemSelectedGO = tmpBtnGO;
            } else if(tmpBtnGO != null && btnItemSelectedGO == null && !this.IfItemAlreadyOwned(tmpCategoryMain, tmpCategorySub, tmpItemID, tmpItemColorID)) {
                //Normal buy/buy more situation
                ResetShopButton(tmpBtnGO, "buy");
                // For example, a first click on an unowned red shirt: nothing was selected, so its
                // button turns to 'buy' and is remembered. A second click on it then meets the
                // first condition and opens the purchase. A first click on an owned item matches
                // none of these branches and leaves the selection empty, so it only previews.
                btnItemSelectedGO = tmpBtnGO;
            } else if (tmpBtnGO != null && btnItemSelectedGO != null) {
                //RESET both this is to make it possible clicking between items.
                ResetShopButton(btnItemSelectedGO, "item");
                if(!this.IfItemAlreadyOwned(tmpCategoryMain, tmpCategorySub, tmpItemID, tmpItemColorID)) {
                    // When moving between items, the old button goes back to the item look, and
                    // only an unowned new item gets the 'buy' look.
                    ResetShopButton(tmpBtnGO, "buy");
                }

                // An owned item still becomes the selected button, but it keeps the plain item
                // look. Clicking it again lands back here because the first condition rejects
                // owned items, so no purchase can open for it.
                btnItemSelectedGO = tmpBtnGO;
            }
        }

        //Apply new changes
        TurnOffAndDisplaySelectedItem(tmpCategoryMain, tmpCategorySub, tmpItemID);

        //MODIFY HEADS
        if (tmpCategoryMain == 1 && tmpCategorySub == 1)
        {
            //Model/Head
            Material tMat = Resources.Load("3DModels/AVATARS/" + this.gdC + "/FACE/" + this.gdS + "Head_" + tmpItemColorID + "_mat_" + MyAvatarDescriptions.GetSkinFromDescription(MyAvatarDescriptions.myAvtrDescrCurrent), typeof(Material)) as Material;
            // Head materials are chosen by tmpItemColorID together with the skin stored in the
            // description, so the face matches the body tone. For example, a female with colour 2
            // and skin 3 loads FEMALE/FACE/femaleHead_2_mat_3 onto the object keyed headModel_
            // plus the item ID. The closed-eye lids get the same material so that blinks match the
            // face.
            go = apg.GetHeads()["headModel_" + tmpItemID] as GameObject;
            go.GetComponent<Renderer>().material = tMat;
            apg.avtrEyeCloseL.GetComponent<Renderer>().material = tMat;
            apg.avtrEyeCloseR.GetComponent<Renderer>().material = tMat;
        }
        //MODIFY EYES
        if (tmpCategoryMain == 1 && tmpCategorySub == 2)
        {
            // Eye materials sit outside the gender folders and are chosen only by colour.
            // TurnOffAndDisplaySelectedItem has no eyes case, so eye objects are recoloured but
            // never switched.
            Material tMat = Resources.Load("3DModels/AVATARS/Materials/eye_color_" + tmpItemColorID, typeof(Material)) as Material;
            apg.avtrEyeL.GetComponent<Renderer>().material = tMat;
            apg.avtrEyeR.GetComponent<Renderer>().material = tMat;
        }
        //MODIFY SHORTHAIR
        if (tmpCategoryMain == 2 && tmpCategorySub == 1 && tmpItemID != 0)
        {
            // An item ID of 0 is the none choice. The material step is skipped for it, so no
            // object keyed with 0 is looked up, while TurnOffAndDisplaySelectedItem has already
            // hidden the group.
            Material tMat = Resources.Load("3DModels/AVATARS/" + this.gdC + "/HAIR/shortHair_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            go = apg.GetHairShort()["shortHair_" + tmpItemID] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tMat;
        }
        //MODIFY LONGHAIR
        if (tmpCategoryMain == 2 && tmpCategorySub == 2 && tmpItemID != 0)
        {
            Material tMat = Resources.Load("3DModels/AVATARS/" + this.gdC + "/HAIR/longHair_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            go = apg.GetHairLong()["longHair_" + tmpItemID] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tMat;
        }
        //MODIFY T-SHIRT
        if (tmpCategoryMain == 3 && tmpCategorySub == 1 && tmpItemID != 0)
        {
            // Material and object keys share the item ID; for example, T-shirt 4 in colour 2 for a
            // male loads MALE/TORSO/Tshirts/tshirt_4_mat_2 onto the object keyed tshirt_4.
            Material tMat = Resources.Load("3DModels/AVATARS/" + this.gdC + "/TORSO/Tshirts/tshirt_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            go = apg.GetTshirts()["tshirt_" + tmpItemID] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tMat;
        }
        //MODIFY SHIRT
        if (tmpCategoryMain == 3 && tmpCategorySub == 2 && tmpItemID != 0)
        {
            Material tMat = Resources.Load("3DModels/AVATARS/" + this.gdC + "/TORSO/Shirts/shirt_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            go = apg.GetShirts()["shirt_" + tmpItemID] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tMat;
        }
        //MODIFY PULLOVER
        if (tmpCategoryMain == 3 && tmpCategorySub == 3 && tmpItemID != 0)
        {
            Material tMat = Resources.Load("3DModels/AVATARS/" + this.gdC + "/TORSO/Pullovers/pullover_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            go = apg.GetPullovers()["pullover_" + tmpItemID] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tMat;
        }
        //MODIFY SWEATSHIRT
        if (tmpCategoryMain == 3 && tmpCategorySub == 4 && tmpItemID != 0)
        {
            Material tMat = Resources.Load("3DModels/AVATARS/" + this.gdC + "/TORSO/Sweatshirts/sweatshirt_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            go = apg.GetSweatshirts()["sweatshirt_" + tmpItemID] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tMat;
        }
        //MODIFY SHORT PANTS
        if (tmpCategoryMain == 4 && tmpCategorySub == 1 && tmpItemID != 0)
        {
            Material tMat = Resources.Load("3DModels/AVATARS/" + this.gdC + "/LEGS/legsShort_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            go = apg.GetLegsShort()["legsShort_" + tmpItemID] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tMat;
        }
        //MODIFY LONG PANTS
        if (tmpCategoryMain == 4 && tmpCategorySub == 2 && tmpItemID != 0)
        {
            Material tMat = Resources.Load("3DModels/AVATARS/" + this.gdC + "/LEGS/legsLong_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            go = apg.GetLegsLong()["legsLong_" + tmpItemID] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tMat;
        }
        //MODIFY SHOES
        if (tmpCategoryMain == 5 && tmpItemID != 0)
        {
            // Shoes are matched on categoryMain alone, so the sub-category is ignored. One
            // material is applied to both objects keyed shoe_N_L and shoe_N_R.
            Material tMat = Resources.Load("3DModels/AVATARS/" + this.gdC + "/SHOES/shoe_" + tmpItemID + "_mat_" + tmpItemColorID, typeof(Material)) as Material;
            go = apg.GetShoes()["shoe_" + tmpItemID + "_L"] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tMat;
            go = apg.GetShoes()["shoe_" + tmpItemID + "_R"] as GameObject;
            go.GetComponent<SkinnedMeshRenderer>().material = tMat;
        }
    }

    /// <summary>
    /// Switches visibility only; ClothItemClicked loads materials afterwards. For each slot it
    /// hides the groups that cannot be worn together with the new item and then shows the chosen
    /// object. With item ID 0, it only hides that item's own group. Heads have no none case, so a
    /// head ID is always looked up and shown.
    /// </summary>
    private void TurnOffAndDisplaySelectedItem(int tmpCategoryMain, int tmpCategorySub, int tmpItemID) {
        //Activate selected items in the 3D scene (use 'none' turn off these items).
        //HEAD
        if (tmpCategoryMain == 1 && tmpCategorySub == 1)
        {
            TurnOffHeads();
            go = apg.GetHeads()["headModel_" + tmpItemID] as GameObject;
            go.SetActive(true);
        }
        //HAIR
        if (tmpCategoryMain == 2 && tmpCategorySub == 1)
        {
            // Short and long hair exclude each other: choosing either one hides both groups first.
            // The none choice of one type hides only that type, so the other type stays visible.
            if (tmpItemID != 0)
            {
                TurnOffHairShort();
                TurnOffHairLong();
                go = apg.GetHairShort()["shortHair_" + tmpItemID] as GameObject;
                go.SetActive(true);
            }
            else
            {
                TurnOffHairShort();
            }
        }
        if (tmpCategoryMain == 2 && tmpCategorySub == 2)
        {
            if (tmpItemID != 0)
            {
                TurnOffHairShort();
                TurnOffHairLong();
                go = apg.GetHairLong()["longHair_" + tmpItemID] as GameObject;
                go.SetActive(true);
            }
            else
            {
                TurnOffHairLong();
            }
        }
        //TORSO
        if (tmpCategoryMain == 3 && tmpCategorySub == 1)
        {
            // A T-shirt hides T-shirts, shirts and pullovers but leaves sweatshirts on. Shirts and
            // pullovers hide all four torso groups, and a sweatshirt hides every torso group
            // except T-shirts.
            if (tmpItemID != 0)
            {
                TurnOffTshirts();
                TurnOffShirts();
                TurnOffPullovers();
                go = apg.GetTshirts()["tshirt_" + tmpItemID] as GameObject;
                go.SetActive(true);
            }
            else
            {
                TurnOffTshirts();
            }
        }
        if (tmpCategoryMain == 3 && tmpCategorySub == 2)
        {
            if (tmpItemID != 0)
            {
                TurnOffTshirts();
                TurnOffShirts();
                TurnOffPullovers();
                TurnOffSweatshirts();
                go = apg.GetShirts()["shirt_" + tmpItemID] as GameObject;
                go.SetActive(true);
            }
            else
            {
                TurnOffShirts();
            }
        }
        if (tmpCategoryMain == 3 && tmpCategorySub == 3)
        {
            if (tmpItemID != 0)
            {
                TurnOffTshirts();
                TurnOffShirts();
                TurnOffPullovers();
                TurnOffSweatshirts();
                go = apg.GetPullovers()["pullover_" + tmpItemID] as GameObject;
                go.SetActive(true);
            }
            else
            {
                TurnOffPullovers();
            }
        }
        if (tmpCategoryMain == 3 && tmpCategorySub == 4)
        {
            if (tmpItemID != 0)
            {
                TurnOffPullovers();
                TurnOffShirts();
                TurnOffSweatshirts();
                go = apg.GetSweatshirts()["sweatshirt_" + tmpItemID] as GameObject;
                go.SetActive(true);
            }
            else
            {
                TurnOffSweatshirts();
            }
        }
        //LEGS
        if (tmpCategoryMain == 4 && tmpCategorySub == 1)
        {
            // Short and long legwear exclude each other in the same way as hair, and the none
            // choice clears only its own group.
            if (tmpItemID != 0)
            {
                TurnOffLegsShort();
                TurnOffLegsLong();
                go = apg.GetLegsShort()["legsShort_" + tmpItemID] as GameObject;
                go.SetActive(true);
            }
            else
            {
                TurnOffLegsShort();
            }
        }
        if (tmpCategoryMain == 4 && tmpCategorySub == 2)
        {
            if (tmpItemID != 0)
            {
                TurnOffLegsShort();
                TurnOffLegsLong();
                go = apg.GetLegsLong()["legsLong_" + tmpItemID] as GameObject;
                go.SetActive(true);
            }
            else
            {
                TurnOffLegsLong();
            }
        }
        //SHOES
        if (tmpCategoryMain == 5)
        {
            if (tmpItemID != 0)
            {
                // Both shoe halves are hidden together, then the left and right objects of the
                // chosen pair are shown.
                TurnOffShoes();
                go = apg.GetShoes()["shoe_" + tmpItemID + "_L"] as GameObject;
                go.SetActive(true);
                go = apg.GetShoes()["shoe_" + tmpItemID + "_R"] as GameObject;
                go.SetActive(true);
            }
            else
            {
                TurnOffShoes();
            }
        }
    }

    /// <summary>
    /// Each TurnOff helper deactivates every object in one dictionary returned by apg, whether or
    /// not that object was visible. They run before a new item is shown, so at most the chosen
    /// object of a group is left active.
    /// </summary>
    private void TurnOffHeads() {
        foreach (GameObject gO in apg.GetHeads().Values)
        {
            gO.SetActive(false);
        }
    }
    private void TurnOffHairShort() {
        foreach (GameObject gO in apg.GetHairShort().Values)
        {
            gO.SetActive(false);
        }
    }   
    private void TurnOffHairLong() {
        foreach (GameObject gO in apg.GetHairLong().Values)
        {
            gO.SetActive(false);
        }
    }   
    private void TurnOffTshirts() {
        foreach (GameObject gO in apg.GetTshirts().Values)
        {
            gO.SetActive(false);
        }
    }   
    private void TurnOffShirts() {
        foreach (GameObject gO in apg.GetShirts().Values)
        {
            gO.SetActive(false);
        }
    }   
    private void TurnOffSweatshirts() {
        foreach (GameObject gO in apg.GetSweatshirts().Values)
        {
            gO.SetActive(false);
        }
    }   
    private void TurnOffPullovers() {
        foreach (GameObject gO in apg.GetPullovers().Values)
        {
            gO.SetActive(false);
        }
    }   
    private void TurnOffLegsShort() {
        foreach (GameObject gO in apg.GetLegsShort().Values)
        {
            gO.SetActive(false);
        }
    }   
    private void TurnOffLegsLong() {
        foreach (GameObject gO in apg.GetLegsLong().Values)
        {
            gO.SetActive(false);
        }
    }

    private void TurnOffShoes()
    {
        foreach (GameObject gO in apg.GetShoes().Values)
        {
            gO.SetActive(false);
        }
    }

    //UI SECTION
    private void ResetShopButton(GameObject tmpGO, string tmpMode) {
        // Sets which parts of a shop button are visible for one of five modes. "category" and
        // "noItem" show only the main label. "itemClean" hides labels, outline, buy button and
        // both price tags. "item" shows the item code and the lower price tag. "buy" shows the
        // outline, the buy button and the upper price tag. Any other mode string changes nothing.
        // tmpGO must be non-null, which is why ClothItemClicked checks before each call.
        ShopPanelButtonCategory shopBtn = tmpGO.GetComponent<ShopPanelButtonCategory>();
        if (tmpMode == "category")
        {
            shopBtn.btnItemCode.gameObject.SetActive(false);
            shopBtn.btnLabelMain.gameObject.SetActive(true);
            shopBtn.panelOutline.SetActive(false);
            shopBtn.buttonBuy.SetActive(false);
            shopBtn.panelPriceTag.SetActive(false);
            shopBtn.panelPriceTagTop.SetActive(false);
        }
        else if (tmpMode == "noItem")
        {//No upgrade category 
            shopBtn.btnItemCode.gameObject.SetActive(false);
            shopBtn.btnLabelMain.gameObject.SetActive(true);
            shopBtn.panelOutline.SetActive(false);
            shopBtn.buttonBuy.SetActive(false);
            shopBtn.panelPriceTag.SetActive(false);
            shopBtn.panelPriceTagTop.SetActive(false);
        }
        else if (tmpMode == "itemClean")
        {//item Clean
            shopBtn.btnItemCode.gameObject.SetActive(false);
            shopBtn.btnLabelMain.gameObject.SetActive(false);
            shopBtn.panelOutline.SetActive(false);
            shopBtn.buttonBuy.SetActive(false);
            shopBtn.panelPriceTag.SetActive(false);
            shopBtn.panelPriceTagTop.SetActive(false);
        }
        else if (tmpMode == "item")
        {//Normal item; ready to buy
            shopBtn.btnItemCode.gameObject.SetActive(true);
            shopBtn.btnLabelMain.gameObject.SetActive(false);
            shopBtn.panelOutline.SetActive(false);
            shopBtn.buttonBuy.SetActive(false);
            shopBtn.panelPriceTag.SetActive(true);
            shopBtn.panelPriceTagTop.SetActive(false);
        }
        else if (tmpMode == "buy")
        {//Item selected - buy it.
            shopBtn.btnItemCode.gameObject.SetActive(false);
            shopBtn.btnLabelMain.gameObject.SetActive(false);
            shopBtn.panelOutline.SetActive(true);
            shopBtn.buttonBuy.SetActive(true);
            shopBtn.panelPriceTag.SetActive(false);
            shopBtn.panelPriceTagTop.SetActive(true);
        }
    }

    /// <summary>
    /// Writes the price to both the lower and the upper tag so the 'item' and 'buy' looks show the
    /// same value. Cash is used when priceCDT is above zero; otherwise the coin price is shown,
    /// even when it is 0.
    /// </summary>
    private void SetShopButtonPrice(GameObject tmpGO, int tmpPriceCDT, int tmpPriceCoins)
    {
        ShopPanelButtonCategory shopBtn = tmpGO.GetComponent<ShopPanelButtonCategory>();
        if (tmpPriceCDT > 0)
        {//CASH purchase
            shopBtn.priceText.text = tmpPriceCDT.ToString();
            shopBtn.priceTextTop.text = tmpPriceCDT.ToString();
            shopBtn.priceIcon.sprite = Resources.Load("GUI/UI_Sprites/gui_PriceCash_icon", typeof(Sprite)) as Sprite;
            shopBtn.priceIconTop.sprite = Resources.Load("GUI/UI_Sprites/gui_PriceCash_icon", typeof(Sprite)) as Sprite;
        } else {//COIN purchase
            shopBtn.priceText.text = tmpPriceCoins.ToString();
            shopBtn.priceTextTop.text = tmpPriceCoins.ToString();
            shopBtn.priceIcon.sprite = Resources.Load("GUI/UI_Sprites/gui_PriceCoin_icon", typeof(Sprite)) as Sprite;
            shopBtn.priceIconTop.sprite = Resources.Load("GUI/UI_Sprites/gui_PriceCoin_icon", typeof(Sprite)) as Sprite;
        }
    }

    /// <summary>
    /// Blanks only the lower price text and swaps its icon. The upper tag keeps the old price, but
    /// that tag is visible only in 'buy' mode, which ClothItemClicked never sets for owned items.
    /// </summary>
    private void SetShopButtonOwned(GameObject tmpGO)
    {
        ShopPanelButtonCategory shopBtn = tmpGO.GetComponent<ShopPanelButtonCategory>();
        shopBtn.priceText.text = string.Empty;
        shopBtn.priceIcon.sprite = Resources.Load("GUI/Textures/gui_PriceOwned_icon", typeof(Sprite)) as Sprite;
    }

    private void SetShopButtonItemName(GameObject tmpGO, string tmpName)
    {
        ShopPanelButtonCategory shopBtn = tmpGO.GetComponent<ShopPanelButtonCategory>();
        // On item pages, the label is set to the item's category, sub-category, ID, colour and
        // style joined with dots.
        shopBtn.btnItemCode.text = tmpName;
    }

    /// <summary>
    /// Rebuilds the container as an item page for the current level and sub-level. In normal mode
    /// it adds a none button, except on head pages, and one button per distinct item; items with
    /// several colours collapse into one colour-group button. In colour-select mode it lists every
    /// colour of the chosen item. Each button is recorded for later destruction, and the back
    /// button is rewired only in normal mode.
    /// </summary>
    private void PopulateScrollContainerWithItems()
    {
        //Reset container
        DestroyButtonsList();
        //Empty duplicate list
        clothesDuplicateList.Clear();

        //Create none button
        if (currentMenuLevel != 1 && clothForColorCategory == 0)
        {
            // Head pages (level 1) get no none button, so faces and eyes cannot be removed from
            // this page.
            GameObject containerInstantiateButton = Instantiate(uiButtonPrefab_MainCategory);
            containerInstantiateButton.transform.SetParent(this.guiPanelShopButtonsContainer.transform, false);
            this.ResetShopButton(containerInstantiateButton, "noItem");
            // For example, on the short hair page the button is named btn_2_1_none.
            containerInstantiateButton.name = "btn_" + currentMenuLevel + "_" + currentMenuSubLevel + "_none";
            containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = "NONE";
            containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.fontSize = 21;
            containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnThumbnailMain.sprite = Resources.Load("3DModels/AVATARS/Textures/noItem_ico", typeof(Sprite)) as Sprite;
            containerButtonsList.Add(containerInstantiateButton);

            containerInstantiateButton.GetComponent<Button>().onClick.RemoveAllListeners();
            // Each none button calls ClothItemClicked with item ID 0 and a null button, so it
            // hides its group and clears any highlight without opening a purchase.
            if(currentMenuLevel == 2 && currentMenuSubLevel == 1)
            {//Short hair
                containerInstantiateButton.GetComponent<Button>().onClick.AddListener(() => { this.ClothItemClicked(2, 1, 0, 0, 0, 0, 0, null); });
            }
            if (currentMenuLevel == 2 && currentMenuSubLevel == 2)
            {//Long hair
                containerInstantiateButton.GetComponent<Button>().onClick.AddListener(() => { this.ClothItemClicked(2, 2, 0, 0, 0, 0, 0, null); });
            }
            if (currentMenuLevel == 3 && currentMenuSubLevel == 1)
            {//T-shirts
                containerInstantiateButton.GetComponent<Button>().onClick.AddListener(() => { this.ClothItemClicked(3, 1, 0, 0, 0, 0, 0, null); });
            }
            if (currentMenuLevel == 3 && currentMenuSubLevel == 2)
            {//Shirts
                containerInstantiateButton.GetComponent<Button>().onClick.AddListener(() => { this.ClothItemClicked(3, 2, 0, 0, 0, 0, 0, null); });
            }
            if (currentMenuLevel == 3 && currentMenuSubLevel == 3)
            {//Pullovers
                containerInstantiateButton.GetComponent<Button>().onClick.AddListener(() => { this.ClothItemClicked(3, 3, 0, 0, 0, 0, 0, null); });
            }
            if (currentMenuLevel == 3 && currentMenuSubLevel == 4)
            {//Sweatshirts
                containerInstantiateButton.GetComponent<Button>().onClick.AddListener(() => { this.ClothItemClicked(3, 4, 0, 0, 0, 0, 0, null); });
            }
            if (currentMenuLevel == 4 && currentMenuSubLevel == 1)
            {//Short
                containerInstantiateButton.GetComponent<Button>().onClick.AddListener(() => { this.ClothItemClicked(4, 1, 0, 0, 0, 0, 0, null); });
            }
            if (currentMenuLevel == 4 && currentMenuSubLevel == 2)
            {//Long
                containerInstantiateButton.GetComponent<Button>().onClick.AddListener(() => { this.ClothItemClicked(4, 2, 0, 0, 0, 0, 0, null); });
            }
            if (currentMenuLevel == 5)
            {//Shoes
                containerInstantiateButton.GetComponent<Button>().onClick.AddListener(() => { this.ClothItemClicked(5, 1, 0, 0, 0, 0, 0, null); });
            }
        }

        //Loop through avatar shoplist
        foreach (ShopClothesItem tmpItem in ShopAvatarItemListClass.shopAvatarClothesList)
        {
            // Only entries whose category and sub-category equal the current page are considered,
            // which also keeps GetThumbnailImagePath, built from the page, consistent with each
            // item.
            if (tmpItem.categoryMain == currentMenuLevel && tmpItem.categorySub == currentMenuSubLevel)
            {//Check that right category is displayed
                if (clothForColorCategory == 0)
                {//The normal way for selecting items
                    // In normal mode, the first colour of each ID and style in list order is the
                    // one shown. For example, with (3,1,4, colour 1) and (3,1,4, colour 2) in the
                    // same style, the first gets a button and is recorded, and the second matches
                    // it and is skipped.
                    if (this.IfClothItemAlreadyDisplayed(tmpItem.categoryMain, tmpItem.categorySub, tmpItem.itemID, tmpItem.itemStyle) && clothForColorCategory == 0) { continue; }
                } else {//Selecting a color of a specific item
                    // In colour-select mode, only entries matching all four stored fields pass.
                    // Every colour of that one item gets its own button, and the duplicate list is
                    // not consulted.
                    if (clothForColorCategory == tmpItem.categoryMain && clothForColorSubCategory == tmpItem.categorySub && clothForColorItemID == tmpItem.itemID && clothForColorItemStyle == tmpItem.itemStyle) { } else { continue; }
                }
                // The bool conversion of the loaded asset is Unity's null test, so an item whose
                // thumbnail resource cannot be found at the computed path gets no button. Instead,
                // m.DisplayModalMessagePopup is called with "update".
                if ((bool)Resources.Load(GetThumbnailImagePath(tmpItem.itemID, tmpItem.itemColorID)))
                {
                    GameObject tmpBtn = Instantiate(uiButtonPrefab_MainCategory);
                    tmpBtn.transform.SetParent(guiPanelShopButtonsContainer.transform, false);
                    tmpBtn.name = "btn_" + tmpItem.categoryMain + "_" + tmpItem.categorySub + "_" + tmpItem.itemID + "_" + tmpItem.itemColorID;

                    // An item that the shop list also holds in another colour, with the same ID
                    // and style, becomes a colour-group button in normal mode. It has no price or
                    // code, and a click enters colour-select mode instead of previewing. In
                    // colour-select mode every button is a normal item button.
                    if (this.IfClothItemHasMoreColors(tmpItem.categoryMain, tmpItem.categorySub, tmpItem.itemID, tmpItem.itemColorID, tmpItem.itemStyle) && clothForColorCategory == 0)
                    {//If item has more colors specify a 'Back'-button-like action.
                        this.ResetShopButton(tmpBtn, "itemClean");
                        tmpBtn.GetComponent<Button>().onClick.RemoveAllListeners();
                        tmpBtn.GetComponent<Button>().onClick.AddListener(() => { this.ClothItemClickedColorSelect(tmpItem.categoryMain, tmpItem.categorySub, tmpItem.itemID, tmpItem.itemStyle); });
                    } else {
                        this.ResetShopButton(tmpBtn, "item");
                        this.SetShopButtonItemName(tmpBtn, "Item: " + tmpItem.categoryMain + ". " + tmpItem.categorySub + ". " + tmpItem.itemID + ". " + tmpItem.itemColorID + ". " + tmpItem.itemStyle);
                        //Check if already owned
                        if (this.IfItemAlreadyOwned(tmpItem.categoryMain, tmpItem.categorySub, tmpItem.itemID, tmpItem.itemColorID))
                        {
                            // Ownership is checked per colour, so one colour of an item can show
                            // owned while another colour still shows its price.
                            this.SetShopButtonOwned(tmpBtn);
                        } else {
                            this.SetShopButtonPrice(tmpBtn, tmpItem.priceCDT, tmpItem.pricePTS);
                        }
                        tmpBtn.GetComponent<Button>().onClick.RemoveAllListeners();
                        // The button passes itself so ClothItemClicked can tell a repeat click on
                        // the selected button from a click on a new one.
                        tmpBtn.GetComponent<Button>().onClick.AddListener(() => { ClothItemClicked(tmpItem.categoryMain, tmpItem.categorySub, tmpItem.itemID, tmpItem.itemColorID, tmpItem.itemStyle, tmpItem.priceCDT, tmpItem.pricePTS, tmpBtn); });
                    }
                    //Place the image in button. tmpItem.itemID
                    tmpBtn.GetComponent<ShopPanelButtonCategory>().btnThumbnailMain.sprite = Resources.Load(this.GetThumbnailImagePath(tmpItem.itemID, tmpItem.itemColorID), typeof(Sprite)) as Sprite;
                    containerButtonsList.Add(tmpBtn);
                    // Recorded with its colour, but IfClothItemAlreadyDisplayed compares only ID
                    // and style, so later colours of this item are skipped.
                    clothesDuplicateList.Add(new ClothesItem(tmpItem.categoryMain, tmpItem.categorySub, tmpItem.itemID, tmpItem.itemColorID, tmpItem.itemStyle));
                } else {
                    //This should never happen. 
                    m.DisplayModalMessagePopup("update");
                }
            }
        }

        // Puts the content back at its start position after each rebuild, so a new page does not
        // open scrolled to where the old one was.
        guiPanelShopButtonsContainer.transform.localPosition = zeroVect3;

        //Top back button implementation.
        if (this.clothForColorCategory == 0)
        {//Only execute if not in color select mode.
            this.guiButtonBack.gameObject.SetActive(true);
            this.guiButtonBack.onClick.RemoveAllListeners();
            // Back targets: a sub-level of 0 points to MAIN. On item pages only gadgets (level 6)
            // reach that case, because ButtonClicked sets a non-zero sub-level for levels 1 to 5.
            // The checks below then send, for example, level 2 sub-level 1 back to the HAIR list.
            // Shoes go back to MAIN because they have no sub-category list.
            if (this.currentMenuSubLevel == 0)
            {//Back to main
                this.guiButtonBack.onClick.AddListener(() => { this.ButtonClicked("MAIN"); });
            }
            if (this.currentMenuLevel == 1)
            {//Back to head category
                this.guiButtonBack.onClick.AddListener(() => { this.ButtonClicked("HEAD"); });
            }
            if (this.currentMenuLevel == 2) {
                this.guiButtonBack.onClick.AddListener(() => { this.ButtonClicked("HAIR"); });
            }
            if (this.currentMenuLevel == 3)
            {//Back to TORSO category
                this.guiButtonBack.onClick.AddListener(() => { this.ButtonClicked("TORSO"); });
            }
            if (this.currentMenuLevel == 4)
            {//Back to LEGS category
                this.guiButtonBack.onClick.AddListener(() => { this.ButtonClicked("LEGS"); });
            }
            if (this.currentMenuLevel == 5)
            {//Back to main from SHOES category
                this.guiButtonBack.onClick.AddListener(() => { this.ButtonClicked("MAIN"); });
            }
        }
    }

    //MODIFY ICON PATHS DEPENDING ON SUB-CATEGORY
    private string GetThumbnailImagePath(int itemID, int itemColorID) {
        // Builds an item thumbnail's Resources path from the current page, not from the item's own
        // categories, so callers must be on that item's page. The level and sub-level pairs do not
        // overlap, so at most one branch sets the path, and an unlisted pair such as gadgets
        // leaves it empty. For example, level 3, sub-level 2, item 5, colour 1 for a male gives
        // 3DModels/AVATARS/MALE/TORSO/Shirts/shirt_5_ico_1.
        string tmpImgPath = string.Empty;
        if(currentMenuLevel == 1 && currentMenuSubLevel == 1)
        {//Faces
            tmpImgPath = "3DModels/AVATARS/" + this.gdC + "/FACE/head_" + itemID + "_ico_" + itemColorID;
        }
        if (currentMenuLevel == 1 && currentMenuSubLevel == 2)
        {//Eyes - only have one style of eyes currently.
            // Eye icons sit outside the gender folders and ignore itemID, so only the colour
            // selects them.
            tmpImgPath = "3DModels/AVATARS/Textures/eye_ico_" + itemColorID;
        }
        if (currentMenuLevel == 2 && currentMenuSubLevel == 1)
        {//Short Hair
            tmpImgPath = "3DModels/AVATARS/" + this.gdC + "/HAIR/shortHair_" + itemID + "_ico_" + itemColorID;
        }
        if (currentMenuLevel == 2 && currentMenuSubLevel == 2)
        {//Long Hair
            tmpImgPath = "3DModels/AVATARS/" + this.gdC + "/HAIR/longHair_" + itemID + "_ico_" + itemColorID;
        }
        if (currentMenuLevel == 2 && currentMenuSubLevel == 3)
        {//Headwear
            tmpImgPath = "3DModels/AVATARS/" + this.gdC + "/HAIR/headWear_" + itemID + "_ico_" + itemColorID;
        }
        if (currentMenuLevel == 3 && currentMenuSubLevel == 1)
        {//T-Shirts
            tmpImgPath = "3DModels/AVATARS/" + this.gdC + "/TORSO/Tshirts/tshirt_" + itemID + "_ico_" + itemColorID;
        }
        if (currentMenuLevel == 3 && currentMenuSubLevel == 2)
        {//Shirts
            tmpImgPath = "3DModels/AVATARS/" + this.gdC + "/TORSO/Shirts/shirt_" + itemID + "_ico_" + itemColorID;
        }
        if (currentMenuLevel == 3 && currentMenuSubLevel == 3)
        {//Pullovers
            tmpImgPath = "3DModels/AVATARS/" + this.gdC + "/TORSO/Pullovers/pullover_" + itemID + "_ico_" + itemColorID;
        }
        if (currentMenuLevel == 3 && currentMenuSubLevel == 4)
        {//Sweatshirts
            tmpImgPath = "3DModels/AVATARS/" + this.gdC + "/TORSO/Sweatshirts/sweatshirt_" + itemID + "_ico_" + itemColorID;
        }
        if (currentMenuLevel == 3 && currentMenuSubLevel == 5)
        {//Jackets
            tmpImgPath = "3DModels/AVATARS/" + this.gdC + "/TORSO/Jackets/jacket_" + itemID + "_ico_" + itemColorID;
        }
        if (currentMenuLevel == 4 && currentMenuSubLevel == 1)
        {//Short pants
            tmpImgPath = "3DModels/AVATARS/" + this.gdC + "/LEGS/legsShort_" + itemID + "_ico_" + itemColorID;
        }
        if (currentMenuLevel == 4 && currentMenuSubLevel == 2)
        {//Long pants
            tmpImgPath = "3DModels/AVATARS/" + this.gdC + "/LEGS/legsLong_" + itemID + "_ico_" + itemColorID;
        }
        if (currentMenuLevel == 5)
        {//Shoes
            tmpImgPath = "3DModels/AVATARS/" + this.gdC + "/SHOES/shoe_" + itemID + "_ico_" + itemColorID;
        }
        return tmpImgPath;
    }

    /// <summary>
    /// Enters colour-select mode by storing the item's categories, ID and style, then rebuilds the
    /// same page. The mode is left only through ButtonClicked, where any click clears these fields.
    /// currentMenuCategory is not changed, so the label stays the same.
    /// </summary>
    private void ClothItemClickedColorSelect (int tmpCategoryMain, int tmpCategorySub, int tmpItemID, int tmpItemStyle)
    {
        print("ClothItemClickedColorSelect");
        //Load /old inventory panel with active item within same collection - showing color differences.
        clothForColorCategory = tmpCategoryMain;
        clothForColorSubCategory = tmpCategorySub;
        clothForColorItemID = tmpItemID;
        clothForColorItemStyle = tmpItemStyle;
        PopulateScrollContainerWithItems();
    }

    //Compare to items.
    private bool IfItemAlreadyOwned (int tmpCategoryMain, int tmpCategorySub, int tmpItemID, int tmpItemColorID)
    {
        // Scans the wardrobe list in order and stops at the first match. Ownership compares
        // category, sub-category, ID and colour but not style. An empty list gives false, so every
        // item then shows as unowned.
        bool tResult = false;
        foreach (ClothesItem tmpItem in MyClothesListClass.myClothesList)
        {
            if (tmpItem.categoryMain == tmpCategoryMain && tmpItem.categorySub == tmpCategorySub && tmpItem.itemID == tmpItemID && tmpItem.itemColorID == tmpItemColorID)
            {
                tResult = true; break;
            }
        }
        return tResult;
    }

    //Compare to items.
    private bool IfClothItemAlreadyDisplayed(int tmpCategoryMain, int tmpCategorySub, int tmpItemID, int tmpItemStyle)
    {
        // Compares ID and style but not colour, which is what merges colour variants into one
        // button; it is only consulted in normal mode.
        bool tResult = false;
        foreach (ClothesItem tmpItem in clothesDuplicateList)
        {
            if (tmpItem.categoryMain == tmpCategoryMain && tmpItem.categorySub == tmpCategorySub && tmpItem.itemID == tmpItemID && tmpItem.itemStyle == tmpItemStyle)
            {
                tResult = true; break;
            }
        }
        return tResult;
    }

    //Compare to items.
    private bool IfClothItemHasMoreColors(int tmpCategoryMain, int tmpCategorySub, int tmpItemID, int tmpItemColorID, int tmpItemStyle)
    {
        // True when the shop list holds the same item and style in a different colour. It scans
        // the whole shop list, not just the current page. For example, an item listed only in
        // colour 1 returns false and gets a normal button.
        bool tResult = false;
        foreach (ShopClothesItem tmpItem in ShopAvatarItemListClass.shopAvatarClothesList)
        {
            if (tmpItem.categoryMain == tmpCategoryMain && tmpItem.categorySub == tmpCategorySub && tmpItem.itemID == tmpItemID && tmpItem.itemColorID != tmpItemColorID && tmpItem.itemStyle == tmpItemStyle)
            {
                tResult = true; break;
            }
        }
        return tResult;
    }

    //CONTAINER SECTION
    private void PopulateScrollContainer()
    {
        // Rebuilds the container as a category page from the CategoryListClass entry for
        // currentMenuLevel, adding one button per key in that collection's iteration order. Each
        // known key gets an icon and a localised label; a key with no case here gets an empty icon
        // path and keeps the prefab's label text. Every button sends its key to ButtonClicked,
        // which decides whether the next page is another list or an item page.
        DestroyButtonsList();

        //Loop through Category List
        foreach (string tCatName in CategoryListClass.ReturnCatList(currentMenuLevel).Keys)
        {
            // Dresses are skipped when myGender is 1, so on that path sub-level 6 of the torso
            // list cannot be reached from the category buttons.
            if (tCatName == "Dresses" && MyGeneralVarsContainer.myGender == 1) { continue; }//Exclude dresses if user is male.

            GameObject containerInstantiateButton = Instantiate(uiButtonPrefab_MainCategory);
            containerInstantiateButton.transform.SetParent(this.guiPanelShopButtonsContainer.transform, false);
            containerInstantiateButton.name = "btn_" + tCatName;
            this.ResetShopButton(containerInstantiateButton, "category");
            string tmpImgPath = string.Empty;
            if(tCatName == "HEAD") {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryHead";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_CategoryHead");//"HEAD";
            }
            if (tCatName == "Faces") {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryHead";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryFaces");//"Faces";
            }
            if (tCatName == "Eyes")
            {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryHead";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryEyes");//"Eyes";
            }
            if (tCatName == "HAIR")
            {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryHair";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_CategoryHair");//"HAIR";
            }
            if (tCatName == "Short Hair") {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryHair";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryShortHair");//"Short Hair";
            }
            if (tCatName == "Long Hair")
            {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryHair";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryLongHair");//"Long Hair";
            }
            if (tCatName == "Headwear")
            {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryHair";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryHeadwear");//"Headwear";
            }
            if (tCatName == "TORSO")
            {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryTorso";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_CategoryTorso");//"TORSO";
            }
            if (tCatName == "T-Shirts")
            {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryTorso";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryTorsTshirts");//"T-Shirts";
            }
            if (tCatName == "Shirts") {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryTorso";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryTorsShirts");//"Shirts";
            }
            if (tCatName == "Pullovers") {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryTorso";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryTorsPullovers");//"Pullovers";
            }
            if (tCatName == "Sweatshirts") {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryTorso";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryTorsSweatshirts");//"Sweatshirts";
            }
            if (tCatName == "Jackets") {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryTorso";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryTorsJackets");//"Jackets";
            }
            if (tCatName == "Dresses")
            {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryTorso";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryTorsDresses");//"Dresses";
            }
            if (tCatName == "LEGS") {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryLegs";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_CategoryLegs"); //"LEGS";
            }
            if (tCatName == "Short") {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryLegs";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryLegsShort");//"Short";
            }
            if (tCatName == "Long") {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryLegs";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_SubCategoryLegsLong");//"Long";
            }
            if (tCatName == "SHOES") {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryShoes";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_CategoryShoes");//"SHOES";
            }
            if (tCatName == "GADGETS") {
                tmpImgPath = "3DModels/AVATARS/CategoryIcons/categoryGadgets";
                containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnLabelMain.text = MyLocale.GetText("AC_CategoryGadgets");//"GADGETS";
            }
            containerInstantiateButton.GetComponent<ShopPanelButtonCategory>().btnThumbnailMain.sprite = Resources.Load(tmpImgPath, typeof(Sprite)) as Sprite;
            containerButtonsList.Add(containerInstantiateButton);
            containerInstantiateButton.GetComponent<Button>().onClick.RemoveAllListeners();
            // Each button reports its own category key, which ButtonClicked matches against the
            // same names used above.
            containerInstantiateButton.GetComponent<Button>().onClick.AddListener(() => { ButtonClicked(tCatName); });
        }

        guiPanelShopButtonsContainer.transform.localPosition = zeroVect3;
        // Only the top page (level 0) hides the back button. Every sub-category list goes straight
        // back to MAIN.
        if(currentMenuLevel == 0) {
            this.guiButtonBack.gameObject.SetActive(false);
        } else {
            this.guiButtonBack.gameObject.SetActive(true);
            this.guiButtonBack.onClick.RemoveAllListeners();
            this.guiButtonBack.onClick.AddListener(() => { this.ButtonClicked("MAIN"); });
        }
        ChangeCategoryLabel();
    }

    //Change label on panel
    private void ChangeCategoryLabel()
    {
        // The leading space is part of every label written here, including the fixed setup text.
        this.guiTextCategoryLabel.text = " " + currentMenuCategory;
    }

    //CONTROLLERS SECTION
    //OnClick event
    private void ButtonClicked(string tmpName)
    {
        //Turn off sub elements visibility
        this.guiSkinTonePanel.SetActive(false);

        // Navigates by name. Each known name sets the level, sub-level and label, then builds a
        // category page when the sub-level is 0, and otherwise an item page (gadgets excepted). In
        // colour-select mode the name is ignored: any click, usually the back button, clears the
        // colour fields and rebuilds the normal item page of the same sub-category. An unknown
        // name still hides the skin tone panel and refreshes the label.
        if (this.clothForColorCategory == 0)
        {//Only use event if Color category are not activated.
            if (tmpName == "MAIN")
            {//Go back to Main categories
                currentMenuLevel = 0;
                currentMenuSubLevel = 0;
                currentMenuCategory = MyLocale.GetText("AC_SelectCategory") + " :";
                this.PopulateScrollContainer();
            }
            if (tmpName == "HEAD")
            {//Go to Head category
                currentMenuLevel = 1;
                currentMenuSubLevel = 0;
                currentMenuCategory = MyLocale.GetText("AC_CategoryHead") + " :";
                this.PopulateScrollContainer();
            }
            if (tmpName == "Faces")
            {//Go to Faces Sub-category
                // Only the faces page shows the skin tone buttons. Every navigation hides them
                // first, so leaving faces hides them again.
                this.guiSkinTonePanel.SetActive(true);
                currentMenuLevel = 1;
                currentMenuSubLevel = 1;
                currentMenuCategory = MyLocale.GetText("AC_CategoryHead") + " / " + MyLocale.GetText("AC_SubCategoryFaces") + " :";
                this.PopulateScrollContainerWithItems();
            }
            if (tmpName == "Eyes")
            {//Go to Eyes Sub-category
                currentMenuLevel = 1;
                currentMenuSubLevel = 2;
                currentMenuCategory = MyLocale.GetText("AC_CategoryHead") + " / " + MyLocale.GetText("AC_SubCategoryEyes") + " :";
                this.PopulateScrollContainerWithItems();
            }
            if (tmpName == "HAIR")
            {//Go to HAIR category
                currentMenuLevel = 2;
                currentMenuSubLevel = 0;
                currentMenuCategory = MyLocale.GetText("AC_CategoryHair") + " :";
                this.PopulateScrollContainer();
            }
            if (tmpName == "Short Hair")
            {//Go to Short Hair Sub-category
                currentMenuLevel = 2;
                currentMenuSubLevel = 1;
                currentMenuCategory = MyLocale.GetText("AC_CategoryHair") + " / " + MyLocale.GetText("AC_SubCategoryShortHair") + " :";
                this.PopulateScrollContainerWithItems();
            }
            if (tmpName == "Long Hair")
            {//Go to Long Hair Sub-category
                currentMenuLevel = 2;
                currentMenuSubLevel = 2;
                currentMenuCategory = MyLocale.GetText("AC_CategoryHair") + " / " + MyLocale.GetText("AC_SubCategoryLongHair") + " :";
                this.PopulateScrollContainerWithItems();
            }
            if (tmpName == "Headwear")
            {//Go to Headwear Sub-category
                currentMenuLevel = 2;
                currentMenuSubLevel = 3;
                currentMenuCategory = MyLocale.GetText("AC_CategoryHair") + " / " + MyLocale.GetText("AC_SubCategoryHeadwear") + " :";
                this.PopulateScrollContainerWithItems();
            }
            if (tmpName == "TORSO")
            {//Go to TORSO category
                currentMenuLevel = 3;
                currentMenuSubLevel = 0;
                currentMenuCategory = MyLocale.GetText("AC_CategoryTorso") + " :";
                this.PopulateScrollContainer();
            }
            if (tmpName == "T-Shirts")
            {//Go to T-Shirt Sub-category
                currentMenuLevel = 3;
                currentMenuSubLevel = 1;
                currentMenuCategory = MyLocale.GetText("AC_CategoryTorso") + " / " + MyLocale.GetText("AC_SubCategoryTorsTshirts") + " :";
                this.PopulateScrollContainerWithItems();
            }
            if (tmpName == "Shirts")
            {//Go to Shirt Sub-category
                currentMenuLevel = 3;
                currentMenuSubLevel = 2;
                currentMenuCategory = MyLocale.GetText("AC_CategoryTorso") + " / " + MyLocale.GetText("AC_SubCategoryTorsShirts") + " :";
                this.PopulateScrollContainerWithItems();
            }
            if (tmpName == "Pullovers")
            {//Go to Pullovers Sub-category
                currentMenuLevel = 3;
                currentMenuSubLevel = 3;
                currentMenuCategory = MyLocale.GetText("AC_CategoryTorso") + " / " + MyLocale.GetText("AC_SubCategoryTorsPullovers") + " :";
                this.PopulateScrollContainerWithItems();
            }
            if (tmpName == "Sweatshirts")
            {//Go to Sweatshirts Sub-category
                currentMenuLevel = 3;
                currentMenuSubLevel = 4;
                currentMenuCategory = MyLocale.GetText("AC_CategoryTorso") + " / " + MyLocale.GetText("AC_SubCategoryTorsSweatshirts") + " :";
                this.PopulateScrollContainerWithItems();
            }
            if (tmpName == "Jackets")
            {//Go to Jackets
                currentMenuLevel = 3;
                currentMenuSubLevel = 5;
                currentMenuCategory = MyLocale.GetText("AC_CategoryTorso") + " / " + MyLocale.GetText("AC_SubCategoryTorsJackets") + " :";
                this.PopulateScrollContainerWithItems();
            }
            if (tmpName == "Dresses")
            {//Go to Dresses
                currentMenuLevel = 3;
                currentMenuSubLevel = 6;
                currentMenuCategory = MyLocale.GetText("AC_CategoryTorso") + " / " + MyLocale.GetText("AC_SubCategoryTorsDresses") + " :";
                this.PopulateScrollContainerWithItems();
            }
            if (tmpName == "LEGS")
            {//Go to LEGS category
                currentMenuLevel = 4;
                currentMenuSubLevel = 0;
                currentMenuCategory = MyLocale.GetText("AC_CategoryLegs") + " :";
                this.PopulateScrollContainer();
            }
            if (tmpName == "Short")
            {//Go to Short Sub-category
                currentMenuLevel = 4;
                currentMenuSubLevel = 1;
                currentMenuCategory = MyLocale.GetText("AC_CategoryLegs") + " / " + MyLocale.GetText("AC_SubCategoryLegsShort") + " :";
                this.PopulateScrollContainerWithItems();
            }
            if (tmpName == "Long")
            {//Go to Long Sub-category
                currentMenuLevel = 4;
                currentMenuSubLevel = 2;
                currentMenuCategory = MyLocale.GetText("AC_CategoryLegs") + " / " + MyLocale.GetText("AC_SubCategoryLegsLong") + " :";
                this.PopulateScrollContainerWithItems();
            }
            if (tmpName == "SHOES")
            {//Go to SHOES category
                currentMenuLevel = 5;
                // Shoes go straight to an item page with sub-level 1, which
                // PopulateScrollContainerWithItems uses to filter entries; there is no shoe
                // sub-category list.
                currentMenuSubLevel = 1;
                currentMenuCategory = MyLocale.GetText("AC_CategoryShoes") + " :";
                this.PopulateScrollContainerWithItems();
            }
            if (tmpName == "GADGETS")
            {//Go to GADGETS category
                // Gadgets open an item page at sub-level 0, so its items must be listed with
                // categorySub 0 to pass the page filter.
                currentMenuLevel = 6;
                currentMenuSubLevel = 0;
                currentMenuCategory = MyLocale.GetText("AC_CategoryGadgets") + " :";
                this.PopulateScrollContainerWithItems();
            }
        } else {
            // Leaves colour-select mode while keeping the current level and sub-level, so the
            // rebuilt page is the collapsed item list the colour group came from.
            this.clothForColorCategory = 0; this.clothForColorSubCategory = 0; this.clothForColorItemID = 0; this.clothForColorItemStyle = 0;
            this.PopulateScrollContainerWithItems();
        }
        ChangeCategoryLabel();
    }

    /// <summary>
    /// Unity defers Destroy until the end of the frame, so old buttons still exist while the new
    /// page is being added in the same call. Clearing the list stops them from being destroyed
    /// again on the next rebuild.
    /// </summary>
    private void DestroyButtonsList()
    {
        foreach (GameObject go in containerButtonsList)
        {
            Destroy(go);
        }
        containerButtonsList.Clear();
    }

    private void CloseShopPanel()
    {
        // Close button handler; the request is passed on to CloseShopPanel on m.
        m.CloseShopPanel();
    }

    //EYE BLINKING SECTION 
    //Close open Eyes with an animation
    private void EyeBlinker()
    {
        // The integer Random.Range excludes its upper bound and returns 0 or 1, so each 3-second
        // tick has a one-in-two chance of a blink.
        if (Random.Range(0, 2) == 1)
        {
            // Started by name, so the coroutine must remain a method of this class called
            // InitiateEyeBlink.
            StartCoroutine("InitiateEyeBlink");
        }
    }

    /// <summary>
    /// A blink closes the eyes for 0.12 seconds. One time in six (Random.Range(0, 6) returns 0 to
    /// 5) a second blink follows 0.3 seconds later, so a double blink lasts about 0.54 seconds,
    /// well inside the 3-second repeat.
    /// </summary>
    IEnumerator InitiateEyeBlink()
    {
        //Blink
        CloseOpenEyes(true);
        yield return new WaitForSeconds(0.12f);
        CloseOpenEyes(false);

        //Random Double Blink
        if (Random.Range(0, 6) == 1)
        {
            yield return new WaitForSeconds(0.3f);
            //Blink 2
            CloseOpenEyes(true);
            yield return new WaitForSeconds(0.12f);
            CloseOpenEyes(false);
        }
    }

    //Activate Deactivate Eyes 
    private void CloseOpenEyes(bool tmpActive)
    {
        // The closed state shows the closed lids and closed lashes and hides the open lashes on
        // both sides; the open state reverses all six. The eyeball objects are never toggled here.
        if (tmpActive == true)
        {//Close Eyes totally
            apg.avtrEyeCloseL.SetActive(true);
            apg.avtrEyeLasheL.SetActive(false);
            apg.avtrEyeLasheCloseL.SetActive(true);
            apg.avtrEyeCloseR.SetActive(true);
            apg.avtrEyeLasheR.SetActive(false);
            apg.avtrEyeLasheCloseR.SetActive(true);
        }
        else
        {//Open up again and remove closed eyes
            apg.avtrEyeCloseL.SetActive(false);
            apg.avtrEyeLasheL.SetActive(true);
            apg.avtrEyeLasheCloseL.SetActive(false);
            apg.avtrEyeCloseR.SetActive(false);
            apg.avtrEyeLasheR.SetActive(true);
            apg.avtrEyeLasheCloseR.SetActive(false);
        }
    }
}
