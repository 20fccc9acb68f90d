// Stand-in for the 3D engine (not the engine itself): the frame loop behind EngineHost.Step,
// with scene loading, copying of objects, coroutines, repeating invokes and delayed destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Loop
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static string pendingScene;
        internal static int prefabDepth, building;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal sealed class Routine
        {
            internal MonoBehaviour owner;
            internal string name;
            internal IEnumerator steps;
            internal object wait;
            internal double until;
            internal bool done;
        }

        internal sealed class Timer
        {
            internal MonoBehaviour owner;
            internal string name;
            internal double due;
            internal float period;
            internal bool done;
        }

        internal static void Step()
        {
            // The clock moves by a fixed step each frame, 1/targetFrameRate or 1/30 s when none is
            // set, not by the measured frame time Unity uses. At a targetFrameRate of 60, Time.now
            // grows by about 0.0167 s per Step.
            double dt = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            Time.now += dt;
            Time.deltaTime = (float)dt;
            var behaviours = Behaviours(); // one made during this frame starts in the next
            foreach (var b in behaviours)
                if (b.awoken && !b.started && b.Running) { b.started = true; Send(b, "Start"); }
            // FixedUpdate runs exactly once per frame with the same step, while Unity runs it on
            // its own fixed timestep, zero or more times per frame.
            foreach (var b in behaviours) if (b.started && b.Running) Send(b, "FixedUpdate");
            AI.NavMeshAgent.Move((float)dt);
            Physics.CheckTriggers();
            foreach (var b in behaviours) if (b.started && b.Running) Send(b, "Update");
            foreach (var t in timers.ToArray())
            {
                if (!Object.Alive(t.owner)) t.done = true;
                if (t.done || Time.now + 1e-5 < t.due || !t.owner.gameObject.activeInHierarchy) continue;
                t.due += t.period;
                Send(t.owner, t.name);
            }
            foreach (var r in routines.ToArray())
            {
                if (!Object.Alive(r.owner) || !r.owner.gameObject.activeInHierarchy) r.done = true;
                if (!r.done && (r.wait is WWW www ? www.isDone : Time.now + 1e-5 >= r.until)) Advance(r);
            }
            timers.RemoveAll(t => t.done);
            routines.RemoveAll(r => r.done);
            foreach (var o in destroyQueue.ToArray())
            {
                // Destroyed objects and components get no OnDisable or OnDestroy message here,
                // unlike in Unity.
                if (o is GameObject g) { g.transform.parentT?.children.Remove(g.transform); Kill(g); }
                else if (o is Component c && c is not Transform) { c.owner.components.Remove(c); c.destroyed = true; }
            }
            destroyQueue.Clear();
            live.RemoveAll(g => g.destroyed);
            Input.EndFrame();
            if (pendingScene != null) LoadScene();
        }

        static void LoadScene()
        {
            string name = pendingScene;
            pendingScene = null;
            if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' is not registered"); return; }
            Clear();
            building++;
            try { build(); }
            catch (Exception ex) { Debug.LogError(ex); }
            finally { building--; }
            foreach (var g in live.ToArray()) if (g.transform.parentT == null) Wake(g);
        }

        /// <summary>Destroys every live object with its routines, invokes and pending work.</summary>
        internal static void Clear()
        {
            // A scene load kills every live object here, with no exception for objects Unity would
            // keep across loads.
            foreach (var g in live) Kill(g);
            live.Clear();
            routines.Clear();
            timers.Clear();
            destroyQueue.Clear();
            pendingScene = null;
        }

        static void Kill(GameObject g)
        {
            g.destroyed = true;
            foreach (var c in g.components) c.destroyed = true;
            foreach (var child in g.transform.children) Kill(child.gameObject);
        }

        internal static List<MonoBehaviour> Behaviours() =>
            live.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();

        /// <summary>Calls Awake once on each behaviour of a live, active object and its active children.</summary>
        internal static void Wake(GameObject g)
        {
            if (building > 0 || !g.Live || !g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray())
                if (c is MonoBehaviour b && !b.awoken) { b.awoken = true; Send(b, "Awake"); }
            foreach (var child in g.transform.children.ToArray()) Wake(child.gameObject);
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator steps, string name)
        {
            if (!owner.gameObject.activeInHierarchy) { Debug.LogError("Coroutine " + name + " couldn't be started: the object is inactive"); return; }
            var r = new Routine { owner = owner, name = name, steps = steps };
            routines.Add(r);
            Advance(r);
        }

        static void Advance(Routine r)
        {
            try
            {
                if (!r.steps.MoveNext()) { r.done = true; return; }
                r.wait = r.steps.Current;
                // Only WaitForSeconds and WaitForSecondsRealtime wait for time here, and both
                // count on the game clock. Any other yielded value, a nested coroutine included,
                // resumes on the next frame, while Unity waits for a nested coroutine to finish.
                r.until = Time.now + (r.wait is WaitForSeconds s ? s.seconds : r.wait is WaitForSecondsRealtime rs ? rs.seconds : 0);
            }
            catch (Exception ex) { r.done = true; Debug.LogError(ex); }
        }

        /// <summary>Sends a message to a behaviour if it has that method; an exception is logged, not thrown.</summary>
        internal static void Send(Component target, string name, object arg = null)
        {
            var m = Method(target, name);
            if (m == null) return;
            try { Call(m, target, arg); }
            catch (Exception ex) { Debug.LogError(ex); }
        }

        /// <summary>The instance method of that name (public or not, with at most one parameter), or null.</summary>
        internal static MethodInfo Method(object target, string name)
        {
            var key = (target.GetType(), name);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = key.Item1; m == null && t != null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[key] = m;
        }

        internal static object Call(MethodInfo m, object target, object arg = null) =>
            m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 1 ? new[] { arg } : null, null);

        /// <summary>
        /// Copies the hierarchy of a game object (or of a component's game object) to the scene root and
        /// returns the copy of the original. Each component gets a fresh instance, so fields start from the
        /// class's own initializers; then what the engine serializes is copied over: public or
        /// [SerializeField] fields of primitives, strings, enums, vectors, quaternions, colours, engine
        /// objects, and arrays or lists of those. References into the copied hierarchy point at the copy.
        /// </summary>
        internal static T Instantiate<T>(T original, Vector3? position, Quaternion rotation) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var root = Copy(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            if (position != null) { root.transform.localPosition = position.Value; root.transform.localRotation = rotation; }
            Wake(root);
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(source.name, source.transform.GetType()) { layer = source.layer, active = source.active };
            map[source] = g;
            map[source.transform] = g.transform;
            if (parent != null) { g.transform.parentT = parent; parent.children.Add(g.transform); }
            foreach (var c in source.components) if (c is not Transform) map[c] = g.Add(c.GetType());
            foreach (var child in source.transform.children) Copy(child.gameObject, g.transform, map);
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Public fields marked [NonSerialized] are still copied here, and fields holding
            // [Serializable] classes or structs are not, both unlike Unity's Instantiate.
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serialized(f.FieldType))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static bool Serialized(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Vector2) || t == typeof(Vector3) ||
            t == typeof(Quaternion) || t == typeof(Color) || typeof(Object).IsAssignableFrom(t) ||
            t.IsArray && Serialized(t.GetElementType()) ||
            t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serialized(t.GetGenericArguments()[0]);

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var copy) ? copy : o;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list:
                    var result = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) result.Add(CopyValue(item, map));
                    return result;
                default:
                    return value;
            }
        }
    }
}
