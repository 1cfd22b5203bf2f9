// Stand-in for the Unity engine's API: colliders, rigidbodies, triggers and ray casts (a plain overlap model, no dynamics).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        internal bool m_Enabled = true;
        internal bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// World axis-aligned box; false for colliders that take no part in overlaps.
        internal virtual bool WorldBox(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }

        /// Ray hit in world space; distance along the (normalized) direction.
        internal virtual bool Hit(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal, out Vector2 uv)
        {
            distance = 0f; normal = Vector3.zero; uv = Vector2.zero; return false;
        }

        internal bool BoxOfLocalPoints(Vector3[] pts, out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            foreach (Vector3 p in pts)
            {
                Vector3 w = t.TransformPoint(p);
                min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
            }
            return true;
        }

        /// The ray in the collider's local space: same parameter t as the world ray.
        internal void LocalRay(Vector3 origin, Vector3 dir, out Vector3 o, out Vector3 d)
        {
            Transform t = transform;
            o = t.InverseTransformPoint(origin);
            d = t.InverseTransformPoint(origin + dir) - o;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override bool WorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 e = size * 0.5f;
            Vector3[] pts = new Vector3[8];
            for (int i = 0; i < 8; i++)
                pts[i] = center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
            return BoxOfLocalPoints(pts, out min, out max);
        }

        internal override bool Hit(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal, out Vector2 uv)
        {
            distance = 0f; normal = Vector3.zero; uv = Vector2.zero;
            Vector3 o, d;
            LocalRay(origin, dir, out o, out d);
            Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0f) return false; // starts inside: no hit, like Unity
            distance = tmin;
            Vector3 n = Vector3.zero;
            n[axis] = sign;
            normal = transform.TransformDirection(n).normalized;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        float WorldRadius()
        {
            Vector3 s = transform.lossyScale;
            return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }

        internal override bool WorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.TransformPoint(center);
            float r = WorldRadius();
            Vector3 e = new Vector3(r, r, r);
            min = c - e; max = c + e;
            return true;
        }

        internal override bool Hit(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal, out Vector2 uv)
        {
            distance = 0f; normal = Vector3.zero; uv = Vector2.zero;
            Vector3 c = transform.TransformPoint(center);
            float r = WorldRadius();
            Vector3 m = origin - c;
            float b = Vector3.Dot(m, dir), cc = m.sqrMagnitude - r * r;
            if (cc <= 0f) return false; // starts inside
            float disc = b * b - cc;
            if (b > 0f || disc < 0f) return false;
            distance = -b - (float)Math.Sqrt(disc);
            normal = (origin + dir * distance - c).normalized;
            return true;
        }
    }

    /// A 1x1 quad in the local XY plane, like the engine's built-in Quad mesh.
    public class MeshCollider : Collider
    {
        internal override bool WorldBox(out Vector3 min, out Vector3 max)
        {
            return BoxOfLocalPoints(new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) }, out min, out max);
        }

        internal override bool Hit(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal, out Vector2 uv)
        {
            distance = 0f; normal = Vector3.zero; uv = Vector2.zero;
            Vector3 o, d;
            LocalRay(origin, dir, out o, out d);
            if (Math.Abs(d.z) < 1e-12f) return false;
            float t = -o.z / d.z;
            if (t < 0f) return false;
            Vector3 p = o + d * t;
            if (p.x < -0.5f || p.x > 0.5f || p.y < -0.5f || p.y > 0.5f) return false;
            distance = t;
            uv = new Vector2(p.x + 0.5f, p.y + 0.5f);
            Vector3 n = transform.TransformDirection(Vector3.back).normalized;
            // Both faces of the quad are hit here, with the normal flipped toward the ray, while
            // Unity ray casts skip mesh back faces by default.
            normal = Vector3.Dot(n, dir) > 0f ? -n : n;
            return true;
        }
    }

    /// <summary>
    /// These fields are only stored here and move nothing, and Physics leaves wheel colliders out
    /// of triggers and ray casts, while in Unity the wheel applies torque, braking and steering to
    /// its Rigidbody.
    /// </summary>
    public class WheelCollider : Collider
    {
        public float motorTorque;
        public float brakeTorque;
        public float steerAngle;
        public float radius = 0.5f;

    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        /// Radians per second, as in the engine.
        public Vector3 angularVelocity;
        public bool isKinematic;
        public float mass = 1f;
        public float drag;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
    }

    public static class Physics
    {
        static HashSet<long> s_Overlaps = new HashSet<long>();

        internal static void Clear() { s_Overlaps.Clear(); }

        static bool Usable(Collider c)
        {
            return Driver.IsLive(c) && c.m_Enabled && c.m_GameObject.activeInHierarchy && !(c is WheelCollider);
        }

        /// <summary>
        /// Bodies only drift by velocity and spin here, with no gravity and no collision response,
        /// while Unity pulls non-kinematic bodies down by default and keeps solid colliders apart.
        /// </summary>
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody rb in Driver.s_Rigidbodies.ToArray())
            {
                if (!Driver.IsLive(rb) || rb.isKinematic || !rb.m_GameObject.activeInHierarchy) continue;
                if (rb.drag > 0f) rb.velocity *= Math.Max(0f, 1f - rb.drag * dt);
                Transform t = rb.transform;
                t.position = t.position + rb.velocity * dt;
                float w = rb.angularVelocity.magnitude;
                if (w > 0f) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, rb.angularVelocity) * t.rotation;
            }

            List<Collider> all = new List<Collider>();
            foreach (Collider c in Driver.s_Colliders) if (Usable(c)) all.Add(c);
            int n = all.Count;
            Vector3[] mins = new Vector3[n], maxs = new Vector3[n];
            int[] box = new int[n]; // 0 not computed, 1 solid, 2 none
            Rigidbody[] bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++) bodies[i] = all[i].attachedRigidbody;
            HashSet<long> now = new HashSet<long>();
            List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (!a.m_IsTrigger && !b.m_IsTrigger) continue;
                    if (bodies[i] == null && bodies[j] == null) continue;
                    if (bodies[i] != null && (object)bodies[i] == (object)bodies[j]) continue;
                    // Overlap is tested on world-space axis-aligned boxes, so rotated boxes and
                    // spheres touch sooner here than in Unity, which tests the real shapes.
                    if (!Box(all, i, box, mins, maxs) || !Box(all, j, box, mins, maxs)) continue;
                    if (mins[i].x > maxs[j].x || maxs[i].x < mins[j].x || mins[i].y > maxs[j].y || maxs[i].y < mins[j].y
                        || mins[i].z > maxs[j].z || maxs[i].z < mins[j].z) continue;
                    int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                    long key = ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
                    now.Add(key);
                    if (!s_Overlaps.Contains(key))
                        entered.Add(a.m_IsTrigger ? new KeyValuePair<Collider, Collider>(a, b) : new KeyValuePair<Collider, Collider>(b, a));
                }
            }
            s_Overlaps = now;
            foreach (KeyValuePair<Collider, Collider> p in entered)
            {
                Collider trigger = p.Key, other = p.Value;
                if (!Usable(trigger) || !Usable(other)) continue;
                // Only OnTriggerEnter is sent, once when a pair starts to overlap, while Unity
                // also sends OnTriggerStay and OnTriggerExit.
                Driver.SendToObject(trigger.m_GameObject, "OnTriggerEnter", other);
                if (Usable(trigger) && Usable(other)) Driver.SendToObject(other.m_GameObject, "OnTriggerEnter", trigger);
            }
        }

        static bool Box(List<Collider> all, int i, int[] state, Vector3[] mins, Vector3[] maxs)
        {
            if (state[i] == 0) state[i] = all[i].WorldBox(out mins[i], out maxs[i]) ? 1 : 2;
            return state[i] == 1;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, Mathf.Infinity); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude == 0f) return false;
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in Driver.s_Colliders.ToArray())
            {
                // Layers are never checked, so Ignore Raycast objects are hit, unlike Unity's
                // default mask.
                if (!Usable(c)) continue;
                float dist;
                Vector3 normal;
                Vector2 uv;
                if (!c.Hit(origin, dir, out dist, out normal, out uv) || dist > best) continue;
                best = dist;
                found = true;
                hitInfo.m_Distance = dist;
                hitInfo.m_Point = origin + dir * dist;
                hitInfo.m_Normal = normal;
                hitInfo.m_Collider = c;
                hitInfo.m_UV = uv;
            }
            return found;
        }
    }
}
