using PassengerTransportTycoon.VirtualNodes;
using UnityEngine;

namespace PassengerTransportTycoon.Objects
{
    /// <summary>
    /// Brings agents into the network: every spawnInterval seconds a copy of prefab enters at
    /// startVirtualNode, as a passenger or, with isTransport, as a transport moving at speed.
    /// </summary>
    public class InitialSpawnPoint : MonoBehaviour
    {
        public GameObject prefab;
        public float spawnInterval = 1;
        public bool isTransport;
        public bool isCar;
        public float speed = 1;

        [HideInInspector]
        public VirtualNode startVirtualNode;

        private float m_timer;

        /// <summary>
        /// The first agent comes at once.
        /// </summary>
        public void Init()
        {
            m_timer = spawnInterval;
        }

        void Update()
        {
            m_timer += Time.deltaTime;
            if (m_timer < spawnInterval)
            {
                return;
            }
            m_timer -= spawnInterval;
            GameObject go = Instantiate(prefab, transform.parent);
            go.SetActive(true);
            VirtualNode.VirtualAgentBase agent;
            if (isTransport)
            {
                agent = AgentManager.Instance.CreateTransport(go, -1, this, isCar).agent;
            }
            else
            {
                agent = AgentManager.Instance.CreatePassager(go).agent;
            }
            startVirtualNode.AgentReached(agent);
        }
    }
}
