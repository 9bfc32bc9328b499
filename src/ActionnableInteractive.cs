/*
 * Adds visual and audio feedback to an interactable object: hover toggles two object lists, and an
 * action plays sounds and particles and enables objects. When sharing is on and an
 * ActionnableInteractiveProxy is in the parents, the action goes to the proxy's broadcast instead
 * of playing locally.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class ActionnableInteractive : MonoBehaviour
    {
        public List<GameObject> enableOnHover;
        public List<GameObject> disableOnHover;
        public List<AudioSource> soundsOnAction;
        public List<ParticleSystem> particlesOnAction;
        public List<GameObject> enableOnAction;

        public void Start()
        {
            // Start sets the not-hovered state: enableOnHover objects off, disableOnHover objects
            // on.
            SetObjectVisibility(false);
        }

        public void OnActionInteractive(bool share = true)
        {
            ActionnableInteractiveProxy proxy = GetComponentInParent<ActionnableInteractiveProxy>();

            // Local effects play only when sharing is off or no proxy exists; with a proxy and
            // share true, nothing plays here directly.
            if (!share || proxy == null)
            {
                foreach (AudioSource audio in soundsOnAction)
                {
                    audio.Play();
                }

                foreach (ParticleSystem particleSystem in particlesOnAction)
                {
                    particleSystem.Play();
                }

                foreach (GameObject gameObject in enableOnAction)
                {
                    gameObject.SetActive(true);
                }
            }
            else
            {
                proxy.BroadcastToAllClients();
            }
        }

        public void OnHoverInteractive()
        {
            SetObjectVisibility(true);
        }

        public void OnHoverOutInteractive()
        {
            SetObjectVisibility(false);
        }

        private void SetObjectVisibility(bool show)
        {
            foreach (GameObject gameObject in enableOnHover)
            {
                gameObject.SetActive(show);
            }

            foreach (GameObject gameObject in disableOnHover)
            {
                gameObject.SetActive(!show);
            }
        }
    }
}
