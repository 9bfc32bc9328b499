/*
 * Runs a one-time explosion started either by a setting value or by a nearby explosion. The
 * sequence is a coroutine that waits or blinks a warning object, then removes the world object on
 * the server and spawns effects. It then passes a scaled intensity to each ExplodedEvent in range,
 * so explosions can chain, shakes the camera of a nearby player and finally cleans up. The shared
 * _exploded flag keeps any later trigger from starting another run.
 */
using System.Collections;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    [RequireComponent(typeof(ExplodedEvent))]
    public class Explode : MonoBehaviour
    {
        [SerializeField]
        private int _explodeAtState = 3;
        [SerializeField]
        private float _explosionWaitTimer = 1f;
        [SerializeField]
        private float _explosionLifeTime = 10f;
        [SerializeField]
        private float _explosionYOffset = 1f;
        [SerializeField]
        private float _explosionRadius = 10f;
        [SerializeField]
        private float _shakeRadiusFactor = 8f;
        [SerializeField]
        private GameObject _toShowOnTimer;
        [SerializeField]
        private GameObject _toHideOnExplode;
        [SerializeField]
        private GameObject _explosionFX;

        /// <summary>
        /// Layer mask for the overlap cast. It is only filled in when a SettingProxy is found.
        /// </summary>
        private int _explositionLayer;
        private bool _exploded;
        /// <summary>
        /// A static buffer shared by every instance. The hits are read before the coroutine yields
        /// again, and a cast returns at most 1024 colliders.
        /// </summary>
        static private Collider[] _castBuffer = new Collider[1024];

        private void Start()
        {
            SettingProxy settingProxy = GetComponentInParent<SettingProxy>();
            if (settingProxy != null)
            {
                // Reaching the configured state starts the timed sequence. Stopping coroutines
                // first means only one sequence runs at a time.
                settingProxy.OnSettingUpdate += (int value) =>
                {
                    if (value == _explodeAtState && !_exploded)
                    {
                        StopAllCoroutines();
                        StartCoroutine(ProcessExplosion(false));
                    }
                };

                // Being hit by another explosion restarts the sequence in instant mode, replacing
                // any countdown still running, because _exploded is only set after the wait.
                GetComponent<ExplodedEvent>().OnExploded.AddListener((GameObject source, float intensity, float radius) =>
                {
                    if(!_exploded)
                    {
                        StopAllCoroutines();
                        StartCoroutine(ProcessExplosion(true));
                    }
                });

                _explositionLayer = LayerMask.GetMask(GameConfig.layerExplositionName);
            }

            
        }


        private IEnumerator ProcessExplosion(bool instant)
        {
            if (!instant)
            {
                if (_toShowOnTimer != null)
                {
                    float currentTime = _explosionWaitTimer;
                    // Each cycle lasts 15% of the time left, so the blinking speeds up. With a 1 s
                    // timer the first half-period is 0.075 s, and after 10 cycles about 0.197 s
                    // remains, shown solid. A timer of 0.2 s or less skips the blinking.
                    while(currentTime > 0.2f)
                    {
                        float currentMid = currentTime * 0.15f * 0.5f;
                        _toShowOnTimer.SetActive(true);
                        yield return new WaitForSeconds(currentMid);
                        _toShowOnTimer.SetActive(false);
                        yield return new WaitForSeconds(currentMid);
                        currentTime -= currentMid * 2;
                    }
                    _toShowOnTimer.SetActive(true);
                    yield return new WaitForSeconds(currentTime);
                }
                else
                {
                    yield return new WaitForSeconds(_explosionWaitTimer);
                }
            }
            else
            {
                // A random delay of up to 0.25 s keeps chained explosions from going off in the
                // same frame.
                yield return new WaitForSeconds(UnityEngine.Random.Range(0,0.25f));
            }

            _exploded = true;

            // Only the server destroys the world object and later despawns the network object.
            // Effects, hits and shake run on every peer.
            if (NetworkManager.Singleton.IsServer)
            {
                WorldObject worldObject = GetComponentInParent<WorldObjectAssociated>().GetWorldObject();
                WorldObjectsHandler.Instance.DestroyWorldObject(worldObject.GetId(), false);
            }

            Vector3 position = transform.position;
            GameObject explosion = Instantiate(_explosionFX, position + Vector3.up * _explosionYOffset, transform.rotation);
            explosion.SetActive(true);
            _toHideOnExplode.SetActive(false);

            // Only colliders on the explosion layer are returned.
            int hitCount = Physics.OverlapSphereNonAlloc(position, _explosionRadius, _castBuffer, _explositionLayer);
            for (int i = 0; i < hitCount; i++)
            {
                ExplodedEvent evt = _castBuffer[i].gameObject.GetComponent<ExplodedEvent>();
                if (evt != null)
                {
                    float dist = math.distance(_castBuffer[i].ClosestPoint(position), position);
                    // Intensity falls off linearly from the closest point: with a radius of 10, a
                    // hit 4 away gets 0.6, and anything at 10 or beyond gets 0.
                    evt.OnExploded?.Invoke(gameObject, 1 - math.min(1, dist / _explosionRadius), _explosionRadius);
                }
            }

            PlayerMainController player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            // Shake reaches much farther than damage: a radius of 10 and a factor of 8 give 80
            // units.
            if (math.distance(player.transform.position, position) < _explosionRadius * _shakeRadiusFactor)
            {
                player.GetPlayerCameraShake().SetShaking(true, 0.15f, 0.075f);
            }

            yield return new WaitForSeconds(_explosionLifeTime);

            Destroy(explosion);

            // The server waits a second lifetime before despawning, so the object lasts twice
            // _explosionLifeTime after the blast.
            if (NetworkManager.Singleton.IsServer)
            {
                yield return new WaitForSeconds(_explosionLifeTime);
                GetComponentInParent<NetworkObject>().Despawn();
            }
        }
    }
}
