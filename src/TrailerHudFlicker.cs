/*
 * Makes a HUD object found by name flicker once, the first time the local player's position falls
 * inside a trigger collider's bounds, and plays a sound as it starts. Start hides the HUD, Update
 * polls the player position each frame until triggered, and a coroutine toggles the HUD every
 * timeBetweenFlick seconds before leaving it shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class TrailerHudFlicker : MonoBehaviour
    {
        /* DOC
        Placer le "TrailerHudFlicker" dans la scene
        lui donner un collider qui servira de "zone" quand le player y rentre, le HUD démarre son anim
        lui donner le "HUDPanelInGame" qui est dans le Canvas
        */

        public float timeBetweenFlick;
        /// <summary>
        /// Flick stops once its count exceeds this; with 2 the HUD toggles four times, and the last
        /// toggle is overwritten at once by showing it.
        /// </summary>
        public float flickerNumber;

        public string hudGameObjectName;

        public AudioSource audio;
        private GameObject playerGameObject;

        public Collider triggerFlickCollider;

        //internal
        private int flickNumberDone = 0;
        private bool hasTriggered = false;

        GameObject hudGameObject;
        private void Start()
        {
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                playerGameObject = Managers.GetManager<PlayersManager>().GetActivePlayerController().gameObject;
            });

            hudGameObject = GameObject.Find(hudGameObjectName);

            SetActiveAll(false);
        }
        void Update()
        {
            if (hasTriggered)
                return;

            Vector3 playerPos = playerGameObject.transform.position;
            // Tests the collider's axis-aligned bounds box, not its exact shape.
            if (triggerFlickCollider.bounds.Contains(playerPos))
            {
                StartFlicking();
                hasTriggered = true;
            }
        }

        void StartFlicking()
        {
            StartCoroutine(Flick(timeBetweenFlick));
            
            audio.Play();
        }

        IEnumerator Flick(float timeRepeat)
        {
            while (true)
            {
                SetActiveAll(!hudGameObject.activeSelf);
                if (flickNumberDone > flickerNumber) {
                    SetActiveAll(true);
                    break;
                }

                flickNumberDone++;
                yield return new WaitForSeconds(timeRepeat);
            }
        }

        void SetActiveAll(bool _isActive)
        {
            hudGameObject.SetActive(_isActive);
        }
    }
}
