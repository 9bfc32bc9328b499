using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Marks a child that a constructible's ghost drops (lights, screens, working parts).
    /// </summary>
    public class DestroyIfGhost : MonoBehaviour
    {
    }
}
