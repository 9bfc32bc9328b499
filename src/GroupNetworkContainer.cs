using System.Collections;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The networked container of a world object that has no prefab of its own (dropped items and
    /// the like): falls with physics when dropped, and can go away after a while.
    /// </summary>
    public class GroupNetworkContainer : GroupNetworkBase
    {
        public bool keepServerOwnership;
        public AudioSource dropSound;
        public float physicsTime = 3f;

        public bool GetKeepServerOwnership()
        {
            return keepServerOwnership;
        }

        /// <summary>
        /// A drop size above 0 scatters the item up to that distance around where it was dropped.
        /// </summary>
        [ClientRpc]
        public void StartAndStopPhysicsAfterDelayClientRpc(float dropSize, bool playDropSound, ClientRpcParams clientRpcParams = default)
        {
            if (dropSize > 0)
            {
                transform.position += new Vector3(Random.Range(-dropSize, dropSize), 0, Random.Range(-dropSize, dropSize));
            }
            if (playDropSound && dropSound != null)
            {
                dropSound.Play();
            }
            StartCoroutine(PhysicsForAWhile());
        }

        private IEnumerator PhysicsForAWhile()
        {
            GameObjects.SetKinematicOnChildren(gameObject, false);
            yield return new WaitForSeconds(physicsTime);
            GameObjects.SetKinematicOnChildren(gameObject, true);
        }

        public void DespawnAfterDelay(float delay)
        {
            StartCoroutine(DespawnDelayed(delay));
        }

        private IEnumerator DespawnDelayed(float delay)
        {
            yield return new WaitForSeconds(delay);
            NetworkObject.Despawn();
        }
    }
}
