// The host program: it does the engine's part for the scripts in src/ (see Scenes.cs for the
// scenes) and lets a person or a test play them as text: the visible interface is listed by
// object name, and the commands below click, type, toggle, tap, drag, scroll and wait.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Sfs2X.Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WebServer;

public static partial class Host
{
    /// <summary>The game server stand-in's zone.</summary>
    public const string Zone = "CityZone";

    public const string Help = "commands: show | click NAME | type NAME TEXT | toggle NAME [on|off] | tap NAME | drag NAME DX DY [right] | drag X Y DX DY [right] | scroll N | where NAME | wait SECONDS | quit\n";

    static GameServer game;
    static WebServices web;
    static List<(string name, string line)> shown = new List<(string, string)>();
    static string shownScene;
    static readonly Stopwatch clock = new Stopwatch();
    static float paceFrom; // the game's time when the clock started

    /// <summary>
    /// Starts the game server and web services stand-ins on 127.0.0.1 and points GAME_WEB_URL at the web one,
    /// which answers uty_GetSIP with the game server's address; with GAME_WEB_URL already set, starts none.
    /// </summary>
    public static string Start()
    {
        if (!string.IsNullOrEmpty(EngineHost.WebUrl)) return "Playing in the world at " + EngineHost.WebUrl + "\n";
        game = new GameServer(0, Zone, RoomNames());
        web = new WebServices(0, "127.0.0.1", game.Port, Zone);
        game.PasswordCheck = web.PasswordMatches;
        Environment.SetEnvironmentVariable("GAME_WEB_URL", EngineHost.WebUrl = web.Url);
        return $"Game server stand-in on 127.0.0.1:{game.Port}, web services stand-in at {web.Url}\n" +
            $"A second player: GAME_WEB_URL={web.Url} PLAYERPREFS_FILE=player2.prefs dotnet run --project example\n";
    }

    /// <summary>Sends OnApplicationQuit to the scripts and stops the stand-ins that Start started.</summary>
    public static void Stop()
    {
        EngineHost.Quit();
        if (web == null) return;
        web.Stop();
        game.Stop();
        (web, game) = (null, null);
        Environment.SetEnvironmentVariable("GAME_WEB_URL", EngineHost.WebUrl = null);
    }

    /// <summary>The game server's rooms: Lobby and the five numbered rooms of each venue.</summary>
    public static IEnumerable<string> RoomNames() =>
        new[] { "Lobby" }.Concat(CityRooms().Values.SelectMany(venue => Enumerable.Range(1, 5).Select(i => venue.roomName + i)));

    /// <summary>Loads the scene and runs the frames that build it and start its scripts.</summary>
    public static string Load(string scene)
    {
        shownScene = null;
        SceneManager.LoadScene(scene);
        Frame();
        Frame();
        return Changes();
    }

    /// <summary>
    /// One frame of the game, kept to real time (the web and game servers answer in real time): it waits until the
    /// clock has caught up with the game's time; after a reset, or more than half a second behind, it starts anew.
    /// </summary>
    public static void Frame()
    {
        EngineHost.Step();
        double lag = clock.Elapsed.TotalSeconds - (Time.time - paceFrom);
        if (!clock.IsRunning || lag > 0.5)
        {
            clock.Restart();
            paceFrom = Time.time;
        }
        else if (lag < 0) Thread.Sleep(TimeSpan.FromSeconds(-lag));
    }

