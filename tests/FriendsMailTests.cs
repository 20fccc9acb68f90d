/*
 * Tests friends and mail by clicking and typing in the game's UI through Host, then reading the
 * text dump from Host.Show, whose lines have the form "object/field: value". Play starts a fresh
 * world, makes accounts, calls web services and waits for conditions. Each other player is a
 * SmartFox client whose buddy variable "l" carries its whereabouts. The tests also read the game's
 * shared static state directly, namely MyGeneralVarsContainer and SmartFoxConnection.Connection,
 * to wait for changes the UI does not show yet.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Requests.Buddylist;
using Xunit;

// Friends and mail (FriendsManager) in the city and in rooms. Friends are made on the web stand-in; the other
// players are SmartFox clients of the game server stand-in, logged in under their account's name.
public class FriendsMailTests
{
    /// <summary>
    /// World makes the accounts in this order, so the player is id 1 and the next name is id 2.
    /// That is why the other players' calls pass "i" = "1" to reach the player, and the player's
    /// uty_MSGSend passes "2" to reach the second account.
    /// </summary>
    const string Tom = "tomsmith", Anna = "annasmith", Bob = "bobjones", Carl = "carlwhite";

    /// <summary>A fresh world with these accounts (ids 1, 2, ... in order) and tom's friends among them.</summary>
    static void World(int accounts, params string[] tomsFriends)
    {
        // Only the first accounts names are made; each friend is then added in the player's own
        // session, and each add must answer "OK".
        Play.Fresh();
        foreach (var name in new[] { Tom, Anna, Bob, Carl }.Take(accounts)) Play.Account(name, "secret123");
        foreach (var name in tomsFriends) Assert.Equal("OK", Web("uty_FAdd", Tom, ("n", name)));
    }

    /// <summary>Calls a web service in the name's own session.</summary>
    static string Web(string service, string name, params (string key, string value)[] fields) => Play.Web(service,
        fields.ToDictionary(f => f.key, f => f.value), Play.Web("uty_SignIn", new() { ["ul"] = name, ["up"] = "secret123" }));

    /// <summary>The other player signed in on its own client; with a room, its whereabouts (buddy variable l) are set.</summary>
    static SmartFox Other(string name, string room = null)
    {
        var other = Play.Other(name);
        // Without this variable the friend shows as offline even while its client is connected, as
        // the first test checks.
        if (room != null) other.Send(new SetBuddyVariablesRequest(new List<BuddyVariable> { new SFSBuddyVariable("l", room) }));
        return other;
    }

    /// <summary>The other player drops tom: on the web, then with the notice to tom's game.</summary>
    static void Unfriend(SmartFox other, string name)
    {
        // The web deletion is made first, so any reload of the friend list the game makes after
        // the private message already finds the friend gone.
        Assert.Equal("OK", Web("uty_FDel", name, ("i", "1")));
        // The message goes to the player's SmartFox user id, taken from the game's own connection.
        other.Send(new PrivateMessageRequest("#f~r*r", SmartFoxConnection.Connection.MySelf.Id));
    }

    static string Click(string name)
    {
        Host.Click(name);
        Host.Frame(); // rows replaced on the click are destroyed at the frame's end
        return Host.Show();
    }

    [Fact]
    public void FriendsTabShowsEachFriendOnlineWithWhereaboutsOrOffline()
    {
        World(4, Anna, Bob, Carl);
        // Anna is connected with whereabouts, Carl is connected without any, and Bob is not
        // connected at all, which covers the three cases of the row.
        Other(Anna, "Pub2");
        Other(Carl); // still signing in: no whereabouts yet
        Play.SignIn(Tom, "secret123");

        string shown = Click("guiButtonMyFriends");

        Assert.Contains("f_annasmith/friendLocation: online: Pub2", shown);
        Assert.Contains("f_annasmith/ui_Location_Sprite: gui_dot_green", shown);
        Assert.Contains("f_bobjones/friendLocation: offline", shown);
        Assert.Contains("f_bobjones/ui_Location_Sprite: gui_dot_red", shown);
        Assert.Contains("f_carlwhite/friendLocation: offline", shown);
        // Bob is offline, yet the SmartFox buddy list still holds all three friends; OrderBy makes
        // the comparison independent of list order.
        Assert.Equal(new[] { Anna, Bob, Carl }, SmartFoxConnection.Connection.BuddyManager.BuddyList.Select(b => b.Name).OrderBy(n => n));
    }

    [Fact]
    public void GoToAFriendsRoomFromTheCityAndFromAnotherRoom()
    {
        World(2, Anna);
        var anna = Other(Anna, "Pub2");
        Play.SignIn(Tom, "secret123");
        Click("guiButtonMyFriends");

        // There is only one friend row, so the button name needs no row prefix.
        Host.Click("ui_Btn_GoToLocation");
        Play.Until(() => Host.Scene == "SceneLocation" && SmartFoxConnection.Connection.LastJoinedRoom?.Name == "Pub2");

        anna.Send(new SetBuddyVariablesRequest(new List<BuddyVariable> { new SFSBuddyVariable("l", "Pub3") }));
        // The loop waits until the new whereabouts reach this client before the messenger is
        // opened, so the row cannot still show Pub2.
        Play.Until(() => SmartFoxConnection.Connection.BuddyManager.GetBuddyByName(Anna).GetVariable("l").GetStringValue() == "Pub3");
        Assert.Contains("friendLocation: online: Pub3", Click("uiButtonMessenger"));
        Host.Click("ui_Btn_GoToLocation");
        Play.Until(() => Host.Scene == "SceneLocation" && SmartFoxConnection.Connection.LastJoinedRoom?.Name == "Pub3");
        // After the room is joined, the pending target room name is cleared to an empty string.
        Assert.Equal("", MyGeneralVarsContainer.myGoToRoomName);
    }

    [Fact]
    public void DeletingAFriendAfterConfirmingTellsThemAndRemovesThemOnBothSides()
    {
        World(3, Anna, Bob);
        var anna = Other(Anna, "city");
        var told = new List<string>();
        // Collects the messages Anna's client receives, to check the notice the deletion sends.
        anna.AddEventListener(SFSEvent.PRIVATE_MESSAGE, e => told.Add((string)e.Params["message"]));
        Play.SignIn(Tom, "secret123");
        Click("guiButtonMyFriends");

        Host.Click("f_annasmith/ui_Btn_DeleteFriend");
        // The first click on delete only opens a confirmation; choosing No keeps the row.
        Assert.Contains("ui_RequestHeader: " + MyLocale.GetText("MSGR_FriendDeleteHeader"), Host.Show());
        Assert.Contains("f_annasmith", Click("uiButton_RequestNo"));
        Host.Click("f_annasmith/ui_Btn_DeleteFriend");
        Host.Click("uiButton_RequestYes");
        // The loop waits until both the row and the confirmation are gone.
        Play.Until(() => !Host.Show().Contains("annasmith") && !Host.Show().Contains("ui_RequestHeader"));

        Assert.Contains("friendNickName: bobjones", Host.Show());
        Play.Until(anna, () => told.Contains("#f~r*r"));
        // After the deletion, Anna's friend list on the web answers "e", and the player's list no
        // longer names her.
        Assert.Equal("e", Web("uty_FLRead", Anna));
        Assert.DoesNotContain(Anna, Web("uty_FLRead", Tom));
        Play.Until(() => !SmartFoxConnection.Connection.BuddyManager.ContainsBuddy(Anna));
    }

    [Fact]
    public void AFriendWhoDropsThePlayerGoesSilentlyInARoomAndOnReloadInTheCity()
    {
        World(3, Anna, Bob);
        var anna = Other(Anna, "city");
        var bob = Other(Bob, "city");
        Play.SignIn(Tom, "secret123");
        // The first drop happens inside a room, the second in the city.
        Play.EnterRoom();

        Unfriend(bob, Bob);
        Play.Until(() => MyGeneralVarsContainer.FriendList.Values.All(f => f.myName != Bob));
        // A friend who drops the player brings up no request dialog.
        Assert.DoesNotContain("ui_Request", Host.Show());
        string shown = Click("uiButtonMessenger");
        Assert.Contains("friendNickName: annasmith", shown);
        Assert.DoesNotContain(Bob, shown);
        // The SmartFox buddy entry goes away separately from the game's FriendList, so it is
        // waited for on its own.
        Play.Until(() => !SmartFoxConnection.Connection.BuddyManager.ContainsBuddy(Bob));

        Host.Click("uiButton_MessengerClose");
        Host.Click("guiButtonLeaveRoom");
        Play.Until(() => Host.Scene == "SceneCity" && Host.Show().Contains("guiButtonMyFriends"));
        Unfriend(anna, Anna); // tom's last friend: the friend list comes back empty ("e")
        Play.Until(() => MyGeneralVarsContainer.FriendList.Count == 0);
        Assert.DoesNotContain("friendNickName", Click("guiButtonMyFriends"));
    }

    [Fact]
    public void ALastFriendWhoLeftWhileThePlayerWasAwayIsGoneAtTheNextSignIn()
    {
        World(2, Anna);
        Play.SignIn(Tom, "secret123");
        Assert.Equal("OK", Web("uty_FDel", Anna, ("i", "1")));
        // The friend is deleted while the player is connected, and no message is sent, so only the
        // next sign-in can show the change.
        SmartFoxConnection.Connection.Disconnect(); // the connection is lost: back to the sign-in screen
        Play.Until(() => Host.Scene == "SceneLogin");

        Play.SignIn(Tom, "secret123");

        Assert.DoesNotContain("friendNickName", Click("guiButtonMyFriends"));
    }

    [Fact]
    public void MailIsWrittenFromAFriendsRowOnlyWithSubjectAndTextAndListedInSent()
    {
        World(2, Anna);
        Play.SignIn(Tom, "secret123");
        Click("guiButtonMyFriends");
        // Writing from a friend's row fills in the recipient's nickname.
        Assert.Contains("ui_MsgNew_NickName: annasmith", Click("ui_Btn_WriteMessage"));

        // A two-letter subject in the first round and a two-letter text in the second each bring
        // up the fill-form message, so each field has a minimum length. After the last round the
        // subject field still holds "Hello Anna".
        foreach (var (subject, text) in new[] { ("Hi", "Meet me in the pub"), ("Hello Anna", "ok") })
        {
            Host.Type("ui_MsgNew_Subject_InputField", subject);
            Host.Type("ui_MsgNew_InputField", text);
            Assert.Contains("ui_RequestMessage: " + MyLocale.GetText("MSGR_MSGNewFillFormText"), Click("ui_MsgNew_BtnSend"));
            Click("uiButton_RequestOK");
        }
        // Only the text is retyped; the subject kept from the loop is sent, as the Sent tab shows
        // below.
        Host.Type("ui_MsgNew_InputField", "Meet me in the pub");
        Host.Click("ui_MsgNew_BtnSend");
        Play.Until(() => !Host.Show().Contains("ui_MsgNew_Header"));
        // Anna's inbox answer holds exactly one entry starting with "<d ", so the refused tries
        // sent nothing.
        Assert.Single(Regex.Matches(Web("uty_MSGRead", Anna, ("m", "1")), "<d "));

        Host.Click("uiBtn_MessagesSent");
        Play.Until(() => Host.Show().Contains("msg_panel_Subject: Hello Anna"));
        Assert.Contains("msg_panel_FromToField: To:", Host.Show());
        Assert.Contains("msg_panel_NickName: annasmith", Host.Show());

        // A repeat click on the active tab does not reload it; another tab and back does.
        Web("uty_MSGSend", Tom, ("i", "2"), ("s", "Second"), ("m", "Another one"));
        // The mail sent through the web after the tab loaded does not appear, because clicking the
        // active tab again does not reload it.
        Click("uiBtn_MessagesSent");
        Host.Wait(0.5f);
        Assert.DoesNotContain("Second", Host.Show());
        Click("uiBtn_MessagesInbox");
        Host.Click("uiBtn_MessagesSent");
        Play.Until(() => Host.Show().Contains("msg_panel_Subject: Second"));
    }

    [Fact]
    public void InboxMailOpensMarkedReadAndIsAnsweredWithReply()
    {
        World(2);
        Web("uty_MSGSend", Anna, ("i", "1"), ("s", "Hi Tom"), ("m", "How are you?"));
        Play.SignIn(Tom, "secret123");
        // An unread mail shows the new-mail icon on the main friends button right after sign-in.
        Play.Until(() => Host.Show().Contains("uiImageNewMsg_OnMainFriendsButton"));
        Click("guiButtonMyFriends");

        Host.Click("uiBtn_MessagesInbox");
        Play.Until(() => Host.Show().Contains("msg_panel_FromToField: From:"));
        Assert.Contains("ui_wasRead_Sprite: gui_BTN_Msgr_Msg_new", Host.Show());
        Assert.Contains("uiImageNewMsg", Host.Show());
        Host.Click("ui_Btn_OpenMessage");
        Play.Until(() => Host.Show().Contains("ui_Msg_View_Message: How are you?"));
        // After the mail is opened, the web's uty_MSGIsNew check for the player answers "n".
        Assert.Equal("n", Web("uty_MSGIsNew", Tom));

        // Reply fills the subject with the localized reply prefix in front of the original
        // subject.
        Assert.Contains("ui_MsgNew_Subject_InputField = \"" + MyLocale.GetText("MSGR_MSGReplyPre") + "Hi Tom\"", Click("ui_Msg_View_Button_Reply"));
        Host.Type("ui_MsgNew_InputField", "Fine, thanks");
        Host.Click("ui_MsgNew_BtnSend");
        Play.Until(() => Web("uty_MSGRead", Anna, ("m", "1")).Contains(MyLocale.GetText("MSGR_MSGReplyPre") + "Hi Tom"));

        // The inbox is the active tab, so the row still shows the new-mail sprite; going to Sent
        // and back reloads it and shows the read sprite.
        Click("uiBtn_MessagesInbox"); // the active tab: not reloaded
        Assert.Contains("gui_BTN_Msgr_Msg_new", Host.Show());
        Click("uiBtn_MessagesSent");
        Host.Click("uiBtn_MessagesInbox");
        Play.Until(() => Host.Show().Contains("ui_wasRead_Sprite: gui_BTN_Msgr_Msg_read"));
        Assert.DoesNotContain("uiImageNewMsg", Host.Show());

        // Sent mail offers no reply.
        Host.Click("uiBtn_MessagesSent");
        Play.Until(() => Host.Show().Contains("msg_panel_FromToField: To:"));
        string shown = Click("ui_Btn_OpenMessage");
        Assert.Contains("ui_Msg_View_FromTag: " + MyLocale.GetText("MSGR_MSGPanelToText"), shown);
        Assert.DoesNotContain("ui_Msg_View_Button_Reply", shown);
    }

    [Fact]
    public void DeletingTheLastUnreadMailAfterConfirmingEmptiesTheInboxAndHidesTheNewMailIcon()
    {
        World(2);
        Web("uty_MSGSend", Anna, ("i", "1"), ("s", "Hi Tom"), ("m", "How are you?"));
        Play.SignIn(Tom, "secret123");
        Click("guiButtonMyFriends");
        Host.Click("uiBtn_MessagesInbox");
        Play.Until(() => Host.Show().Contains("msg_panel_Subject: Hi Tom"));

        Host.Click("ui_Btn_DeleteMessage");
        // Choosing No keeps the mail listed; only the second delete, confirmed with Yes, removes
        // it.
        Assert.Contains("msg_panel_Subject: Hi Tom", Click("uiButton_RequestNo"));
        Host.Click("ui_Btn_DeleteMessage");
        Host.Click("uiButton_RequestYes");
        Play.Until(() => !Host.Show().Contains("msg_panel_Subject") && !Host.Show().Contains("uiImageNewMsg"));

        Assert.DoesNotContain("ui_RequestHeader", Host.Show());
        // With its only mail gone, the player's inbox answers "e".
        Assert.Equal("e", Web("uty_MSGRead", Tom, ("m", "1")));
        Host.Click("guiButtonMessengerClose");
        // Once the messenger is closed, the main button no longer shows the new-mail icon.
        Assert.DoesNotContain("uiImageNewMsg_OnMainFriendsButton", Host.Show());
    }
}
