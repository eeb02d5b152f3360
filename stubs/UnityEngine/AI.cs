// Stands in for the Unity engine's navigation (for running the game's scripts here). There is no
// navigation mesh: an enabled agent walks straight to its destination at its speed, a step at the
// end of each frame, and stops at its stopping distance.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour
    {
        static readonly List<NavMeshAgent> walking = new List<NavMeshAgent>();

        public float speed = 3.5f;
        public float stoppingDistance;

        Vector3 target;
        bool hasPath;

        static NavMeshAgent()
        {
            Engine.frameEnded += Step;
        }

        public Vector3 velocity { get; private set; }

        // Paths are found at once here.
        public bool pathPending { get { return false; } }

        public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, target) : 0f; } }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent.");
                return false;
            }
            this.target = target;
            hasPath = true;
            if (!walking.Contains(this)) walking.Add(this);
            return true;
        }

        static void Step()
        {
            foreach (NavMeshAgent agent in walking.ToArray())
            {
                if (agent == null || !agent.hasPath)
                {
                    walking.Remove(agent);
                    continue;
                }
                if (!agent.isActiveAndEnabled) continue;
                Vector3 to = agent.target - agent.transform.position;
                float step = System.Math.Max(0f, System.Math.Min(agent.speed * Time.deltaTime, to.magnitude - agent.stoppingDistance));
                if (step <= 0f)
                {
                    agent.velocity = Vector3.zero;
                    agent.hasPath = false;
                    walking.Remove(agent);
                    continue;
                }
                agent.transform.position += to.normalized * step;
                var flat = new Vector3(to.x, 0f, to.z);
                if (flat.sqrMagnitude > 0f) agent.transform.rotation = Quaternion.LookRotation(flat);
                agent.velocity = Time.deltaTime > 0f ? to.normalized * (step / Time.deltaTime) : Vector3.zero;
            }
        }
    }
}
