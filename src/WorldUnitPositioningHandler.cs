/*
 * Keeps a registry of WorldUnitPositioning components that add and remove themselves. A coroutine
 * checks every frame until world units are initialised, then calls UpdateEvolutionPositioning on
 * every registered component at a fixed interval. The interval is fixed when the coroutine starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class WorldUnitPositioningHandler : MonoBehaviour
    {
        //Performance
        private float updateEveryPositioningsEvery = 2f;

        private List<WorldUnitPositioning> allWorldUnitPositionings = new List<WorldUnitPositioning>();
        private void Start()
        {
            // The 2 s default is passed through Performances.ReduceFloatAccordingToLevel once. The
            // resulting value is captured by the coroutine's WaitForSeconds.
            updateEveryPositioningsEvery = Performances.ReduceFloatAccordingToLevel(updateEveryPositioningsEvery, -30);
            StartCoroutine(UpdateAllPositionings(updateEveryPositioningsEvery));
        }

        public void AddToPositionings(WorldUnitPositioning _worldUnitPositioning)
        {
            allWorldUnitPositionings.Add(_worldUnitPositioning);
        }

        public void RemoveFromPositionings(WorldUnitPositioning _worldUnitPositioning)
        {
            allWorldUnitPositionings.Remove(_worldUnitPositioning);
        }

        private IEnumerator UpdateAllPositionings(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            WorldUnitsHandler manager = Managers.GetManager<WorldUnitsHandler>();
            
            while (manager == null || !manager.AreUnitsInited())
            {
                manager = Managers.GetManager<WorldUnitsHandler>();
                // yield null retries on the next frame, so a manager that appears late is picked
                // up within a frame.
                yield return null;

            }
            
            while (true)
            {
                foreach (WorldUnitPositioning positioning in allWorldUnitPositionings)
                {
                    // Each component makes its own unit and hide checks and skips the move when
                    // its progress has not changed.
                    positioning.UpdateEvolutionPositioning();
                }
                yield return wait;
            }
        }
    }
}
