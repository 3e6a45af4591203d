using PassengerTransportTycoon.Nodes;

namespace PassengerTransportTycoon.NodeSelectors
{
    /// <summary>
    /// Agents go on at once to the linked node the fewest agents are heading for.
    /// </summary>
    public class MinimunTargetedAgentsNodeSelector : Node.NodeSelectorBase
    {
    }
}
