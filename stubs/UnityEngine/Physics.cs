// Stand-in for Unity's UnityEngine physics (host engine, not rebuilt): sphere colliders only, gravity
// integration, trigger enter/stay/exit, ray and sphere casts; mesh colliders and 2D physics are inert.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t is not null; t = t.m_Parent)
                    if (t.m_GameObject.GetComponent(typeof(Rigidbody)) is Rigidbody rb) return rb;
                return null;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }

        internal void World(out Vector3 c, out float r)
        {
            var t = transform;
            c = t.TransformPoint(center);
            Vector3 s = t.lossyScale;
            r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }
    }

    /// <summary>
    /// Mesh colliders take no part in casts or trigger checks here, since both only look at
    /// SphereCollider; in Unity, raycasts hit mesh colliders.
    /// </summary>
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform
        {
            get
            {
                if (collider is null) return null;
                var rb = collider.attachedRigidbody;
                return rb is not null ? rb.transform : collider.transform;
            }
        }
    }

    public class Collider2D : Component { }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float fraction { get; set; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static HashSet<(SphereCollider, SphereCollider)> s_Contacts = new HashSet<(SphereCollider, SphereCollider)>();
        static readonly List<RaycastHit> s_Hits = new List<RaycastHit>();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, 0f, direction, maxDistance, layerMask) > 0;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            int n = Cast(ray.origin, 0f, ray.direction, maxDistance, layerMask);
            hitInfo = n > 0 ? s_Hits[0] : default;
            return n > 0;
        }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Fill(Cast(origin, 0f, direction, maxDistance, layerMask), results);

        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Fill(Cast(origin, radius, direction, maxDistance, layerMask), results);

        static int Fill(int n, RaycastHit[] results)
        {
            n = Math.Min(n, results.Length);
            for (int i = 0; i < n; i++) results[i] = s_Hits[i];
            return n;
        }

        static List<SphereCollider> LiveSpheres()
        {
            var list = new List<SphereCollider>();
            foreach (var c in Engine.components)
                if (c is SphereCollider s && !s.m_Destroyed && s.enabled && s.m_GameObject.activeInHierarchy) list.Add(s);
            return list;
        }

        // Sweeps a sphere (radius 0 = ray), nearest first. A ray skips colliders containing its origin;
        // a sphere cast reports those it overlaps at the start at distance 0, with the normal opposite
        // the sweep and a zero point, as Unity's SphereCastAll/NonAlloc do.
        static int Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int mask)
        {
            s_Hits.Clear();
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude == 0f) return 0;
            foreach (var col in LiveSpheres())
            {
                if ((mask & (1 << col.m_GameObject.m_Layer)) == 0) continue;
                col.World(out var c, out var r);
                float R = r + radius;
                Vector3 m = origin - c;
                float cc = Vector3.Dot(m, m) - R * R, b = Vector3.Dot(m, d);
                if (cc <= 0f && radius > 0f)
                {
                    s_Hits.Add(new RaycastHit { point = Vector3.zero, normal = -d, distance = 0f, collider = col });
                    continue;
                }
                if (cc <= 0f || b > 0f) continue;
                float disc = b * b - cc;
                if (disc < 0f) continue;
                float t = -b - (float)Math.Sqrt(disc);
                if (t > maxDistance) continue;
                Vector3 centre = origin + d * t, n = (centre - c).normalized;
                s_Hits.Add(new RaycastHit { point = radius > 0f ? c + n * r : centre, normal = n, distance = t, collider = col });
            }
            // Results come out sorted nearest first, with ties broken by instance ID, while
            // Unity's RaycastNonAlloc and SphereCastNonAlloc fill their array in no guaranteed
            // order.
            s_Hits.Sort((x, y) => x.distance != y.distance ? x.distance.CompareTo(y.distance)
                : x.collider.m_InstanceID.CompareTo(y.collider.m_InstanceID));
            return s_Hits.Count;
        }

        /// <summary>
        /// Bodies move by velocity and gravity alone; unlike Unity, solid colliders never push them
        /// apart or stop them.
        /// </summary>
        internal static void Simulate(float dt)
        {
            foreach (var c in Engine.components.ToArray())
            {
                if (c is not Rigidbody rb || rb.m_Destroyed || !rb.m_GameObject.activeInHierarchy) continue;
                if (rb.isKinematic) { rb.velocity = Vector3.zero; continue; }
                if (rb.useGravity) rb.velocity += gravity * dt;
                rb.transform.position += rb.velocity * dt;
            }
        }

        internal static void Reset()
        {
            s_Contacts.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
        }

        static bool Alive(Collider c) => !c.m_Destroyed && c.enabled && c.m_GameObject.activeInHierarchy;

        internal static void Triggers()
        {
            var cols = LiveSpheres();
            var now = new HashSet<(SphereCollider, SphereCollider)>();
            var messages = new List<(Collider, Collider, string)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    SphereCollider a = cols[i], b = cols[j];
                    // Pairs are tested with no check that either collider has a Rigidbody, whereas
                    // Unity sends trigger messages only when at least one of the two has one.
                    if (!a.isTrigger && !b.isTrigger) continue;
                    if (ReferenceEquals(a.m_GameObject, b.m_GameObject)) continue;
                    var ra = a.attachedRigidbody;
                    if (ra is not null && ReferenceEquals(ra, b.attachedRigidbody)) continue;
                    a.World(out var ca, out var rA);
                    b.World(out var cb, out var rB);
                    if ((ca - cb).sqrMagnitude >= (rA + rB) * (rA + rB)) continue;
                    now.Add((a, b));
                    messages.Add((a, b, s_Contacts.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter"));
                }
            foreach (var p in s_Contacts)
                if (!now.Contains(p) && Alive(p.Item1) && Alive(p.Item2)) messages.Add((p.Item1, p.Item2, "OnTriggerExit"));
            s_Contacts = now;
            foreach (var (a, b, m) in messages)
            {
                Deliver(a, b, m);
                Deliver(b, a, m);
            }
        }

        // To every MonoBehaviour on the collider's own GameObject, enabled or not.
        static void Deliver(Collider self, Collider other, string message)
        {
            if (self.m_Destroyed) return;
            foreach (var c in self.m_GameObject.m_Components.ToArray())
                if (c is MonoBehaviour && !c.m_Destroyed) Engine.Send(c, message, other);
        }
    }

    public static class Physics2D
    {
        /// <summary>
        /// Always returns an empty hit with a null collider, whereas Unity's cast tests the 2D
        /// colliders in the scene.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => default;
    }
}
