/*
 * Steers agents across the branches of judge nodes by tracking how full each branch is. Start
 * wraps each configured JudgeCondition in a runtime copy. It then subscribes to agentReached on
 * every branch's add node and on each judge node; those handlers send a CustomMessage that
 * OnMessage routes back here. An add message raises that branch's agent count and saturation. A
 * judge message gives the least saturated branch a weight of 10000 and every other branch 1. All
 * counters return to zero every 60 seconds, and resetAgentCount zeroes a group whose branches name
 * a given facility.
 */
using Core.Utilities;
using PassengerTransportTycoon;
using PassengerTransportTycoon.Nodes;
using PassengerTransportTycoon.VirtualNodes;
using UnityEngine;

public class PathManager : MonoBehaviour
{
    /// <summary>
    /// Seconds since the last periodic reset.
    /// </summary>
    private float m_timer;
    //判别表达式集合
    public JudgeCondition[] judgeConditions;

    //正式使用表达式
    private _vJudgeCondition[] m_judgeConditions;

    public static PathManager Instance;
    // Start is called before the first frame update
    void Start()
    {
        // Instance is assigned only when Start runs, so it is null before then.
        Instance = this;
        m_judgeConditions = new _vJudgeCondition[judgeConditions.Length];
        for (var i = 0; i < judgeConditions.Length; i++)
        {
            m_judgeConditions[i] = new _vJudgeCondition(judgeConditions[i]);
        }

        for (var i = 0; i < m_judgeConditions.Length; i++)
        {
            // index and index2 copy the loop variables, so each delegate sends its own group and
            // branch rather than the final loop values.
            var index = i;
            var condition = m_judgeConditions[i];
            for (var j = 0; j < condition.Conditions.Length; j++)
            {
                var index2 = j;
                // Branch j's add node is the judge node's j-th linked node, the same order
                // JudgeNodeCallBack uses for the weights.
                condition.Conditions[j].AddNode.agentReached +=
                    delegate(VirtualNode.VirtualAgentBase agent)
                    {
                        Doozy.Engine.Message.Send(new CustomMessage(CustomMessage.NodeType.Add, index, index2));
                    };
            }

            condition.JudgeNode.agentReached += delegate(VirtualNode.VirtualAgentBase agent)
            {
                Doozy.Engine.Message.Send(
                    new CustomMessage(CustomMessage.NodeType.Judge, index, 0));
            };
        }
    }


    //重置到达人数
    public void resetAgentCount(int id)
    {
        // break leaves only the innermost loop, so isExist is tested again to stop the branch
        // scan. It is cleared after each group so that one match does not carry over to the next
        // group.
        bool isExist = false;
        for (var i = 0; i < m_judgeConditions.Length; i++)
        {
            var condition = m_judgeConditions[i];
            for (var j = 0; j < condition.Conditions.Length; j++)
            {
                var condition2 = condition.Conditions[j];
                for (var k = 0; k < condition2.facilityIds.Length; k++)
                {
                    if (condition2.facilityIds[k] == id)
                    {
                        isExist = true;
                        break;
                    } 
                }
                if (isExist)
                {
                    break;
                }
            }

           
            if (isExist)
            {
                // A match in any branch clears every branch of that group, which keeps the group's
                // saturations comparable.
                for (var j = 0; j < condition.Conditions.Length; j++)
                {
                    condition.Conditions[j].agentCount = 0;
                    condition.Conditions[j].saturation = 0;
                }
            }
            isExist = false;
        }
    }

    void Update()
    {
        m_timer += Time.deltaTime;
        // Every 60 seconds all counts restart, so saturation reflects only recent arrivals.
        if(m_timer > 60)
        {
            m_timer = 0;
            // 每分钟刷新 
            for (var i = 0; i < m_judgeConditions.Length; i++)
            {
                for (var j = 0; j < m_judgeConditions[i].Conditions.Length; j++)
                {
                    m_judgeConditions[i].Conditions[j].agentCount = 0;
                    m_judgeConditions[i].Conditions[j].saturation = 0;
                }
            }
        }
    }

    void OnEnable()
    {
        // OnEnable runs before Start, so the listener is in place before any node delegate can
        // send a message.
        Doozy.Engine.Message.AddListener<CustomMessage>(OnMessage);
    }

    void OnDisable()
    {
        Doozy.Engine.Message.RemoveListener<CustomMessage>(OnMessage);
    }

