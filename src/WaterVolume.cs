/*
 * Marker component that WaterHandler searches for to find the water volumes.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class WaterVolume : MonoBehaviour
    {
    }
}
