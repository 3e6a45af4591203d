using PassengerTransportTycoon;
using PassengerTransportTycoon.Nodes;
using PassengerTransportTycoon.NodeSelectors;
using PassengerTransportTycoon.Objects;
using UnityEngine;

public static partial class Scene
{
    /// <summary>
    /// The passenger network: Spawn → Judge → BranchA or BranchB → Angry (or, once Facility is shown,
    /// Shortcut) → Exit, where passengers leave.
    /// </summary>
    public static void BuildNetwork()
    {
        var prefab = new GameObject("Passenger");
        prefab.SetActive(false);
        Add<AgentManager>("Environment", null, manager =>
        {
            manager.passengerProp = new PassengerProp { speed = 2 };
            var t = manager.transform;
            var spawn = NetworkNode(t, "Spawn", 0, 0);
            spawn.gameObject.AddComponent<FixedNodeSelector>();
            var spawnPoint = spawn.gameObject.AddComponent<InitialSpawnPoint>();
            spawnPoint.prefab = prefab;
            var judge = NetworkNode(t, "Judge", 2, 0);
            judge.gameObject.AddComponent<FixedNodeSelector>();
            judge.linkedNodeWeightOverrides = new float[] { 1, 1 };
            var branchA = NetworkNode(t, "BranchA", 4, 1);
            branchA.gameObject.AddComponent<RandomNodeSelector>().maxTimeToWait = 1;
            var branchB = NetworkNode(t, "BranchB", 4, -1);
            branchB.gameObject.AddComponent<MinimunTargetedAgentsNodeSelector>();
            var angry = NetworkNode(t, "Angry", 6, 0);
            angry.gameObject.AddComponent<FixedNodeSelector>().timeToWait = 1;
            var exit = NetworkNode(t, "Exit", 8, 0);
            var facility = Child(t, "Facility");
            facility.SetActive(false);
            var shortcut = NetworkNode(facility.transform, "Shortcut", 6, -2);
            shortcut.gameObject.AddComponent<FixedNodeSelector>();
            spawn.linkedNodes.Add(judge);
            judge.linkedNodes.AddRange(new[] { branchA, branchB });
            branchA.linkedNodes.Add(angry);
            branchB.linkedNodes.AddRange(new[] { shortcut, angry });
            angry.linkedNodes.Add(exit);
            shortcut.linkedNodes.Add(exit);
        });
    }

    static Node NetworkNode(Transform parent, string name, float x, float y)
    {
        var node = Child(parent, name).AddComponent<Node>();
        node.transform.position = new Vector3(x, y, 0);
        return node;
    }
}
