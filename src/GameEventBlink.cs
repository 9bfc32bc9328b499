/*
 * Makes a set of objects blink on and off at a fixed period and leaves them shown once the linked
 * event finishes. Its UpdateEvent replaces the base behaviour, so the base sounds, particles and
 * enable list are never played.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class GameEventBlink : GameEvent
    {
        public float blinkEvery = 0.5f;

        public List<GameObject> toBlinkGameObjects;

        bool isShown = false;
        void Start()
        {
            StartCoroutine(BlinkCoroutine(blinkEvery));
            base.Start();
        }

        IEnumerator BlinkCoroutine(float timeRepeat)
        {
            while (true)
            {
                // The flag starts false, so the first toggle shows the objects at once; they then
                // alternate every blinkEvery seconds.
                isShown = !isShown;
                SetGameObjectsStatus(isShown);
                yield return new WaitForSeconds(timeRepeat);
            }
        }

        public override void UpdateEvent()
        {
            if(eventState >= 1)
            {
                SetGameObjectsStatus(true);
                // StopAllCoroutines ends the blink loop and any other coroutine on this component,
                // including the base polling one.
                StopAllCoroutines();
            }
        }

        void SetGameObjectsStatus(bool show)
        {
            foreach (GameObject gameObject in toBlinkGameObjects)
            {
                gameObject.SetActive(show);
            }
        }
    }
}
