/*
 * Turns the Node components placed under the scene object named Environment into VirtualNode
 * objects held in NodeEntity records, then destroys the scene copies. It also keeps every
 * passenger, transport and node entity in id-keyed dictionaries and ticks them each frame. Awake
 * builds the node graph in two passes so links can be resolved by id, and keeps inactive nodes
 * aside until UpdateNode is called while they are active. Each frame Update runs LogicUpdate,
 * which applies a pending node update, drains queued removals and updates nodes, passenger agents
 * and transport agents; then transports refresh their presentation and node activity flags are
 * recomputed.
 */
using System.Collections.Generic;
using UnityEngine;
using PassengerTransportTycoon.Entities;
using PassengerTransportTycoon.MeshCreator;
using PassengerTransportTycoon.Nodes;
using PassengerTransportTycoon.Objects;
using PassengerTransportTycoon.VirtualNodes;
using PassengerTransportTycoon.NodeSelectors;
using PassengerTransportTycoon.VirtualNodeSelectors;

public class AgentManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other components such as ExpressionManager can read it in their Start,
    /// which Unity runs after the Awake of every object in the loaded scene.
    /// </summary>
    public static AgentManager Instance;

    public PassengerProp passengerProp;

    /// <summary>
    /// All three dictionaries draw ids from the single _EntityID counter, so an id names at most
    /// one entity across passengers, transports and nodes, which is why RemoveEntityById can check
    /// every table.
    /// </summary>
    Dictionary<int, PassagerEntity> passagerEntities;
    Dictionary<int, TransportEntity> transportEntities;
    Dictionary<int, NodeEntity> nodeEntities;

    int _EntityID = 0;

    /// <summary>
    /// Ids queued by RemoveEntityById, dropped at the start of the next LogicUpdate so that no
    /// dictionary is changed while a foreach over it is running, which would throw
    /// InvalidOperationException.
    /// </summary>
    List<int> _removeIDs;

    /// <summary>
    /// Nodes that were inactive when Awake ran; updateNode copies each of them once it becomes
    /// active.
    /// </summary>
    List<Node> _hideNodes;
    /// <summary>
    /// Set by UpdateNode and cleared after one call to updateNode, so several requests before a
    /// frame collapse into one pass.
    /// </summary>
    private bool isUpdateNode = false;
    GameObject Environment;

    private float waitTimer;
    private List<float> deltaTimeList;
    private int optimizationLevel;
    private int totalStep;
    private int updateIndex;

    void Awake()
    {
        Instance = this;
        passagerEntities = new Dictionary<int, PassagerEntity>();
        transportEntities = new Dictionary<int, TransportEntity>();
        nodeEntities = new Dictionary<int, NodeEntity>();

        _removeIDs = new List<int>();
        _hideNodes = new List<Node>();
        deltaTimeList = new List<float>();
        optimizationLevel = 0;
        totalStep = 0;
        updateIndex = 0;
        InitNode();
        Debug.Log("Agent Init End.");
    }

    private void InitNode()
    {
        Environment = GameObject.Find("Environment");
        // The true argument includes inactive Nodes, so every Node gets a virtual id even if its
        // data is only copied later.
        Node[] nodes = Environment.GetComponentsInChildren<Node>(true);
        Debug.Log("nodes:" + nodes.Length);
        //根据挂载的Node创建虚拟node
        foreach (Node node in nodes)
        {
            // Every Node needs a parent transform, otherwise .parent is null and this line throws.
            // Creating all entities before any copying is what lets copyNodeToVirtualNode resolve
            // linkedNodes by VirtualNodeID in the second pass.
            NodeEntity entity = CreateNode(node.transform.position, node.transform.parent.gameObject);
            node.VirtualNodeID = entity.id;
            entity.node.virtualNodeSelectorBase = copyNodeSelectorToVirtualNodeSelector(node, entity);
            entity.node.name = node.name;
        }

        //计数器、出生NPC地点、NPC停车点初始化
        foreach (Counter counter in Environment.GetComponentsInChildren<Counter>())
        {
            counter.Init();
        }
        foreach (InitialSpawnPoint spawn in Environment.GetComponentsInChildren<InitialSpawnPoint>())
        {
            spawn.Init();
        }
        foreach (ParkingSpace parking in Environment.GetComponentsInChildren<ParkingSpace>())
        {
            parking.Init();
        }

        foreach (Node node in nodes)
        {
            NodeEntity entity = nodeEntities[node.VirtualNodeID];

            // isRemoveNode becomes true when a spawn point or counter under the node had its own
            // Node component removed; such a node is neither destroyed nor queued.
            bool isRemoveNode = false;
            if (node.gameObject.activeInHierarchy)
            {
                isRemoveNode = copyNodeToVirtualNode(node);
            }
            if (!isRemoveNode)
            {
                //如果完整复制，实际场景的node可以销毁
                if (node.gameObject.activeInHierarchy)
                {
                    // Destroy is deferred to the end of the frame, so Nodes later in this loop can
                    // still read this one through their linkedNodes.
                    Destroy(node.gameObject);
                }
                //如果不能完整复制，要保留之后对其进行复制
                else if (!_hideNodes.Contains(node))
                {
                    _hideNodes.Add(node);
                }

            }

        }

        // Init runs only after every active node has been copied, so each node's links are
        // complete when it initialises.
        foreach (var entity in nodeEntities)
        {
            entity.Value.node.Init();
        }

        Debug.Log("_hideNodes 数量:" + _hideNodes.Count);
    }

    void Start()
    {

    }

    void LogicUpdate()
    {
        // A pending UpdateNode request is applied before removals and updates, so newly copied
        // nodes take part in this same tick.
        if (isUpdateNode)
        {
            updateNode();
            isUpdateNode = false;
        }

        foreach (var id in _removeIDs)
        {
            if (passagerEntities.ContainsKey(id))
            {
                passagerEntities[id].passenger.OnDisable();
                passagerEntities.Remove(id);
            }
            if (transportEntities.ContainsKey(id))
            {
                transportEntities[id].transport.OnDisable();
                transportEntities.Remove(id);
            }
            if (nodeEntities.ContainsKey(id))
            {
                Debug.Log("删除了node？？？");
                nodeEntities.Remove(id);
            }
        }
        _removeIDs.Clear();

        // Nodes are updated before passenger agents, and passenger agents before transport agents,
        // in every tick.
        foreach (var entity in nodeEntities)
        {
            // 角色的逻辑更新
            entity.Value.node.Update();
        }

        foreach (var entity in passagerEntities)
        {
            // 角色的逻辑更新
            entity.Value.agent.Update();
        }

        foreach (var entity in transportEntities)
        {
            // 角色的逻辑更新
            entity.Value.agent.Update();
        }


    }
    void Update()
    {
        LogicUpdate();
        // Transport presentation runs after the whole logic tick, so it sees this frame's agent
        // state.
        foreach (var entity in transportEntities)
        {
            //角色的表现更新
            entity.Value.transport.Update();
        }

        foreach (var e in nodeEntities)
        {
            NodeEntity entity = e.Value;
            // activeInHierarchy is true only when parentGo exists, is active in the hierarchy and
            // the node's own active flag is set. For example, an active parentGo with active false
            // gives false, and a destroyed parentGo gives false whatever active holds.
            if (entity.node.parentGo && entity.node.parentGo.activeInHierarchy)
            {
                if (entity.node.active)
                {
                    entity.node.activeInHierarchy = true;

                }
                else
                {
                    entity.node.activeInHierarchy = false;
                }
            }
            else
            {
                entity.node.activeInHierarchy = false;
            }
        }
    }



    /**
    * 转换环境中的实物node为虚拟node
    */
    public bool copyNodeToVirtualNode(Node node)
    {
        // Returns true only when a spawn point or counter under the node carried its own Node
        // component, which is destroyed here. A node whose id has no entity is left untouched and
        // returns false.
        bool isRemove = false;

        if (nodeEntities.ContainsKey(node.VirtualNodeID))
        {
            NodeEntity entity = nodeEntities[node.VirtualNodeID];
            entity.node.areaMesh = node.areaMesh;
            entity.node.weight = node.weight;
            entity.node.agentCount = node.agentCount;
            entity.node.breakLine = node.breakLine;


            foreach (Node otherNode in node.linkedNodes)
            {
                // The cast to object compares against a real null reference and bypasses
                // UnityEngine.Object's overloaded equality, so only empty slots are logged.
                if ((object)otherNode != null)
                {
                    // The linked Node's VirtualNodeID must already have an entity, which
                    // InitNode's first pass provides for every Node under Environment.
                    entity.node.linkedNodes.Add(nodeEntities[otherNode.VirtualNodeID].node);
                }
                else
                {
                    Debug.Log("linkedNode中缺失node====>" + node.name);
                }

            }
            if (node.linkedNodeWeightOverrides != null)
            {
                // A fresh array is filled element by element, so the virtual node does not share
                // the scene node's array.
                entity.node.linkedNodeWeightOverrides = new float[node.linkedNodeWeightOverrides.Length];
                for (int i = 0; i < node.linkedNodeWeightOverrides.Length; i++)
                    entity.node.linkedNodeWeightOverrides[i] = node.linkedNodeWeightOverrides[i];
            }



            entity.node.mayReach = node.mayReach;
            entity.node.inverseAgentForward = node.inverseAgentForward;
            // These are snapshots; Update recomputes activeInHierarchy every frame from parentGo
            // and active.
            entity.node.activeInHierarchy = node.gameObject.activeInHierarchy;
            entity.node.active = node.gameObject.activeSelf;


            //Spawn
            InitialSpawnPoint spawn = node.GetComponentInChildren<InitialSpawnPoint>();
            if (spawn)
            {
                // Reparenting keeps the spawn point alive when the caller destroys the node's
                // GameObject; startVirtualNode then points it at the virtual node instead.
                spawn.transform.parent = node.transform.parent;
                spawn.startVirtualNode = entity.node;
                var selector = spawn.GetComponent<Node.NodeSelectorBase>();
                if (selector)
                {
                    Destroy(selector);
                }
                if (spawn.GetComponent<Node>())
                {
                    Destroy(spawn.GetComponent<Node>());
                    isRemove = true;
                }
            }
            //areaMesh
            AreaMeshCreator areaMeshCreator = node.GetComponentInChildren<AreaMeshCreator>();
            if (areaMeshCreator)
            {
                areaMeshCreator.transform.parent = node.transform.parent;
                // This overrides the areaMesh copied from the node above with the creator found
                // under it.
                entity.node.areaMesh = areaMeshCreator;
            }

            //counter
            Counter counter = node.GetComponentInChildren<Counter>();
            if (counter)
            {
                // The counter is moved out of the node for the same reason as the spawn point, and
                // its selector and Node components are removed.
                counter.transform.parent = node.transform.parent;
                var selector = counter.GetComponent<Node.NodeSelectorBase>();
                if (selector)
                {
                    Destroy(selector);
                }
                if (counter.GetComponent<Node>())
                {
                    Destroy(counter.GetComponent<Node>());
                    isRemove = true;
                }
            }


        }

        return isRemove;
    }

    /// <summary>
    /// Only raises a flag; the work happens at the start of the next LogicUpdate.
    /// </summary>
    public void UpdateNode()
    {
        isUpdateNode = true;
    }

    void updateNode()
    {
        List<NodeEntity> updateNodes = new List<NodeEntity>();
        if (_hideNodes.Count > 0)
        {
            // Index-based loop with RemoveAt and i-- so the element shifted into slot i is not
            // skipped. Nodes that are still inactive stay in the list for a later call.
            for (int i = 0; i < _hideNodes.Count; i++)
            {
                //将cube转为虚拟的virtual
                var node = _hideNodes[i];

                bool isRemoveNode = false;
                Debug.Log("node.name:" + node.name + "," + node);
                if (node.gameObject.activeInHierarchy)
                {
                    isRemoveNode = copyNodeToVirtualNode(node);
                    updateNodes.Add(nodeEntities[node.VirtualNodeID]);
                }
                Debug.Log("isRemoveNode:" + isRemoveNode);
                //如果转换成功
                if (node.gameObject.activeInHierarchy)
                {
                    // A node whose spawn point or counter lost its Node is kept, as in InitNode,
                    // but it is copied now and leaves the pending list all the same.
                    if (!isRemoveNode) Destroy(node.gameObject);
                    _hideNodes.RemoveAt(i);
                    i--;
                }

            }
            // Init is called only after all pending copies, so links between nodes activated
            // together are in place.
            foreach (var entity in updateNodes)
            {
                entity.node.Init();
            }
        }
    }






    /// <summary>
    /// Maps the Node's selector component to a virtual selector by exact runtime type, so a
    /// subclass of a listed type, any other type, or no selector at all yields null. The Node
    /// component's enabled flag is passed to each virtual selector. Fixed selectors carry
    /// timeToWait, random selectors carry maxTimeToWait, and the minimum-targeted selector carries
    /// no settings.
    /// </summary>
    public VirtualNode.VirtualNodeSelectorBase copyNodeSelectorToVirtualNodeSelector(Node node, NodeEntity entity)
    {
        Node.NodeSelectorBase nodeSelector = node.GetComponent<Node.NodeSelectorBase>();
        if (nodeSelector == null) return null;
        VirtualNode.VirtualNodeSelectorBase virtualNodeSelector = null;
        if (nodeSelector.GetType() == typeof(FixedNodeSelector))
        {
            VirtualFixedNodeSelector virtualFixedNodeSelector = new VirtualFixedNodeSelector(entity, node.enabled);
            FixedNodeSelector fixedNodeSelector = (FixedNodeSelector)nodeSelector;
            virtualFixedNodeSelector.timeToWait = fixedNodeSelector.timeToWait;
            virtualNodeSelector = virtualFixedNodeSelector;
        }
        else if (nodeSelector.GetType() == typeof(MinimunTargetedAgentsNodeSelector))
        {
            virtualNodeSelector = new VirtualMinimunTargetedAgentsNodeSelector(entity, node.enabled);

        }
        else if (nodeSelector.GetType() == typeof(RandomNodeSelector))
        {
            VirtualRandomNodeSelector virtualRandomNodeSelector = new VirtualRandomNodeSelector(entity, node.enabled);
            RandomNodeSelector randomNodeSelector = (RandomNodeSelector)nodeSelector;
            virtualRandomNodeSelector.maxTimeToWait = randomNodeSelector.maxTimeToWait;
            virtualNodeSelector = virtualRandomNodeSelector;
        }
        return virtualNodeSelector;
    }


    /// <summary>
    /// Each Create method registers the entity under the current _EntityID and then increments it.
    /// For example, after Awake creates 10 node entities with ids 0 to 9, the first passenger gets
    /// id 10.
    /// </summary>
    public PassagerEntity CreatePassager(GameObject go)
    {
        PassagerEntity entity = new PassagerEntity(_EntityID, go, passengerProp);
        passagerEntities.Add(_EntityID, entity);
        _EntityID++;
        return entity;
    }
    public TransportEntity CreateTransport(GameObject go, int parentId, InitialSpawnPoint spawner, bool isCar)
    {
        TransportEntity entity = new TransportEntity(_EntityID, go, parentId, spawner, isCar);
        transportEntities.Add(_EntityID, entity);
        _EntityID++;
        return entity;
    }

    public NodeEntity CreateNode(Vector3 pos, GameObject parent)
    {
        NodeEntity entity = new NodeEntity(_EntityID, pos, parent);
        nodeEntities.Add(_EntityID, entity);
        _EntityID++;
        return entity;
    }



    /// <summary>
    /// Lookups return null for unknown ids, including ids already drained after RemoveEntityById.
    /// </summary>
    public PassagerEntity GetPassagerById(int id)
    {
        if (passagerEntities.ContainsKey(id)) return passagerEntities[id];
        return null;
    }

    public TransportEntity GetTransportById(int id)
    {
        if (transportEntities.ContainsKey(id)) return transportEntities[id];
        return null;
    }

    public NodeEntity GetNodeById(int id)
    {
        if (nodeEntities.ContainsKey(id)) return nodeEntities[id];
        return null;
    }



    /// <summary>
    /// Removal is deferred: the entity stays in its dictionary until the next LogicUpdate starts.
    /// Queuing an id twice is harmless because ContainsKey guards each removal.
    /// </summary>
    public void RemoveEntityById(int id)
    {
        _removeIDs.Add(id);
    }
}
