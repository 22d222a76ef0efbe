// Stand-in for Unity's physics, kept plain: colliders as world bounds (spheres as spheres), rays and
// overlaps over enabled colliders, bodies moved by their velocity and gravity that stop on top of a
// static collider, and trigger and collision messages when colliders start (or keep) touching; a car
// stands on its wheels, so the ground under it sends it none.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each query and each Simulate step scan PlayerLoop.Objects anew, and Simulate carries the
    /// touching pairs from one step to the next in _touching, so enter, stay and exit messages
    /// depend on Simulate running once per fixed step.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16,
        FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);
        internal bool Live => enabled && !_destroyed && _go.activeInHierarchy && !_go._isAsset;
        internal virtual Bounds LocalBox => new Bounds(Vector3.zero, Vector3.one);

        /// <summary>
        /// This is the world box around the transformed local box, so a rotated box or capsule is
        /// treated as that larger axis-aligned box by rays and overlaps, where Unity uses the real
        /// oriented shape.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBox;
                var b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(local.center + Vector3.Scale(local.extents,
                        new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return b;
            }
        }


        internal virtual bool Raycast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            Bounds b = bounds;
            distance = 0;
            normal = Vector3.zero;
            if (b.Contains(origin)) return false;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-8f)
                {
                    if (origin[i] < b.min[i] || origin[i] > b.max[i]) return false;
                    continue;
                }
                float t1 = (b.min[i] - origin[i]) / dir[i], t2 = (b.max[i] - origin[i]) / dir[i];
                float near = Math.Min(t1, t2);
                if (near > tmin)
                {
                    tmin = near;
                    normal = Vector3.zero;
                    normal[i] = -Math.Sign(dir[i]);
                }
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            distance = tmin;
            return tmin <= tmax && tmin >= 0;
        }

        internal virtual bool Overlaps(Collider other) =>
            other is SphereCollider s ? s.Overlaps(this) : bounds.Intersects(other.bounds);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBox => new Bounds(center, size);
    }


    /// <summary>
    /// The capsule is treated as a box of its height and diameter, without the rounded ends Unity's
    /// capsule has.
    /// </summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2;
        public int direction = 1;
        internal override Bounds LocalBox
        {
            get
            {
                Vector3 size = Vector3.one * radius * 2;
                size[direction] = Math.Max(height, radius * 2);
                return new Bounds(center, size);
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Bounds LocalBox => new Bounds(center, Vector3.one * radius * 2);
        internal Vector3 WorldCenter => transform.TransformPoint(center);
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }

        internal override bool Raycast(Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            Vector3 oc = origin - WorldCenter;
            float r = WorldRadius, b = Vector3.Dot(oc, dir), c = oc.sqrMagnitude - r * r, disc = b * b - c;
            distance = 0;
            normal = Vector3.zero;
            if (c <= 0 || disc < 0) return false;
            distance = -b - (float)Math.Sqrt(disc);
            normal = (origin + dir * distance - WorldCenter).normalized;
            return distance >= 0;
        }

        internal override bool Overlaps(Collider other)
        {
            if (other is SphereCollider s) return (s.WorldCenter - WorldCenter).magnitude <= s.WorldRadius + WorldRadius;
            return (other.bounds.ClosestPoint(WorldCenter) - WorldCenter).magnitude <= WorldRadius;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;
        /// <summary>
        /// Simulate ignores constraints and mass here: frozen axes still move and rotate, unlike
        /// Unity.
        /// </summary>
        public RigidbodyConstraints constraints;

        public Vector3 position => transform.position;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public Vector3 relativeVelocity;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = -1;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers = true;
        static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() { _touching.Clear(); gravity = new Vector3(0, -9.81f, 0); }

        static IEnumerable<Collider> All(int mask, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            foreach (GameObject go in PlayerLoop.Objects.ToArray())
                if (go.activeInHierarchy && (mask & (1 << go.layer)) != 0)
                    foreach (Component c in go._components)
                        if (c is Collider col && col.Live && (!col.isTrigger || q == QueryTriggerInteraction.Collide
                            || q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers))
                            yield return col;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 dir = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (Collider c in All(layerMask, q))
                if (c.Raycast(origin, dir, out float d, out Vector3 n) && d <= maxDistance)
                    hits.Add(new RaycastHit { point = origin + dir * d, normal = n, distance = d, collider = c });
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask, q);
            hit = hits.FirstOrDefault();
            return hits.Length > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            Raycast(origin, direction, out _, maxDistance, layerMask, q);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) =>
            All(layerMask, q).Where(c => c is SphereCollider s
                ? (s.WorldCenter - position).magnitude <= s.WorldRadius + radius
                : (c.bounds.ClosestPoint(position) - position).magnitude <= radius).ToArray();

        /// <summary>
        /// orientation is ignored here, so the query box is always axis-aligned, unlike Unity.
        /// </summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default,
            int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            var box = new Bounds(center, halfExtents * 2);
            return All(layerMask, q).Where(c => c is SphereCollider s
                ? (box.ClosestPoint(s.WorldCenter) - s.WorldCenter).magnitude <= s.WorldRadius
                : box.Intersects(c.bounds)).ToArray();
        }


        /// <summary>One fixed step: move bodies, send trigger and collision messages, rest bodies on static ground.</summary>
        internal static void Simulate(float dt)
        {
            var colliders = All(AllLayers, QueryTriggerInteraction.Collide).ToList();
            var bodies = colliders.Select(c => c.attachedRigidbody).Where(b => b != null).Distinct().ToList();
            foreach (GameObject go in PlayerLoop.Objects.ToArray())
                foreach (Rigidbody rb in go.GetComponents<Rigidbody>())
                    if (go.activeInHierarchy && !bodies.Contains(rb)) bodies.Add(rb);
            foreach (Rigidbody rb in bodies)
            {
                // Bodies only fall, slow by drag and turn here; they are never pushed apart from
                // each other, and the only correction is Rest lifting them onto static colliders.
                if (rb.isKinematic) continue;
                if (rb.useGravity) rb.velocity += gravity * dt;
                if (rb.drag > 0) rb.velocity *= Math.Max(0, 1 - rb.drag * dt);
                rb.transform.position += rb.velocity * dt;
                if (rb.angularVelocity != Vector3.zero)
                    rb.transform.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.angularVelocity) * rb.transform.rotation;
            }

            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == rb && ra != null) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool dynamic = ra != null && (trigger || !ra.isKinematic) || rb != null && (trigger || !rb.isKinematic);
                    if (!dynamic || !Touch(a, b) || !trigger && (OnWheels(a, b) || OnWheels(b, a))) continue;
                    now.Add((a, b));
                    bool enter = !_touching.Contains((a, b));
                    if (trigger)
                    {
                        string message = enter ? "OnTriggerEnter" : "OnTriggerStay";
                        Tell(a, message, b);
                        Tell(b, message, a);
                    }
                    else if (enter)
                    {
                        // Only OnCollisionEnter is sent while colliders touch; Unity also sends
                        // OnCollisionStay each step, which this stub never does.
                        Vector3 point = (a.bounds.ClosestPoint(b.bounds.center) + b.bounds.ClosestPoint(a.bounds.center)) / 2;
                        Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
                        Tell(a, "OnCollisionEnter", Contact(a, b, point, vb - va));
                        Tell(b, "OnCollisionEnter", Contact(b, a, point, va - vb));
                    }
                }
            foreach (var pair in _touching)
                if (!now.Contains(pair) && pair.Item1 && pair.Item2)
                {
                    bool trigger = pair.Item1.isTrigger || pair.Item2.isTrigger;
                    if (trigger) { Tell(pair.Item1, "OnTriggerExit", pair.Item2); Tell(pair.Item2, "OnTriggerExit", pair.Item1); }
                    else
                    {
                        Tell(pair.Item1, "OnCollisionExit", Contact(pair.Item1, pair.Item2, Vector3.zero, Vector3.zero));
                        Tell(pair.Item2, "OnCollisionExit", Contact(pair.Item2, pair.Item1, Vector3.zero, Vector3.zero));
                    }
                }
            _touching = now;

            foreach (Rigidbody rb in bodies)
                if (!rb.isKinematic && !rb._destroyed) Rest(rb, colliders, dt);
        }

        // A car (RCC_CarControllerV3) stands on its wheels: static ground under its body, no higher
        // than the wheels reach, sends the body no collision.
        static bool OnWheels(Collider car, Collider ground) =>
            ground.attachedRigidbody == null && car.attachedRigidbody != null && car.attachedRigidbody.GetComponent<RCC_CarControllerV3>() != null
            && ground.bounds.max.y <= car.bounds.min.y + 0.3f;

        static bool Touch(Collider a, Collider b)
        {
            if (a is SphereCollider || b is SphereCollider) return a.Overlaps(b);
            Bounds x = a.bounds, y = b.bounds;
            x.extents += Vector3.one * 0.01f;
            return x.Intersects(y);
        }

        /// <summary>
        /// The contact normal is the direction between the two bounds' centres and the point an
        /// average of closest points, not the surface contact Unity reports.
        /// </summary>
        static Collision Contact(Collider self, Collider other, Vector3 point, Vector3 relative) => new Collision
        {
            collider = other,
            relativeVelocity = relative,
            contacts = new[] { new ContactPoint { point = point, thisCollider = self, otherCollider = other, normal = (self.bounds.center - other.bounds.center).normalized } }
        };

        static void Tell(Collider c, string message, object arg)
        {
            var targets = new List<GameObject> { c.gameObject };
            Rigidbody rb = c.attachedRigidbody;
            if (rb != null && rb.gameObject != c.gameObject) targets.Add(rb.gameObject);
            foreach (GameObject go in targets)
                foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>()) PlayerLoop.Send(m, message, arg);
        }

        // A body that sank into the top of a static collider this step is put back on top of it.
        static void Rest(Rigidbody rb, List<Collider> colliders, float dt)
        {
            foreach (Collider own in rb.GetComponentsInChildren<Collider>())
            {
                if (own.isTrigger || !own.Live) continue;
                foreach (Collider ground in colliders)
                {
                    if (ground.isTrigger || ground.attachedRigidbody != null) continue;
                    Bounds a = own.bounds, g = ground.bounds;
                    if (!a.Intersects(g)) continue;
                    float sink = g.max.y - a.min.y;
                    if (sink <= 0 || sink > Math.Max(Math.Abs(rb.velocity.y) * dt, 0.05f) + 0.01f) continue;
                    rb.transform.position += Vector3.up * sink;
                    if (rb.velocity.y < 0) rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                }
            }
        }
    }
}
