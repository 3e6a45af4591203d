using UnityEngine;

namespace Core.Utilities
{
    /// <summary>
    /// Marks an object that belongs to a pool: its spawner keeps it and reuses it while it is
    /// inactive, so it is never destroyed.
    /// </summary>
    public class Poolable : MonoBehaviour
    {
        /// <summary>
        /// Gives a pooled object back to its pool by deactivating it; an object of no pool is
        /// destroyed.
        /// </summary>
        public static void TryPool(GameObject gameObject)
        {
            if (gameObject.GetComponent<Poolable>())
            {
                gameObject.SetActive(false);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
}
