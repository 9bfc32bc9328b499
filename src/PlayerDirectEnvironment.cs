/*
 * Tracks the tagged trigger volumes the player is inside and turns them into state for other
 * components: swimming animation and movement, breathing and under-water gauges, weather, footstep
 * audio and the no-fly restriction. Enter and exit update two parallel lists, and a coroutine
 * every 3 seconds drops entries whose collider was destroyed or no longer overlaps the player.
 * After every change the whole set of tags is re-evaluated and pushed out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SpaceCraft
{
    public class PlayerDirectEnvironment : MonoBehaviour
    {
        /// <summary>
        /// Kept index-aligned with _collidersEntered; every add and remove touches both lists at
        /// the same position.
        /// </summary>
        private List<DataConfig.HomemadeTag> _collidersEnteredTags = new List<DataConfig.HomemadeTag>();
        private List<Collider> _collidersEntered = new List<Collider>();

        private PlayerStatus _playerStatus;
        private PlayerGaugesHandler _playerGaugesHandler;
        private PlayerMovable _playerMovable;
        private PlayerAudio _playerAudio;

        private MeteoHandler _meteoHandler;
        private PlayerUpdateAnimator _playerUpdateAnimator;

        void Start()
        {
            _playerStatus = GetComponent<PlayerStatus>();
            _playerGaugesHandler = GetComponent<PlayerGaugesHandler>();
            _playerMovable = GetComponent<PlayerMovable>();
            _playerAudio = GetComponent<PlayerAudio>();
            _playerUpdateAnimator = GetComponentInChildren<PlayerUpdateAnimator>();
            StartCoroutine(CheckIfCollidersStillExists(3f));
        }

        private void OnTriggerEnter(Collider other)
        {
            // Triggers arriving while the status component is missing are ignored and not
            // recorded.
            if (_playerStatus == null)
                return;
            var homemadeTag = other.gameObject.GetComponent<HomemadeTag>();
            if (homemadeTag != null)
            {
                if (homemadeTag.GetHomemadeTag() == DataConfig.HomemadeTag.ResetLastBreathingPosition)
                    _playerStatus.SetLastBreathingPosition(other.gameObject);
                else if (homemadeTag.GetHomemadeTag() == DataConfig.HomemadeTag.IsUnderTerrain)
                {
                    // Entering a below-terrain volume kills and respawns the player and is not
                    // recorded.
                    _playerStatus.DieAndRespawn(false, DyingConsequencesHandler.Status.None);
                    return;
                }
                // Breathing-position volumes are recorded like any other tag; a collider entering
                // twice gets two entries, and an exit removes only the first.
                _collidersEnteredTags.Add(homemadeTag.GetHomemadeTag());
                _collidersEntered.Add(other);
                SendColliderInfos();
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.gameObject.GetComponent<HomemadeTag>() != null)
            {
                int index = _collidersEntered.IndexOf(other);
                if (index >= 0)
                {
                    _collidersEnteredTags.RemoveAt(index);
                    _collidersEntered.RemoveAt(index);
                    SendColliderInfos();
                }
            }
        }

        private IEnumerator CheckIfCollidersStillExists(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                VerifyLivableColliders();
                yield return wait;
            }
        }

        public void VerifyLivableColliders()
        {
            // Walks backward so removing an entry does not shift the ones still to be checked.
            for (int i = _collidersEntered.Count - 1; i > -1; i--)
            {
                var collider = _collidersEntered[i];
                // Bounds overlap is an axis-aligned box test, so it keeps a collider whose box
                // touches the player's box even if the shapes themselves do not meet.
                if (collider == null || !collider.bounds.Intersects(GetComponent<Collider>().bounds))
                {
                    _collidersEnteredTags.RemoveAt(i);
                    _collidersEntered.RemoveAt(i);
                }
            }
            SendColliderInfos();
        }

        private void SendColliderInfos()
        {
            bool isUnderWater = _collidersEnteredTags.Contains(DataConfig.HomemadeTag.IsUnderWater);

            if (_playerUpdateAnimator != null)
            {
                if (isUnderWater)
                    _playerUpdateAnimator.StartSwimming();
                else
                    _playerUpdateAnimator.StopSwimming();
            }

            // The swimming animation is updated even without a PlayerMovable; everything after
            // this needs one.
            if (_playerMovable == null)
                return;
            bool isInLivable = _collidersEnteredTags.Contains(DataConfig.HomemadeTag.IsInsideLivable);
            bool isTouchingWater = _collidersEnteredTags.Contains(DataConfig.HomemadeTag.IsTouchingWater);
            bool shouldNotRainHere = _collidersEnteredTags.Contains(DataConfig.HomemadeTag.ShouldNotRainHere);
            bool isInNoFlyZone = _collidersEnteredTags.Contains(DataConfig.HomemadeTag.NoFlyZone);

            _playerMovable.IsSwimming(isUnderWater);

            // Under water, breathing is left as last set and only the under-water flag changes.
            if (!isUnderWater)
                _playerGaugesHandler.SetPlayerCanBreathe(isInLivable);
            _playerGaugesHandler.SetPlayerIsUnderWater(isUnderWater);

            // Fetched on first use and retried on each update while missing.
            if (_meteoHandler == null)
                _meteoHandler = Managers.GetManager<MeteoHandler>();

            if (_meteoHandler != null)
            {
                // Being under water counts as livable for the weather.
                _meteoHandler.SetIsInLivable(isInLivable || isUnderWater);
                _meteoHandler.SetShouldNotRain(shouldNotRainHere);
            }
            _playerAudio.SetUnderWater(isUnderWater);
            _playerAudio.SetTouchingWater(isTouchingWater);

            _playerMovable.SetIsInNoFlyZone(isInNoFlyZone);
        }

        public bool GetIsInLivable()
        {
            return _collidersEnteredTags.Contains(DataConfig.HomemadeTag.IsInsideLivable);
        }
    }
}
