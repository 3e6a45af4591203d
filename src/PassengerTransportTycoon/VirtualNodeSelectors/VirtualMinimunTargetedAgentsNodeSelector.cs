using PassengerTransportTycoon.Entities;
using PassengerTransportTycoon.VirtualNodes;

namespace PassengerTransportTycoon.VirtualNodeSelectors
{
    public class VirtualMinimunTargetedAgentsNodeSelector : VirtualNode.VirtualNodeSelectorBase
    {
        public VirtualMinimunTargetedAgentsNodeSelector(NodeEntity entity, bool enabled) : base(entity, enabled)
        {
        }

        public override float GetWaitTime()
        {
            return 0;
        }

        /// <summary>
        /// The active linked node with the fewest agents heading for it; the first one on a tie.
        /// </summary>
        public override VirtualNode SelectNode()
        {
            VirtualNode selected = null;
            foreach (VirtualNode node in entity.node.linkedNodes)
            {
                if (node.activeInHierarchy && (selected == null || node.agentCount < selected.agentCount))
                {
                    selected = node;
                }
            }
            return selected;
        }
    }
}
