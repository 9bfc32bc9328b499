/*
 * Loads and unloads an additive scene named after this GameObject, swapping a set of decoy objects
 * with it. Decoys show while the scene is absent and hide once it has loaded. SectorEnter and
 * SectorExit triggers call LoadSector and UnloadSector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft
{
    // Simple class used to unload and load scenes
    public class Sector : MonoBehaviour
    {
        public List<GameObject> decoyGameObjects;

        private void Start()
        {
            // The sector layer is set at runtime, and decoys start visible because the scene is
            // not loaded yet.
            gameObject.layer = LayerMask.NameToLayer(GameConfig.layerSectorName);
            HandleDecoyItems(true);
        }

        /// <summary>
        /// For TOWN - Sector loading and unloading
        /// </summary>
        public void LoadSector()
        {
            // The GameObject name must match the scene name exactly.
            string sectorSceneNameToLoad = gameObject.name;

            // Don't load sectors that are already loaded
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                if (sectorSceneNameToLoad == SceneManager.GetSceneAt(i).name)
                {
                    return;
                }
            }

            AsyncOperation load = SceneManager.LoadSceneAsync(sectorSceneNameToLoad, LoadSceneMode.Additive);

            // The completion handler is only attached when decoys exist, so OnSectorLoaded fires
            // only for sectors that have decoys.
            if (decoyGameObjects.Count > 0)
            {
                load.completed += SceneLoaded;
            }
        }

        /// <summary>
        /// For TOWN - Sector loading and unloading
        /// </summary>
        public void UnloadSector()
        {
            string sectorSceneNameToUnLoad = gameObject.name;

            // Unloading a scene that isn't loaded returns early instead of starting an operation.
            if (!SceneManager.GetSceneByName(sectorSceneNameToUnLoad).isLoaded)
            {
                return;

            }

            AsyncOperation unload = SceneManager.UnloadSceneAsync(sectorSceneNameToUnLoad);

            if (decoyGameObjects.Count > 0)
            {
                unload.completed += SceneUnLoaded;
            }
        }

        private void HandleDecoyItems(bool _show)
        {
            foreach (GameObject decoyGO in decoyGameObjects)
            {
                // Null entries in the list are skipped.
                if (decoyGO != null)
                {
                    decoyGO.SetActive(_show);
                }
            }
        }

        private void SceneLoaded(AsyncOperation obj)
        {
            HandleDecoyItems(false);
            OnSectorLoaded?.Invoke(this);
        }

        private void SceneUnLoaded(AsyncOperation obj)
        {
            HandleDecoyItems(true);
        }

        /// <summary>
        /// A static event raised by every sector, passing the sector whose scene finished loading.
        /// </summary>
        public static event Action<Sector> OnSectorLoaded;
    }
}
