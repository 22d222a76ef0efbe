// Stand-in for Unity's NavMesh, kept plain: walkable areas are boxes on the ground that the scene
// declares with NavMesh.AddArea (as a bake would); sampling, edges of their union, paths through
// touching areas, and an agent that computes paths but does not move itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.AI
{
    /// <summary>
    /// Every query here reads one static list of boxes that AddArea fills and Reset empties;
    /// nothing is baked from scene geometry as in Unity.
    /// </summary>
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }
    public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }

    public struct NavMeshHit
    {
        public Vector3 position, normal;
        public float distance;
        public int mask;
        public bool hit;
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
        public void ClearCorners() { corners = new Vector3[0]; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        const float Eps = 0.01f;

        class Area
        {
            public Bounds box;
            public int index;
            public float Y => box.center.y;
            public bool Inside(Vector3 p, float margin = 0) =>
                p.x >= box.min.x - margin && p.x <= box.max.x + margin && p.z >= box.min.z - margin && p.z <= box.max.z + margin;
            public Vector3 Clamp(Vector3 p) => new Vector3(Mathf.Clamp(p.x, box.min.x, box.max.x), Y, Mathf.Clamp(p.z, box.min.z, box.max.z));
        }

        static readonly List<Area> _areas = new List<Area>();

        /// <summary>Declares a walkable box with an area index, mask bit 1 &lt;&lt; area (stand-in only).</summary>
        public static void AddArea(Vector3 center, Vector3 size, int area) =>
            _areas.Add(new Area { box = new Bounds(center, size), index = area });

        internal static void Reset() => _areas.Clear();

        static IEnumerable<Area> Areas(int mask) => _areas.Where(a => (mask & (1 << a.index)) != 0);

        public static bool SamplePosition(Vector3 source, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { distance = float.PositiveInfinity };
            foreach (Area a in Areas(areaMask))
            {
                Vector3 p = a.Clamp(source);
                float d = Vector3.Distance(source, p);
                if (d <= maxDistance && d < hit.distance)
                    hit = new NavMeshHit { position = p, distance = d, mask = 1 << a.index, hit = true };
            }
            if (!hit.hit) hit = new NavMeshHit();
            return hit.hit;
        }

        /// <summary>The nearest point on the border of the areas' union; normal points into the area.</summary>
        public static bool FindClosestEdge(Vector3 source, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { distance = float.PositiveInfinity };
            var areas = Areas(areaMask).ToList();
            foreach (Area a in areas)
                for (int side = 0; side < 4; side++)
                {
                    int axis = side < 2 ? 0 : 2, along = 2 - axis;
                    float sign = side % 2 == 0 ? -1 : 1;
                    float line = axis == 0 ? (sign < 0 ? a.box.min.x : a.box.max.x) : (sign < 0 ? a.box.min.z : a.box.max.z);
                    // The parts of this side not covered by a neighbouring area are real edges.
                    var free = new List<(float, float)> { (a.box.min[along], a.box.max[along]) };
                    foreach (Area b in areas)
                    {
                        if (b == a || line + sign * Eps < b.box.min[axis] || line + sign * Eps > b.box.max[axis]) continue;
                        float lo = b.box.min[along], hi = b.box.max[along];
                        free = free.SelectMany(f => new[] { (f.Item1, Math.Min(f.Item2, lo)), (Math.Max(f.Item1, hi), f.Item2) })
                            .Where(f => f.Item2 - f.Item1 > Eps).ToList();
                    }
                    foreach (var f in free)
                    {
                        var p = new Vector3(0, a.Y, 0);
                        p[axis] = line;
                        p[along] = Mathf.Clamp(source[along], f.Item1, f.Item2);
                        float d = Vector3.Distance(new Vector3(source.x, a.Y, source.z), p);
                        if (d >= hit.distance) continue;
                        var normal = Vector3.zero;
                        normal[axis] = -sign;
                        hit = new NavMeshHit { position = p, normal = normal, distance = d, mask = 1 << a.index, hit = true };
                    }
                }
            if (!hit.hit) hit = new NavMeshHit();
            return hit.hit;
        }

        static Area Locate(Vector3 p, List<Area> areas) =>
            areas.Where(a => a.Inside(p, Eps) && Math.Abs(p.y - a.Y) <= 1.5f).OrderBy(a => Math.Abs(p.y - a.Y)).FirstOrDefault();

        static bool Touching(Area a, Area b) =>
            a.box.min.x <= b.box.max.x + Eps && b.box.min.x <= a.box.max.x + Eps &&
            a.box.min.z <= b.box.max.z + Eps && b.box.min.z <= a.box.max.z + Eps && Math.Abs(a.Y - b.Y) < 1;

        /// <summary>
        /// Corners from source to target through the touching areas of the mask; when the target is
        /// not reachable, a partial path to the reachable point nearest to it, as the engine gives.
        /// </summary>
        public static bool CalculatePath(Vector3 source, Vector3 target, int areaMask, NavMeshPath path)
        {
            path.ClearCorners();
            path.status = NavMeshPathStatus.PathInvalid;
            var areas = Areas(areaMask).ToList();
            Area from = Locate(source, areas), to = Locate(target, areas);
            if (from == null || to == null) return false;
            var previous = new Dictionary<Area, Area> { { from, null } };
            var queue = new Queue<Area>();
            queue.Enqueue(from);
            while (queue.Count > 0 && !previous.ContainsKey(to))
            {
                Area a = queue.Dequeue();
                foreach (Area b in areas)
                    if (!previous.ContainsKey(b) && Touching(a, b)) { previous[b] = a; queue.Enqueue(b); }
            }
            bool partial = !previous.ContainsKey(to);
            if (partial) to = previous.Keys.OrderBy(a => Vector3.Distance(a.Clamp(target), target)).First();
            var chain = new List<Area>();
            for (Area a = to; a != null; a = previous[a]) chain.Insert(0, a);
            var corners = new List<Vector3> { from.Clamp(source) };
            for (int i = 1; i < chain.Count; i++)
            {
                // Crossing point: the previous corner clamped into the overlap of the two areas.
                Bounds x = chain[i - 1].box, y = chain[i].box;
                Vector3 last = corners[corners.Count - 1];
                corners.Add(new Vector3(
                    Mathf.Clamp(last.x, Math.Max(x.min.x, y.min.x), Math.Min(x.max.x, y.max.x)), chain[i].Y,
                    Mathf.Clamp(last.z, Math.Max(x.min.z, y.min.z), Math.Min(x.max.z, y.max.z))));
            }
            corners.Add(to.Clamp(target));
            path.corners = corners.ToArray();
            path.status = partial ? NavMeshPathStatus.PathPartial : NavMeshPathStatus.PathComplete;
            return true;
        }

        internal static bool OnMesh(Vector3 p) => Locate(p, _areas) != null;
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public bool isStopped;
        public int areaMask = NavMesh.AllAreas;
        public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        NavMeshPath _path = new NavMeshPath();
        Vector3? _next;
        public Vector3 destination { get; private set; }

        /// <summary>
        /// Setting nextPosition stores any point as given, while Unity constrains the value to the
        /// NavMesh.
        /// </summary>
        public Vector3 nextPosition { get { return _next ?? transform.position; } set { _next = value; } }
        public bool isOnNavMesh => NavMesh.OnMesh(nextPosition);
        public bool hasPath => _path.corners.Length > 0;
        public float remainingDistance
        {
            get
            {
                float d = 0;
                Vector3 p = nextPosition;
                foreach (Vector3 c in _path.corners) { d += Vector3.Distance(p, c); p = c; }
                return d;
            }
        }

        /// <summary>
        /// The path is computed at once and the call returns whether one was found; Unity computes
        /// it over later frames, with pathPending set meanwhile, and returns whether the request
        /// was accepted.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return NavMesh.CalculatePath(nextPosition, target, areaMask, _path);
        }

        /// <summary>
        /// Warp only changes nextPosition and clears the path: it leaves the transform where it was
        /// and returns true even off the mesh, where Unity moves the agent and returns false when
        /// the point is not on the NavMesh.
        /// </summary>
        public bool Warp(Vector3 position) { _next = position; _path.ClearCorners(); return true; }

        /// <summary>Toward the next corner at speed, zero within the stopping distance of the destination.</summary>
        public Vector3 desiredVelocity
        {
            get
            {
                if (!hasPath || isStopped || remainingDistance <= stoppingDistance) return Vector3.zero;
                Vector3 p = nextPosition;
                foreach (Vector3 c in _path.corners)
                    if (Vector3.Distance(new Vector3(p.x, c.y, p.z), c) > 0.1f) return (c - p).normalized * speed;
                return Vector3.zero;
            }
        }
    }
}
