/*
 * Describes a vehicle: its parent id, the spawn point it came from and whether it is a car, plus
 * an agent moving at the spawner's speed. Unlike a passenger's agent, this plain agent does not
 * move the GameObject. Instead, Transport.Update copies the agent's position onto the object, so
 * it should run after the agent's own update to show the current spot. OnDisable hides the object.
 */
using PassengerTransportTycoon.Objects;
using PassengerTransportTycoon.VirtualNodes;
using UnityEngine;

namespace PassengerTransportTycoon.Entities
{
    public class TransportEntity : Entity
    {
        public int parentId;
        public InitialSpawnPoint spawner;
        public bool isCar;
        public Transport transport;
        public VirtualNode.VirtualAgentBase agent;

        public TransportEntity(int id, GameObject go, int parentId, InitialSpawnPoint spawner, bool isCar) : base(id, go)
        {
            this.parentId = parentId;
            this.spawner = spawner;
            this.isCar = isCar;
            transport = new Transport(this);
            // spawner must not be null, because its speed is read here.
            agent = new VirtualNode.VirtualAgentBase(this, spawner.speed);
        }
    }

    public class Transport
    {
        private TransportEntity m_entity;

        public Transport(TransportEntity entity)
        {
            m_entity = entity;
        }

        /// <summary>
        /// Puts the vehicle where its agent is.
        /// </summary>
        public void Update()
        {
            m_entity.gameObject.transform.position = m_entity.agent.position;
        }

        public void OnDisable()
        {
            m_entity.gameObject.SetActive(false);
        }
    }
}
