/*
 * Exercises AgentManager's copy of scene nodes into virtual nodes, and how passengers and
 * transports move through them. Node looks up the seven copied nodes by name through their ids.
 * Reach drops a fresh passenger straight onto a node, so the Judge's branch weights can be checked
 * without waiting for walkers. The Judge's weights show which branch is favoured: 10000 for the
 * chosen branch and 1 for the other. They follow per-branch counts that resetAgentCount and a
 * one-minute timer clear.
 */
using System.Collections.Generic;
using System.Linq;
using PassengerTransportTycoon.Nodes;
using PassengerTransportTycoon.Objects;
using PassengerTransportTycoon.VirtualNodes;
using PassengerTransportTycoon.VirtualNodeSelectors;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NetworkTests : SceneTest
{
    /// <summary>
    /// Ids 0 to 6 are the copied scene nodes, and the first passenger takes id 7; First throws for
    /// a name not among them.
    /// </summary>
    static VirtualNode Node(string name) =>
        Enumerable.Range(0, 7).Select(i => AgentManager.Instance.GetNodeById(i).node).First(n => n.name == name);

    [Fact]
    public void AgentManagerCopiesTheSceneNodesAndRunsPassengersToTheExit()
    {
        Start();
        // Copied nodes lose their Node component, so after launch only the hidden Shortcut is
        // still a scene component.
        Assert.Equal(new[] { "Shortcut" }, GameObject.Find("Environment").GetComponentsInChildren<Node>(true).Select(n => n.name));
        Assert.Equal(new[] { "BranchA", "BranchB" }, Node("Judge").linkedNodes.Select(n => n.name));
        Assert.Equal(new float[] { 1, 1 }, Node("Judge").linkedNodeWeightOverrides);
        // Angry waits a fixed 1 s, BranchA up to 1 s at random, and BranchB uses
        // VirtualMinimunTargetedAgentsNodeSelector. Exit has no selector, and passengers leave
        // there.
        Assert.Equal(1, ((VirtualFixedNodeSelector)Node("Angry").virtualNodeSelectorBase).timeToWait);
        Assert.Equal(1, ((VirtualRandomNodeSelector)Node("BranchA").virtualNodeSelectorBase).maxTimeToWait);
        Assert.IsType<VirtualMinimunTargetedAgentsNodeSelector>(Node("BranchB").virtualNodeSelectorBase);
        Assert.Null(Node("Exit").virtualNodeSelectorBase);

        var first = AgentManager.Instance.GetPassagerById(7);
        var reached = new List<string>();
        // The handler filters on passenger 7's agent, since every passenger raises agentReached on
        // the same nodes.
        foreach (var name in new[] { "Judge", "BranchA", "BranchB", "Angry", "Exit" })
            Node(name).agentReached += agent => { if (agent == first.agent) reached.Add(agent.currentNode.name); };
        // Within 8 s passenger 7 goes through Judge, one branch, Angry and Exit. Leaving writes
        // the log line, drops the passenger from the lookup and deactivates it at x 8.
        Run("wait 8");
        Assert.Equal("Judge", reached[0]);
        Assert.Contains(reached[1], new[] { "BranchA", "BranchB" });
        Assert.Equal(new[] { "Angry", "Exit" }, reached.Skip(2));
        Assert.Contains("agent 7 left at Exit", Log);
        Assert.Null(AgentManager.Instance.GetPassagerById(7));
        Assert.False(first.gameObject.activeSelf);
        Assert.Equal(8f, first.gameObject.transform.position.x);
    }

    [Fact]
    public void AHiddenNodeIsCopiedOnUpdateNodeOnceShownAndFollowsItsParent()
    {
        Start();
        var facility = EngineLoop.Objects.First(o => o.name == "Facility");
        var shortcut = Node("Shortcut");
        int reached = 0;
        shortcut.agentReached += agent => reached++;
        // UpdateNode while Facility is inactive skips Shortcut, and activating Facility alone does
        // not copy it; the node stays inactive until the next UpdateNode.
        Run("AgentManager.UpdateNode", "wait 1");
        Assert.Empty(shortcut.linkedNodes);
        facility.SetActive(true);
        Run("wait 1");
        Assert.False(shortcut.activeInHierarchy);

        // Once copied, Shortcut links to Exit and passengers route through it. No scene Node
        // components remain, and the copy goes inactive again when Facility is hidden.
        Run("AgentManager.UpdateNode", "wait 12");
        Assert.Equal(new[] { "Exit" }, shortcut.linkedNodes.Select(n => n.name));
        Assert.True(reached > 0);
        Assert.Empty(GameObject.Find("Environment").GetComponentsInChildren<Node>(true));
        facility.SetActive(false);
        Run("wait 0.1");
        Assert.False(shortcut.activeInHierarchy);
    }

    [Fact]
    public void AShownNodeWhoseSpawnPointLosesItsNodeIsCopiedOnce()
    {
        Start();
        // A child with its own Node and a disabled spawn point under Shortcut. After two
        // UpdateNode passes, Shortcut is linked to Exit once, not twice.
        var spawn = new GameObject("ShortcutSpawn");
        spawn.transform.parent = EngineLoop.Objects.First(o => o.name == "Shortcut").transform;
        spawn.AddComponent<Node>();
        spawn.AddComponent<InitialSpawnPoint>().enabled = false;
        EngineLoop.Objects.First(o => o.name == "Facility").SetActive(true);
        Run("AgentManager.UpdateNode", "wait 0.1", "AgentManager.UpdateNode", "wait 0.1");
        Assert.Equal(new[] { "Exit" }, Node("Shortcut").linkedNodes.Select(n => n.name));
    }

    [Fact]
    public void TransportsFollowTheirAgentAndIdsStayUniqueAcrossKinds()
    {
        Start();
        var spawn = EngineLoop.Objects.Select(o => o.GetComponent<InitialSpawnPoint>()).First(s => s);
        // The new transport's and passenger's ids are found only in their own lookups, never among
        // nodes or the other kind.
        var transport = AgentManager.Instance.CreateTransport(new GameObject("Bus"), -1, spawn, true);
        var passenger = AgentManager.Instance.CreatePassager(new GameObject("Walker"));
        Assert.Null(AgentManager.Instance.GetNodeById(transport.id));
        Assert.Null(AgentManager.Instance.GetPassagerById(transport.id));
        Assert.Null(AgentManager.Instance.GetNodeById(passenger.id));
        Assert.Null(AgentManager.Instance.GetTransportById(passenger.id));

        // Put on Angry, the transport is near x 7 after 2 s. By 3.5 s it has left at Exit, been
        // removed and deactivated, while node 0 is untouched.
        Node("Angry").AgentReached(transport.agent);
        Run("wait 2");
        Assert.Equal(7f, transport.gameObject.transform.position.x, 1);
        Run("wait 1.5");
        Assert.Null(AgentManager.Instance.GetTransportById(transport.id));
        Assert.False(transport.gameObject.activeSelf);
        Assert.NotNull(AgentManager.Instance.GetNodeById(0));
    }

    static float[] JudgeWeights => Node("Judge").linkedNodeWeightOverrides;

    static void Reach(string node) =>
        Node(node).AgentReached(AgentManager.Instance.CreatePassager(new GameObject("Walker")).agent);

    [Fact]
    public void PathManagerSendsTwiceAsManyPassengersToTheBranchWithTwiceTheSeats()
    {
        Start();
        int a = 0, b = 0;
        Node("BranchA").agentReached += agent => a++;
        Node("BranchB").agentReached += agent => b++;
        Run("wait 30");
        // Under normal spawning for 30 s, BranchA's count stays within 3 of twice BranchB's.
        Assert.InRange(a, 2 * b - 3, 2 * b + 3);
    }

    [Fact]
    public void TheJudgeFavoursTheLeastSaturatedBranchScaledByTheFacilityChild()
    {
        Start();
        // Counts start equal and the tie goes to BranchA. One passenger at A tips the choice to B.
        // With A at 2 and B at 1 the Judge favours A again, so A's count weighs half as much as
        // B's.
        Reach("Judge");
        Assert.Equal(new float[] { 10000, 1 }, JudgeWeights);
        Reach("BranchA");
        Reach("Judge");
        Assert.Equal(new float[] { 1, 10000 }, JudgeWeights);
        Reach("BranchB");
        Reach("BranchA");
        Reach("Judge");
        Assert.Equal(new float[] { 10000, 1 }, JudgeWeights);

        // After resetAgentCount 2 and facility 0 at level 100, three more at BranchA against one
        // at BranchB still leave BranchA favoured.
        Run("PathManager.resetAgentCount 2");
        GameDataManager.instance.Domain.facilities[0].level = 100;
        Reach("BranchA");
        Reach("BranchA");
        Reach("BranchA");
        Reach("BranchB");
        Reach("Judge");
        Assert.Equal(new float[] { 10000, 1 }, JudgeWeights);
    }

    [Fact]
    public void CountsClearForTheirFacilitiesAndEveryMinute()
    {
        Start();
        // With the spawn point disabled, no new walkers spawn during the waits, and Reach adds the
        // passengers the branch counts are checked with.
        EngineLoop.Objects.Select(o => o.GetComponent<InitialSpawnPoint>()).First(s => s).enabled = false;
        Run("wait 10");
        Reach("BranchA");
        Reach("BranchA");
        Reach("BranchA");
        // resetAgentCount 3 leaves BranchA's three, so BranchB is favoured; after resetAgentCount
        // 1 BranchA wins the tie again.
        Run("PathManager.resetAgentCount 3");
        Reach("Judge");
        Assert.Equal(new float[] { 1, 10000 }, JudgeWeights);
        Run("PathManager.resetAgentCount 1");
        Reach("Judge");
        Assert.Equal(new float[] { 10000, 1 }, JudgeWeights);

        // Three more at BranchA would favour BranchB. But 10 + 51 seconds is past a minute, the
        // counts have been cleared, and BranchA is favoured again.
        Reach("BranchA");
        Reach("BranchA");
        Reach("BranchA");
        Run("wait 51");
        Reach("Judge");
        Assert.Equal(new float[] { 10000, 1 }, JudgeWeights);
    }

    [Fact]
    public void PassengersAtTheAngryNodeShowItsAngryExpression()
    {
        Start();
        var first = AgentManager.Instance.GetPassagerById(7);
        Run("wait 8");
        // The only Image under passenger 7 is the angry_queue expression, placed one unit above
        // the passenger.
        var expression = Assert.Single(first.gameObject.GetComponentsInChildren<Image>(true));
        Assert.Equal("angry_queue", expression.sprite.name);
        Assert.Equal(first.gameObject.transform.position.y + 1, expression.transform.position.y);
    }
}