    /// <summary>Runs one command line and returns what it printed.</summary>
    public static string Command(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        int button = words[0] == "drag" && words[^1] == "right" ? 1 : 0;
        if (button == 1) words = words[..^1];
        float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        try
        {
            switch (words[0])
            {
                case "show": return Show();
                case "click": return Click(string.Join(" ", words.Skip(1))); // names such as "btn_Short Hair" hold spaces
                case "type": return Type(words[1], string.Join(" ", words.Skip(2)));
                case "toggle": return Toggle(words[1], words.Length < 3 || words[2] != "off");
                case "tap": return Tap(words[1]);
                case "drag": return words.Length == 4 ? Drag(words[1], F(2), F(3), button) : Drag(new Vector3(F(1), F(2)), F(3), F(4), button);
                case "scroll": return Scroll(F(1));
                case "wait": return Wait(F(1));
                case "where": return Where(words[1]);
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException) { }
        return "? " + Help;
    }

    /// <summary>Clicks the button: its onClick listeners run.</summary>
    public static string Click(string name)
    {
        var button = Find<Button>(name);
        if (button == null) return "? no button " + name + " on screen\n";
        button.onClick.Invoke();
        return Changes();
    }

    /// <summary>Types into the input field: it is selected, then the text is set and submitted (onEndEdit).</summary>
    public static string Type(string name, string text)
    {
        var field = Find<InputField>(name);
        if (field == null) return "? no input field " + name + " on screen\n";
        field.Select();
        field.text = text;
        field.onEndEdit.Invoke(text);
        return Changes();
    }

    /// <summary>Sets the toggle on or off.</summary>
    public static string Toggle(string name, bool on = true)
    {
        var toggle = Find<Toggle>(name);
        if (toggle == null) return "? no toggle " + name + " on screen\n";
        toggle.isOn = on;
        return Changes();
    }

    /// <summary>Presses and releases the mouse on the scene object, at its screen point through the camera that shows it.</summary>
    public static string Tap(string name)
    {
        var point = ScreenPoint(name);
        if (point == null) return "? no camera shows " + name + "\n";
        Press(point.Value);
        EngineHost.MouseUp(0);
        Frame();
        return Changes();
    }

    /// <summary>Drags the mouse (button 0 left, 1 right) from the scene object's screen point by dx, dy pixels over ten frames.</summary>
    public static string Drag(string name, float dx, float dy, int button = 0)
    {
        var point = ScreenPoint(name);
        return point == null ? "? no camera shows " + name + "\n" : Drag(point.Value, dx, dy, button);
    }

    /// <summary>Drags the mouse (button 0 left, 1 right) from a screen point (pixels from the bottom left) by dx, dy pixels over ten frames.</summary>
    public static string Drag(Vector3 from, float dx, float dy, int button = 0)
    {
        Press(from, button);
        for (int i = 1; i <= 10; i++)
        {
            EngineHost.MouseMove(from + new Vector3(dx, dy) * (i / 10f));
            EngineHost.SetAxis("Mouse X", dx / 100);
            EngineHost.SetAxis("Mouse Y", dy / 100);
            Frame();
        }
        EngineHost.MouseUp(button);
        Frame();
        return Changes();
    }

    /// <summary>Turns the mouse wheel by that many notches (up is positive) for a frame.</summary>
    public static string Scroll(float notches)
    {
        EngineHost.Scroll(new Vector2(0, notches));
        Frame();
        return Changes();
    }

    /// <summary>Runs the frames of that many seconds.</summary>
    public static string Wait(float seconds)
    {
        float end = Time.time + seconds;
        while (Time.time + 1e-4f < end) Frame();
        return Changes();
    }

    /// <summary>
    /// Where the scene object stands: its position, its turn about the vertical axis, the animation state it plays, if any,
    /// and the visible parts under it with their materials (an avatar's clothes).
    /// </summary>
    public static string Where(string name)
    {
        var g = EngineHost.ActiveObjects().FirstOrDefault(o => Named(o, name));
        if (g == null) return "? no object " + name + "\n";
        var (p, animator, active) = (g.transform.position, g.transform.GetComponentsInChildren<Animator>().FirstOrDefault(), EngineHost.ActiveObjects());
        var shown = g.transform.GetComponentsInChildren<Renderer>().Where(r => r.enabled && r.sharedMaterial != null && active.Contains(r.gameObject))
            .Select(r => r.name + " " + r.sharedMaterial.name).ToList();
        return FormattableString.Invariant($"{name} at {p.x:0.##} {p.y:0.##} {p.z:0.##}, turned {g.transform.eulerAngles.y:0.#}") +
            (animator != null ? ", " + EngineHost.AnimatorState(animator, 0) : "") + (shown.Count > 0 ? "; shows " + string.Join(", ", shown) : "") + "\n";
    }

    /// <summary>The whole visible interface.</summary>
    public static string Show()
    {
        shown = Lines();
        shownScene = Scene;
        return "== " + Scene + " ==\n" + string.Concat(shown.Select(l => "  " + l.line + "\n"));
    }

    /// <summary>What changed in the visible interface since it was last shown: + new or changed, - gone.</summary>
    public static string Changes()
    {
        bool newScene = Scene != shownScene;
        if (newScene && Time.time <= sceneBuilt) return ""; // its scripts have not started yet
        var now = Lines();
        var text = new StringBuilder();
        if (newScene) text.Append("== " + Scene + " ==\n");
        var before = newScene ? new Dictionary<string, string>() : shown.ToDictionary(l => l.name, l => l.line);
        foreach (var (name, line) in now) if (!before.TryGetValue(name, out var old) || old != line) text.Append("+ " + line + "\n");
        var names = now.Select(l => l.name).ToHashSet();
        if (!newScene) foreach (var (name, line) in shown) if (!names.Contains(name)) text.Append("- " + line + "\n");
        (shown, shownScene) = (now, Scene);
        return text.ToString();
    }

    /// <summary>
    /// The visible buttons with their labels, input fields, toggles, texts and images (with their sprite), one line each, named by their
    /// object's name (with the parent's where two share it, then #2, #3, ...).
    /// </summary>
    static List<(string name, string line)> Lines()
    {
        var rows = new List<(GameObject g, Func<string, string> line)>();
        foreach (var g in EngineHost.ActiveObjects())
        {
            if (Control(g.transform.parent) != null) continue; // shown on its control's line
            string Labels() => string.Join(" | ", g.transform.GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t != ""));
            if (g.GetComponent<Button>() != null) rows.Add((g, n => "[" + n + "] " + Labels()));
            else if (g.GetComponent<InputField>() is { } field) rows.Add((g, n => n + " = \"" + field.text + "\"" + (field.text == "" && Labels() != "" ? " (" + Labels() + ")" : "")));
            else if (g.GetComponent<Toggle>() is { } toggle) rows.Add((g, n => (toggle.isOn ? "[x] " : "[ ] ") + n + " " + Labels()));
            else if (g.GetComponent<Text>() is { } text && text.text != "") rows.Add((g, n => n + ": " + text.text));
            else if (g.GetComponent<Image>() is { } image) rows.Add((g, n => n + (image.sprite ? ": " + image.sprite.name : "")));
            else if (g.GetComponent<TextMesh>() is { } mesh && mesh.text != "" && g.name != "myName") rows.Add((g, n => n + ": " + mesh.text));
        }
        var named = rows.Select(r => (r.line, name: rows.Count(o => o.g.name == r.g.name) > 1 && r.g.transform.parent != null
            ? r.g.transform.parent.name + "/" + r.g.name : r.g.name)).ToList();
        var seen = new Dictionary<string, int>();
        return named.Select(r =>
        {
            seen[r.name] = seen.TryGetValue(r.name, out var n) ? n + 1 : 1;
            string name = seen[r.name] > 1 ? r.name + "#" + seen[r.name] : r.name;
            return (name, r.line(name).Replace('\n', ' '));
        }).ToList();
    }

