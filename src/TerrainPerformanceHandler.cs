/*
 * Tunes the rendering cost of every scene terrain with two timed coroutines and a set of toggles.
 * After InitTerrainsPerformancesHandler collects the terrains and their centres, one loop disables
 * terrains outside the player camera's frustum when culling is on. The other loop raises heightmap
 * pixel error for terrains more than 1000 units from the player. The toggle methods flip tree and
 * foliage drawing, instanced drawing and shadow mode on all terrains, reading the current state
 * from the first terrain and mirroring the result into inspector fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace SpaceCraft
{
    public class TerrainPerformanceHandler : MonoBehaviour
    {
        /// <summary>
        /// Base heightmap pixel error; distant terrains get this value multiplied by a factor from
        /// Performances.
        /// </summary>
        public int pixelError;

        public float frustrumUpdateInterval; // in seconde
        
        public float pixelErrorUpdateInterval;

        public bool frustrumActivated;
        public bool pixelErrorUpdateActivated;

        /// <summary>
        /// This field and the two visu fields are written after a toggle to show the applied state;
        /// setting them directly does not change any terrain.
        /// </summary>
        public bool drawInstancedActivated;
        public bool visuDrawTreesAndFoliage;
        public ShadowCastingMode visuDhadowCastingMode;

        Camera _playerCamera;
        List<Terrain> _allTerrains;

        /// <summary>
        /// Parallel to _allTerrains: index i holds the world-space centre of _allTerrains[i], and
        /// removals take the same index from both lists.
        /// </summary>
        List<Vector3> _allTerrainsCenterPosition = new();
        /// <summary>
        /// A reused buffer of six planes, refilled by each frustum test.
        /// </summary>
        Plane[] _frustrum = new Plane[6];

        PlayerMainController _player;
        WindowsHandler _windowsHandler;

        public void InitTerrainsPerformancesHandler()
        {
            // The toggles read _allTerrains[0], so they need this init to have run and at least
            // one terrain to exist.
            _allTerrains = new List<Terrain>(FindObjectsByType<Terrain>(FindObjectsSortMode.None));

            // The player is assigned once the local player starts; both coroutines skip their work
            // until then.
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() => 
            { 
                _player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            });

            _windowsHandler = Managers.GetManager<WindowsHandler>();
            
            foreach (Terrain terrain in _allTerrains)
            {
                // terrainData.bounds is in local space, so the terrain position is added to get a
                // world centre.
                Bounds terrainBounds = new Bounds(terrain.terrainData.bounds.center + terrain.transform.position, terrain.terrainData.bounds.size);
                _allTerrainsCenterPosition.Add(terrainBounds.center);
            }

            // StartCoroutine runs each loop's first pass immediately, so that pass sees the
            // inspector values of the flags that are set just below.
            StartCoroutine(UpdateFrustrum());
            StartCoroutine(UpdatePixelError());
            
            // Defaults after init are culling off, distance pixel error on, foliage off and
            // shadows on; the instanced-draw setting is left as it is.
            frustrumActivated = false;
            pixelErrorUpdateActivated = true;
            SetDrawTreesAndFoliage(false);
            SetShadowCastingMode(ShadowCastingMode.On);
        }

        public void ToogleAllPerfs()
        {
            ToggleFrustrum();
            ToggleDrawTreesAndFoliage();
            ToggleShadowCastingMode();
            TogglePixelOnFarAway();
        }

        public void ToggleDrawTreesAndFoliage()
        {
            // when game is not playing, the terrain is not updated so I dont have access to current terrain properties (always false)
            if(!Application.isPlaying)
            {
                return;
            }

            // The first terrain stands for all: its value is negated and applied to every terrain,
            // so terrains that differed become uniform.
            SetDrawTreesAndFoliage(!_allTerrains[0].drawTreesAndFoliage);
            visuDrawTreesAndFoliage = _allTerrains[0].drawTreesAndFoliage;
        }

        private void SetDrawTreesAndFoliage(bool onOrOff)
        {
            foreach (Terrain terrain in _allTerrains)
            {
                terrain.drawTreesAndFoliage = onOrOff;
            }
        }

        public void ToggleDrawInstanced()
        {
            // when game is not playing, the terrain is not updated so I dont have access to current terrain properties (always false)
            if(!Application.isPlaying)
            {
                return;
            }

            SetDrawInstanced(!_allTerrains[0].drawInstanced);
            drawInstancedActivated = _allTerrains[0].drawInstanced;
        }

        private void SetDrawInstanced(bool onOrOff)
        {
            foreach (Terrain terrain in _allTerrains)
            {
                terrain.drawInstanced = onOrOff;
            }
        }

        public void ToggleShadowCastingMode()
        {
            // when game is not playing, the terrain is not updated so I dont have access to current terrain properties (always false)
            if(!Application.isPlaying)
            {
                return;
            }

            // Cycles between On and TwoSided only; any other mode on the first terrain becomes On.
            ShadowCastingMode newShadowCastingMode = _allTerrains[0].shadowCastingMode == ShadowCastingMode.On ? ShadowCastingMode.TwoSided : ShadowCastingMode.On;
            SetShadowCastingMode(newShadowCastingMode);
            visuDhadowCastingMode = _allTerrains[0].shadowCastingMode;
        }

        private void SetShadowCastingMode(ShadowCastingMode shadowCastingMode)
        {
            foreach (Terrain terrain in _allTerrains)
            {
                terrain.shadowCastingMode = shadowCastingMode;
            }
        }

        IEnumerator UpdateFrustrum()
        {
            // The wait is computed once when the coroutine starts, so later changes to
            // frustrumUpdateInterval do not affect this loop.
            WaitForSeconds wait = new WaitForSeconds(Performances.ReduceFloatAccordingToLevel(frustrumUpdateInterval, -40));

            while (true)
            {
                if (frustrumActivated)
                {
                    HideTerrainIfNotOnCam();
                }
                yield return wait;
            }
        }

        private void ToggleFrustrum()
        {
            SetFrustrumState(!frustrumActivated);
        }
        
        public void SetFrustrumState(bool onOrOff)
        {
            frustrumActivated = onOrOff;

            // Turning culling off re-enables every terrain so none stay hidden from the last cull;
            // turning it on changes nothing until the next tick.
            if(!frustrumActivated)
            {
                foreach (Terrain terrain in _allTerrains)
                {
                    SetTerrainOnOff(terrain, true);
                }
            }
        }

        void HideTerrainIfNotOnCam()
        {
            // Culling is skipped while a UI window is open, leaving terrains in their last state.
            if(_windowsHandler.GetHasUiOpen())
            {
                return;
            }

            // The camera is found among the player's children once the player exists, then cached.
            if(_playerCamera == null && _player != null)
            {
                _playerCamera = _player.gameObject.GetComponentInChildren<Camera>();
            }

            if (_playerCamera!=null)
            {
                foreach (Terrain terrain in _allTerrains)
                {
                    if(terrain != null && terrain.gameObject != null)

                    {
                        // This centre is the transform position plus half of terrainData.size,
                        // unlike the init-time centres, which come from terrainData.bounds.
                        Vector3 terrainCenter = terrain.gameObject.transform.position + terrain.terrainData.size * 0.5f;
                        Vector3 terrainSize = terrain.terrainData.size;
                        Bounds terrainBounds = new Bounds(terrainCenter, terrainSize);

                        GeometryUtility.CalculateFrustumPlanes(_playerCamera, _frustrum);
                        // True when the box lies inside or crosses the view, so partly visible
                        // terrains stay enabled.
                        bool isIntersecting = GeometryUtility.TestPlanesAABB(_frustrum, terrainBounds);

                        SetTerrainOnOff(terrain, isIntersecting);
                    }
                }
            }
        }

        void SetTerrainOnOff(Terrain terrain, bool onOrOff)
        {
            // Disabling the Terrain component stops it rendering while its GameObject stays
            // active.
            terrain.enabled = onOrOff;
        }

        IEnumerator UpdatePixelError()
        {
            // As with the frustum loop, the interval is fixed when this coroutine starts.
            WaitForSeconds wait = new WaitForSeconds(Performances.ReduceFloatAccordingToLevel(pixelErrorUpdateInterval, -33));
            while (true)
            {
                if (pixelErrorUpdateActivated)
                {
                    UpdatePixelOnFarAway();
                }

                yield return wait;
            }
        }

        public void TogglePixelOnFarAway()
        {
            // when game is not playing, the terrain is not updated so I dont have access to current terrain properties (always false)
            if(!Application.isPlaying)
            {
                return;
            }

            pixelErrorUpdateActivated = !pixelErrorUpdateActivated;
            
            // Turning the distance update off resets every terrain to the base pixelError, so far
            // terrains do not stay coarse.
            if(!pixelErrorUpdateActivated)
            {
                foreach (Terrain terrain in _allTerrains)
                {
                    terrain.heightmapPixelError = pixelError;
                }
            }
        }

        private void UpdatePixelOnFarAway()
        {
            if(_player == null || _player.gameObject == null)
            {
                return;
            }

            float closeDist = 1000;
            // If the factor stays at 1.5, a pixelError of 5 becomes 7.5 for terrains beyond 1000
            // units.
            float PixelErrorOnFar = 1.5f;
            PixelErrorOnFar = Performances.ReduceFloatAccordingToLevel(PixelErrorOnFar, -20);

            for (int i = 0; i < _allTerrains.Count; i++)
            {
                Terrain terrain = _allTerrains[i];
                if (terrain == null)
                {
                    // Destroyed terrains are removed from both parallel lists, and i-- re-checks
                    // the entry that shifted into this slot.
                    _allTerrains.RemoveAt(i);
                    _allTerrainsCenterPosition.RemoveAt(i);
                    i--;
                    continue;
                }
                // Distance is measured from the centre recorded at init, so a terrain moved later
                // is judged by its old centre.
                if (Vector3.Distance(_allTerrainsCenterPosition[i], _player.gameObject.transform.position) > closeDist)
                {
                    terrain.heightmapPixelError = pixelError * PixelErrorOnFar;
                }
                else
                {
                    terrain.heightmapPixelError = pixelError;
                }
            }
        }
    }
}
