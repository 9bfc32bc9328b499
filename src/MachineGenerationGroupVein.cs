using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Link to a stone ore vein in a planet.
    /// Set the group to generate a machine Generator through a raycast for each object placed on it
    /// </summary>
    public class MachineGenerationGroupVein : MonoBehaviour
    {
        /// <summary>
        /// Groups a miner standing on this vein may produce; the first one's icon is used for the
        /// map marker.
        /// </summary>
        public List<GroupData> groups;
        public DataConfig.OreVeinIdentifer oreVeinIdentifer;
        public bool showOnMap;

        private static WorldRandomizer worldRandomizer;

        IEnumerator Start()
        {
            // Waiting for loading to finish
            while (Managers.GetManager<GameSettingsHandler>() == null)
            {
                yield return null;
            }

            // Cached across all veins, so the lookup runs only once it succeeds.
            if (worldRandomizer == null)
            {
                worldRandomizer = Managers.GetManager<WorldRandomizer>();
            }

            if (worldRandomizer != null)
            {
                // The randomizer may replace this vein's groups, so it runs before the marker
                // reads groups[0].
                worldRandomizer.ReplaceOreVein(this);
            }

            if (showOnMap)
            {
                // Requires at least one group when showOnMap is set.
                Managers.GetManager<MapDisplayerHandler>()
                    .AddMarker(transform.position, groups[0].icon);
            }
        }

        public List<GroupData> GetGroups()
        {
            return groups;
        }

        public void SetGroups(List<GroupData> _groups)
        {
            groups = _groups;
        }

        public DataConfig.OreVeinIdentifer GetOreVeinIdentifer()
        {
            return oreVeinIdentifer;
        }
    }
}
