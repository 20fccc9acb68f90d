// Stand-in for the 3D engine (not the engine itself): an orthographic camera, ray casts against
// box colliders, trigger messages, and navigation agents that walk in straight lines.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        internal Vector3 origin, direction;

        internal Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        internal BoxCollider collider;
        public Transform transform => collider == null ? null : collider.transform;
    }

    /// <summary>A box of the given size around center, in the object's local space (so it moves, turns and scales with it).</summary>
    public sealed class BoxCollider : Component
    {
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal (Vector3 min, Vector3 max) WorldBox()
        {
            var m = transform.localToWorldMatrix;
            Vector3 min = m.MultiplyPoint(center), max = min;
            for (int i = 0; i < 8; i++)
            {
                var corner = m.MultiplyPoint(center + Vector3.Scale(size, new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2) - 0.5f)));
                min = Vector3.Min(min, corner);
                max = Vector3.Max(max, corner);
            }
            return (min, max);
        }
    }

    public static class Physics
    {
        static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();
        static HashSet<BoxCollider> seen = new HashSet<BoxCollider>();

        internal static IEnumerable<T> Active<T>() where T : Component =>
            Loop.live.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components).OfType<T>();

        /// <summary>The nearest box collider of a layer in layerMask that the ray enters within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var box in Active<BoxCollider>())
            {
                if ((layerMask >> box.gameObject.layer & 1) == 0) continue;
                var m = box.transform.worldToLocalMatrix;
                Vector3 o = m.MultiplyPoint(ray.origin), d = m.MultiplyVector(ray.direction);
                float enter = 0, exit = best;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    float low = box.center[i] - box.size[i] / 2, high = box.center[i] + box.size[i] / 2;
                    if (System.MathF.Abs(d[i]) < 1e-9f) { if (o[i] < low || o[i] > high) enter = float.MaxValue; continue; }
                    float t1 = (low - o[i]) / d[i], t2 = (high - o[i]) / d[i];
                    enter = System.MathF.Max(enter, System.MathF.Min(t1, t2));
                    exit = System.MathF.Min(exit, System.MathF.Max(t1, t2));
                }
                if (enter > exit || enter == 0 && Inside(o, box)) continue; // a ray starting inside a box does not hit it
                best = enter;
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * enter, collider = box };
            }
            return hitInfo.collider != null;
        }

        static bool Inside(Vector3 p, BoxCollider box)
        {
            for (int i = 0; i < 3; i++) if (System.MathF.Abs(p[i] - box.center[i]) >= box.size[i] / 2) return false;
            return true;
        }

        /// <summary>
        /// Sends OnTriggerEnter / OnTriggerExit to the behaviours of a trigger box when another box starts or
        /// stops overlapping it (boxes are compared by their world-aligned extents). Only a change caused by
        /// movement counts: boxes that appear already overlapping start out silently.
        /// </summary>
        internal static void CheckTriggers()
        {
            var all = Active<BoxCollider>().ToList();
            if (!all.Any(b => b.isTrigger)) { touching.Clear(); seen.Clear(); return; }
            var boxes = all.ToDictionary(b => b, b => b.WorldBox());
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            foreach (var t in boxes.Where(b => b.Key.isTrigger))
                foreach (var o in boxes)
                    if (o.Key.gameObject != t.Key.gameObject && Overlap(t.Value, o.Value)) now.Add((t.Key, o.Key));
            foreach (var (trigger, other) in now.Except(touching))
                if (seen.Contains(trigger) && seen.Contains(other)) Notify(trigger, "OnTriggerEnter", other);
            foreach (var (trigger, other) in touching.Except(now))
                if (boxes.ContainsKey(trigger) && boxes.ContainsKey(other)) Notify(trigger, "OnTriggerExit", other);
            touching = now;
            seen = new HashSet<BoxCollider>(boxes.Keys);
        }

        internal static void Clear() { touching.Clear(); seen.Clear(); }

        static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) =>
            a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;

        static void Notify(BoxCollider trigger, string message, BoxCollider other)
        {
            foreach (var c in trigger.gameObject.components.ToArray()) if (c is MonoBehaviour b) Loop.Send(b, message, other);
        }
    }

    /// <summary>
    /// Orthographic: a screen point (pixels from the bottom left) maps to a point on the camera's view plane,
    /// orthographicSize world units from the centre to the top edge; z is the distance along the view direction.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public float nearClipPlane = 0.3f;

        public Ray ScreenPointToRay(Vector3 pos) =>
            new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, nearClipPlane)), transform.rotation * Vector3.forward);

        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + transform.rotation * new Vector3(
            (position.x * 2 / Screen.width - 1) * HalfWidth, (position.y * 2 / Screen.height - 1) * orthographicSize, position.z);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((p.x / HalfWidth + 1) * Screen.width / 2, (p.y / orthographicSize + 1) * Screen.height / 2, p.z);
        }

        float HalfWidth => orthographicSize * Screen.width / Screen.height;
    }
}

namespace UnityEngine.AI
{
    /// <summary>While enabled, walks its object in a straight line to the destination at speed units a second, facing the way it goes.</summary>
    public sealed class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3? destination;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        internal static void Move(float dt)
        {
            foreach (var agent in Physics.Active<NavMeshAgent>().ToList())
            {
                if (!agent.enabled || agent.destination == null) continue;
                Vector3 from = agent.transform.position, way = agent.destination.Value - from;
                float distance = way.magnitude, step = agent.speed * dt;
                if (new Vector3(way.x, 0, way.z).magnitude > 1e-4f) agent.transform.rotation = Quaternion.LookRotation(new Vector3(way.x, 0, way.z), Vector3.up);
                if (distance <= step) { agent.transform.position = agent.destination.Value; agent.destination = null; }
                else agent.transform.position = from + way * (step / distance);
            }
        }
    }

    /// <summary>Holds its settings only: agents here walk straight and do not steer round obstacles.</summary>
    public sealed class NavMeshObstacle : Behaviour
    {
        public bool carving;
        public float carvingMoveThreshold = 0.1f;
    }
}
