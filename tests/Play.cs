using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Sfs2X;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine;
using Xunit;

// Shared by the tests: a fresh world through the host program (engine reset, stand-ins started,
// scenes registered, SceneLogin loaded), accounts made on the web stand-in, and sign-in through
// the sign-in screen.
public static class Play
{
    static readonly HttpClient http = new HttpClient();

    /// <summary>Stops the last world, resets the engine and starts a new one on SceneLogin.</summary>
    public static void Fresh(bool keepPrefs = false)
    {
        Host.Stop();
        EngineHost.Reset();
        EngineHost.PlayerPrefsFile = Path.Combine(Path.GetTempPath(), "tests-" + Environment.ProcessId + ".prefs");
        if (!keepPrefs) File.Delete(EngineHost.PlayerPrefsFile);
        Host.Start();
        Host.Register();
        Host.Load("SceneLogin");
    }

    /// <summary>Runs frames until the condition holds; fails after that many seconds of game time.</summary>
    public static void Until(Func<bool> condition, float seconds = 15)
    {
        float end = Time.time + seconds;
        while (!condition())
        {
            Assert.True(Time.time < end, "timed out:\n" + Host.Show());
            Host.Frame();
        }
    }

    /// <summary>Posts a request to the web stand-in, with the session (if any) in the query as the game sends it, and returns its answer.</summary>
    public static string Web(string service, Dictionary<string, string> form, string session = null)
    {
        var answer = http.PostAsync(EngineHost.WebUrl + "/acon/" + service + ".php" + (session == null ? "" : "?I=" + session), new FormUrlEncodedContent(form)).Result;
        return answer.Content.ReadAsStringAsync().Result;
    }

    /// <summary>Makes an account on the web stand-in (gender 1 male, 2 female).</summary>
    public static void Account(string name, string password, int gender = 1) => Assert.Contains("x=\"1\"", Register(name, password, gender));

    static string Register(string name, string password, int gender) => Web("uty_RegX", new Dictionary<string, string>
        { ["g"] = gender.ToString(), ["u"] = name, ["p"] = password, ["e"] = name + "@example.org", ["l"] = "en" });

    /// <summary>A fresh world with an account of that name (gender 1 male, 2 female), signed in and in the city.</summary>
    public static void SignedIn(string name = "tomsmith", int gender = 1)
    {
        Fresh();
        Account(name, "secret123", gender);
        SignIn(name, "secret123");
    }

    /// <summary>Runs frames, the client taking in what came to it, until the condition holds.</summary>
    public static void Until(SmartFox client, Func<bool> condition) => Until(() => { client.ProcessEvents(); return condition(); });

    /// <summary>Signs in through the sign-in screen and waits for the city.</summary>
    public static void SignIn(string name, string password)
    {
        Login(name, password);
        Until(() => Host.Scene == "SceneCity" && Host.Show().Contains("guiCashValueText"));
    }

    /// <summary>Once the sign-in screen has started, fills in the sign-in panel and clicks its sign-in button.</summary>
    public static void Login(string name, string password)
    {
        Until(() => Host.Show().Contains("GameVersionField"));
        Host.Click("uiButtonSignIn");
        Host.Type("uiFieldLogin", name);
        Host.Type("uiFieldPassword", password);
        Host.Click("uiButtonLogin");
    }

    /// <summary>From the city, opens the pub's room selector, enters room 1 and waits for the player's avatar.</summary>
    public static MngrLocation EnterRoom()
    {
        // The city joins the Lobby as it starts: its answer must come there, not to the room scene's join listener.
        Until(() => SmartFoxConnection.Connection.LastJoinedRoom?.Name == "Lobby");
        Host.Tap("Collider_Pub");
        Host.Click("guiButtonRoom1");
        Until(() => Host.Scene == "SceneLocation" && GameObject.Find("MAIN_GAME") != null);
        var location = GameObject.Find("MAIN_GAME").GetComponent<MngrLocation>();
        Until(() => location.myAvatar != null);
        return location;
    }

    /// <summary>Another user: a client of its own on the game server stand-in, connected and logged in under that name.</summary>
    public static SmartFox Other(string name)
    {
        string address = Web("uty_GetSIP", new Dictionary<string, string> { ["l"] = "en" });
        var other = new SmartFox(false);
        other.Connect("127.0.0.1", int.Parse(Regex.Match(address, "p=\"(\\d+)\"").Groups[1].Value));
        Until(other, () => other.IsConnected);
        Register(name, "secret123", 1); // the game server lets in only an account's password; a name already taken keeps its own
        other.Send(new LoginRequest(name, "secret123", Host.Zone));
        Until(other, () => other.MySelf != null);
        return other;
    }

    /// <summary>
    /// Runs the action while the web services stand-in, which answers one request at a time, is held on a request
    /// whose body has not all come, so that the game's web calls wait; then sends the rest.
    /// </summary>
    public static void WhileTheWebWaits(Action action)
    {
        using var tcp = new TcpClient("127.0.0.1", new Uri(EngineHost.WebUrl).Port);
        var stream = tcp.GetStream();
        stream.Write(Encoding.ASCII.GetBytes("POST /acon/uty_GetSIP.php HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Length: 4\r\n\r\nl="));
        Host.Wait(0.2f);
        try
        {
            action();
        }
        finally
        {
            stream.Write(Encoding.ASCII.GetBytes("en"));
            stream.ReadByte();
        }
    }

    /// <summary>A port on 127.0.0.1 that nothing listens on.</summary>
    public static int ClosedPort()
    {
        var probe = new TcpListener(System.Net.IPAddress.Loopback, 0);
        probe.Start();
        int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>On a touch screen: a finger down at the point (pixels from the bottom left), moved by dx, dy over ten frames, then up for a frame.</summary>
    public static void Swipe(Vector3 from, float dx, float dy, bool overInterface = false)
    {
        EngineHost.PointerOverUI = overInterface;
        Touch(from, TouchPhase.Began);
        for (int i = 1; i <= 10; i++) Touch(from + new Vector3(dx, dy) * (i / 10f), TouchPhase.Moved);
        Touch(from + new Vector3(dx, dy), TouchPhase.Ended);
        EngineHost.PointerOverUI = false;
        Host.Frame();
    }

    static void Touch(Vector3 at, TouchPhase phase)
    {
        EngineHost.SetTouches(new Touch { position = new Vector2(at.x, at.y), phase = phase });
        Host.Frame();
    }

    /// <summary>Sets the client's user variables.</summary>
    public static void Set(SmartFox client, params (string name, object value)[] vars) =>
        client.Send(new SetUserVariablesRequest(vars.Select(v => (UserVariable)new SFSUserVariable(v.name, v.value)).ToList()));
}
