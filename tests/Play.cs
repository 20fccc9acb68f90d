using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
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
        EngineHost.PlayerPrefsFile = Path.Combine(Path.GetTempPath(), "tests.prefs");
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

    /// <summary>Posts a request to the web stand-in, in a session from uty_SignIn if one is given, and returns its answer.</summary>
    public static string Web(string service, Dictionary<string, string> form, string session = null)
    {
        var answer = http.PostAsync(EngineHost.WebUrl + "/acon/" + service + ".php" + (session == null ? "" : "?I=" + session), new FormUrlEncodedContent(form)).Result;
        return answer.Content.ReadAsStringAsync().Result;
    }

    /// <summary>Makes an account on the web stand-in (gender 1 male, 2 female).</summary>
    public static void Account(string name, string password, int gender = 1)
    {
        string answer = Web("uty_RegX", new Dictionary<string, string>
            { ["g"] = gender.ToString(), ["u"] = name, ["p"] = password, ["e"] = name + "@example.org", ["l"] = "en" });
        Assert.Contains("x=\"1\"", answer);
    }

    /// <summary>Signs in through the sign-in screen and waits for the city.</summary>
    public static void SignIn(string name, string password)
    {
        // A sign-in clicked before the game server's address is in is dropped, as the script is written.
        var login = GameObject.Find("SFSLogin").GetComponent<SFSLogin>();
        var received = typeof(SFSLogin).GetField("isIPReceived", BindingFlags.NonPublic | BindingFlags.Instance);
        Until(() => (bool)received.GetValue(login));
        Host.Click("uiButtonSignIn");
        Host.Type("uiFieldLogin", name);
        Host.Type("uiFieldPassword", password);
        Host.Click("uiButtonLogin");
        Until(() => Host.Scene == "SceneCity" && Host.Show().Contains("guiCashValueText"));
    }

    /// <summary>From the city, opens the pub's room selector, enters room 1 and waits for the player's avatar.</summary>
    public static MngrLocation EnterRoom()
    {
        Host.Tap("Collider_Pub");
        Host.Click("guiButtonRoom1");
        Until(() => Host.Scene == "SceneLocation" && GameObject.Find("MAIN_GAME") != null);
        var location = GameObject.Find("MAIN_GAME").GetComponent<MngrLocation>();
        Until(() => location.myAvatar != null);
        return location;
    }
}
