/*
 * Swaps vein ores and scene minables for other entries from the configured lists. ReplaceOreVein
 * acts only when the randomize-mineables setting is on, while ReplaceWorldObjectFromScene checks
 * only that the minable is listed. Each choice comes from a generator seeded by the world seed and
 * the object's position. The same world and positions therefore give the same swaps on every load.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// With the "randomize mineables" setting, swaps the scene's minables and the veins' ores for
    /// others, the same way for a given world seed.
    /// </summary>
    public class WorldRandomizer : MonoBehaviour
    {
        [Tooltip("Ores a vein may hold once randomized")]
        public List<GroupData> oreVeinsGroups;
        [Tooltip("Scene minables that may take each other's place")]
        public List<GroupData> minablesGroups;

        public void ReplaceOreVein(MachineGenerationGroupVein machineGenerationGroupVein)
        {
            if (!Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetRandomizeMineables())
            {
                return;
            }
            // NextInt(n) returns a value from 0 to n minus 1, so any index into the ore list can
            // come out.
            GroupData oreGroup = oreVeinsGroups[GetRandom(machineGenerationGroupVein.transform.position).NextInt(oreVeinsGroups.Count)];
            machineGenerationGroupVein.SetGroups(new List<GroupData>() { oreGroup });
        }

        /// <summary>
        /// True when another minable took this one's place (with its unique id); this one is destroyed.
        /// </summary>
        public bool ReplaceWorldObjectFromScene(WorldObjectFromScene worldObjectFromScene)
        {
            // Minables that are not in the list stay as they are.
            if (!minablesGroups.Contains(worldObjectFromScene.GetGroupData()))
            {
                return false;
            }
            Transform original = worldObjectFromScene.transform;
            GroupData groupData = minablesGroups[GetRandom(original.position).NextInt(minablesGroups.Count)];
            // Drawing the same group leaves the original in place.
            if (groupData == worldObjectFromScene.GetGroupData())
            {
                return false;
            }
            GameObject replacement = Instantiate(GroupsHandler.GetGroupViaId(groupData.id).GetAssociatedGameObject(), original.position, original.rotation, original.parent);
            // The replacement takes over the original's unique id and is flagged, so it is not
            // randomized again.
            replacement.GetComponent<WorldUniqueId>().ChangeWorldObjectIdLive(worldObjectFromScene.GetUniqueId());
            replacement.GetComponent<WorldObjectFromScene>().SetDoNotRandomize();
            Destroy(worldObjectFromScene.gameObject);
            return true;
        }

        private Unity.Mathematics.Random GetRandom(Vector3 position)
        {
            // The casts truncate toward zero, and int multiplication wraps on overflow. For
            // example, x = 2.7 and z = -1.2 give 2 and -1, so the seed is worldSeed ^ 147712186 ^
            // -19349663.
            int seed = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetWorldSeed() ^ ((int)position.x * 73856093) ^ ((int)position.z * 19349663);
            // Unity.Mathematics.Random rejects a zero seed; setting the low bit makes the seed odd
            // and never zero.
            return new Unity.Mathematics.Random((uint)seed | 1);
        }
    }
}
