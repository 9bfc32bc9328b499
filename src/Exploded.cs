/*
 * Turns a world object into its exploded state once, on the first ExplodedEvent. The server and
 * client copies of scene-placed objects adjust the object's save flag and position in different
 * ways. Every copy swaps the intact visuals for the explosion visuals. Only the server later
 * destroys the object everywhere, after the configured lifetime.
 */
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(ExplodedEvent))]
    public class Exploded : MonoBehaviour
    {
        [SerializeField] private float _explosionLifeTime = 10f;
        [SerializeField] private GameObject _toHideOnExplode;
        [SerializeField] private GameObject _toShowOnExplode;
        private bool _exploded = false;

        // Start is called before the first frame update
        private void Start()
        {
            GetComponent<ExplodedEvent>().OnExploded.AddListener((source, intensity, radius) =>
            {
                // Later explosions on the same object are ignored, so the coroutine and its
                // delayed destroy run once.
                if (_exploded)
                    return;

                _exploded = true;
                StartCoroutine(ProcessExplosion());
            });
        }

        private System.Collections.IEnumerator ProcessExplosion()
        {
            // server
            if (NetworkManager.Singleton.IsServer)
            {
                var wo = GetComponentInParent<WorldObjectAssociated>().GetWorldObject();
                if (wo != null)
                {
                    // An object already flagged to be skipped by saving is made savable again,
                    // with its position and rotation reset.
                    if (wo.GetDontSaveMe())
                    {
                        wo.SetDontSaveMe(false);
                        wo.ResetPositionAndRotation();
                    }
                    else // else, just tell client they no longer need to save it
                    {
                        wo.SetDontSaveMe(true);
                    }
                }
            }
            // client and player enable from scene
            else if (GetComponentInParent<WorldObjectFromScene>() != null)
            {
                var wo = GetComponentInParent<WorldObjectAssociated>().GetWorldObject();
                if (wo != null)
                {
                    // Only clients whose object comes from the scene take this path; other client
                    // copies just get the visual swap below.
                    WorldObjectsHandler.Instance.DisableWorldObjectFromScene(wo);
                    wo.SetDontSaveMe(false);
                    wo.ResetPositionAndRotation();
                }
            }

            _toHideOnExplode.SetActive(false);
            _toShowOnExplode.SetActive(true);

            if (NetworkManager.Singleton.IsServer)
            {
                // The wait comes after the visual swap, so the explosion visuals stay visible for
                // the whole lifetime before the object is destroyed on clients and then in the
                // handler.
                yield return new WaitForSeconds(_explosionLifeTime);
                var wo = GetComponentInParent<WorldObjectAssociated>().GetWorldObject();
                if (wo != null)
                {
                    WorldObjectsHandler.Instance.DestroyWorldObjectGOOnAllClients(wo.GetId());
                    WorldObjectsHandler.Instance.DestroyWorldObject(wo.GetId());
                }
            }
        }
    }
}
