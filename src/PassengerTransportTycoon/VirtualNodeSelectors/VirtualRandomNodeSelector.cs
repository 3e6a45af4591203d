/*
 * A node selector that waits a random time from 0 up to maxTimeToWait, then picks the next node by
 * weight. With maxTimeToWait left at 0, the wait is always 0.
 */
using PassengerTransportTycoon.Entities;
using PassengerTransportTycoon.VirtualNodes;
using UnityEngine;

namespace PassengerTransportTycoon.VirtualNodeSelectors
{
    public class VirtualRandomNodeSelector : VirtualNode.VirtualNodeSelectorBase
    {
        public float maxTimeToWait;

        public VirtualRandomNodeSelector(NodeEntity entity, bool enabled) : base(entity, enabled)
        {
        }

        public override float GetWaitTime()
        {
            return Random.Range(0f, maxTimeToWait);
        }

        public override VirtualNode SelectNode()
        {
            return SelectNodeByWeight();
        }
    }
}
