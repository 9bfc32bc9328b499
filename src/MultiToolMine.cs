/*
 * Drives the multitool's mining particles and sound. StartMining copies the target's mesh and
 * material onto the rock particles, starts the effects and enables the component, so Update keeps
 * aiming them at the hit point. StopMining stops the effects and disables the component, leaving
 * the particle collider active for two more seconds. Audio plays only when mining from the
 * player's own aim, not toward a fixed target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class MultiToolMine : MonoBehaviour
    {
        public ParticleSystem particlesRocks, particlesRay, particlesImpact;
        public GameObject particlesCollider;
        /// <summary>
        /// _mineTimeReducer is a percentage cut from the base mine time of 0.8 seconds.
        /// </summary>
        private float _mineTime = 0.8f, _mineTimeReducer;
        private GameObject _currentTarget;

        private PlayerMainController _playerMainController;

        void Start()
        {
            particlesRocks.Stop();
            particlesRay.Stop();
            particlesImpact.Stop();

            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                _playerMainController = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            });

            // The component starts disabled, so Update runs only between StartMining and
            // StopMining.
            this.enabled = false;
        }

        void Update()
        {
            SetParticlesOrientation();
        }

        private void SetParticlesOrientation()
        {
            Vector3 hitPoint = Vector3.zero;
            Ray ray;

            if (_currentTarget != null)
            {
                Vector3 start = transform.position;
                // With a target, the ray goes from the tool to the target's pivot; otherwise the
                // player's aim ray is used.
                ray = new(start, _currentTarget.transform.position - start);
            }
            else if (_playerMainController != null)
            {
                ray = _playerMainController.GetAimController().GetAimRay();
            }
            else 
            {
                return;
            }

            // If nothing is hit, hitPoint stays at the world origin and the effects move there.
            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                hitPoint = hit.point;
            }

            particlesImpact.transform.position = hitPoint;
            particlesRocks.transform.position = hitPoint;

            // The rock particles face the tool, so they fly from the impact point toward it.
            particlesRocks.transform.LookAt(this.gameObject.transform);
            particlesRay.transform.LookAt(hitPoint);
        }

        public void StartMining(GameObject target, bool aimToTarget = false)
        {
            ParticleSystemRenderer particlesRocksRenderer = particlesRocks.GetComponent<ParticleSystemRenderer>();
            // Uses the first child MeshFilter and the first material of the first child
            // MeshRenderer, so the target needs both.
            particlesRocksRenderer.mesh = target.GetComponentInChildren<MeshFilter>().sharedMesh;
            particlesRocksRenderer.material = target.GetComponentInChildren<MeshRenderer>().sharedMaterials[0];

            particlesRocks.Play();
            particlesRay.Play();
            particlesImpact.Play();
            this.enabled = true;
            _currentTarget = aimToTarget ? target : null;

            // Cancels any pending DisableCollider from an earlier StopMining, so the collider is
            // not switched off mid-mining.
            StopAllCoroutines();
            particlesCollider.SetActive(true);

            HandleAudio(true);
        }
        public void StopMining(bool miningComplete)
        {
            particlesRocks.Stop();
            particlesRay.Stop();
            particlesImpact.Stop();
            this.enabled = false;
            StartCoroutine(DisableCollider());

            HandleAudio(false, miningComplete);
        }

        private IEnumerator DisableCollider()
        {
            yield return new WaitForSeconds(2f);
            particlesCollider.SetActive(false);
        }

        public float GetMineTime()
        {
            // For example, a reducer of 25 gives 0.8 - 0.8*25/100 = 0.6 seconds, and a reducer of
            // 100 gives 0.
            return _mineTime - (_mineTime * _mineTimeReducer / 100);
        }

        public void SetMineTimeReducer(float mineTimeReducer)
        {
            _mineTimeReducer = mineTimeReducer;
        }

        private void HandleAudio(bool isMining, bool miningComplete = true)
        {
            // _currentTarget is set only when aimToTarget was true, so target-aimed mining stays
            // silent.
            if (_currentTarget != null)
                return;
            
            if (isMining)
            {
                _playerMainController.GetPlayerAudio().PlayRecolt(true, _mineTimeReducer);
                return;
            }

            // A completed mine plays no stop sound here; only an interrupted one calls
            // PlayRecolt(false, 0).
            if (!miningComplete)
            {
                _playerMainController.GetPlayerAudio().PlayRecolt(false, 0);
            }
        }
    }
}
