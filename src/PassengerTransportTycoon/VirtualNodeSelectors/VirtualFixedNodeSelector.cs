/*
 * A node selector that always waits timeToWait, which is 0 unless set, and then picks the next
 * node by weight.
 */
using PassengerTransportTycoon.Entities;
using PassengerTransportTycoon.VirtualNodes;

namespace PassengerTransportTycoon.VirtualNodeSelectors
{
    public class VirtualFixedNodeSelector : VirtualNode.VirtualNodeSelectorBase
    {
        public float timeToWait;

        public VirtualFixedNodeSelector(NodeEntity entity, bool enabled) : base(entity, enabled)
        {
        }

        public override float GetWaitTime()
        {
            return timeToWait;
        }

        public override VirtualNode SelectNode()
        {
            return SelectNodeByWeight();
        }
    }
}
