// Stand-in for the Unity engine (not rebuilt): physics on collider bounds — ray, line and sphere casts, sphere checks,
// moving rigidbodies, wheels on the ground, trigger enter/exit and collision enter/exit.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
        public Transform transform { get { Rigidbody r = rigidbody; return r != null ? r.transform : collider == null ? null : collider.transform; } }
    }

    public struct ContactPoint { public Vector3 point, normal; }

    // What the other side of a contact is, for OnCollisionEnter/Exit.
    public class Collision
    {
        public Vector3 relativeVelocity;
        public Collider collider;
        public Rigidbody rigidbody;
        public ContactPoint[] contacts;
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
    }

    public static partial class Physics
    {
        public const int AllLayers = -1, DefaultRaycastLayers = ~4;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static HashSet<(Collider, Collider)> Triggers = new HashSet<(Collider, Collider)>(), Contacts = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, 0f, out hitInfo, maxDistance, layerMask, true, null);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, radius, out hitInfo, maxDistance, layerMask, true, null);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            return Cast(start, end - start, 0f, out hitInfo, (end - start).magnitude, layerMask, true, null);
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (Collider c in Colliders(layerMask, true))
            {
                if (c is SphereCollider s) { if ((position - s.WorldCenter).magnitude <= s.WorldRadius + radius) return true; continue; }
                c.Box(out Vector3 lo, out Vector3 hi);
                if ((Max(lo, Min(hi, position)) - position).magnitude <= radius) return true;
            }
            return false;
        }

        // The nearest collider the ray (or a sphere of radius r along it) meets; as in Unity, one that holds the start is not hit.
        internal static bool Cast(Vector3 o, Vector3 d, float r, out RaycastHit hit, float max, int mask, bool triggers, Rigidbody skip)
        {
            hit = default;
            d = d.normalized;
            foreach (Collider c in Colliders(mask, triggers))
            {
                float t; Vector3 n;
                if (c is SphereCollider s)
                {
                    Vector3 p = o - s.WorldCenter;
                    float b = Vector3.Dot(p, d), q = p.sqrMagnitude - (s.WorldRadius + r) * (s.WorldRadius + r);
                    if (q <= 0f || b * b - q < 0f) continue;
                    t = -b - System.MathF.Sqrt(b * b - q);
                    n = (p + d * t).normalized;
                }
                else
                {
                    c.Box(out Vector3 lo, out Vector3 hi);
                    // The swept sphere is tested against the box grown by r along every axis,
                    // which has square corners. Near edges and corners, a hit here can come a
                    // little earlier than in Unity, whose sphere sweep rounds them.
                    if (!Slab(o, d, lo - Vector3.one * r, hi + Vector3.one * r, out t, out n)) continue;
                }
                if (t < 0f || t > max || (hit.collider != null && t >= hit.distance) || (skip != null && c.attachedRigidbody == skip)) continue;
                hit = new RaycastHit { point = o + d * t - n * r, normal = n, distance = t, collider = c };
            }
            return hit.collider != null;
        }

        static bool Slab(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float t, out Vector3 n)
        {
            float tout = float.PositiveInfinity;
            int axis = -1;
            t = float.NegativeInfinity;
            n = Vector3.zero;
            if (!Axis(o.x, d.x, lo.x, hi.x, 0, ref t, ref tout, ref axis) || !Axis(o.y, d.y, lo.y, hi.y, 1, ref t, ref tout, ref axis)
                || !Axis(o.z, d.z, lo.z, hi.z, 2, ref t, ref tout, ref axis) || axis < 0 || t > tout) return false;
            n = axis == 0 ? new Vector3(d.x > 0f ? -1f : 1f, 0f, 0f) : axis == 1 ? new Vector3(0f, d.y > 0f ? -1f : 1f, 0f) : new Vector3(0f, 0f, d.z > 0f ? -1f : 1f);
            return true;
        }

        static bool Axis(float o, float d, float lo, float hi, int i, ref float tin, ref float tout, ref int axis)
        {
            if (d == 0f) return o >= lo && o <= hi;
            float a = (lo - o) / d, b = (hi - o) / d;
            if (Mathf.Min(a, b) > tin) { tin = Mathf.Min(a, b); axis = i; }
            tout = Mathf.Min(tout, Mathf.Max(a, b));
            return true;
        }

        static List<Collider> Colliders(int mask, bool triggers)
        {
            var l = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.Solid && (mask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger)) l.Add(c);
            return l;
        }

        internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
        internal static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)); }
        internal static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)); }
    }
}
