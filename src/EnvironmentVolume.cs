using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Marks a volume that changes the environment where the player stands; building ignores it.
    /// </summary>
    public class EnvironmentVolume : MonoBehaviour
    {
    }
}
