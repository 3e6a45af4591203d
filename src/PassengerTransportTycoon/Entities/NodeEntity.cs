/*
 * Pairs an id with a VirtualNode built at the given position under the given parent object.
 */
using PassengerTransportTycoon.VirtualNodes;
using UnityEngine;

namespace PassengerTransportTycoon.Entities
{
    public class NodeEntity
    {
        public int id;
        public VirtualNode node;

        public NodeEntity(int id, Vector3 position, GameObject parent)
        {
            this.id = id;
            node = new VirtualNode(position, parent);
        }
    }
}
