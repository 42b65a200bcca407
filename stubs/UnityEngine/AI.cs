// Stand-in for the Unity engine's navigation (UnityEngine.AI): an agent walks in a straight line to
// its destination at its speed; its path has the two corners. The whole ground counts as navmesh.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    /// <summary>A point found on the navmesh.</summary>
    public struct NavMeshHit
    {
        public Vector3 position;
        public Vector3 normal;
        public float distance;
        public bool hit;
    }

    /// <summary>A path as its corners.</summary>
    public class NavMeshPath
    {
        internal Vector3[] points = new Vector3[0];
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
        public Vector3[] corners { get { return (Vector3[])points.Clone(); } }
        public int GetCornersNonAlloc(Vector3[] results)
        {
            int n = Mathf.Min(results.Length, points.Length);
            for (int i = 0; i < n; i++) results[i] = points[i];
            return n;
        }
        public void ClearCorners() { points = new Vector3[0]; }
    }

    /// <summary>Walks its object to the destination in a straight line.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float acceleration = 8f;
        public float stoppingDistance;
        public bool updatePosition = true;
        public bool updateRotation = true;
        public bool isStopped;
        public float radius = 0.5f;
        public float height = 2f;
        Vector3 target;
        bool hasTarget;
        NavMeshPath currentPath = new NavMeshPath();

        /// <summary>
        /// The agent counts as on the navmesh whenever it is active and enabled, and the whole
        /// ground is walkable here. Unity reports false when the agent is not placed on a baked
        /// navmesh, and SetDestination then fails.
        /// </summary>
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public bool hasPath { get { return hasTarget; } }
        /// <summary>
        /// Always false here, because the straight path exists as soon as SetDestination returns.
        /// Unity computes paths over frames and can report true right after a destination is set.
        /// </summary>
        public bool pathPending { get { return false; } }
        public NavMeshPathStatus pathStatus { get { return currentPath.status; } }
        /// <summary>The path from where the agent stands now to its destination.</summary>
        public NavMeshPath path { get { if (hasTarget) currentPath.points[0] = transform.position; return currentPath; } set { currentPath = value; } }
        public Vector3 nextPosition { get { return transform.position; } set { } }
        public Vector3 velocity { get; private set; }
        public Vector3 destination { get { return hasTarget ? target : transform.position; } set { SetDestination(value); } }
        public float remainingDistance { get { return hasTarget ? Vector3.Distance(transform.position, target) : 0f; } }

        public bool SetDestination(Vector3 point)
        {
            if (!isOnNavMesh) return false;
            target = point;
            hasTarget = true;
            currentPath = new NavMeshPath { points = new[] { transform.position, point }, status = NavMeshPathStatus.PathComplete };
            return true;
        }
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; hasTarget = false; return true; }
        /// <summary>
        /// Gives the agent's own position as the hit and leaves distance and normal at zero. Unity
        /// returns the nearest point on the navmesh boundary and its distance.
        /// </summary>
        public bool FindClosestEdge(out NavMeshHit hit)
        {
            hit = new NavMeshHit { position = transform.position, hit = true };
            return true;
        }
        public void ResetPath() { hasTarget = false; currentPath = new NavMeshPath(); }
        public void Stop() { isStopped = true; }
        public void Resume() { isStopped = false; }

        void Update()
        {
            velocity = Vector3.zero;
            if (!hasTarget || isStopped) return;
            Vector3 pos = transform.position;
            Vector3 to = target - pos;
            float dist = to.magnitude;
            if (dist <= Mathf.Max(stoppingDistance, 0.001f)) return;
            Vector3 step = to / dist * Mathf.Min(dist, speed * Time.deltaTime);
            velocity = Time.deltaTime > 0f ? step / Time.deltaTime : Vector3.zero;
            if (updatePosition) transform.position = pos + step;
            if (updateRotation && new Vector3(to.x, 0, to.z).sqrMagnitude > 0.0001f) transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0, to.z));
        }
    }
}
