/*
 * Keeps the registered portal generators and the single WorldInstanceData of the opened instance.
 * The data object is handed out by reference. A caller that changes its seed, as the portal on/off
 * handler does, changes it for every caller.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Manager of the world instances: the one open and the portal generators that lead there.
    /// </summary>
    public class WorldInstanceHandler : MonoBehaviour
    {
        private readonly List<MachinePortalGenerator> _machinePortalGenerators = new List<MachinePortalGenerator>();
        /// <summary>
        /// Created up front, so GetOpenedWorldInstanceData never returns null; a seed of 0 means no
        /// instance is open.
        /// </summary>
        private WorldInstanceData _openedWorldInstanceData = new WorldInstanceData();

        public void RegisterMachinePortalGenerator(MachinePortalGenerator machinePortalGenerator)
        {
            _machinePortalGenerators.Add(machinePortalGenerator);
        }

        public void UnregisterMachinePortalGenerator(MachinePortalGenerator machinePortalGenerator)
        {
            _machinePortalGenerators.Remove(machinePortalGenerator);
        }

        public WorldInstanceData GetOpenedWorldInstanceData()
        {
            return _openedWorldInstanceData;
        }
    }
}
