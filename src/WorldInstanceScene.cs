using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Root of a loaded world instance's scene.
    /// </summary>
    public class WorldInstanceScene : MonoBehaviour
    {
        [Tooltip("Where a portal into this instance sets its way back")]
        public GameObject playerSpawn;
    }
}