    /// <summary>The button, input field or toggle on this object or above it, or null.</summary>
    static Component Control(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            var control = (Component)t.GetComponent<Button>() ?? (Component)t.GetComponent<InputField>() ?? t.GetComponent<Toggle>();
            if (control != null) return control;
        }
        return null;
    }

    /// <summary>The active component on the object of that name ("parent/name" or "name#2" where names repeat).</summary>
    static T Find<T>(string name) where T : Component
    {
        var parts = name.Split('#');
        int skip = parts.Length > 1 && int.TryParse(parts[1], out var n) ? n - 1 : 0;
        return EngineHost.ActiveObjects().Where(g => Named(g, parts[0])).Select(g => g.GetComponent<T>()).Where(c => c != null).Skip(skip).FirstOrDefault();
    }

    static bool Named(GameObject g, string path)
    {
        var t = g.transform;
        foreach (var part in path.Split('/').Reverse())
        {
            if (t == null || t.name != part) return false;
            t = t.parent;
        }
        return true;
    }

    /// <summary>The screen point of the object (its box's centre) in the first active camera that shows it.</summary>
    static Vector3? ScreenPoint(string name)
    {
        var g = EngineHost.ActiveObjects().FirstOrDefault(o => Named(o, name));
        if (g == null) return null;
        var box = g.GetComponent<BoxCollider>();
        var point = g.transform.position + g.transform.rotation * (box != null ? box.center : Vector3.zero);
        foreach (var camera in EngineHost.ActiveObjects().Select(o => o.GetComponent<Camera>()).Where(c => c != null && c.enabled))
        {
            var p = camera.WorldToScreenPoint(point);
            if (p.z > 0 && p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height) return p;
        }
        return null;
    }

    static void Press(Vector3 point, int button = 0)
    {
        EngineHost.PointerOverUI = false;
        EngineHost.MouseMove(new Vector3(point.x, point.y));
        EngineHost.MouseDown(button);
        Frame();
    }
}
