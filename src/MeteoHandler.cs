/*
 * InitMeteoHandler swaps in the planet's event list and restarts a per-frame coroutine. Once the
 * running event's end time passes, the coroutine ends it and starts the next one: a queued event
 * at once, otherwise a random one from the list after timeBetweenEvents. Every change of event,
 * livable state or no-rain flag recomputes the active player's rain emission through UpdateRain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The weather: the planet's meteo events come one after another at random, queued events first; the rain shows
    /// for the local player unless they stand somewhere livable or where it does not rain.
    /// </summary>
    public class MeteoHandler : MonoBehaviour
    {
        public float timeBetweenEvents = 300f;

        private List<MeteoEventData> _meteoEvents = new List<MeteoEventData>();
        private Queue<MeteoEventData> _queuedEvents = new Queue<MeteoEventData>();
        private MeteoEventData _currentMeteoEvent;
        private float _currentEventEndTime;
        private bool _isInLivable;
        private bool _shouldNotRain;

        public void InitMeteoHandler(List<MeteoEventData> meteoEvents)
        {
            // A null list becomes empty, so the loop simply never picks a random event.
            _meteoEvents = meteoEvents ?? new List<MeteoEventData>();
            // Stopping first keeps a second init from leaving two loops choosing events.
            StopAllCoroutines();
            StartCoroutine(MeteoEvents());
        }

        public void QueueMeteoEvent(MeteoEventData meteoEvent)
        {
            _queuedEvents.Enqueue(meteoEvent);
        }

        public void LaunchSpecificMeteoEvent(MeteoEventData meteoEvent)
        {
            _currentMeteoEvent = meteoEvent;
            // Starting an event directly replaces the running one and its end time; the loop later
            // ends it like any other.
            _currentEventEndTime = Time.time + meteoEvent.duration;
            UpdateRain();
        }

        public MeteoEventData GetCurrentMeteoEvent() => _currentMeteoEvent;

        public void SetIsInLivable(bool isInLivable)
        {
            _isInLivable = isInLivable;
            UpdateRain();
        }

        public void SetShouldNotRain(bool shouldNotRain)
        {
            _shouldNotRain = shouldNotRain;
            UpdateRain();
        }

        private IEnumerator MeteoEvents()
        {
            // The first random event is due timeBetweenEvents after the init, e.g. 300 s later
            // with the default.
            float nextEventTime = Time.time + timeBetweenEvents;
            while (true)
            {
                if (_currentMeteoEvent != null && Time.time >= _currentEventEndTime)
                {
                    _currentMeteoEvent = null;
                    // The pause counts from the end of an event, not its start: a 60 s event begun
                    // at 300 s ends at 360 s, so the next random one is due at 660 s.
                    nextEventTime = Time.time + timeBetweenEvents;
                    UpdateRain();
                }
                // Queued events skip the pause: one waiting in the queue starts on the same frame
                // the previous event ends.
                if (_currentMeteoEvent == null && _queuedEvents.Count > 0)
                {
                    LaunchSpecificMeteoEvent(_queuedEvents.Dequeue());
                }
                else if (_currentMeteoEvent == null && Time.time >= nextEventTime && _meteoEvents.Count > 0)
                {
                    LaunchSpecificMeteoEvent(_meteoEvents[Random.Range(0, _meteoEvents.Count)]);
                }
                yield return null;
            }
        }

        private void UpdateRain()
        {
            PlayerMainController player = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            PlayerParticles playerParticles = player != null ? player.GetComponentInChildren<PlayerParticles>() : null;
            if (playerParticles != null)
            {
                // An emission of 0 turns the rain off; with no active player, or no
                // PlayerParticles under it, nothing changes.
                bool raining = _currentMeteoEvent != null && !_isInLivable && !_shouldNotRain;
                playerParticles.SetRainParticlesEmission(raining ? _currentMeteoEvent.rainEmission : 0);
            }
        }
    }
}
