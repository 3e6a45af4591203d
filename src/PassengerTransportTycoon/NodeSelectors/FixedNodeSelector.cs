using PassengerTransportTycoon.Nodes;

namespace PassengerTransportTycoon.NodeSelectors
{
    /// <summary>
    /// Agents wait timeToWait seconds, then go to a linked node chosen at random by weight.
    /// </summary>
    public class FixedNodeSelector : Node.NodeSelectorBase
    {
        public float timeToWait;
    }
}
