using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Manager of the energy grid: every placed constructible's energy generation is summed (producers
    /// positive, consumers negative) and the consumers are powered while the sum is not negative.
    /// </summary>
    public class RequireEnergyHandler : MonoBehaviour
    {
        private readonly HashSet<RequireEnergy> _energyRequesters = new HashSet<RequireEnergy>();

        public void AddEnergyRequester(RequireEnergy requireEnergy)
        {
            _energyRequesters.Add(requireEnergy);
        }

        public void UpdateAllEnergyRequester(bool refreshComponentsLists)
        {
            _energyRequesters.RemoveWhere(requireEnergy => requireEnergy == null);
            foreach (RequireEnergy requireEnergy in _energyRequesters)
            {
                if (refreshComponentsLists)
                {
                    requireEnergy.RefreshComponentsLists();
                }
                requireEnergy.CheckEnergyStatus();
            }
        }

        public bool GetHasEnoughEnergy()
        {
            float energyBalance = 0;
            foreach (WorldObject worldObject in WorldObjectsHandler.Instance.GetConstructedWorldObjects())
            {
                if (worldObject.GetIsPlaced())
                {
                    energyBalance += ((GroupConstructible)worldObject.GetGroup()).GetGroupUnitGeneration(DataConfig.WorldUnitType.Energy);
                }
            }
            return energyBalance >= 0;
        }
    }
}
