/*
 * An empty marker component: EnvironmentUpdater finds planets through it to tint their materials.
 */
using UnityEngine;
using Unity.Netcode;
using static SpaceCraft.DataConfig;

namespace SpaceCraft
{
    public class EnvironmentOtherPlanet : MonoBehaviour
    {
   
    }
}
