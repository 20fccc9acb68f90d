/*
 * Signs in through Play, then works the city screen by taps, drags, wheel notches and clicks
 * through Host while other accounts from Play.Other join rooms or send requests over SmartFox.
 * Each test checks the shown text, the map camera or the game's shared state. City looks up
 * MngrCity in the loaded scene on every use, so it always reaches the current scene's manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sfs2X;
using Sfs2X.Logging;
using Sfs2X.Requests;
using Sfs2X.Requests.Buddylist;
using UnityEngine;
using Xunit;

// The city screen (SceneCity): arriving, the venue taps and room selector, the map camera, cash
// purchases and the friend-list reload, played through the scene the host builds.
public class CityTests
{
    static MngrCity City => GameObject.Find("MngrCity").GetComponent<MngrCity>();

    [Fact]
    public void ArrivingShowsTheProfileJoinsTheLobbyAndKeepsTheCountsCurrent()
    {
        Play.SignedIn();
        var sent = new List<string>();
        // Every debug log line of the connection is collected so that the ping command the city
        // sends can be waited for.
        SmartFoxConnection.Connection.AddLogListener(LogLevel.DEBUG, e => sent.Add((string)e.Params["message"]));
        var ann = Play.Other("annsmith");
        // The buddy request lets the second account see the player's buddy variable l, which must
        // read "city" once the player arrives.
        ann.Send(new AddBuddyRequest("tomsmith"));

        Play.Until(() => SmartFoxConnection.Connection.LastJoinedRoom?.Name == "Lobby");
        Play.Until(() => { ann.ProcessEvents(); return ann.BuddyManager.GetBuddyByName("tomsmith").GetVariable("l")?.GetStringValue() == "city"; });
        Play.Until(() => sent.Any(line => line.Contains("\"cmd\":\"ping\"")), 2);
        string screen = Host.Show();
        Assert.Contains("guiCoinsValueText: 300", screen);
        Assert.Contains("guiCashValueText: 25", screen);

        // Two other accounts join Restaurant2 and Restaurant5, so the online count reads 3 with
        // the player and the Restaurant count reads 2, one for each joined room.
        ann.Send(new JoinRoomRequest("Restaurant2"));
        Play.Other("bobsmith").Send(new JoinRoomRequest("Restaurant5"));
        Play.Until(() => Host.Show().Contains("guiUsersOnlineValueText: 3"), 6);
        Assert.Contains("guiUCount_RestaurantText: 2", Host.Show());
    }

    [Fact]
    public void ACityWithNoConnectionGoesToSignIn()
    {
        Play.Fresh();
        // With no connection set, loading the city must lead to the sign-in scene.
        SmartFoxConnection.Connection = null;

        Host.Load("SceneCity");

        Play.Until(() => Host.Scene == "SceneLogin");
    }

    [Fact]
    public void AVenueTapOpensTheRoomSelectorAndARoomLoadsTheLocation()
    {
        Play.SignedIn();
        var ann = Play.Other("annsmith");

        // A venue tap opens a selector of five rooms holding 30 each; another account's join of
        // Restaurant4 then shows as 1/30 on room 4.
        string opened = Host.Tap("Collider_Casino");
        Assert.Contains("guiPanelRoomName: Restaurant", opened);
        for (int i = 1; i <= 5; i++) Assert.Contains("guiPanelRoom" + i + "_uCountText: 0/30", opened);
        ann.Send(new JoinRoomRequest("Restaurant4"));
        Play.Until(() => Host.Show().Contains("guiPanelRoom4_uCountText: 1/30"), 6);

        Host.Click("guiButtonCloseRoomSelector");
        Assert.Contains("guiPanelRoomName", Host.Tap("Collider_Pub"));
        // Picking room 3 loads the location scene and records Restaurant3 as the current room.
        Host.Click("guiButtonRoom3");
        Play.Until(() => Host.Scene == "SceneLocation");
        Assert.Equal("Restaurant3", MyGeneralVarsContainer.myCurrentRoomName);
    }

    [Fact]
    public void ADragIsNoTapAndAnOpenPanelKeepsTheMapStill()
    {
        Play.SignedIn();
        var v = City.v;

        // A 300-pixel drag pans and opens nothing, while a drag of 0 still counts as a tap and
        // opens the selector.
        Assert.DoesNotContain("guiPanelRoomName", Host.Drag("Collider_Pub", 300, 0));
        Host.Scroll(-1);
        Assert.Contains("guiPanelRoomName", Host.Drag("Collider_Pub", 0, 0));
        Assert.DoesNotContain("guiPanelRoomName", Host.Tap("Collider_FastFood"));
        Host.Click("guiButtonCloseRoomSelector");

        // With the purchase panel open, neither a drag nor the wheel moves the camera, and the
        // size stays 5.3, the one left by the earlier notch out.
        Host.Click("guiButtonIAP");
        var position = v.inGameCam.transform.position;
        Host.Drag("Collider_Pub", 300, 300);
        Host.Scroll(1);
        Assert.Equal(position, v.inGameCam.transform.position);
        Assert.Equal(5.3, v.inGameCam.orthographicSize, 0.001);
    }

    [Fact]
    public void ADragPansTheMapAndTheEdgesHoldTheViewOnTheBoundary()
    {
        Play.SignedIn();
        var camera = City.v.inGameCam;
        var boundary = GameObject.Find("Boundary").GetComponent<BoxCollider>().size * 0.5f;

        // A 200-pixel drag left moves the camera right by a bounded amount and leaves y at 0.
        Host.Drag(new Vector3(960, 540), -200, 0);
        Assert.InRange(camera.transform.position.x, 1, 10);
        Assert.Equal(0, camera.transform.position.y);

        // Drags far past the map stop where the Boundary box's corner meets the matching screen
        // corner, within 2 pixels, on both sides.
        Host.Drag(new Vector3(960, 540), -1500, -900);
        var corner = camera.WorldToScreenPoint(boundary);
        Assert.Equal(Screen.width, corner.x, 2.0);
        Assert.Equal(Screen.height, corner.y, 2.0);

        Host.Drag(new Vector3(960, 540), 1500, 900);
        corner = camera.WorldToScreenPoint(boundary * -1);
        Assert.Equal(0, corner.x, 2.0);
        Assert.Equal(0, corner.y, 2.0);
    }

    [Fact]
    public void TheWheelZoomsBySteadyStepsBetweenItsBounds()
    {
        Play.SignedIn();
        var camera = City.v.inGameCam;
        var sizes = new List<float>();

        // Each notch changes the size by 0.3: out goes 5.3 then 5.54, the upper bound, where it
        // stays; in goes 5.54 − 0.3 = 5.24 down to 3.74, then 3.6, the lower bound, where it
        // stays.
        foreach (int notch in new[] { -1, -1, -1, 1, 1, 1, 1, 1, 1, 1, 1 })
        {
            Host.Scroll(notch);
            sizes.Add(camera.orthographicSize);
        }

        Assert.Equal(new[] { 5.3f, 5.54f, 5.54f, 5.24f, 4.94f, 4.64f, 4.34f, 4.04f, 3.74f, 3.6f, 3.6f }, sizes.Select(s => MathF.Round(s, 2)));
    }

    [Fact]
    public void ChangeUIPanelShowsExactlyOnePanelAndLeavesTheStateOnAnUnknownName()
    {
        Play.SignedIn();
        var city = City;
        var panels = new[] { city.g.guiPanelRoomSelector, city.g.guiPanelIAP, city.a.guiPanelAvatarCustomize, city.a.guiPanelAvatarWindow,
            city.s.guiPanelShop, city.g.guiPanelMainButtons, city.g.guiPanelMessenger };
        string Shown() => city.v.currentMenuOpen + ":" + string.Join(" ", panels.Where(p => p.activeSelf).Select(p => p.name));

        // The venue tap leaves the room selector open, so opening the purchase panel must also
        // hide it.
        Host.Tap("Collider_Pub");
        Host.Click("guiButtonCash");
        Assert.Equal("iap:guiPanelIAP", Shown());
        Host.Click("uiIAP_btnClose");
        Assert.Equal("main:guiPanelMainButtons", Shown());
        Host.Click("guiButtonMyFriends");
        Assert.Equal("friends:guiPanelMessenger", Shown());

        // ChangeUIPanel is private, so it is called by reflection; an unknown name hides every
        // listed panel but leaves currentMenuOpen at friends.
        typeof(MngrCity).GetMethod("ChangeUIPanel", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(city, new object[] { "nosuch" });
        Assert.Equal("friends:", Shown());
    }

    [Fact]
    public void ABuyButtonShowsBuyingThenTheStoresAnswer()
    {
        Play.SignedIn();
        string Message(string key) => "uiIAP_HeaderMessage: " + MyLocale.GetText("uiIAP_Header_" + key);

        Assert.Contains("[uiIAP_btnBuy_Tier5]", Host.Click("guiButtonCash"));
        // With no purchase approved, the buy shows Buying and hides the tier buttons, then Error a
        // frame later; OK brings the tiers back.
        Assert.Contains(Message("Buying"), Host.Click("uiIAP_btnBuy_Tier3"));
        Assert.DoesNotContain("[uiIAP_btnBuy_Tier1]", Host.Show());
        Host.Frame();
        Assert.Contains(Message("Error"), Host.Changes());
        Assert.Contains("[uiIAP_btnBuy_Tier1]", Host.Click("uiIAP_btnMessageOK"));

        // ApproveNextPurchase lets the next purchase, started from the tier 2 block, end in
        // Complete.
        Billing.Store.ApproveNextPurchase();
        Assert.Contains(Message("Buying"), Host.Click("uiIAP_blockBuy_Tier2"));
        Host.Frame();
        Assert.Contains(Message("Complete"), Host.Changes());

        Host.Click("uiIAP_btnMessageOK");
        // Closing returns to the main buttons, and guiButtonIAP opens the same purchase panel as
        // the cash button.
        Assert.Contains("[guiButtonMyAvatar]", Host.Click("uiIAP_btnClose"));
        Assert.Contains("[uiIAP_btnBuy_Tier1]", Host.Click("guiButtonIAP"));
    }

    [Fact]
    public void AFriendReloadMessageFromAnotherUserReloadsTheFriendList()
    {
        Play.SignedIn();
        MyGeneralVarsContainer.FriendList.Clear(); // left by an earlier world: an empty list is read as no change
        // A second account is made and befriended on the web through uty_FAdd, which AddFriend
        // records on both accounts.
        Play.Account("annsmith", "secret123", 2);
        var ann = Play.Other("annsmith");
        string session = Play.Web("uty_SignIn", new Dictionary<string, string> { ["ul"] = "annsmith", ["up"] = "secret123" });
        Assert.Equal("OK", Play.Web("uty_FAdd", new Dictionary<string, string> { ["I"] = session, ["n"] = "tomsmith" }));
        var me = SmartFoxConnection.Connection.MySelf;

        // The reload message sent to oneself leaves the list empty; the same message from the web
        // friend reloads it with that account.
        SmartFoxConnection.Connection.Send(new PrivateMessageRequest("#f~r*r", me.Id));
        Host.Wait(0.5f);
        Assert.Empty(MyGeneralVarsContainer.FriendList);

        ann.Send(new PrivateMessageRequest("#f~r*r", me.Id));
        Play.Until(() => MyGeneralVarsContainer.FriendList.Values.Any(f => f.myName == "annsmith"), 3);
    }
}
