using UnityEngine;

namespace PassengerTransportTycoon.MeshCreator
{
    /// <summary>
    /// The area drawn for a node (a waiting zone); kept in the scene when its node is copied.
    /// </summary>
    public class AreaMeshCreator : MonoBehaviour
    {
    }
}
