using PassengerTransportTycoon.Nodes;
using PassengerTransportTycoon.VirtualNodes;
using UnityEngine;

namespace PassengerTransportTycoon.Objects
{
    /// <summary>
    /// Counts the agents that reach its node (the Node beside it or its parent's).
    /// </summary>
    public class Counter : MonoBehaviour
    {
        public int count;

        /// <summary>
        /// Run while the scene Node still stands, so its virtual node can be found by id.
        /// </summary>
        public void Init()
        {
            Node node = GetComponent<Node>();
            if (!node)
            {
                node = transform.parent.GetComponent<Node>();
            }
            AgentManager.Instance.GetNodeById(node.VirtualNodeID).node.agentReached += OnAgentReached;
        }

        void OnAgentReached(VirtualNode.VirtualAgentBase agent)
        {
            count++;
        }
    }
}
