using System.Collections.Generic;
using PassengerTransportTycoon.MeshCreator;
using UnityEngine;

namespace PassengerTransportTycoon.Nodes
{
    /// <summary>
    /// A point of the passenger network as placed in the scene under "Environment". AgentManager
    /// copies it into a VirtualNode at start and then destroys it.
    /// </summary>
    public class Node : MonoBehaviour
    {
        [HideInInspector]
        public int VirtualNodeID;

        public List<Node> linkedNodes = new List<Node>();
        // Weight of linkedNodes[i] when chosen from this node; where missing, the linked node's own weight counts.
        public float[] linkedNodeWeightOverrides = new float[0];
        public float weight = 1;
        public int agentCount;
        public bool breakLine;
        public bool mayReach;
        public bool inverseAgentForward;
        public AreaMeshCreator areaMesh;

        /// <summary>
        /// Placed beside a Node: how long agents wait there and where they go next.
        /// </summary>
        public abstract class NodeSelectorBase : MonoBehaviour
        {
        }
    }
}
