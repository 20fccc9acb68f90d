using System;
using System.Collections.Generic;
using System.Linq;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

// Walking and sitting, the room camera and friend requests in Pub room 1, with annajones, a second
// client of the game server stand-in, as the other user.
public class RoomActionsTests
{
    [Fact]
    public void TappingAFloorTileOrAChairWalksThereToStandOrSitAndOthersWalkOnTheirVariables()
    {
        var (location, other, _) = EnterWithOther();
        var me = location.myAvatar;
        int myId = location.GetMySFSID();

        Host.Tap("home_24_30");
        Assert.Equal("maleAnim_002_walk", State(me));
        Play.Until(() => Heard(other, myId, "t") as string == "home_24_30" && Heard(other, myId, "a") is 1);
        Play.Until(() => !Walking(me));
        Assert.True(Vector3.Distance(me.transform.position, PolaMngr.polaList["home_24_30"].transform.position) < 0.01f);
        Assert.Equal("maleAnim_001_idle", State(me));
        Play.Until(() => Heard(other, myId, "r") is double r && Math.Abs(r - me.transform.eulerAngles.y) < 0.01);

        Host.Tap("home_20_26"); // a chair turned a quarter
        Play.Until(() => State(me) == "maleAnim_004_sit" && Apart(me.transform.eulerAngles.y, 90) < 0.5f);
        Assert.Equal(2, Heard(other, myId, "a"));

        // The other's avatar walks on its t and a; the tile it walks to is refused to the player; its r is followed.
        var anna = GameObject.Find("annajones");
        Play.Set(other, ("t", "home_34_22"), ("a", 1));
        Play.Until(() => Walking(anna));
        Host.Tap("home_34_22");
        Assert.Equal("home_20_26", me.GetComponent<AvatarMain>().poleTakenByMe);
        Play.Until(() => !Walking(anna));
        Assert.Equal("femAnim_001_idle", State(anna));
        Play.Set(other, ("r", 45.0));
        Play.Until(() => Mathf.Abs(anna.transform.eulerAngles.y - 45) < 0.01f);
        Assert.Equal("home_20_26", Heard(other, myId, "t"));
    }

    [Fact]
    public void MoveAvatarAndMoveAvatarOtherRefuseOtherActionsUnknownOrTakenTiles()
    {
        var (location, other, _) = EnterWithOther();
        var anna = GameObject.Find("annajones").GetComponent<AvatarMain>();
        var me = location.myAvatar.GetComponent<AvatarMain>();
        Host.Tap("home_24_30");
        foreach (var (tile, action) in new[] { ("home_34_22", 3), ("home_34_22", 0), ("home_99_99", 1), ("home_24_30", 1) })
        {
            Play.Set(other, ("t", tile), ("a", action));
            int id = other.MySelf.Id;
            Play.Until(() => Var(id, "t") as string == tile && Var(id, "a") is int a && a == action);
            Assert.Equal("home_30_30", anna.poleTakenByMe);
            Assert.False(Walking(anna.gameObject));
        }

        Play.Set(other, ("t", "home_34_22"), ("a", 1));
        Play.Until(() => anna.poleTakenByMe == "home_34_22");
        location.MoveAvatar("home_20_26", 0);
        location.MoveAvatar("home_20_26", 3);
        location.MoveAvatar("home_34_22", 1);
        Assert.Equal("home_24_30", me.poleTakenByMe);
    }

    [Fact]
    public void TheCameraPansZoomsAndTurnsAndTheAvatarsAnswerDragsAndTaps()
    {
        var (location, other, _) = EnterWithOther();
        var avatar = location.myAvatar.transform;
        int myId = location.GetMySFSID();

        float facing = avatar.eulerAngles.y;
        Host.Drag("tomsmith", 300, 0);
        Assert.True(Apart(facing, avatar.eulerAngles.y) > 10);
        Play.Until(() => Heard(other, myId, "r") is double r && Math.Abs(r - avatar.eulerAngles.y) < 0.01);

        Host.Tap("annajones");
        Assert.Contains("myAvatarNameText3D: annajones", Host.Show());
        Assert.DoesNotContain("uiButton_RequestFriends", Host.Show());
        Host.Tap("annajones");
        Assert.Contains("uiPanel_AvatarButtons_Nickname: annajones", Host.Show());
        Host.Wait(5);
        Assert.DoesNotContain("myAvatarNameText3D", Host.Show());

        var zoom = GameObject.Find("CameraInGame").transform;
        Host.Scroll(1);
        Assert.Equal(-16.67, zoom.localPosition.z, 2);
        for (int i = 0; i < 15; i++) Host.Scroll(1);
        Assert.InRange(zoom.localPosition.z, -13.34f, -10);
        for (int i = 0; i < 15; i++) Host.Scroll(-1);
        Assert.InRange(zoom.localPosition.z, -46, -42.66f);

        var rig = GameObject.Find("GameCamRig_Horiz").transform;
        Host.Drag(new Vector3(960, 540), -5000, -5000);
        Assert.Equal((40f, 38f), (rig.position.x, rig.position.z));

        // On a phone, a touch that begins on the interface, as in scrolling a list, leaves the camera where it is.
        EngineHost.Platform = RuntimePlatform.Android;
        Play.Swipe(new Vector3(200, 200), 300, 300, overInterface: true);
        Assert.Equal((40f, 38f), (rig.position.x, rig.position.z));
        Play.Swipe(new Vector3(200, 200), 300, 300);
        Assert.True(rig.position.x < 40 && rig.position.z < 38);
        EngineHost.Platform = RuntimePlatform.LinuxPlayer;
        Host.Drag(new Vector3(960, 540), 300, 0, 1);
        Assert.True(Apart(0, rig.eulerAngles.y) > 10);
    }

