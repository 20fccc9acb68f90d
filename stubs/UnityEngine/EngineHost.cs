// Stand-in for the 3D engine (not the engine itself): the side the host program and the tests
// use. It is not part of the engine's interface that the scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Drives the engine stand-in: scenes, assets, the frame loop, input and settings.</summary>
    public static class EngineHost
    {
        /// <summary>Base URL (such as http://127.0.0.1:8090) that replaces the scheme and host of every WWW request; from GAME_WEB_URL.</summary>
        public static string WebUrl { get; set; } = Environment.GetEnvironmentVariable("GAME_WEB_URL");

        /// <summary>File that keeps PlayerPrefs between runs; from PLAYERPREFS_FILE, else PlayerPrefs.prefs in the working directory.</summary>
        public static string PlayerPrefsFile { get; set; } = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.prefs";

        /// <summary>Whether the pointer is on the interface, as EventSystem.current.IsPointerOverGameObject reports it.</summary>
        public static bool PointerOverUI { get; set; }

        /// <summary>The platform the scripts see as Application.platform.</summary>
        public static RuntimePlatform Platform { get => Application.platform; set => Application.platform = value; }

        /// <summary>
        /// The builder that SceneManager.LoadScene(name) runs at the end of a frame, after the live objects are
        /// destroyed; Awake follows it. The first scene also starts with SceneManager.LoadScene and a Step.
        /// </summary>
        public static void RegisterScene(string name, Action build) => Loop.scenes[name] = build;

        /// <summary>The object that Resources.Load(path) returns (a prefab template, material, sprite or mesh).</summary>
        public static void RegisterAsset(string path, Object asset) => Loop.assets[path] = asset;

        /// <summary>Registers and returns a blank asset (Material, Sprite or Mesh) named after the path's last part.</summary>
        public static T RegisterAsset<T>(string path) where T : Object
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            RegisterAsset(path, asset);
            return asset;
        }

        /// <summary>
        /// Makes a prefab template: build adds components and children to it. Every object made inside build is
        /// outside the live scene (no Awake, Update or coroutines until instantiated, not found by GameObject.Find).
        /// </summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            Loop.prefabDepth++;
            try
            {
                var root = new GameObject(name);
                build(root);
                return root;
            }
            finally { Loop.prefabDepth--; }
        }

        /// <summary>
        /// Runs one frame: time advances by 1 / Application.targetFrameRate (30 when not set); Start, FixedUpdate,
        /// agents and triggers, Update, invokes and coroutines run; then destroys, the pending scene load, and the
        /// end of this frame's input.
        /// </summary>
        public static void Step() => Loop.Step();

        /// <summary>The live objects that are active in the hierarchy, each parent before its children.</summary>
        public static List<GameObject> ActiveObjects()
        {
            var found = new List<GameObject>();
            void Walk(GameObject g)
            {
                if (g.destroyed || !g.active) return;
                found.Add(g);
                foreach (var child in g.transform.children) Walk(child.gameObject);
            }
            foreach (var g in Loop.live) if (g.transform.parentT == null) Walk(g);
            return found;
        }

        /// <summary>Sends OnApplicationQuit to the behaviours of every active object.</summary>
        public static void Quit()
        {
            foreach (var b in Loop.Behaviours()) if (b.gameObject.activeInHierarchy) Loop.Send(b, "OnApplicationQuit");
        }

        /// <summary>Destroys everything and clears scenes, assets, time, input and the stand-in's other state; settings stay.</summary>
        public static void Reset()
        {
            Loop.Clear();
            Loop.scenes.Clear();
            Loop.assets.Clear();
            Loop.prefabDepth = Loop.building = 0;
            Physics.Clear();
            Time.now = Time.deltaTime = 0;
            Array.Clear(Input.held);
            Input.position = default;
            Input.EndFrame();
            PointerOverUI = false;
            Application.platform = RuntimePlatform.LinuxPlayer;
            Application.targetFrameRate = -1;
            Application.runInBackground = false;
            Screen.sleepTimeout = -2;
            PlayerPrefs.Forget();
        }

        /// <summary>Presses a mouse button (0 left, 1 right, 2 middle): down this frame, held until MouseUp.</summary>
        public static void MouseDown(int button) => Input.held[button] = Input.down[button] = true;

        /// <summary>Releases a mouse button: up this frame.</summary>
        public static void MouseUp(int button)
        {
            Input.held[button] = false;
            Input.up[button] = true;
        }

        /// <summary>Pointer position in pixels from the bottom left; it stays until set again.</summary>
        public static void MouseMove(Vector3 position) => Input.position = position;

        /// <summary>Wheel movement for this frame; "Mouse ScrollWheel" reads a tenth of delta.y, as the engine's axis does.</summary>
        public static void Scroll(Vector2 delta)
        {
            Input.scroll = delta;
            Input.axes["Mouse ScrollWheel"] = delta.y * 0.1f;
        }

        /// <summary>An input axis value (such as "Mouse X") for this frame.</summary>
        public static void SetAxis(string axisName, float value) => Input.axes[axisName] = value;

        /// <summary>The touches for this frame.</summary>
        public static void SetTouches(params Touch[] touches) => Input.frameTouches = touches;

        /// <summary>The state last played on that layer, or null.</summary>
        public static string AnimatorState(Animator animator, int layer) => animator.states.TryGetValue(layer, out var s) ? s : null;

        /// <summary>The clip last cross-faded to, or null.</summary>
        public static string AnimationClip(Animation animation) => animation.clip;
    }
}
