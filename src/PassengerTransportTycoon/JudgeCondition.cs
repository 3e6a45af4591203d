using System;
using PassengerTransportTycoon.Nodes;

namespace PassengerTransportTycoon
{
    /// <summary>
    /// A judge node and, for each of its linked nodes in order, the facilities that serve that branch.
    /// </summary>
    [Serializable]
    public class JudgeCondition
    {
        public Node JudgeNode;
        public OneCondition[] Conditions;
    }

    [Serializable]
    public class OneCondition
    {
        public int[] facilityIds;
    }
}
