using System.Collections.Generic;
using System.Linq;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

// A room's jobs: tom plays the game; anna (the web stand-in's second account, so its id is 2) is
// a second client of the game server stand-in in the same room, setting the variables the game sends.
public class RoomTests
{
    static MngrLocation EnterAsTom()
    {
        Play.SignedIn();
        Play.Account("annasmith", "secret123", 2);
        return Play.EnterRoom();
    }

    /// <summary>Other users: clients of the game server stand-in, signed in and joined to the room.</summary>
    static List<SmartFox> Join(string room, params string[] names)
    {
        var users = names.Select(Play.Other).ToList();
        users.ForEach(user => user.Send(new JoinRoomRequest(room)));
        Play.Until(() => users.All(user => { user.ProcessEvents(); return user.LastJoinedRoom != null; }));
        return users;
    }

    /// <summary>Waits for the city and a moment in it, as a user does, so the answer to its join to the Lobby comes there.</summary>
    static void InCity()
    {
        Play.Until(() => Host.Scene == "SceneCity" && Host.Show().Contains("guiCashValueText"));
        Host.Wait(0.5f);
    }

    static SmartFox Anna(string tile = "home_20_30", int action = 1)
    {
        var anna = Join(MyGeneralVarsContainer.myCurrentRoomName, "annasmith")[0];
        Play.Set(anna, ("i", "2"), ("g", 2), ("t", tile), ("a", action), ("r", 90.0), ("m", 1));
        Play.Until(() => GameObject.Find("annasmith") != null);
        return anna;
    }

    static HomePoleClass Pole(string name) => PolaMngr.polaList[name].GetComponent<HomePoleClass>();

    static AvatarPartsGrabber Parts(string name) => GameObject.Find(name).GetComponent<AvatarPartsGrabber>();

    static string Body(string name) => Parts(name).myBody.GetComponent<SkinnedMeshRenderer>().material?.name;

    static IEnumerable<T> Live<T>() where T : Component => EngineHost.ActiveObjects().Select(g => g.GetComponent<T>()).Where(c => c != null);

    static string Head(string name) => Parts(name).GetHeads().Values.Cast<GameObject>().Single(head => head.activeSelf).name;

    [Fact]
    public void EnteringBuildsThePubAndShowsEachUserOnTheirTileInTheirOutfit()
    {
        var location = EnterAsTom();

        Assert.Equal(45 * 43, PolaMngr.polaList.Count);
        Assert.All(PolaMngr.polaList.Values, pole => Assert.True(pole.GetComponent<HomePoleClass>().itemTypesList["floor"]));
        Assert.Equal(180, Pole("home_29_14").myChairRotation.eulerAngles.y, 3);
        Assert.Equal(1.022f, Pole("home_8_10").modelsList["decor_1"].transform.localPosition.y, 3);
        Assert.Equal(PolaMngr.polaList["home_26_32"].transform.position, location.myAvatar.transform.position);
        Play.Until(() => Body("tomsmith") == "maleBody_1_mat_1");
        Assert.True(Parts("tomsmith").GetHairShort()["shortHair_1"] is GameObject { activeSelf: true });

        // anna arrives after tom: she sees his variables, and he sees her on her tile, dressed.
        var anna = Anna();
        var tom = SmartFoxConnection.Connection.MySelf;
        Play.Until(() => { anna.ProcessEvents(); return anna.UserManager.GetUserById(tom.Id)?.GetVariable("m") != null; });
        var seen = anna.UserManager.GetUserById(tom.Id);
        Assert.Equal(("1", "home_26_32", 0, 1), (seen.GetVariable("i").GetStringValue(), seen.GetVariable("t").GetStringValue(), seen.GetVariable("a").GetIntValue(), seen.GetVariable("g").GetIntValue()));
        Play.Until(() => Body("annasmith") == "femaleBody_1_mat_1");
        Assert.Equal(PolaMngr.polaList["home_20_30"].transform.position, GameObject.Find("annasmith").transform.position);
        Assert.True(Parts("annasmith").GetHairLong()["longHair_1"] is GameObject { activeSelf: true });
        Assert.True(Pole("home_20_30").isTaken);

        // Leaving takes her avatar away and frees her tile; so does an "rm" object message.
        anna.Send(new LeaveRoomRequest());
        Play.Until(() => GameObject.Find("annasmith") == null);
        Assert.False(Pole("home_20_30").isTaken);
        anna.Send(new JoinRoomRequest(MyGeneralVarsContainer.myCurrentRoomName));
        Play.Set(anna, ("t", "home_21_30"));
        Play.Until(() => GameObject.Find("annasmith") != null);
        var remove = SFSObject.NewInstance();
        remove.PutUtfString("cmd", "rm");
        anna.Send(new ObjectMessageRequest(remove));
        Play.Until(() => GameObject.Find("annasmith") == null);
        Assert.False(Pole("home_21_30").isTaken);

        // She is still in the room when tom comes back: she is there on her tile.
        Host.Click("guiButtonLeaveRoom");
        Play.EnterRoom();
        Play.Until(() => GameObject.Find("annasmith") != null);
        Assert.Equal(PolaMngr.polaList["home_21_30"].transform.position, GameObject.Find("annasmith").transform.position);
    }

