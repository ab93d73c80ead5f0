// Stand-in for Unity's navigation (UnityEngine.AI: NavMesh, NavMeshAgent, NavMeshPath, NavMeshObstacle): not Unity's code; only the members the game calls. The whole plane is walkable and paths are straight lines.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public struct NavMeshTriangulation
    {
        public Vector3[] vertices;
        public int[] indices;
    }

    public static class NavMesh
    {
        static readonly List<string> s_Areas = new List<string> { "Walkable", "Not Walkable", "Jump" };

        // Areas past the three built-in ones take the next free index the first time their name is asked for.
        public static int GetAreaFromName(string areaName)
        {
            // Unity returns -1 for a name that has no area; here an unknown name is added and
            // given an index, and -1 comes only once 32 names are held.
            int i = s_Areas.IndexOf(areaName);
            if (i < 0 && s_Areas.Count < 32)
            {
                s_Areas.Add(areaName);
                i = s_Areas.Count - 1;
            }
            return i;
        }

        // No baked surface: an empty triangulation.
        public static NavMeshTriangulation CalculateTriangulation() => new NavMeshTriangulation { vertices = new Vector3[0], indices = new int[0] };
    }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public class NavMeshObstacle : Behaviour
    {
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 m_Destination;
        bool m_HasPath;

        static NavMeshAgent()
        {
            EngineLoop.UpdateHooks.Add(StepAll);
        }

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public int areaMask { get; set; } = -1;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public Vector3 velocity { get; set; }
        public bool isOnNavMesh => isActiveAndEnabled;
        public float remainingDistance => m_HasPath ? (m_Destination - transform.position).magnitude : 0f;

        public Vector3 destination
        {
            get => m_HasPath ? m_Destination : transform.position;
            set => SetDestination(value);
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                return false;
            }
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.corners = isOnNavMesh ? new[] { transform.position, targetPosition } : new Vector3[0];
            return isOnNavMesh;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            m_HasPath = false;
            velocity = new Vector3(0f, 0f, 0f);
            return true;
        }

        static void StepAll()
        {
            foreach (Object o in EngineLoop.LiveObjects(typeof(NavMeshAgent)))
            {
                if (o is NavMeshAgent a && a.isActiveAndEnabled)
                {
                    a.Step(Time.deltaTime);
                }
            }
        }

        // Straight towards the destination at speed, stopping once inside the stopping distance (never past the destination).
        void Step(float dt)
        {
            if (!m_HasPath || isStopped)
            {
                return;
            }
            Vector3 to = m_Destination - transform.position;
            float dist = to.magnitude;
            if (dist < stoppingDistance || dist < 1e-4f)
            {
                velocity = new Vector3(0f, 0f, 0f);
                return;
            }
            // The agent moves at full speed at once and never turns its transform, so angularSpeed
            // and updateRotation have no effect here, unlike Unity's agent, which accelerates and
            // rotates along its path.
            float step = System.MathF.Min(speed * dt, dist);
            velocity = to / dist * speed;
            transform.position += to / dist * step;
        }
    }
}
