// Stand-in for Unity's physics queries and messages (UnityEngine.Physics, Physics2D, RaycastHit, Collision): not Unity's code; only the members the game calls, worked out on the colliders' world boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct ContactPoint
    {
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; internal set; }
        public Transform transform { get; internal set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.transform != null;
    }

    // No 2D collider is stood in (the game has none), so 2D rays meet nothing.
    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers) => default;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(origin, direction, new Vector3(0f, 0f, 0f), maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, new Vector3(0f, 0f, 0f), maxDistance, layerMask, queryTriggerInteraction).ToArray();

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo)
            => BoxCast(center, halfExtents, direction, out hitInfo, new Quaternion(0f, 0f, 0f, 1f));

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The turned box is swept as the axis-aligned box around it, so a rotated cast reaches
            // wider than Unity's.
            List<RaycastHit> hits = Cast(center, direction, Aabb.Rotated(orientation, halfExtents), maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Overlap(Aabb.FromCenter(center, Aabb.Rotated(orientation, halfExtents)), layerMask, queryTriggerInteraction, false);

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Overlap(Aabb.FromCenter(center, Aabb.Rotated(orientation, halfExtents)), layerMask, queryTriggerInteraction, true).Length > 0;

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                if (c.WorldBounds().SqrDistance(position) <= radius * radius)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 d = end - start;
            float len = d.magnitude;
            foreach (Collider c in Candidates(layerMask, queryTriggerInteraction))
            {
                // The box is grown by the radius along every axis, so near its corners a point
                // counts as touching further out than against Unity's capsule.
                Aabb b = c.WorldBounds().Grown(new Vector3(radius, radius, radius));
                if (b.Contains(start) || (len > 0f && b.Ray(start, d / len, len, out _, out _)))
                {
                    return true;
                }
            }
            return false;
        }

        internal const int AllLayers = -1;

        internal static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q != QueryTriggerInteraction.Ignore;
            foreach (Collider c in PhysicsWorld.LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger))
                {
                    yield return c;
                }
            }
        }

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, Vector3 halfExtents, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            float len = direction.magnitude;
            if (len <= 0f)
            {
                return hits;
            }
            Vector3 dir = direction / len;
            foreach (Collider c in Candidates(layerMask, q))
            {
                if (c.WorldBounds().Grown(halfExtents).Ray(origin, dir, maxDistance, out float t, out Vector3 n))
                {
                    Vector3 p = origin + dir * t;
                    hits.Add(new RaycastHit { collider = c, distance = t, normal = n, point = c.WorldBounds().Closest(p) });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static Collider[] Overlap(Aabb box, int layerMask, QueryTriggerInteraction q, bool firstOnly)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, q))
            {
                if (c.WorldBounds().Intersects(box))
                {
                    found.Add(c);
                    if (firstOnly)
                    {
                        break;
                    }
                }
            }
            return found.ToArray();
        }
    }

    // An axis-aligned box in world space, the shape every query and contact is worked out on.
    internal struct Aabb
    {
        public Vector3 Min, Max;

        public static Aabb FromCenter(Vector3 c, Vector3 ext) => new Aabb { Min = c - ext, Max = c + ext };

        public Vector3 Center => (Min + Max) * 0.5f;

        public Aabb Grown(Vector3 e) => new Aabb { Min = Min - e, Max = Max + e };

        public static Vector3 Rotate(Quaternion q, Vector3 v) => q.x == 0f && q.y == 0f && q.z == 0f && q.w == 0f ? v : q * v;

        // Half extents of the axis-aligned box holding a box of half extents h turned by q.
        public static Vector3 Rotated(Quaternion q, Vector3 h)
        {
            Vector3 a = Rotate(q, new Vector3(h.x, 0f, 0f)), b = Rotate(q, new Vector3(0f, h.y, 0f)), c = Rotate(q, new Vector3(0f, 0f, h.z));
            return new Vector3(MathF.Abs(a.x) + MathF.Abs(b.x) + MathF.Abs(c.x), MathF.Abs(a.y) + MathF.Abs(b.y) + MathF.Abs(c.y),
                MathF.Abs(a.z) + MathF.Abs(b.z) + MathF.Abs(c.z));
        }

        static float At(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        public bool Intersects(Aabb o) => Min.x <= o.Max.x && Max.x >= o.Min.x && Min.y <= o.Max.y && Max.y >= o.Min.y && Min.z <= o.Max.z && Max.z >= o.Min.z;

        public bool Contains(Vector3 p) => p.x >= Min.x && p.x <= Max.x && p.y >= Min.y && p.y <= Max.y && p.z >= Min.z && p.z <= Max.z;

        public Vector3 Closest(Vector3 p) => new Vector3(Math.Clamp(p.x, Min.x, Max.x), Math.Clamp(p.y, Min.y, Max.y), Math.Clamp(p.z, Min.z, Max.z));

        public float SqrDistance(Vector3 p) => (Closest(p) - p).sqrMagnitude;

        // Slab test: the distance at which a ray from outside enters the box, and the face normal there.
        public bool Ray(Vector3 o, Vector3 d, float max, out float t, out Vector3 normal)
        {
            float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
            int axis = 0;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = At(o, i), di = At(d, i), lo = At(Min, i), hi = At(Max, i);
                if (MathF.Abs(di) < 1e-8f)
                {
                    if (oi < lo || oi > hi)
                    {
                        t = 0f; normal = default;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                float near = MathF.Min(t1, t2), far = MathF.Max(t1, t2);
                if (near > enter)
                {
                    enter = near; axis = i; sign = di > 0f ? -1f : 1f;
                }
                exit = MathF.Min(exit, far);
            }
            t = enter;
            normal = axis == 0 ? new Vector3(sign, 0f, 0f) : axis == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign);
            return enter <= exit && enter >= 0f && enter <= max;
        }

        // The axis of least overlap with another box, pointing from it towards this one.
        public Vector3 SeparationNormal(Aabb o)
        {
            float best = float.PositiveInfinity;
            Vector3 n = new Vector3(0f, 0f, 0f), c = Center - o.Center;
            for (int i = 0; i < 3; i++)
            {
                float overlap = MathF.Min(At(Max, i), At(o.Max, i)) - MathF.Max(At(Min, i), At(o.Min, i));
                if (overlap < best)
                {
                    best = overlap;
                    float s = At(c, i) >= 0f ? 1f : -1f;
                    n = i == 0 ? new Vector3(s, 0f, 0f) : i == 1 ? new Vector3(0f, s, 0f) : new Vector3(0f, 0f, s);
                }
            }
            return n;
        }
    }

    // The fixed step: moves bodies by their velocity, then sends trigger and collision messages for overlapping pairs.
    internal static class PhysicsWorld
    {
        static bool s_Hooked;
        static Dictionary<(Collider, Collider), bool> s_Pairs = new Dictionary<(Collider, Collider), bool>();

        public static void EnsureHooked()
        {
            if (!s_Hooked)
            {
                s_Hooked = true;
                EngineLoop.FixedUpdateHooks.Add(Step);
            }
        }

        // Enabled colliders on active objects of the scene (not on prefab assets).
        public static List<Collider> LiveColliders()
        {
            List<Collider> live = new List<Collider>();
            foreach (Object o in EngineLoop.LiveObjects(typeof(Collider)))
            {
                if (o is Collider c && c.enabled)
                {
                    live.Add(c);
                }
            }
            return live;
        }

        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Object o in EngineLoop.LiveObjects(typeof(Rigidbody)))
            {
                // There is no gravity, drag or collision response: a body keeps its velocity and
                // passes through others, unlike Unity, where a non-kinematic body falls under
                // gravity by default and is pushed out of colliders.
                if (o is Rigidbody b && !b.isKinematic && b.velocity.sqrMagnitude > 0f)
                {
                    b.transform.position += b.velocity * dt;
                }
            }

            List<Collider> live = LiveColliders();
            Aabb[] boxes = live.ConvertAll(c => c.WorldBounds()).ToArray();
            Rigidbody[] bodies = live.ConvertAll(c => c.attachedRigidbody).ToArray();
            Dictionary<(Collider, Collider), bool> now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if ((bodies[i] is null && bodies[j] is null) || bodies[i] == bodies[j] || a.gameObject == b.gameObject || !boxes[i].Intersects(boxes[j]))
                    {
                        continue;
                    }
                    // Any Rigidbody counts here, kinematic ones included, so two kinematic bodies,
                    // or a kinematic body and a collider with no body, get collision messages,
                    // which Unity does not send for those pairs.
                    bool trigger = a.isTrigger || b.isTrigger;
                    now[(a, b)] = trigger;
                    string phase = s_Pairs.ContainsKey((a, b)) ? "Stay" : "Enter";
                    Notify(a, b, trigger, phase, boxes[i], boxes[j]);
                }
            }
            foreach (KeyValuePair<(Collider, Collider), bool> old in s_Pairs)
            {
                if (!now.ContainsKey(old.Key))
                {
                    Notify(old.Key.Item1, old.Key.Item2, old.Value, "Exit", default, default);
                }
            }
            s_Pairs = now;
        }

        static void Notify(Collider a, Collider b, bool trigger, string phase, Aabb ba, Aabb bb)
        {
            if (trigger)
            {
                Send(a, "OnTrigger" + phase, b);
                Send(b, "OnTrigger" + phase, a);
                return;
            }
            Vector3 n = ba.SeparationNormal(bb);
            Send(a, "OnCollision" + phase, new Collision { collider = b, contacts = new[] { new ContactPoint { normal = n } } });
            Send(b, "OnCollision" + phase, new Collision { collider = a, contacts = new[] { new ContactPoint { normal = n * -1f } } });
        }

        // To the collider's object, and to its body's object when that is another one.
        static void Send(Collider to, string message, object arg)
        {
            if (to == null || to.gameObject == null)
            {
                return;
            }
            EngineLoop.SendMessage(to.gameObject, message, arg);
            Rigidbody body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject)
            {
                EngineLoop.SendMessage(body.gameObject, message, arg);
            }
        }
    }
}