    [Fact]
    public void ChatShowsBubblesAboveTheSenderThatRiseAndGo()
    {
        var location = EnterAsTom();
        var anna = Anna("home_29_14", 2);

        Host.Type("chatInputField", "x");
        Host.Type("chatInputField", "hi anna");
        Play.Until(() => Host.Show().Contains("myMSG: tomsmith : hi anna"));
        Assert.DoesNotContain("tomsmith : x", Host.Show());
        Assert.Contains("chatInputField = \"\"", Host.Show());
        var bubble = GameObject.Find("myMSG").transform.parent;
        var camera = GameObject.Find("CameraInGame").GetComponent<Camera>();
        Assert.Equal(camera.WorldToScreenPoint(location.myAvatar.transform.position).x, camera.WorldToScreenPoint(bubble.position).x, 0);

        // anna sits on a chair: her words play a talk animation there.
        anna.Send(new PublicMessageRequest("hello tom"));
        Play.Until(() => Host.Show().Contains("myMSG#2: annasmith : hello tom"));
        var animator = Parts("annasmith").avatarFemaleRIG.GetComponent<Animator>();
        Assert.Matches("^maleAnim_00[567]_sitTalk_[ABC]$", EngineHost.AnimatorState(animator, 1));

        // Each new bubble pushes the older ones up a place; one pushed past the eighth goes.
        for (int i = 3; i <= 9; i++) Host.Type("chatInputField", "line " + i);
        Play.Until(() => Host.Show().Contains("tomsmith : line 9"));
        Assert.DoesNotContain("tomsmith : hi anna", Host.Show());
        var bubbles = Live<TextBubble>().ToDictionary(b => b.myMSG.GetComponent<TextMesh>().text, b => b.transform.localPosition.y);
        Assert.Equal(8, bubbles.Count);
        Assert.True(bubbles["annasmith : hello tom"] > bubbles["tomsmith : line 8"] && bubbles["tomsmith : line 8"] > bubbles["tomsmith : line 9"]);

        location.AvatarButtonsShowPanel(true, GameObject.Find("annasmith"));
        Assert.Contains("uiPanel_AvatarButtons_Nickname: annasmith", Host.Show());
        Host.Type("chatInputField", "");
        Assert.DoesNotContain("uiPanel_AvatarButtons_Nickname", Host.Show());
    }

