/*
 * Links a machine's world object to the energy grid. Once given the object, it registers with the
 * grid handler, gathers the parts below it that use energy and passes them the grid's verdict. The
 * handler can later repeat the refresh and the check for every registered machine.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// On a machine that consumes energy: powers its working parts while the grid has enough.
    /// </summary>
    public class RequireEnergy : MonoBehaviour
    {
        private WorldObject _worldObject;
        private readonly List<MonoBehaviour> _energyUsers = new List<MonoBehaviour>();

        /// <summary>
        /// The object must be stored before the check runs, because the check writes its energy
        /// value.
        /// </summary>
        public void SetWorldObjectForEnergy(WorldObject worldObject)
        {
            _worldObject = worldObject;
            Managers.GetManager<RequireEnergyHandler>().AddEnergyRequester(this);
            RefreshComponentsLists();
            CheckEnergyStatus();
        }

        public void RefreshComponentsLists()
        {
            // Cleared first, so a refresh after parts are added or removed keeps no stale entries.
            _energyUsers.Clear();
            _energyUsers.AddRange(GetComponentsInChildren<MachineGenerator>());
            _energyUsers.AddRange(GetComponentsInChildren<MachineAutoCrafter>());
            _energyUsers.AddRange(GetComponentsInChildren<MachineGrower>());
            _energyUsers.AddRange(GetComponentsInChildren<MachineGrowerIfLinkedGroup>());
        }

        public void CheckEnergyStatus()
        {
            bool hasEnergy = Managers.GetManager<RequireEnergyHandler>().GetHasEnoughEnergy();
            // The verdict applies to the whole grid: every machine gets 1 or 0, never a partial
            // amount.
            _worldObject.SetEnergy(hasEnergy ? 1 : 0);
            foreach (MonoBehaviour energyUser in _energyUsers)
            {
                // Each part is matched by its concrete type so that its own SetHasEnergy is
                // called.
                switch (energyUser)
                {
                    case MachineGenerator machineGenerator: machineGenerator.SetHasEnergy(hasEnergy); break;
                    case MachineAutoCrafter machineAutoCrafter: machineAutoCrafter.SetHasEnergy(hasEnergy); break;
                    case MachineGrower machineGrower: machineGrower.SetHasEnergy(hasEnergy); break;
                    case MachineGrowerIfLinkedGroup machineGrowerIfLinkedGroup: machineGrowerIfLinkedGroup.SetHasEnergy(hasEnergy); break;
                }
            }
        }
    }
}