    [Fact]
    public void FriendRequestsGoOutAndTheirAnswersQueueOneAtATime()
    {
        var (_, other, heard) = EnterWithOther();
        AskFriends("annajones");
        Play.Until(other, () => heard.Count == 1);
        Assert.Equal("#f~r*", heard[0]);

        // annajones turns it down and asks herself: the answer shows first, the request after it.
        int arrived = 0;
        SmartFoxConnection.Connection.AddEventListener(SFSEvent.PRIVATE_MESSAGE, e => arrived += ((User)e.Params["sender"]).Name == "annajones" ? 1 : 0);
        Send(other, "#f~r*x");
        Send(other, "#f~r*");
        Play.Until(() => arrived == 2);
        Assert.Contains(Message("annajones", "MSGR_FriendRequestReject"), Host.Show());
        Assert.DoesNotContain("uiButton_RequestYes", Host.Show());
        Host.Click("uiButton_RequestOK");
        Assert.Contains(Message("annajones", "MSGR_FriendRequestInvite"), Host.Show());
        Play.WhileTheWebWaits(() =>
        {
            Host.Click("uiButton_RequestYes");
            Host.Wait(0.5f);
            Pump(other);
            Assert.Single(heard); // the acceptance goes out only once the web has stored the friendship
        });
        Play.Until(other, () => heard.Count == 2 && MyGeneralVarsContainer.FriendList.Values.Any(f => f.myName == "annajones"));
        Assert.Equal("#f~r*a", heard[1]);
        Assert.DoesNotContain("ui_RequestMessage", Host.Show());

        Send(other, "#f~r*");
        Play.Until(() => Host.Show().Contains("[uiButton_RequestNo]"));
        Host.Click("uiButton_RequestNo");
        Play.Until(other, () => heard.Count == 3);
        Assert.Equal("#f~r*x", heard[2]);

        Send(other, "#f~r*a");
        Play.Until(() => Host.Show().Contains(Message("annajones", "MSGR_FriendRequestAccept")));
    }

    [Fact]
    public void ARepeatedFriendRequestToTheSameAvatarIsSentOnce()
    {
        var (_, other, heard) = EnterWithOther();
        AskFriends("annajones");
        Play.Until(other, () => heard.Count == 1);

        AskFriends("annajones");
        Host.Wait(1);
        Pump(other);
        Assert.Single(heard);
    }

    /// <summary>
    /// Signs tomsmith in and into the room, then brings annajones (account 2) in on home_30_30 with the variables
    /// the room reads; gives the room, her client and the private messages she receives from others.
    /// </summary>
    static (MngrLocation, SmartFox, List<string>) EnterWithOther()
    {
        Play.SignedIn();
        Play.Account("annajones", "secret123", 2);
        var location = Play.EnterRoom();
        var other = Play.Other("annajones");
        var heard = new List<string>();
        other.AddEventListener(SFSEvent.PRIVATE_MESSAGE, e =>
        {
            if ((User)e.Params["sender"] != other.MySelf) heard.Add((string)e.Params["message"]);
        });
        other.Send(new JoinRoomRequest(MyGeneralVarsContainer.myCurrentRoomName));
        Play.Set(other, ("i", "2"), ("t", "home_30_30"), ("a", 0), ("r", 0.0), ("g", 2), ("m", 1));
        Play.Until(() => GameObject.Find("annajones") != null);
        return (location, other, heard);
    }

    static void Send(SmartFox client, string message) =>
        client.Send(new PrivateMessageRequest(message, SmartFoxConnection.Connection.MySelf.Id));

    /// <summary>Lets the client take in what came.</summary>
    static bool Pump(SmartFox client)
    {
        client.ProcessEvents();
        return true;
    }

    /// <summary>The client's copy of that user's variable, once it has taken in what came.</summary>
    static object Heard(SmartFox client, int userId, string name) =>
        Pump(client) ? client.UserManager.GetUserById(userId)?.GetVariable(name)?.Value : null;

    /// <summary>The game's copy of that user's variable.</summary>
    static object Var(int userId, string name) => SmartFoxConnection.Connection.UserManager.GetUserById(userId)?.GetVariable(name)?.Value;

    static string State(GameObject avatar) => EngineHost.AnimatorState(avatar.transform.GetComponentsInChildren<Animator>()[0], 0);

    /// <summary>Degrees between two headings.</summary>
    static float Apart(float a, float b) => Math.Abs(((b - a) % 360 + 540) % 360 - 180);

    static bool Walking(GameObject avatar) => avatar.GetComponent<NavMeshAgent>().enabled;

    static string Message(string name, string key) => "ui_RequestMessage: " + (name + MyLocale.GetText(key)).Replace('\n', ' ');

    /// <summary>Taps the avatar until its buttons show (a second tap within 2 s opens them), then its add-friend button.</summary>
    static void AskFriends(string name)
    {
        for (int i = 0; i < 2 && !Host.Show().Contains("[uiButton_RequestFriends]"); i++) Host.Tap(name);
        Host.Click("uiButton_RequestFriends");
    }
}
