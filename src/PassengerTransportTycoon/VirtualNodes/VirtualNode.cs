using System;
using System.Collections.Generic;
using PassengerTransportTycoon.Entities;
using PassengerTransportTycoon.MeshCreator;
using UnityEngine;

namespace PassengerTransportTycoon.VirtualNodes
{
    /// <summary>
    /// The simulated copy of a scene Node. Agents that reach it wait there as its selector says and
    /// are then sent on to a linked node; with no way on they leave the network.
    /// </summary>
    public class VirtualNode
    {
        public string name;
        public Vector3 position;
        public GameObject parentGo;
        public bool active;
        public bool activeInHierarchy;

        public List<VirtualNode> linkedNodes = new List<VirtualNode>();
        public float[] linkedNodeWeightOverrides;
        public float weight = 1;
        // Agents on their way to this node.
        public int agentCount;
        public bool breakLine;
        public bool mayReach;
        public bool inverseAgentForward;
        public AreaMeshCreator areaMesh;

        public VirtualNodeSelectorBase virtualNodeSelectorBase;

        public event Action<VirtualAgentBase> agentReached;

        private List<VirtualAgentBase> m_waitingAgents;

        public VirtualNode(Vector3 position, GameObject parentGo)
        {
            this.position = position;
            this.parentGo = parentGo;
        }

        /// <summary>
        /// Run once the links are copied: the node starts with no agent waiting at it.
        /// </summary>
        public void Init()
        {
            m_waitingAgents = new List<VirtualAgentBase>();
        }

        public void AgentReached(VirtualAgentBase agent)
        {
            agent.currentNode = this;
            agent.position = position;
            if (agentReached != null)
            {
                agentReached(agent);
            }
            if (virtualNodeSelectorBase == null || !virtualNodeSelectorBase.enabled)
            {
                // A passenger carried to the exit counts toward the running time-limited task.
                TimeLimitedDomain task = GameDataManager.instance.Domain.timeLimited;
                if (agent.entity is PassagerEntity && task.timeLeft > 0)
                {
                    task.value++;
                }
                Leave(agent);
                return;
            }
            agent.waitTime = virtualNodeSelectorBase.GetWaitTime();
            m_waitingAgents.Add(agent);
        }

        /// <summary>
        /// Counts down the waits and sends each agent whose wait is over to the node its selector picks.
        /// </summary>
        public void Update()
        {
            for (int i = 0; i < m_waitingAgents.Count; i++)
            {
                VirtualAgentBase agent = m_waitingAgents[i];
                agent.waitTime -= Time.deltaTime;
                if (agent.waitTime > 0)
                {
                    continue;
                }
                VirtualNode next = virtualNodeSelectorBase.SelectNode();
                if (next == null)
                {
                    Leave(agent);
                }
                else
                {
                    agent.MoveTo(next);
                }
                m_waitingAgents.RemoveAt(i);
                i--;
            }
        }

        void Leave(VirtualAgentBase agent)
        {
            Debug.Log("agent " + agent.entity.id + " left at " + name);
            AgentManager.Instance.RemoveEntityById(agent.entity.id);
        }

        /// <summary>
        /// Decides how long an agent waits at the node and which linked node it goes to next.
        /// </summary>
        public abstract class VirtualNodeSelectorBase
        {
            public bool enabled;
            protected NodeEntity entity;

            protected VirtualNodeSelectorBase(NodeEntity entity, bool enabled)
            {
                this.entity = entity;
                this.enabled = enabled;
            }

            public abstract float GetWaitTime();

            /// <summary>
            /// The linked node to go to, among those active in the hierarchy; null when there is none.
            /// </summary>
            public abstract VirtualNode SelectNode();

            /// <summary>
            /// Picks at random by weight: linkedNodeWeightOverrides[i] where the node has it, else
            /// the linked node's own weight.
            /// </summary>
            protected VirtualNode SelectNodeByWeight()
            {
                VirtualNode node = entity.node;
                float total = 0;
                for (int i = 0; i < node.linkedNodes.Count; i++)
                {
                    if (node.linkedNodes[i].activeInHierarchy)
                    {
                        total += GetLinkWeight(i);
                    }
                }
                float value = UnityEngine.Random.Range(0f, total);
                VirtualNode selected = null;
                for (int i = 0; i < node.linkedNodes.Count; i++)
                {
                    if (!node.linkedNodes[i].activeInHierarchy)
                    {
                        continue;
                    }
                    selected = node.linkedNodes[i];
                    value -= GetLinkWeight(i);
                    if (value < 0)
                    {
                        break;
                    }
                }
                return selected;
            }

            float GetLinkWeight(int index)
            {
                VirtualNode node = entity.node;
                if (node.linkedNodeWeightOverrides != null && index < node.linkedNodeWeightOverrides.Length)
                {
                    return node.linkedNodeWeightOverrides[index];
                }
                return node.linkedNodes[index].weight;
            }
        }

        /// <summary>
        /// Something that moves through the network: it goes from its current node toward the next
        /// at its speed and, on arriving, is handed to that node.
        /// </summary>
        public class VirtualAgentBase
        {
            public Entity entity;
            public VirtualNode currentNode;
            public VirtualNode targetNode;
            public Vector3 position;
            public float speed;
            public float waitTime;

            public VirtualAgentBase(Entity entity, float speed)
            {
                this.entity = entity;
                this.speed = speed;
            }

            public void MoveTo(VirtualNode node)
            {
                targetNode = node;
                node.agentCount++;
            }

            public virtual void Update()
            {
                if (targetNode == null)
                {
                    return;
                }
                position = Vector3.MoveTowards(position, targetNode.position, speed * Time.deltaTime);
                if (Vector3.Distance(position, targetNode.position) == 0)
                {
                    VirtualNode node = targetNode;
                    targetNode = null;
                    node.agentCount--;
                    node.AgentReached(this);
                }
            }
        }
    }
}
