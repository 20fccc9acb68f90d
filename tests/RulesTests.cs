/*
 * Tests static rules that need no scene: the avatar description stores clothes items and gives
 * them back as dot-joined strings, and MyLocale looks texts up by the current GUI language.
 */
using Xunit;

// Rules that the jobs rest on and that need no scene.
public class RulesTests
{
    [Fact]
    public void ItemStringRoundTripsThroughTheDescription()
    {
        MyAvatarDescriptions.SetupAvatarPartsNames();
        // An item added to description 1 is read back under the part name myAvatarLegsLong, so the
        // description files the item under a part chosen from its own fields.
        MyAvatarDescriptions.AddItemToDescription(1, new ClothesItem(4, 2, 12, 3, 1));

        string item = MyAvatarDescriptions.GetItemFromDescriptionAsString(1, "myAvatarLegsLong");

        // The string joins the item's five values with dots, in constructor order, and
        // SplitClothesArrayString parses them back into the same numbers.
        Assert.Equal("4.2.12.3.1", item);
        Assert.Equal(new[] { 4, 2, 12, 3, 1 }, MultiPurposeFunctions.SplitClothesArrayString(item));

        MyAvatarDescriptions.AddItemToDescription(2, new ClothesItem(5, 1, 2, 1, 0));
        Assert.Equal("5.1.2.1.0", MyAvatarDescriptions.GetItemFromDescriptionAsString(2, "myAvatarShoes"));
        // Assert.Same shows that the item lookup returns the very object stored in the
        // description's dictionary.
        Assert.Same(MyAvatarDescriptions.GetItemFromDescription(2, "myAvatarShoes"), MyAvatarDescriptions.GetDescriptionNr(2)["myAvatarShoes"]);
    }

    [Fact]
    public void GetTextFollowsTheLanguageAndMarksMissingTexts()
    {
        MyLocale.SetupTranslations();
        // myLanguageGUI is static and shared by every test, so it is saved here and restored in
        // the finally block.
        string language = MyLocale.myLanguageGUI;
        try
        {
            MyLocale.myLanguageGUI = "en";
            Assert.Equal("BUY", MyLocale.GetText("Buy"));
            Assert.Equal("NaT!", MyLocale.GetText("NoSuchText"));
            MyLocale.myLanguageGUI = "pl";
            Assert.Equal("KUP", MyLocale.GetText("Buy"));
            MyLocale.myLanguageGUI = "de";
            // German has no entry for "Buy", so it gets the same marker as a key that exists in no
            // language.
            Assert.Equal("NaT!", MyLocale.GetText("Buy"));
        }
        finally { MyLocale.myLanguageGUI = language; }
    }
}
