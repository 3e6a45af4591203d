/*
 * Couples a passenger's GameObject with an agent that moves at the speed from PassengerProp.
 * PassagerAgent lets the base agent update first and then copies its position onto the GameObject,
 * so the object follows the agent on every update. Passenger only hides that object when disabled.
 */
using PassengerTransportTycoon.Objects;
using PassengerTransportTycoon.VirtualNodes;
using UnityEngine;

namespace PassengerTransportTycoon.Entities
{
    public class PassagerEntity : Entity
    {
        public Passenger passenger;
        public VirtualNode.VirtualAgentBase agent;

        public PassagerEntity(int id, GameObject go, PassengerProp prop) : base(id, go)
        {
            passenger = new Passenger(go);
            agent = new PassagerAgent(this, prop.speed);
        }
    }

    public class Passenger
    {
        private GameObject m_gameObject;

        public Passenger(GameObject go)
        {
            m_gameObject = go;
        }

        public void OnDisable()
        {
            m_gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A passenger walks in person: its GameObject is where its agent is.
    /// </summary>
    public class PassagerAgent : VirtualNode.VirtualAgentBase
    {
        public PassagerAgent(Entity entity, float speed) : base(entity, speed)
        {
        }

        public override void Update()
        {
            // The base update runs first, so the object gets whatever position the agent holds
            // after it.
            base.Update();
            entity.gameObject.transform.position = position;
        }
    }
}