    void OnMessage(CustomMessage message)
    {
        switch(message.type)
        {
            case CustomMessage.NodeType.Add:
                AddNodeCallBack(message.x, message.y); //message.x是节点，message.y是条件
                break;
            case CustomMessage.NodeType.Judge:
                JudgeNodeCallBack(message.x);
                break;
        }
    }


    void AddNodeCallBack(int x, int y)
    {
        // This is a copy of the struct, but Conditions is an array reference shared with the
        // stored entry, so the updates below persist.
        var judgeCondition = m_judgeConditions[x];
        judgeCondition.Conditions[y].agentCount++;
        float t_seatPerS = 0;
        // Sums the seat rates of the branch's facilities; for ids 1 and 6, the running sum so far
        // is multiplied by child.id / 3 + 1. Example: ids {1, 3}, each with rate 2, and child id 6
        // give 2 × 3 = 6, then + 2 = 8; with 16 agents the saturation is 2.
        foreach (var item in judgeCondition.Conditions[y].facilityIds)
        {
            t_seatPerS += Global.FacilitySeatPerS(item);
            if(item == 1  || item == 6)
            {
                //获取当前子节点信息
                FacilityChild t_child = GameDataManager.instance.GetFacilityCurrentChildById(item);
                t_seatPerS *= t_child.id / 3 + 1;
            }
        }
        //执行AddNode后能分开的最大饱和人数
        judgeCondition.Conditions[y].saturation =
            judgeCondition.Conditions[y].agentCount / t_seatPerS;
        
    }

    void JudgeNodeCallBack(int x)
    {
        // Picks the branch with the lowest saturation; the strict less-than keeps the first one on
        // ties, so with all zeros branch 0 is chosen.
        var selectIndex = 0;
        for (var i = 0; i < m_judgeConditions[x].Conditions.Length; i++)
        {
            if (m_judgeConditions[x].Conditions[i].saturation <
                m_judgeConditions[x].Conditions[selectIndex].saturation)
            {
                selectIndex = i;
            }
        }
        // 权重重新设置
        for (var i = 0; i < m_judgeConditions[x].JudgeNode.linkedNodeWeightOverrides.Length; i++)
        {
            if (i == selectIndex) // 较小的权重设置为最大
            {
                m_judgeConditions[x].JudgeNode.linkedNodeWeightOverrides[i] = 10000;
            }
            else
            {
                m_judgeConditions[x].JudgeNode.linkedNodeWeightOverrides[i] = 1;
            }
        }
        
    }

    /// <summary>
    /// 单个条件
    /// </summary>
    struct _vOneCondition
    {
        public int[] facilityIds;
        public VirtualNode AddNode;
        public int agentCount;
        public float saturation;

        /// <summary>
        /// Copies the facility ids into a new array, so the runtime condition holds its own list of
        /// ids.
        /// </summary>
        public _vOneCondition(OneCondition condition, Node node)
        {
            AddNode = AgentManager.Instance.GetNodeById(node.VirtualNodeID).node;
            facilityIds = new int[condition.facilityIds.Length];
            for (var i = 0; i < condition.facilityIds.Length; i++)
            {
                facilityIds[i] = condition.facilityIds[i];
            }

            agentCount = 0;
            saturation = 0.0f;
        }
    }

    /// <summary>
    /// 条件组
    /// </summary>
    struct _vJudgeCondition
    {
        public VirtualNode JudgeNode;
        public _vOneCondition[] Conditions;

        /// <summary>
        /// Needs at least as many linked nodes as conditions, because condition i takes
        /// linkedNodes[i].
        /// </summary>
        public _vJudgeCondition(JudgeCondition condition)
        {
            JudgeNode = AgentManager.Instance.GetNodeById(condition.JudgeNode.VirtualNodeID).node;
            Conditions = new _vOneCondition[condition.Conditions.Length];
            for (var i = 0; i < condition.Conditions.Length; i++)
            {
                Conditions[i] = new _vOneCondition(condition.Conditions[i], condition.JudgeNode.linkedNodes[i]);
            }
        }
    }

    public class CustomMessage : Doozy.Engine.Message
    {
        public enum NodeType
        {
            Add, // x表示节点，y表示条件
            Judge, // x表示节点
        }

        public NodeType type;
        public int x;
        public int y;

        /// <summary>
        /// Judge messages are sent with y set to 0, and OnMessage reads only x for them.
        /// </summary>
        public CustomMessage(NodeType type, int x, int y)
        {
            this.type = type;
            this.x = x;
            this.y = y;
        }
    }
}
