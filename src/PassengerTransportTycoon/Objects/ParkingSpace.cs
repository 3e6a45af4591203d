using PassengerTransportTycoon.Nodes;
using PassengerTransportTycoon.VirtualNodes;
using UnityEngine;

namespace PassengerTransportTycoon.Objects
{
    /// <summary>
    /// Where NPC cars park: the virtual node of its Node (beside it or its parent's).
    /// </summary>
    public class ParkingSpace : MonoBehaviour
    {
        [HideInInspector]
        public VirtualNode virtualNode;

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
            virtualNode = AgentManager.Instance.GetNodeById(node.VirtualNodeID).node;
        }
    }
}
