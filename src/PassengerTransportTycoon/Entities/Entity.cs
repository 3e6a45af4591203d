using UnityEngine;

namespace PassengerTransportTycoon.Entities
{
    /// <summary>
    /// What an agent moves in the scene: AgentManager keeps it by id.
    /// </summary>
    public class Entity
    {
        public int id;
        public GameObject gameObject;

        public Entity(int id, GameObject gameObject)
        {
            this.id = id;
            this.gameObject = gameObject;
        }
    }
}
