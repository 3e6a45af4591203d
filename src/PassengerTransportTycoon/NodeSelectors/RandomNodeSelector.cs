using PassengerTransportTycoon.Nodes;

namespace PassengerTransportTycoon.NodeSelectors
{
    /// <summary>
    /// Agents wait a random time up to maxTimeToWait seconds, then go to a linked node chosen at
    /// random by weight.
    /// </summary>
    public class RandomNodeSelector : Node.NodeSelectorBase
    {
        public float maxTimeToWait;
    }
}
