// Stand-in for the 3D engine (not the engine itself): objects, game objects, components,
// behaviours, inspector attributes and blank art assets loaded through Resources.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661 // == follows the engine (a destroyed object equals null); Equals stays by reference
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        internal static bool Alive(Object o) => o is not null && !o.destroyed;

        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        /// <summary>Copies a game object (or a component's game object) with its children; see Loop.Instantiate.</summary>
        public static T Instantiate<T>(T original) where T : Object => Loop.Instantiate(original, null, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Loop.Instantiate(original, position, rotation);

        /// <summary>Destroys the object at the end of the frame; a game object takes its children with it.</summary>
        public static void Destroy(Object obj) => Loop.destroyQueue.Add(obj);
    }
#pragma warning restore CS0660, CS0661

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool template; // made inside EngineHost.Prefab: outside the live scene
        internal bool active = true;
        public int layer;

        public GameObject(string name) : this(name, typeof(Transform)) { }

        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            Add(transformType);
            template = Loop.prefabDepth > 0;
            if (!template) Loop.live.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => active;
        internal bool activeInHierarchy => active && (transform.parentT == null || transform.parentT.gameObject.activeInHierarchy);
        internal bool Live => !destroyed && !template;

        public void SetActive(bool value)
        {
            active = value;
            Loop.Wake(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the component; its Awake runs at once when the object is live and active.</summary>
        public Component AddComponent(Type componentType)
        {
            var c = Add(componentType);
            Loop.Wake(this);
            return c;
        }

        internal Component Add(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            if (c is Transform t)
            {
                // A RectTransform takes the place of the plain Transform, as in the engine.
                if (transform != null) { t.Take(transform); components.Remove(transform); }
                transform = t;
                components.Insert(0, t);
            }
            else components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        /// <summary>The first active live scene object of that name, or null.</summary>
        public static GameObject Find(string name) =>
            Loop.live.Find(g => g.name == name && !g.destroyed && g.activeInHierarchy);

        /// <summary>Calls the named method on every behaviour of this object.</summary>
        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour && Loop.Method(c, methodName) is { } m) { received = true; Loop.Call(m, c); }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }

        public T GetComponent<T>() => owner.GetComponent<T>();

        /// <summary>Components of that type on this object and its active descendants.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(owner, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject g, List<T> found)
        {
            foreach (var c in g.components) if (c is T t) found.Add(t);
            foreach (var child in g.transform.children) if (child.gameObject.active) Collect(child.gameObject, found);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        internal bool Running => m_Enabled && owner.Live && owner.activeInHierarchy;
    }

    /// <summary>Base of the scripts; the frame loop calls their Awake, Start, FixedUpdate, Update and other messages.</summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public static void print(object message) => Debug.Log(message);

        /// <summary>Runs the routine at once up to its first yield, then once a frame as its yields allow.</summary>
        public void StartCoroutine(IEnumerator routine) => Loop.StartRoutine(this, routine, null);

        public void StartCoroutine(string methodName) =>
            Loop.StartRoutine(this, (IEnumerator)Loop.Call(Loop.Method(this, methodName), this), methodName);

        public void StopCoroutine(string methodName)
        {
            foreach (var r in Loop.routines) if (r.owner == this && r.name == methodName) r.done = true;
        }

        /// <summary>Calls the named method after time seconds, then every repeatRate seconds.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Loop.timers.Add(new Loop.Timer { owner = this, name = methodName, due = Time.now + time, period = repeatRate });

        public void CancelInvoke(string methodName)
        {
            foreach (var t in Loop.timers) if (t.owner == this && t.name == methodName) t.done = true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Counts simulated time like WaitForSeconds: the stand-in has no separate real clock.</summary>
    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    /// <summary>Blank art: holds only its name.</summary>
    public sealed class Material : Object { internal Material() { } }

    /// <summary>Blank art: holds only its name.</summary>
    public sealed class Sprite : Object { internal Sprite() { } }

    public static class Resources
    {
        /// <summary>The asset the host registered under the path (the same instance each time), or null.</summary>
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance) =>
            Loop.assets.TryGetValue(path, out var asset) && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
    }
}
