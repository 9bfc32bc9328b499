/*
 * Holds an object to replace, its replacement and a growth modifier.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class ReplaceGameObjects : MonoBehaviour
    {
        public GameObject toReplace;
        public GameObject replacer;
        public float growthModifier;
    }
}
