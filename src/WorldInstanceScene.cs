using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Root of a loaded world instance's scene.
    /// </summary>
    public class WorldInstanceScene : MonoBehaviour
    {
    }
}
