/*
 * Loads a planet's scene additively behind a loading screen and fades that screen out once the
 * planet is ready. LoadPlanet maps an index to a PlanetData, and LoadScene either reuses a scene
 * that is already loaded or starts an async load. Both paths end in a coroutine that waits for
 * ProceduralInstancesHandler to be ready, fires planetIsLoaded and sets _isLoaded. FadeLoading
 * starts when the local player starts and waits on _isLoaded, so the fade never begins before
 * loading finishes.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class PlanetLoader : MonoBehaviour
    {
        public GameObject loadingScreen;
        /// <summary>
        /// Invoked when the planet is ready and then cleared, so handlers subscribed before that
        /// point run once.
        /// </summary>
        public Action planetIsLoaded;
        public PlanetList planetList;
        private PlanetData _selectedPlanet;
        private bool _isLoaded;

        private void Start()
        {
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
                StartCoroutine(FadeLoading()));
        }

        private IEnumerator FadeLoading()
        {
            while (_isLoaded == false)
                yield return null;
            yield return new WaitForSeconds(0.5f);
            loadingScreen.transform.GetChild(0).gameObject.SetActive(false);
            var time = 1f;
            var currentTime = 0f;
            var image = loadingScreen.GetComponentInChildren<Image>(true);
            // Alpha falls linearly from 1 to 0 over one second; at a currentTime of 0.25 it is
            // 0.75.
            while (currentTime < time)
            {
                var color = image.color;
                color.a = 1 - currentTime / time;
                image.color = color;
                yield return null;
                currentTime += Time.deltaTime;
            }

            loadingScreen.SetActive(false);
        }

        public void DestroyTmpCamera()
        {
            if (_tmpCam != null)
                DestroyImmediate(_tmpCam);
        }

        public void LoadPlanet(int index)
        {
            LoadScene(planetList.GetPlanetList(false)[index]);
        }

        public PlanetData GetPlanetData()
        {
            return _selectedPlanet;
        }

        private void LoadScene(PlanetData planetToLoad)
        {
            // With no main camera, a temporary camera and audio listener are created for the load,
            // and DestroyTmpCamera removes them.
            if (Camera.main == null)
            {
                _tmpCam = new GameObject("TmpCam");
                _tmpCam.AddComponent<Camera>();
                _tmpCam.AddComponent<AudioListener>();
            }

            loadingScreen.SetActive(true);

            var sceneName = planetToLoad.GetPlanetSceneName();
            _selectedPlanet = planetToLoad;

            for (var i = 0; i < SceneManager.sceneCount; i++)
            {
                // An exact ordinal name match means the scene is already loaded, so the ready
                // check runs at once with a null operation.
                if (String.CompareOrdinal(SceneManager.GetSceneAt(i).name, sceneName) == 0)
                {
                    HandleDataAfterLoad(null);
                    return;
                }
            }

            var loadOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            loadOperation.completed += HandleDataAfterLoad;
        }

        private void HandleDataAfterLoad(AsyncOperation obj)
        {
            StartCoroutine(CheckIfProceduralInstancesAreReady());
        }

        private IEnumerator CheckIfProceduralInstancesAreReady()
        {
            while (ProceduralInstancesHandler.Instance == null || ProceduralInstancesHandler.Instance.IsReady == false)
                yield return null;
            planetIsLoaded?.Invoke();
            planetIsLoaded = null;
            _isLoaded = true;
        }

        public bool GetIsLoaded()
        {
            return _isLoaded;
        }

        private GameObject _tmpCam;
    }
}
