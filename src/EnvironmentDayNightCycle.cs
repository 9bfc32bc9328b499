/*
 * A server-run coroutine drives the day/night value, and clients read it back through
 * GetDayNightLerpValue. On spawn, the server starts a coroutine that runs every
 * _updateCoroutineTime seconds and pushes a ping-pong counter, bouncing between 0 and 100, into a
 * network variable. When a full cycle falls back below 1, the value is pinned to 0 and held there
 * for fullDayStayTime minutes before it advances again.
 */
using System.Collections;
using UnityEngine;
using Unity.Netcode;

namespace SpaceCraft
{
    public class EnvironmentDayNightCycle : NetworkBehaviour
    {
        [Tooltip("Time in minutes that is garanted to be fully day")]
        public float fullDayStayTime;
        [Range(0.01f, 50f)]
        public float nightFallSpeed;
        [SerializeField] private float _updateCoroutineTime=0.5f;

        /// <summary>
        /// Written only by the server's coroutine. Holds 0 to 100, where 0 is full day.
        /// </summary>
        private NetworkVariable<float> _dayNightLerpValue = new NetworkVariable<float>(0);
        /// <summary>
        /// The hold check compares against this value plus fullDayStayTime*60, so starting at -99
        /// makes the first hold end 99 seconds earlier than later holds.
        /// </summary>
        private float _fullPhaseTimeReached = -99;
        /// <summary>
        /// Raw counter fed to Mathf.PingPong. Every nightFallSpeed added is one tick.
        /// </summary>
        private float _pongValue=0;
        private float _previousLerpValue;
        public override void OnNetworkSpawn()
        {
            if (IsServer)
            {
                // Only the server advances the cycle. Clients just receive the synced value.
                StartCoroutine(SetDayNightLerpValue(_updateCoroutineTime));
            }
        }
        private IEnumerator SetDayNightLerpValue(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {

                // While the full-day hold lasts, nothing changes.
                if (Time.time > _fullPhaseTimeReached + fullDayStayTime*60)
                {
                    
                    _pongValue += nightFallSpeed;
                    _previousLerpValue = _dayNightLerpValue.Value;
                    _dayNightLerpValue.Value = Mathf.PingPong(_pongValue, 100);

                    // The cycle ends when the value is below 1 and still falling. For example,
                    // with nightFallSpeed 2, pong 198 gives 2 and pong 200 gives 0, so the value
                    // resets and a new hold starts.
                    if (_dayNightLerpValue.Value < 1 && _previousLerpValue > _dayNightLerpValue.Value)
                    {
                        _fullPhaseTimeReached = Time.time;
                        _pongValue = 0;
                        _dayNightLerpValue.Value = 0;
                    }
                }
                yield return wait;
            }
        }

        public float GetDayNightLerpValue()
        {
            return _dayNightLerpValue.Value;
        }
    }
}
