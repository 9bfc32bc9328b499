/*
 * Holds every registered Performancer and, once the local player has started, checks them all
 * every 2.3 seconds. Distance-based kinds are skipped while the player stays within 2 units of the
 * last recorded position. The player controller reaches the performancers through their shared
 * static field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class PerformancersManager : MonoBehaviour
    {
        private List<Performancer> allPerformancers = new List<Performancer>();

        private PlayerMainController playerMainController;
        /// <summary>
        /// Starts at the origin and is updated only when the player has moved, so small steps
        /// accumulate until they pass 2 units.
        /// </summary>
        private Vector3 lastKnowPlayerPosition;
        private float checkEvery = 2.3f;

        // Start is called before the first frame update
        void Start()
        {
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                playerMainController = Managers.GetManager<PlayersManager>().GetActivePlayerController();

                // The repeating check begins only after a player controller exists.
                StartCoroutine(CheckAllPerformancerCoroutine(checkEvery));
            });
        }

        private IEnumerator CheckAllPerformancerCoroutine(float timeRepeat)
        {
            while (true)
            {
                yield return new WaitForSeconds(timeRepeat);
                CheckAllPerformancers();
            }
        }

        private void CheckAllPerformancers()
        {
            if (playerMainController != null)
            {
                // Distance-based performancers are skipped when the player moved under 2 units
                // since they were last checked.
                bool playerNotMoved = Vector3.Distance(playerMainController.gameObject.transform.position, lastKnowPlayerPosition) < 2;
                //we set the playerMainCOntroller in the first useful performancer
                if (allPerformancers.Count > 0)
                {
                    // The controller field is static on Performancer, so setting it on one
                    // instance serves them all.
                    allPerformancers[0].SetPlayerMainController(playerMainController);
                }

                foreach (Performancer currentPerformancer in allPerformancers)
                {
                    if (currentPerformancer is PerformancerDisableIfFarAway && playerNotMoved)
                        continue;
                    if (currentPerformancer is PerformancerCreateComplexMesh && playerNotMoved)
                        continue;

                    currentPerformancer.CheckPerformancerConditions();
                }

                // Updating only on movement makes the 2-unit test measure from the last position
                // that triggered checks.
                if (!playerNotMoved)
                    lastKnowPlayerPosition = playerMainController.gameObject.transform.position;
            }
        }

        public void RegisterPerformancer(Performancer performancer)
        {
            // OnEnable may call this repeatedly, and duplicates are ignored.
            if (!allPerformancers.Contains(performancer))
            {
                allPerformancers.Add(performancer);
            }
        }
        public void RemovePerformancer(Performancer performancer)
        {
            allPerformancers.Remove(performancer);
        }

        public void ForceCheckAllPerformancers()
        {
            if (playerMainController == null)
            {
                // A forced check still skips distance-based performancers if the player has not
                // moved 2 units.
                playerMainController = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            }

            CheckAllPerformancers();
        }
    }
}
