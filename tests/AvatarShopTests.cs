/*
 * Drives the avatar panel and the shop by clicking named buttons through Host, then checks three
 * things side by side: which model parts are active, the outfit description the game holds, and
 * the outfit, cash and points the web services in WebServices keep, read back over uty_AvtrRead
 * and uty_ProfileRead. Each test starts from Play.SignedIn, so a new account begins with StartCash
 * 25, StartPoints 300 and the default outfit. Web state is checked inside Play.Until, which takes
 * a condition rather than a value, so a save need not have arrived when the click returns.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Jobs of the avatar panel and the shop (MyAvatarPanelClass, AvatarInPanelDragRotate,
// ShopPanelClass), played from the city's My Avatar and shop buttons.
public class AvatarShopTests
{
    /// <summary>Clicks the buttons in turn, a frame after each, as a person does.</summary>
    static string Click(params string[] names)
    {
        // Joins what each click reports, so one assertion can look for a line shown by any click
        // in the sequence; the frame after each click lets the panel react before the next button
        // is looked up.
        string changes = "";
        foreach (var name in names)
        {
            changes += Host.Click(name);
            Host.Frame();
        }
        return changes;
    }

    /// <summary>
    /// Only active objects are searched, so Worn is false both for a part that is hidden and for
    /// one that does not exist.
    /// </summary>
    static GameObject Part(string name) => EngineHost.ActiveObjects().FirstOrDefault(g => g.name == name);

    static bool Worn(string name) => Part(name) != null;

    /// <summary>
    /// Throws if the part is not active, as Part then gives null.
    /// </summary>
    static string Material(string name) => Part(name).GetComponent<Renderer>().material.name;

    /// <summary>
    /// Reads description 1, the one Outfit in WebServices also serves, as a dotted
    /// main.sub.item.colour.style string such as "2.1.0.0.0".
    /// </summary>
    static string Described(string part) => MyAvatarDescriptions.GetItemFromDescriptionAsString(1, part);

    /// <summary>The outfit the web stand-in keeps: slot a (skin) and b to o, as uty_AvtrRead answers.</summary>
    static string Saved(char slot) => Regex.Match(Play.Web("uty_AvtrRead", new Dictionary<string, string> { ["I"] = LoginCredentials.sessionID }),
        " " + slot + "=\"([^\"]*)\"").Groups[1].Value;

    /// <summary>
    /// Gives null when no shown line starts with the name, which the tests use to tell that a
    /// dialog such as the purchase confirmation has closed.
    /// </summary>
    static string Line(string name) => Host.Show().Split('\n').FirstOrDefault(l => l.Trim().StartsWith(name))?.Trim();

    [Fact]
    public void MyAvatarDressesUndressesAndSavesTheOutfitAndSkin()
    {
        Play.SignedIn();
        string city = Click("guiButtonMyAvatar");

        // The default account gets the male rig and, from Clothes.DefaultOutfit, short hair, a
        // T-shirt, long legs and shoes, with body material 1.
        Assert.True(Worn("avatarMaleRIG") && !Worn("avatarFemaleRIG"));
        Assert.True(Worn("shortHair_1") && Worn("tshirt_1") && Worn("legsLong_1") && Worn("shoe_1_L"));
        Assert.Equal("maleBody_1_mat_1", Material("body"));
        Assert.Contains("[btn_TORSO] TORS", city);
        // The male torso list has no Dresses button; the female test below finds one.
        Assert.DoesNotContain("btn_Dresses", Click("btn_TORSO"));
        Assert.Contains("[btn_5_1_1_1] Item: 5. 1. 1. 1. 0", Click("guiButtonBack", "btn_SHOES"));

        // The none button hides short hair and stores item 0 as "2.1.0.0.0", the form that
        // Register leaves out of the wardrobe.
        Click("guiButtonBack", "btn_HAIR", "btn_Short Hair", "btn_2_1_none");
        Assert.False(Worn("shortHair_1"));
        Assert.Equal("2.1.0.0.0", Described("myAvatarHairShort"));
        Click("btn_2_1_1_1");
        Assert.True(Worn("shortHair_1"));
        Click("btn_2_1_none");

        Assert.Contains("guiTextCategoryLabel:  GŁOWA / Twarze :", Click("guiButtonBack", "guiButtonBack", "btn_HEAD", "btn_Faces"));
        // Skin tone 3 switches both the body and the head material from 1 to 3.
        Click("guiSkinToneButtonColor3");
        Assert.Equal("maleBody_1_mat_3", Material("body"));
        Assert.Equal("maleHead_1_mat_3", Material("headModel_1"));
        Assert.Contains("guiTextCategoryLabel:  GŁOWA :", Click("guiButtonBack"));
        Assert.Contains("[guiButtonMyAvatar]", Click("guiButtonBack", "guiButtonCloseAvatarCustomize"));
        // After the panel closes, the web outfit must come to hold skin 3 in slot a and short hair
        // item 0 in slot d, the values just chosen.
        Play.Until(() => Saved('a') == "3" && Saved('d') == "2.1.0.0.0");

        // The room dresses the player's avatar from the saved outfit.
        var avatar = Play.EnterRoom().myAvatar.GetComponent<AvatarPartsGrabber>();
        // The room's avatar shows skin 3 and no short hair while the T-shirt stays, matching the
        // web outfit.
        Play.Until(() => avatar.myBody.GetComponent<Renderer>().material?.name == "maleBody_1_mat_3");
        Assert.False(avatar.myAvatarHairShort["shortHair_1"].activeSelf);
        Assert.True(avatar.myAvatarTshirts["tshirt_1"].activeSelf);
    }

    [Fact]
    public void DraggingSidewaysTurnsBothRigsAndAShortMoveDoesNot()
    {
        Play.SignedIn();
        Click("guiButtonMyAvatar");
        var parts = GameObject.Find("MngrCity").GetComponent<AvatarPartsGrabber>();

        // A sideways drag of 100 turns both rigs together, to 167 degrees about y; a drag of 8
        // then leaves them there.
        Host.Drag("DragArea", 100, 0);
        Assert.Equal(167, parts.avatarMaleRIG.transform.localEulerAngles.y, 1);
        Assert.Equal(167, parts.avatarFemaleRIG.transform.localEulerAngles.y, 1);
        Host.Drag("DragArea", 8, 0);
        Assert.Equal(167, parts.avatarMaleRIG.transform.localEulerAngles.y, 1);

        // On a phone: a swipe on the model turns it; a later one that starts beside the model does not.
        EngineHost.Platform = RuntimePlatform.Android;
        // The first swipe starts at DragArea's screen point under the preview camera and turns the
        // rig to 142; the second keeps that height but starts at x 20.
        var area = GameObject.Find("AvatarPreview").GetComponent<AvatarInPanelDragRotate>().avtrMenuCam.WorldToScreenPoint(GameObject.Find("DragArea").transform.position);
        Play.Swipe(area, 100, 0);
        Assert.Equal(142, parts.avatarMaleRIG.transform.localEulerAngles.y, 1);
        Play.Swipe(new Vector3(20, area.y), 100, 0);
        Assert.Equal(142, parts.avatarMaleRIG.transform.localEulerAngles.y, 1);
    }

    [Fact]
    public void ShopPreviewsOnTheFirstClickAndSellsAfterTheSecond()
    {
        Play.SignedIn();
        Click("guiButtonShop", "btn_HAIR");
        string list = Click("btn_Short Hair");
        // Short hair 2 comes in two colours, so its button has no item text and opens a colour
        // list where colour 2 costs 80; item 3 has one colour and shows its price 5 directly.
        Assert.Contains("+ [btn_2_1_2_1] \n", list); // two colours behind one button
        Assert.Contains("+ [btn_2_1_3_1] Item: 2. 1. 3. 1. 0 | 5\n", list);
        Assert.Contains("[btn_2_1_2_2] Item: 2. 1. 2. 2. 0 | 80", Click("btn_2_1_2_1"));
        Click("guiButtonBack");

        // The first click on a ware only puts it on the model, swapping short hair 1 for 3 with no
        // confirmation; a second click on the same ware opens the confirmation.
        Click("btn_2_1_3_1");
        Assert.True(Worn("shortHair_3") && !Worn("shortHair_1"));
        Assert.Null(Line("confPurchasePrice"));
        string confirm = Click("btn_2_1_3_1");
        // The confirmation shows the price beside the start cash 25 and points 300; cancelling
        // removes the price line.
        Assert.Contains("confPurchasePrice: 5\n+ confPurchaseMyCash: 25\n+ confPurchaseMyCoins: 300", confirm);
        Assert.Contains("- confPurchasePrice: 5", Click("confPurchaseBTN_Cancel"));

        // Buying closes the confirmation, and the button then shows no price and the owned icon.
        Click("btn_2_1_3_1", "btn_2_1_3_1", "confPurchaseBTN_Buy");
        Play.Until(() => Line("confPurchasePrice") == null);
        Assert.Equal("[btn_2_1_3_1] Item: 2. 1. 3. 1. 0", Line("[btn_2_1_3_1]"));
        Assert.Equal("gui_PriceOwned_icon", Part("btn_2_1_3_1").GetComponent<ShopPanelButtonCategory>().priceIcon.sprite.name);

        // A skin tone from the Faces menu colours the face too, and is kept.
        Click("guiButtonBack", "guiButtonBack", "btn_HEAD", "btn_Faces", "guiSkinToneButtonColor3");
        Assert.Equal("maleBody_1_mat_3", Material("body"));
        Assert.Equal("maleHead_1_mat_3", Material("headModel_1"));
        Play.Until(() => Saved('a') == "3");
        // Buy in WebServices took the price 5 from cash, so after leaving the shop the cash reads
        // 20 (25 − 5) and points stay 300.
        Assert.Contains("[guiButtonShop]", Click("guiButtonCloseShop"));
        Assert.Equal("guiCashValueText: 20", Line("guiCashValueText"));
        Assert.Equal("guiCoinsValueText: 300", Line("guiCoinsValueText"));
        // The bought item is now in the wardrobe, so My Avatar lists it too.
        Assert.Contains("[btn_2_1_3_1]", Click("guiButtonMyAvatar", "btn_HAIR", "btn_Short Hair"));
    }

    [Fact]
    public void TheShopClosedWhileAColourListShowsOpensAgainOnItsCategories()
    {
        Play.SignedIn();
        // The shop is reopened after closing on a colour list; TORSO must then open its own
        // subcategory list.
        Click("guiButtonShop", "btn_HAIR", "btn_Short Hair", "btn_2_1_2_1", "guiButtonCloseShop", "guiButtonShop");
        Assert.Contains("+ [btn_T-Shirts]", Click("btn_TORSO"));
    }

    [Fact]
    public void PurchaseRefusalsShowTheirMessagesAndTakeNothing()
    {
        Play.SignedIn();
        Click("guiButtonShop", "btn_TORSO", "btn_Pullovers", "btn_3_3_1_1", "btn_3_3_1_1", "confPurchaseBTN_Buy");
        Play.Until(() => Line("confDialogMessageText") != null);
        Assert.Equal("confDialogMessageText: You don't have enough funds to purchase this item.", Line("confDialogMessageText"));
        Assert.Contains("- confPurchasePrice: 40", Click("confDialogMessageButtonOK"));

        // Bought meanwhile elsewhere (another copy of the game), so the stand-in answers s=3.
        Play.Web("uty_BuyC", new Dictionary<string, string> { ["I"] = LoginCredentials.sessionID, ["a"] = "2", ["b"] = "1", ["c"] = "3", ["d"] = "1", ["e"] = "0" });
        Click("guiButtonBack", "guiButtonBack", "btn_HAIR", "btn_Short Hair", "btn_2_1_3_1", "btn_2_1_3_1", "confPurchaseBTN_Buy");
        Play.Until(() => Line("confDialogMessageHeader") == "confDialogMessageHeader: Error Code: s=3");
        Click("confDialogMessageButtonOK");
        Assert.Equal("guiCashValueText: 25", Line("guiCashValueText"));
        Assert.Null(Line("confPurchasePrice"));

        // Answer refuses an unknown session with 401 before any service runs, and the game shows
        // the HTTP status in place of an s= code.
        LoginCredentials.sessionID = "expired"; // the web refuses the purchase with an error status
        Click("btn_2_1_3_1", "btn_2_1_3_1", "confPurchaseBTN_Buy");
        Play.Until(() => Line("confDialogMessageHeader") == "confDialogMessageHeader: Error Code: 401 Unauthorized");
        Click("confDialogMessageButtonOK");
        Assert.Null(Line("confPurchasePrice"));
    }

    [Fact]
    public void AShopItemWithoutAThumbnailTakesTheUpdatePath()
    {
        Play.SignedIn();
        // T-shirt item 9 is put in the shop list, so opening T-shirts writes PLEASE UPDATE to
        // standard error and leaves out its button, while item 2 still gets one.
        ShopAvatarItemListClass.AddClothItemToList(new ShopClothesItem(3, 1, 9, 1, 0, 0, 10)); // no art registered for it
        Click("guiButtonShop", "btn_TORSO");
        var log = new StringWriter();
        // Standard error is captured only around the click and restored in finally, so a failing
        // click leaves later output going to the console.
        var stderr = System.Console.Error;
        System.Console.SetError(log);
        try { Click("btn_T-Shirts"); }
        finally { System.Console.SetError(stderr); }

        Assert.Contains("PLEASE UPDATE", log.ToString());
        Assert.Null(Part("btn_3_1_9_1"));
        Assert.NotNull(Part("btn_3_1_2_1"));
    }

    [Fact]
    public void APriceComesOffOnceFromItsOwnCurrencyAndOwnedItemsNeverSellAgain()
    {
        Play.SignedIn();
        // Colour 2 of short hair 2 costs 80 points and no cash: 300 − 80 leaves 220 points and
        // cash stays 25, both on screen and in uty_ProfileRead's c and p.
        Click("guiButtonShop", "btn_HAIR", "btn_Short Hair", "btn_2_1_2_1", "btn_2_1_2_2", "btn_2_1_2_2", "confPurchaseBTN_Buy");
        Play.Until(() => Line("confPurchasePrice") == null);
        Assert.Equal("guiCoinsValueText: 220", Line("guiCoinsValueText"));
        Assert.Equal("guiCashValueText: 25", Line("guiCashValueText"));
        Assert.Contains("c=\"25\" p=\"220\"", Play.Web("uty_ProfileRead", new Dictionary<string, string> { ["I"] = LoginCredentials.sessionID }));

        // Once owned, the ware clicked twice only stays worn: no confirmation opens and points
        // stay 220.
        Click("btn_2_1_2_1", "btn_2_1_2_2", "btn_2_1_2_2"); // selected after another item, then clicked again
        Assert.Null(Line("confPurchasePrice"));
        Assert.True(Worn("shortHair_2"));
        Assert.Equal("guiCoinsValueText: 220", Line("guiCoinsValueText"));
    }

    /// <summary>The item numbers the web stand-in keeps for short and long hair, the six torso slots and short and long legs.</summary>
    static string SavedItems() => string.Join(" ", "deghijklmn".Select(slot => Saved(slot).Split('.')[2]));

    /// <summary>
    /// Lists, in a fixed order, which of these colour-1 garments are active, so each step's
    /// expected text names only what is worn.
    /// </summary>
    static string WornGarments() => string.Join(" ", "shortHair_1 tshirt_1 shirt_1 pullover_1 sweatshirt_1 legsShort_1 legsLong_1".Split(' ').Where(Worn));

    [Fact]
    public void EachGarmentTakesOffWhatItExcludesOnTheModelAndInTheSavedDescription()
    {
        Play.SignedIn();
        // Owning shirt, pullover, sweatshirt and short legs gives them buttons in My Avatar.
        foreach (var (main, sub) in new[] { (3, 2), (3, 3), (3, 4), (4, 1) }) MyClothesListClass.AddClothItemToList(new ClothesItem(main, sub, 1, 1, 0));
        Click("guiButtonMyAvatar");
        // Long hair, a jacket and a dress, which the male rig cannot show, as if worn.
        foreach (var (main, sub) in new[] { (2, 2), (3, 5), (3, 6) }) MyAvatarDescriptions.AddItemToDescription(1, new ClothesItem(main, sub, 1, 1, 0));

        // Worked trace over slots d e g h i j k l m n: short hair 1 sets d and clears long hair e;
        // the T-shirt clears l; the sweatshirt sets j and keeps g; the shirt sets h and clears g
        // and j; none clears h; the pullover, after the shirt is put back, sets i and clears h and
        // k; the T-shirt sets g and clears i; short legs set m and clear n, and long legs do the
        // reverse.
        var steps = new (string[] clicks, string worn, string saved)[]
        {
            (new[] { "btn_HAIR", "btn_Short Hair", "btn_2_1_1_1" }, "shortHair_1 tshirt_1 legsLong_1", "1 0 1 0 0 0 1 1 0 1"),
            (new[] { "guiButtonBack", "guiButtonBack", "btn_TORSO", "btn_T-Shirts", "btn_3_1_1_1" }, "shortHair_1 tshirt_1 legsLong_1", "1 0 1 0 0 0 1 0 0 1"),
            (new[] { "guiButtonBack", "btn_Sweatshirts", "btn_3_4_1_1" }, "shortHair_1 tshirt_1 sweatshirt_1 legsLong_1", "1 0 1 0 0 1 1 0 0 1"),
            (new[] { "guiButtonBack", "btn_Shirts", "btn_3_2_1_1" }, "shortHair_1 shirt_1 legsLong_1", "1 0 0 1 0 0 1 0 0 1"),
            (new[] { "btn_3_2_none" }, "shortHair_1 legsLong_1", "1 0 0 0 0 0 1 0 0 1"),
            (new[] { "btn_3_2_1_1", "guiButtonBack", "btn_Pullovers", "btn_3_3_1_1" }, "shortHair_1 pullover_1 legsLong_1", "1 0 0 0 1 0 0 0 0 1"),
            (new[] { "guiButtonBack", "btn_T-Shirts", "btn_3_1_1_1" }, "shortHair_1 tshirt_1 legsLong_1", "1 0 1 0 0 0 0 0 0 1"),
            (new[] { "guiButtonBack", "guiButtonBack", "btn_LEGS", "btn_Short", "btn_4_1_1_1" }, "shortHair_1 tshirt_1 legsShort_1", "1 0 1 0 0 0 0 0 1 0"),
            (new[] { "guiButtonBack", "btn_Long", "btn_4_2_1_1" }, "shortHair_1 tshirt_1 legsLong_1", "1 0 1 0 0 0 0 0 0 1"),
        };
        foreach (var (clicks, worn, saved) in steps)
        {
            Click(clicks);
            Assert.Equal(worn, WornGarments());
            Play.Until(() => SavedItems() == saved);
        }
    }

    [Fact]
    public void AFemalePlayerGetsHerRigAndDressesAndLongHairTakesOffShortHairAndTheEyesBlink()
    {
        // A gender-2 account gets the female rig and long hair 1, and her torso list has Dresses.
        Play.SignedIn("annasmith", 2);
        Click("guiButtonMyAvatar");
        Assert.True(Worn("avatarFemaleRIG") && !Worn("avatarMaleRIG") && Worn("longHair_1"));
        Assert.Contains("[btn_Dresses]", Click("btn_TORSO"));

        MyAvatarDescriptions.AddItemToDescription(1, new ClothesItem(2, 1, 1, 1, 0)); // as if short hair were worn
        Click("guiButtonBack", "btn_HAIR", "btn_Long Hair", "btn_2_2_1_1");
        Play.Until(() => Saved('d') == "2.1.0.0.0" && Saved('e') == "2.2.1.1.0");

        // A blink comes within seconds; the frames need no server, so they run unpaced.
        var lid = GameObject.Find("MngrCity").GetComponent<AvatarPartsGrabber>().avtrEyeCloseL;
        Assert.False(lid.activeSelf);
        // Up to 900 frames are stepped until the left closed lid shows, then at most 10 more for
        // it to hide again.
        for (int frame = 0; frame < 900 && !lid.activeSelf; frame++) EngineHost.Step();
        Assert.True(lid.activeSelf);
        for (int frame = 0; frame < 10 && lid.activeSelf; frame++) EngineHost.Step();
        Assert.False(lid.activeSelf);
    }
}
