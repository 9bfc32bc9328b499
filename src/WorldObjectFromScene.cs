/*
 * Turns a GameObject placed in the scene into a world object once the saved data is available.
 * Start waits for the settings manager and caches the settings and randomizer in static fields. It
 * may then let the randomizer replace this object, in which case nothing else happens. Otherwise a
 * coroutine polls every 0.1 seconds until WorldObjectsHandler has loaded its data, then matches
 * this object against the saved state. It destroys the object if the save shows it was removed,
 * binds it to an existing record, or creates a record and then either rolls a random appearance or
 * passes it to the handler.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(WorldUniqueId))]
    [RequireComponent(typeof(WorldObjectAssociated))]
    public class WorldObjectFromScene : MonoBehaviour
    {
        [SerializeField] private GroupData groupData;
        /// <summary>
        /// A percentage, used only when randomAppearance is set.
        /// </summary>
        [Range(0, 100)] public float chanceToAppear = 100;
        public bool randomAppearance;
        
        /// <summary>
        /// Shared by all instances and filled by the first one that starts.
        /// </summary>
        private static WorldRandomizer worldRandomizer;
        private static GameSettingsHandler gameSettingsHandler;
        private bool doNotRandomize;
        
        private IEnumerator Start()
        {
            while(Managers.GetManager<GameSettingsHandler>() == null)
            {
                yield return null;
            }
            if (gameSettingsHandler == null)
            {
                gameSettingsHandler =Managers.GetManager<GameSettingsHandler>();
            }
            if (worldRandomizer == null)
            {
                worldRandomizer = Managers.GetManager<WorldRandomizer>();
            }
            // SetDoNotRandomize must be called before this point to skip replacement.
            if (!doNotRandomize && gameSettingsHandler.GetCurrentGameSettings().GetRandomizeMineables() && worldRandomizer != null && worldRandomizer.ReplaceWorldObjectFromScene(this))
            {
                yield break;
            }
            StartCoroutine(CheckIfWorldObjectsInited(0.1f));
        }

        private IEnumerator CheckIfWorldObjectsInited(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                if (WorldObjectsHandler.Instance == null || !WorldObjectsHandler.Instance.GetHasLoadedData())
                {
                    yield return wait;
                    continue;
                }
                WorldObject worldObject = WorldObjectsHandler.Instance.GetWorldObjectViaId(GetUniqueId());
                // A saved record that may be saved and has a zero position was removed from the
                // world, so this scene copy is destroyed.
                if (worldObject != null && !worldObject.GetDontSaveMe() && !worldObject.GetIsPlaced())
                {
                    Destroy(gameObject);
                    break;
                }
                // A record bound to no GameObject, or already to this one, is claimed and the loop
                // ends.
                if (worldObject != null && (worldObject.GetGameObject() == null || worldObject.GetGameObject() == gameObject))
                {
                    worldObject.SetGameObject(gameObject);
                    break;
                }
                // This point is reached when no record exists or the record belongs to another
                // GameObject. A missing record is created and bound to this object, so the check
                // below passes. A record owned elsewhere makes this GameObject a duplicate, and it
                // is destroyed.
                worldObject = GetComponent<WorldObjectAssociated>().GetWorldObject();
                if (worldObject.GetGameObject() != gameObject)
                {
                    Destroy(gameObject);
                    break;
                }
                if (randomAppearance)
                {
                    WorldObjectsHandler.Instance.GenerateRandomAppearanceObject(
                        chanceToAppear,
                        GroupsHandler.GetGroupViaId(GetGroupData().id), 
                        GetUniqueId(),
                        GetComponent<InventoryFromScene>() != null ? GetComponent<InventoryFromScene>().GetInventoryGeneratedId() : -1,
                        gameObject.transform.position, 
                        gameObject.transform.rotation);
                    break;
                }
                // The return value is not used.
                WorldObjectsHandler.Instance.IsWorldObjectFromSceneActive(worldObject);
                break;
            }
        }

        public GroupData GetGroupData()
        {
            return groupData;
        }

        public int GetUniqueId()
        {
            return GetComponent<WorldUniqueId>().GetWorldUniqueId();
        }
        
        public void SetDoNotRandomize()
        {
            doNotRandomize = true;
        }
    }
}
