// Stand-in for the Unity engine: plain physics (axis-aligned boxes, Rigidbody motion by velocity, no
// gravity, trigger/collision messages, ray and sphere queries) and the navigation mesh (ground y = 0).
// A stand-in, not the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    /// <summary>Moves by its velocity each fixed step unless kinematic; frozen position axes stay; no gravity.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public float mass = 1f, angularDrag = 0.05f;
        public bool isKinematic;
        public RigidbodyConstraints constraints;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }
        /// <summary>A push away from the centre, falling off linearly to nothing at the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 d = position - explosionPosition;
            float dist = d.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            d.y += upwardsModifier;
            AddForce(d.normalized * explosionForce * (explosionRadius > 0f ? 1f - dist / explosionRadius : 1f), mode);
        }

        internal void Move(float dt)
        {
            if (isKinematic) return;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0f;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0f;
            // Nothing here turns the object or slows it: angularVelocity, angularDrag and the
            // rotation constraints are kept but never used, while Unity applies them.
            transform.position += velocity * dt;
        }
    }

    /// <summary>An axis-aligned box at the object (BoxCollider: center/size times scale; others a cube of their radius).</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => go.GetComponentInParent<Rigidbody>();
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);
        public Bounds bounds
        {
            get
            {
                Bounds lb = LocalBox;
                Transform t = transform;
                Vector3 s = t.lossyScale;
                Vector3 e = Vector3.Scale(lb.extents, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
                Quaternion q = t.rotation;
                // A rotated box becomes the world-aligned box around it, so contacts and ray hits
                // here can reach space outside the box Unity would test.
                Vector3 ax = q * new Vector3(e.x, 0, 0), ay = q * new Vector3(0, e.y, 0), az = q * new Vector3(0, 0, e.z);
                var we = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(t.TransformPoint(lb.center), we * 2f);
            }
        }
        internal bool Live => enabled && !destroyed && go.IsLive;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Bounds LocalBox => new Bounds(center, size);
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        /// <summary>
        /// The height is ignored, so the box is 2 * radius on every axis, while Unity's capsule
        /// spans its height along its axis.
        /// </summary>
        internal override Bounds LocalBox => new Bounds(center, Vector3.one * 2f * radius);
    }
    /// <summary>Holds its settings only; it takes no part in contacts or queries.</summary>
    public class WheelCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, motorTorque, brakeTorque, steerAngle;
        internal override Bounds LocalBox => new Bounds(center, Vector3.one * 2f * radius);
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider.attachedRigidbody;
        /// <summary>The other body's object when it has a Rigidbody, else the collider's (as the engine does).</summary>
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
        public Vector3 relativeVelocity { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5, AllLayers = -1;

        // ---- simulation: motion, then contacts ----
        internal static readonly Dictionary<(Collider, Collider), bool> pairs = new Dictionary<(Collider, Collider), bool>();

        internal static void Simulate(float dt)
        {
            foreach (Rigidbody rb in Engine.bodies.ToArray())
                if (!rb.destroyed && rb.go.IsLive) rb.Move(dt);
            var live = new List<(Collider c, Bounds b, Rigidbody rb)>();
            foreach (Collider c in Engine.colliders)
                if (!(c is WheelCollider) && c.Live) live.Add((c, c.bounds, c.attachedRigidbody));
            // Contacts here only send messages; overlapping bodies are never pushed apart and
            // their velocities are left as they were, unlike Unity's solver.
            live.Sort((a, b) => a.b.min.x.CompareTo(b.b.min.x));
            var now = new Dictionary<(Collider, Collider), bool>();
            for (int i = 0; i < live.Count; i++)
            {
                float maxX = live[i].b.max.x;
                for (int j = i + 1; j < live.Count && live[j].b.min.x <= maxX; j++)
                {
                    var A = live[i]; var B = live[j];
                    if (!A.b.Intersects(B.b)) continue;
                    if (A.rb == null && B.rb == null || A.rb != null && A.rb == B.rb) continue;
                    bool trigger = A.c.isTrigger || B.c.isTrigger;
                    if (!trigger && !(A.rb != null && !A.rb.isKinematic || B.rb != null && !B.rb.isKinematic)) continue;
                    var key = A.c.GetInstanceID() < B.c.GetInstanceID() ? (A.c, B.c) : (B.c, A.c);
                    now[key] = trigger;
                }
            }
            foreach (var kv in now)
            {
                bool had = pairs.TryGetValue(kv.Key, out bool wasTrigger) && wasTrigger == kv.Value;
                if (pairs.ContainsKey(kv.Key) && !had) Contact(kv.Key.Item1, kv.Key.Item2, wasTrigger, "Exit");
                Contact(kv.Key.Item1, kv.Key.Item2, kv.Value, had ? "Stay" : "Enter");
            }
            foreach (var kv in pairs)
                if (!now.ContainsKey(kv.Key) && kv.Key.Item1.Live && kv.Key.Item2.Live) Contact(kv.Key.Item1, kv.Key.Item2, kv.Value, "Exit");
            pairs.Clear();
            foreach (var kv in now) pairs[kv.Key] = kv.Value;
        }

        static void Contact(Collider a, Collider b, bool trigger, string phase)
        {
            if (trigger)
            {
                Deliver(a, "OnTrigger" + phase, b);
                Deliver(b, "OnTrigger" + phase, a);
                return;
            }
            Deliver(a, "OnCollision" + phase, MakeCollision(a, b));
            Deliver(b, "OnCollision" + phase, MakeCollision(b, a));
        }

        static Collision MakeCollision(Collider self, Collider other)
        {
            Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
            Vector3 v = (ro != null ? ro.velocity : Vector3.zero) - (rs != null ? rs.velocity : Vector3.zero);
            return new Collision { collider = other, relativeVelocity = v };
        }

        static void Deliver(Collider to, string message, object arg)
        {
            if (!to.Live) return;
            GameObject g = to.go;
            Rigidbody rb = to.attachedRigidbody;
            DeliverTo(g, message, arg);
            if (rb != null && rb.go != g) DeliverTo(rb.go, message, arg);
        }
        static void DeliverTo(GameObject g, string message, object arg)
        {
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Engine.Send(mb, message, arg, true);
        }

        // ---- queries ----
        // Triggers are hit too, as by the engine's default.
        static bool Hits(Collider c, int mask) => c.Live && !(c is WheelCollider) && (mask & (1 << c.go.layer)) != 0;

        internal static bool RayBox(Collider c, Vector3 o, Vector3 d, float maxDistance, ref RaycastHit hit)
        {
            Bounds b = c.bounds;
            Vector3 lo = b.min, hi = b.max;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = 0; float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = d[i] > 0 ? -1f : 1f; }
                if (t2 < tmax) tmax = t2;
            }
            if (tmin > tmax || tmin < 0f || tmin > maxDistance) return false;
            Vector3 n = Vector3.zero;
            n[axis] = sign;
            hit = new RaycastHit { point = o + d * tmin, normal = n, distance = tmin, collider = c };
            return true;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var list = new List<RaycastHit>();
            Vector3 d = direction.normalized;
            foreach (Collider c in Engine.colliders.ToArray())
            {
                var h = default(RaycastHit);
                if (Hits(c, layerMask) && RayBox(c, origin, d, maxDistance, ref h)) list.Add(h);
            }
            // Hits are sorted nearest first here, while Unity's RaycastAll gives them in no set
            // order.
            list.Sort((a, b) => a.distance.CompareTo(b.distance));
            return list.ToArray();
        }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] all = RaycastAll(origin, direction, maxDistance, layerMask);
            hitInfo = all.Length > 0 ? all[0] : default(RaycastHit);
            return all.Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            RaycastAll(origin, direction, maxDistance, layerMask).Length > 0;
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Raycast(ray.origin, ray.direction, maxDistance, layerMask);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var list = new List<Collider>();
            foreach (Collider c in Engine.colliders.ToArray())
                if (Hits(c, layerMask) && (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) list.Add(c);
            return list.ToArray();
        }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) =>
            OverlapSphere(position, radius, layerMask).Length > 0;
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position, normal;
        public float distance;
        public bool hit;
    }

    /// <summary>The ground plane y = 0 is walkable everywhere.</summary>
    public static class NavMesh
    {
        public const int AllAreas = -1;
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // areaMask is ignored and only the vertical gap to y = 0 counts, so the hit is
            // straight below or above the point, while Unity finds the nearest point on its baked
            // mesh in any direction.
            float dist = Mathf.Abs(sourcePosition.y);
            bool ok = dist <= maxDistance;
            hit = ok ? new NavMeshHit { position = new Vector3(sourcePosition.x, 0f, sourcePosition.z), normal = Vector3.up, distance = dist, hit = true }
                     : new NavMeshHit { position = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity), distance = float.PositiveInfinity };
            return ok;
        }
    }

    /// <summary>Keeps a destination; desiredVelocity points at it, flat, at speed. It doesn't move the object.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        Vector3 dest;
        bool hasDest;
        public Vector3 destination { get => hasDest ? dest : transform.position; set => SetDestination(value); }
        /// <summary>
        /// This always returns true and flattens the target to y = 0, while Unity returns false
        /// when no destination can be set.
        /// </summary>
        public bool SetDestination(Vector3 target) { dest = new Vector3(target.x, 0f, target.z); hasDest = true; return true; }
        public Vector3 desiredVelocity
        {
            get
            {
                if (!hasDest) return Vector3.zero;
                Vector3 d = dest - transform.position;
                d.y = 0f;
                return d.magnitude < 1e-3f ? Vector3.zero : d.normalized * speed;
            }
        }
    }
}
