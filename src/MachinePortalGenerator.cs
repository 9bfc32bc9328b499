/*
 * Opens and closes the entry portal of a world instance, with particles and sounds. OpenPortal
 * points the entry portal at the player spawn in the loaded instance and can create a return
 * portal there that leads back to the entry's exit. ClosePortal hides the entry and destroys that
 * return portal. The generator registers with WorldInstanceHandler on Start and unregisters when
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// This is a Special Machine that can generate entry of a world instance :
    /// entryPortal
    /// </summary>
    public class MachinePortalGenerator : MonoBehaviour
    {
        public List<ParticleSystem> particlesOnOpen;
        [Tooltip("The entry portal")]
        public MachinePortal machinePortal;

        [Tooltip("The game object created on the other end")]
        public GameObject returnPortalGameObject;
        public AudioSource soundOnOpening;
        public AudioSource soundOnClose;
        public AudioSource soundIsOpen;

        private GameObject _currentReturnPortal;

        void Start()
        {
            // Starts closed, which also plays the closing sound once.
            ClosePortal();
            Managers.GetManager<WorldInstanceHandler>().RegisterMachinePortalGenerator(this);
        }

        public void OpenPortal(WorldInstanceScene loadedWorldInstanceScene, GameObject playerSpawn,
            bool generareReturnPortal)
        {
            if (generareReturnPortal)
            {
                _currentReturnPortal = Instantiate(returnPortalGameObject, playerSpawn.transform.position,
                    playerSpawn.transform.rotation);
                // Parented to the generator, so destroying the generator removes the return portal
                // too.
                _currentReturnPortal.transform.parent = gameObject.transform;
                _currentReturnPortal.GetComponentInChildren<MachinePortal>().SetTeleportPosition(
                    machinePortal.GetExitPosition().transform.position,
                    machinePortal.GetExitPosition().transform.rotation, false);
            }

            // Reads the exit point from the prefab rather than an instance, so the offset applies
            // even without a return portal; the entry teleports to the spawn position plus that
            // offset, with the two rotations combined.
            GameObject exitPosition = returnPortalGameObject.GetComponentInChildren<MachinePortal>().GetExitPosition();
            machinePortal.SetTeleportPosition(playerSpawn.transform.position + exitPosition.transform.position,
                playerSpawn.transform.rotation * exitPosition.transform.rotation, true);
            machinePortal.gameObject.SetActive(true);
            SetParticles(true);

            soundOnOpening.Play();
            soundIsOpen.Play();
        }

        public void ClosePortal()
        {
            machinePortal.gameObject.SetActive(false);
            SetParticles(false);

            soundIsOpen.Stop();
            soundOnClose.Play();
            if (_currentReturnPortal != null)
            {
                Destroy(_currentReturnPortal);
            }
        }

        private void SetParticles(bool playParticles)
        {
            foreach (var particle in particlesOnOpen)
            {
                if (playParticles)
                {
                    particle.Play();
                }
                else
                {
                    particle.Stop();
                }
            }
        }

        private void OnDestroy()
        {
            // When Leaving the scene
            if (gameObject.scene.isLoaded)
            {
                if (Managers.GetManager<WorldInstanceHandler>() != null)
                {
                    Managers.GetManager<WorldInstanceHandler>().UnregisterMachinePortalGenerator(this);
                }
            }
        }
    }
}
