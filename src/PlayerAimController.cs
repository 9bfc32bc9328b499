/*
 * Tracks which Actionnable components the player is aiming at and drives their hover callbacks.
 * Update rebuilds the screen-centre ray each frame. A coroutine raycasts that ray every 0.05
 * seconds while the player can move, fills _aimedActionnables, and calls OnHover or OnHoverOut
 * when the target changes. _counterRays cycles from 0 to 16; the ray taken at 0 uses the
 * commonIgnoredAndWater mask and does not update _lastAimedCollider. In Deconstruct state, a miss
 * on the deconstruction layer falls back to one common raycast.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{

    public class PlayerAimController : MonoBehaviour
    {
        private Camera _camera;
        /// <summary>
        /// GetAimedActionnables returns this list directly, so callers see its contents change on
        /// the next ray.
        /// </summary>
        private readonly List<Actionnable> _aimedActionnables = new(100); // preallocate 100 for beginning
        /// <summary>
        /// The previous hover set, used to send OnHoverOut when the aim changes.
        /// </summary>
        private List<Actionnable> _lastAimedActionnables = new(100); // preallocate 100 for beginning

        private Collider _lastAimedCollider;

        private float _distanceHitLimit;

        private Ray _aimingRay;

        private int _layerMask;

        private PlayerMultitool _playerMultitool;
        private PlayerCanAct _playerCanAct;

        private DataConfig.MultiToolState _previousMultitoolState;

        /// <summary>
        /// Cycles from 0 to 16, so one ray in 17 takes the special path.
        /// </summary>
        private int _counterRays;

        /// <summary>
        /// Set when a counter-0 ray found actionnables; it keeps the commonIgnoredAndWater mask for
        /// the following rays too.
        /// </summary>
        private bool _hasActionnableAfterWater = false;

        // Start is called before the first frame update
        void Start()
        {
            _camera = GetComponentInChildren<Camera>();

            _playerMultitool = GetComponent<PlayerMultitool>();
            _playerCanAct = GetComponent<PlayerCanAct>();

            _previousMultitoolState = _playerMultitool.GetState();

            _lastAimedActionnables = new List<Actionnable>();

            // Without a camera, the component is disabled so Update does not use it.
            if (_camera == null)
                enabled = false;

            StartCoroutine(UpdateRay(0.05f));
        }

        private IEnumerator UpdateRay(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                if (_playerCanAct.GetCanMove())
                {
                    _counterRays++;
                    if (_counterRays > 16)
                        _counterRays = 0;

                    Debug.DrawRay(_aimingRay.origin, _aimingRay.direction * 10, Color.yellow);
                    HandleAiming();
                }

                yield return wait;
            }
        }

        // Update is called once per frame
        void Update()
        {
            _aimingRay = _camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
        }

        public List<Actionnable> GetAimedActionnables()
        {
            return _aimedActionnables;
        }

        public Ray GetAimRay()
        {
            return _aimingRay;
        }

        private void HandleAiming(bool forceCommon = false)
        {
            SetLayerMaskAndDistance(forceCommon);

            if (Physics.Raycast(_aimingRay, out RaycastHit hit, _distanceHitLimit, _layerMask))
            {
                // A state change clears the last collider, so the same object is re-evaluated
                // under the new state.
                if (_previousMultitoolState != _playerMultitool.GetState())
                    _lastAimedCollider = null;

                _previousMultitoolState = _playerMultitool.GetState();

                // If the collider is the same as on the last ray, the current lists are kept and
                // no hover calls are sent.
                if (hit.collider == _lastAimedCollider)
                    return;

                // Counter-0 rays leave _lastAimedCollider unchanged, so the following ray
                // evaluates this collider again.
                _lastAimedCollider = _counterRays == 0 ? _lastAimedCollider : hit.collider;
                _aimedActionnables.Clear();

                hit.transform.GetComponents(_aimedActionnables);

                // A GroupNetworkContainer with no Actionnable of its own is searched through its
                // children.
                if (_aimedActionnables.Count == 0 && hit.transform.GetComponent<GroupNetworkContainer>() != null)
                    hit.transform.GetComponentsInChildren(_aimedActionnables);

                if (_aimedActionnables.Count == 0)
                {
                    SetHoverOut(_lastAimedActionnables);
                    _lastAimedActionnables.Clear();
                    _hasActionnableAfterWater = false;

                    // In Deconstruct state, a hit without actionnables retries once with the
                    // common mask; forceCommon prevents further recursion.
                    if (_playerMultitool.GetState() == DataConfig.MultiToolState.Deconstruct && !forceCommon)
                    {
                        HandleAiming(true);
                        return;
                    }
                }
                else if (_aimedActionnables.Count > 0)
                {
                    SetHoverOut(_lastAimedActionnables);
                    // Hover-out runs on the old set before hover runs on the new one, so objects
                    // in both sets receive both calls in that order.
                    SetOnHover(_aimedActionnables);

                    _lastAimedActionnables.Clear();

                    foreach (Actionnable actionnable in _aimedActionnables)
                    {
                        _lastAimedActionnables.Add(actionnable);
                    }

                    if (_counterRays == 0)
                    {
                        _hasActionnableAfterWater = true;
                    }
                }
            }
            else
            {
                //on first ray we dont reset if there is an actionnable (see below)
                if (_counterRays == 0 && _lastAimedActionnables.Count > 0 && _lastAimedActionnables[0] is ActionDrink)
                {
                    // Keeps a drink target hovered when a counter-0 ray misses.
                    return;
                }

                // Deconstruct misses also retry once, using the common mask at 3.5 units.
                if (_playerMultitool.GetState() == DataConfig.MultiToolState.Deconstruct && !forceCommon)
                {
                    HandleAiming(true);
                    return;
                }

                // The lists are cleared only when a collider was last aimed at.
                if (_lastAimedCollider != null)
                {
                    SetHoverOut(_lastAimedActionnables);
                    _lastAimedActionnables.Clear();
                    _aimedActionnables.Clear();
                    _lastAimedCollider = null;
                }
            }
        }

        private void SetLayerMaskAndDistance(bool forceCommon = false)
        {
            if (!forceCommon && _playerMultitool.GetState() == DataConfig.MultiToolState.Deconstruct)
            {
                _layerMask = LayerMask.GetMask(GameConfig.layerDeconstructionName);
                // Deconstruction reaches 10 units; common aiming reaches 3.5 units.
                _distanceHitLimit = 10;
            }
            else
            {
                _layerMask = ~LayerMask.GetMask(GameConfig.commonIgnoredLayers);
                _distanceHitLimit = 3.5f;


                // On counter-0 rays, or after such a ray found actionnables, the
                // commonIgnoredAndWater list is ignored instead.
                if(_counterRays == 0 || _hasActionnableAfterWater)
                    _layerMask = ~LayerMask.GetMask(GameConfig.commonIgnoredAndWater);
            }
        }

        private void SetOnHover(List<Actionnable> actionnables)
        {
            foreach (Actionnable actionnable in actionnables)
            {
                actionnable.OnHover();
            }
        }

        private void SetHoverOut(List<Actionnable> actionnables)
        {
            foreach (Actionnable actionnable in actionnables)
            {
                // Skips entries whose objects were destroyed after being hovered.
                if (actionnable == null)
                {
                    continue;
                }

                actionnable.OnHoverOut();
            }
        }
    }
}
