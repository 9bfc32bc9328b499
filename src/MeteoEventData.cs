/*
 * Holds one weather event as an asset: its length in seconds, rain strength, asteroid prefab and
 * asteroid interval.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class MeteoEventData : ScriptableObject
    {
        public string id;
        public float duration = 60f;
        public int rainEmission;
        public GameObject asteroidPrefab;
        public float asteroidsInterval = 1f;
    }
}
