/*
 * Drives a scripted world effect from a progress value running from 0 to 1 and tied to a story
 * event. Start resets progress, disables Update and polls the story handler every 0.1 s until it
 * is initialised; then it registers and, if the story event already fired, jumps straight to the
 * finished state. When the handler reports the linked event, AnEventHasBeenTriggered re-enables
 * the component, and Update advances progress by eventSpeed per second, shakes the camera early,
 * fades sounds near the end and stops effects at 1. UpdateEvent is the virtual hook subclasses
 * override to render a given progress.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class GameEvent : MonoBehaviour
    {
        /// <summary>
        /// Progress gained per second: 0.5 finishes in 2 seconds, and 0 never advances.
        /// </summary>
        public float eventSpeed;

        [Range(0, 1)]
        public float eventState;
        public float screenShake;
        public List<ParticleSystem> particlesOnEvent;
        public List<AudioSource> soundsOnEvent;
        public List<GameObject> enableOnEvent;

        public StoryEventData linkedStoryEvent;

        /// <summary>
        /// Static, so all instances share one cached handler and one camera-shake reference,
        /// whichever instance resolves them first.
        /// </summary>
        static StoryEventsHandler storyEventsHandler;
        static PlayerCameraShake playerCameraShake;

        /// <summary>
        /// Kept so the polling coroutine can stop itself once registration succeeds.
        /// </summary>
        System.Collections.IEnumerator checkIfAlreadyTriggered;

        public void Start()
        {
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                playerCameraShake = Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerCameraShake();
            });
            
            eventState = 0;
            UpdateEvent();

            // Update stays off until the linked story event is reported, so progress does not
            // advance on its own.
            enabled = false;

            if (linkedStoryEvent != null)
            {
                checkIfAlreadyTriggered = CheckIfAlreadyTriggered(0.1f);
                StartCoroutine(checkIfAlreadyTriggered);
            }
        }

        System.Collections.IEnumerator CheckIfAlreadyTriggered(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                if (storyEventsHandler == null)
                {
                    storyEventsHandler = Managers.GetManager<StoryEventsHandler>();
                }
                if (storyEventsHandler != null && storyEventsHandler.GetHasInitedStoryEvent())
                {
                    storyEventsHandler.RegisterGameEvent(this);
                    if (storyEventsHandler.EventHasBeenTriggered(linkedStoryEvent))
                    {
                        eventState = 1;
                        UpdateEvent();
                    }
                    // Disabled here as well, so a story event that already fired is shown in its
                    // final state without replaying the animation.
                    enabled = false;
                    StopCoroutine(checkIfAlreadyTriggered);
                }
                yield return wait;
            }
        }

        private void Update()
        {
            // Progress waits until Start's callback has assigned the local player's camera shake;
            // until then the event stays paused at its current state.
            if (playerCameraShake == null)
            {
                return;
            }

            eventState = Mathf.Min(eventState + eventSpeed * Time.deltaTime, 1);
            // Shaking is requested every frame during the first tenth of progress, for example the
            // first 0.2 s when eventSpeed is 0.5.
            if (screenShake > 0 && eventState < 0.1f)
            {
                playerCameraShake.SetShaking(true, screenShake, 0);
            }

            // From 0.95 onward, each sound loses one volume unit per second and shaking is
            // switched off.
            if (eventState >= 0.95f)
            {
                foreach (AudioSource audio in soundsOnEvent)
                {
                    audio.volume -= Time.deltaTime;
                }
                playerCameraShake.SetShaking(false);
            }

            // Progress is clamped at 1 above, so this branch ends the run: StopEvent halts sounds
            // and particles, and the component disables itself before the final UpdateEvent call.
            if (eventState >= 1)
            {
                StopEvent();
                enabled = false;
            }

            UpdateEvent();
        }

        /// <summary>
        /// Only enables Update; Update then drives the progress.
        /// </summary>
        public virtual void AnEventHasBeenTriggered(StoryEventData storyEvent)
        {
            if (storyEvent == linkedStoryEvent)
            {
                enabled = true;
            }
        }

        /// <summary>
        /// Asks the story handler to launch the linked story event; nothing happens until the
        /// polling coroutine has cached a handler.
        /// </summary>
        public void StartEvent()
        {
            if (storyEventsHandler != null)
            {
                storyEventsHandler.LaunchSpecificStoryEventEvent(linkedStoryEvent);
            }
        }

        /// <summary>
        /// Safe to call every frame, because each effect is started or activated only when it is
        /// not already playing or active.
        /// </summary>
        public virtual void OnEventUpdating()
        {
            foreach (AudioSource audio in soundsOnEvent)
            {
                if (!audio.isPlaying)
                {
                    audio.Play();
                }
            }

            foreach (ParticleSystem particle in particlesOnEvent)
            {
                if (!particle.isPlaying)
                {
                    particle.Play();
                }
            }

            foreach (GameObject toEnableOnEvent in enableOnEvent)
            {
                if (!toEnableOnEvent.activeInHierarchy)
                {
                    toEnableOnEvent.SetActive(true);
                }
            }
        }

        private void StopEvent()
        {
            foreach (AudioSource audio in soundsOnEvent)
            {
                audio.Stop();
            }

            foreach (ParticleSystem particle in particlesOnEvent)
            {
                particle.Stop();
            }
        }

        public virtual void UpdateEvent()
        {
            // Effects play only strictly between 0 and 1, so the reset in Start and the finished
            // state trigger nothing.
            if (eventState > 0 && eventState < 1)
            {
                OnEventUpdating();
            }
        }

        private void OnDestroy()
        {
            if (storyEventsHandler != null)
            {
                storyEventsHandler.UnRegisterGameEvent(this);
            }
        }
    }
}
