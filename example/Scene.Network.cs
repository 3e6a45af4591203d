/*
 * Builds the passenger network as Node objects under an AgentManager, laid out left to right from
 * x 0 at Spawn to x 8 at Exit. Every node except Exit gets a selector component. The links are
 * made only after all nodes exist, and Shortcut sits under the inactive Facility object.
 * PathManager gets a judge condition on the Judge node. The angry node is handed to
 * ExpressionManager, and a hidden angry expression object is added under the EffectsManager.
 */
using PassengerTransportTycoon;
using PassengerTransportTycoon.Nodes;
using PassengerTransportTycoon.NodeSelectors;
using PassengerTransportTycoon.Objects;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>
    /// The passenger network: Spawn → Judge → BranchA (Bus Station) or BranchB (Ticket Office), as
    /// PathManager balances them → Angry (or, once Facility is shown, Shortcut) → Exit, where
    /// passengers leave. Passengers at Angry show the angry expression.
    /// </summary>
    public static void BuildNetwork()
    {
        var prefab = new GameObject("Passenger");
        // The spawn point below gets this inactive object as its prefab.
        prefab.SetActive(false);
        // judge and angry are set inside the AgentManager setup and read by the PathManager and
        // ExpressionManager setups below. The AgentManager must therefore be added first, or they
        // would still be null.
        Node judge = null, angry = null;
        Add<AgentManager>("Environment", null, manager =>
        {
            manager.passengerProp = new PassengerProp { speed = 2 };
            var t = manager.transform;
            var spawn = NetworkNode(t, "Spawn", 0, 0);
            spawn.gameObject.AddComponent<FixedNodeSelector>();
            spawn.gameObject.AddComponent<InitialSpawnPoint>().prefab = prefab;
            judge = NetworkNode(t, "Judge", 2, 0);
            judge.gameObject.AddComponent<FixedNodeSelector>();
            // There are two weights, one per node linked from Judge, in the order BranchA then
            // BranchB. Both are 1, so the two branches are weighted equally.
            judge.linkedNodeWeightOverrides = new float[] { 1, 1 };
            var branchA = NetworkNode(t, "BranchA", 4, 1);
            branchA.gameObject.AddComponent<RandomNodeSelector>().maxTimeToWait = 1;
            var branchB = NetworkNode(t, "BranchB", 4, -1);
            branchB.gameObject.AddComponent<MinimunTargetedAgentsNodeSelector>();
            angry = NetworkNode(t, "Angry", 6, 0);
            angry.gameObject.AddComponent<FixedNodeSelector>().timeToWait = 1;
            var exit = NetworkNode(t, "Exit", 8, 0);
            var facility = Child(t, "Facility");
            facility.SetActive(false);
            // Shortcut is a child of Facility, so it is inactive until Facility is activated, even
            // though BranchB already links to it.
            var shortcut = NetworkNode(facility.transform, "Shortcut", 6, -2);
            shortcut.gameObject.AddComponent<FixedNodeSelector>();
            spawn.linkedNodes.Add(judge);
            judge.linkedNodes.AddRange(new[] { branchA, branchB });
            branchA.linkedNodes.Add(angry);
            branchB.linkedNodes.AddRange(new[] { shortcut, angry });
            angry.linkedNodes.Add(exit);
            shortcut.linkedNodes.Add(exit);
        });
        Add<PathManager>("PathManager", null, p => p.judgeConditions = new[]
        {
            new JudgeCondition
            {
                JudgeNode = judge,
                Conditions = new[] { new OneCondition { facilityIds = new[] { 1 } }, new OneCondition { facilityIds = new[] { 2 } } },
            },
        });
        Add<AngryManager>("AngryManager", null, a =>
        {
            a.nodeNames = new[] { "Angry" };
            a.picNames = new[] { "angry_queue" };
        });
        Add<ExpressionManager>("ExpressionManager", null, e => e.angryNodesList = new[] { angry });
        // This needs EffectsManager.instance, so Game, which adds an EffectsManager, has to have
        // run before this method.
        var expression = Child(EffectsManager.instance.transform, "AngryExpression");
        expression.SetActive(false);
        expression.AddComponent<Image>();
        // The expression object starts hidden and sits one unit above its parent.
        expression.transform.localPosition = new Vector3(0, 1, 0);
        EffectsManager.instance.particleExpressions = new[] { expression };
    }

    static Node NetworkNode(Transform parent, string name, float x, float y)
    {
        // Places the new Node child at (x, y, 0) in world space, because it sets position rather
        // than localPosition.
        var node = Child(parent, name).AddComponent<Node>();
        node.transform.position = new Vector3(x, y, 0);
        return node;
    }
}