    [Fact]
    public void MoodButtonsChangeTheFaceAndOtherFacesFollowTheirMood()
    {
        EnterAsTom();
        var anna = Anna();
        var tom = SmartFoxConnection.Connection.MySelf;

        Play.Until(() => Body("tomsmith") != null && Body("annasmith") != null);
        Host.Click("uiButtonEmote");
        Host.Click("uiButton_Smiley_Sad");

        Assert.Equal("headModel_1_sad", Head("tomsmith"));
        Assert.DoesNotContain("uiButton_Smiley_Sad", Host.Show());
        Play.Until(() => { anna.ProcessEvents(); return anna.UserManager.GetUserById(tom.Id).GetVariable("m").GetIntValue() == 4; });
        Play.Set(anna, ("m", 5));
        Play.Until(() => Head("annasmith") == "headModel_1_angry");
    }

    [Fact]
    public void LeavingReturnsToTheCityAndALostConnectionToTheSignIn()
    {
        EnterAsTom();
        string room = MyGeneralVarsContainer.myCurrentRoomName;

        Host.Click("guiButtonLeaveRoom");
        InCity();

        // A full room refuses the join: back to the city.
        var crowd = Join(room, Enumerable.Range(1, 30).Select(i => "guest" + i).ToArray());
        Host.Tap("Collider_Pub");
        Host.Click("guiButtonRoom1");
        Play.Until(() => Host.Scene == "SceneLocation");
        InCity();

        // With a place free, tom gets in; the guests, who set no variables, get no avatars.
        crowd[0].Disconnect();
        Play.Until(() => SmartFoxConnection.Connection.RoomManager.GetRoomList().Single(r => r.Name == room).UserCount == 29);
        Play.EnterRoom();
        Assert.Single(Live<AvatarMain>());

        SmartFoxConnection.Connection.Disconnect();
        Play.Until(() => Host.Scene == "SceneLogin");
    }

    [Fact]
    public void HomePoleClassFootprintsTurnWithEachRotation()
    {
        EnterAsTom();
        // access_2 covers x -2..1 and y 0..2 round its tile unturned; each quarter turn takes (x, y) to (y, -x).
        var covered = new[] { (-2, 1, 0, 2), (0, 2, -1, 2), (-1, 2, -2, 0), (-2, 0, -2, 1) };
        for (int turn = 0; turn < 4; turn++)
        {
            int x = 40, y = 4 + 8 * turn;
            Pole("home_" + x + "_" + y).initMe(x, y, "Accessories", 2, turn, 1, Vector3.zero);
            Assert.Equal(90 * turn, Pole("home_" + x + "_" + y).modelsList["access_2"].transform.localEulerAngles.y, 3);
            var (x0, x1, y0, y1) = covered[turn];
            for (int i = x - 3; i <= x + 3; i++)
                for (int j = y - 3; j <= y + 3; j++)
                {
                    bool under = i >= x + x0 && i <= x + x1 && j >= y + y0 && j <= y + y1;
                    var pole = Pole("home_" + i + "_" + j);
                    Assert.True(under ? pole.myClickType == 0 && pole.GetComponent<NavMeshObstacle>().enabled : pole.myClickType == 1, $"turn {turn}: home_{i}_{j}");
                }
        }
    }

    [Fact]
    public void SpawnNewAvatarWaitsForTheUsersFullVariableSet()
    {
        EnterAsTom();
        var anna = Join(MyGeneralVarsContainer.myCurrentRoomName, "annasmith")[0];
        var seen = SmartFoxConnection.Connection.UserManager;

        Play.Set(anna, ("i", "2"), ("g", 2), ("t", "home_20_30"));
        Play.Until(() => seen.GetUserById(anna.MySelf.Id)?.GetVariable("t") != null);
        Assert.Null(GameObject.Find("annasmith"));

        Play.Set(anna, ("a", 1), ("r", 0.0), ("m", 1), ("t", "home_99_99"));
        Play.Until(() => seen.GetUserById(anna.MySelf.Id).GetVariable("m") != null);
        Assert.Null(GameObject.Find("annasmith"));

        Play.Set(anna, ("t", "home_20_31"));
        Play.Until(() => GameObject.Find("annasmith") != null);
        Assert.Equal(PolaMngr.polaList["home_20_31"].transform.position, GameObject.Find("annasmith").transform.position);
    }
}
