/*
 * Shared explosion event; listeners receive the source object, intensity and radius.
 */
using UnityEngine;
using UnityEngine.Events;
namespace SpaceCraft
{
    public class ExplodedEvent : MonoBehaviour
    {
        public UnityEvent<GameObject, float, float> OnExploded;
    }
}
