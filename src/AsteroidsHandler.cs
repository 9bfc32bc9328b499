/*
 * Drops asteroids around the active player while the current meteo event has an asteroid prefab.
 * InitAsteroidsHandler restarts the spawn loop. On each pass the loop checks the event, the player
 * and that this peer is the server, and otherwise waits one frame and checks again. On the server
 * each asteroid is spawned as a network object, so clients get it too.
 */
using System.Collections;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// While the current meteo event brings asteroids, the server drops one at random around the active player at
    /// the event's interval.
    /// </summary>
    public class AsteroidsHandler : MonoBehaviour
    {
        public float spawnRadius = 100f;
        public float spawnHeight = 300f;

        public void InitAsteroidsHandler()
        {
            // Stops every coroutine on this behaviour first, so calling this again leaves one
            // spawn loop instead of two.
            StopAllCoroutines();
            StartCoroutine(SpawnAsteroids());
        }

        private IEnumerator SpawnAsteroids()
        {
            MeteoHandler meteoHandler = Managers.GetManager<MeteoHandler>();
            while (true)
            {
                MeteoEventData meteoEvent = meteoHandler.GetCurrentMeteoEvent();
                PlayerMainController player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
                if (meteoEvent == null || meteoEvent.asteroidPrefab == null || player == null || !NetworkManager.Singleton.IsServer)
                {
                    yield return null;
                    continue;
                }
                // Up to spawnRadius along each horizontal axis, a square 200 wide with the
                // defaults, and spawnHeight above the player.
                Vector3 offset = new Vector3(Random.Range(-spawnRadius, spawnRadius), spawnHeight, Random.Range(-spawnRadius, spawnRadius));
                GameObject asteroid = Instantiate(meteoEvent.asteroidPrefab, player.transform.position + offset, Quaternion.identity);
                NetworkObject networkObject = asteroid.GetComponent<NetworkObject>();
                if (networkObject != null)
                {
                    // Spawn(true) ties the asteroid's network lifetime to its scene.
                    networkObject.Spawn(true);
                }
                // The interval comes from the event current at this drop; a changed event takes
                // effect only after this wait.
                yield return new WaitForSeconds(meteoEvent.asteroidsInterval);
            }
        }
    }
}
