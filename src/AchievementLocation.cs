using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Marks a place that counts for an achievement when reached; building ignores it.
    /// </summary>
    public class AchievementLocation : MonoBehaviour
    {
    }
}
