/*
 * Shows an angry expression effect over any agent that reaches one of the inspector-listed nodes.
 * It resolves each scene Node to its virtual node through AgentManager and subscribes to that
 * node's agentReached event.
 */
using Core.Utilities;
using PassengerTransportTycoon.Entities;
using PassengerTransportTycoon.Nodes;
using PassengerTransportTycoon.VirtualNodes;
using UnityEngine;

public class ExpressionManager : MonoBehaviour
{
    public Node[] angryNodesList;

    private VirtualNode[] m_angryNodesList;

    private void Start()
    {
        m_angryNodesList = new VirtualNode[angryNodesList.Length];

        for (int i = 0; i < angryNodesList.Length; i++)
        {
            if (angryNodesList[i] != null)
            {
                m_angryNodesList[i] = AgentManager.Instance.GetNodeById(angryNodesList[i].VirtualNodeID).node;
                m_angryNodesList[i].agentReached += onAgentReached;
            }
        }
    }

    public void onAgentReached(VirtualNode.VirtualAgentBase agent)
    {
        // The picture name is chosen from the name of the agent's current node.
        var picName = AngryManager.instance.GetPicNameByNodeName(agent.currentNode.name);

        EffectsManager.instance.SpawnParticleExpressionEffect(agent.entity.gameObject.transform, ParticleName.Angry, picName);
    }
}
