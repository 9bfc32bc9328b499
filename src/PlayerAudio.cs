/*
 * Plays player sounds through separate audio sources: one-shot effects for construction,
 * consumption and grabbing, a looping harvest sound with adjustable pitch, a jetpack loop, and
 * footsteps. Input and environment setters only record movement, running and water flags; a
 * coroutine started in Start reads those flags every step interval, picks a clip list by surface
 * and plays a random clip from it. Start must run before any Play method, since it fetches the
 * shared resource handler that every clip comes from.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace SpaceCraft
{
    public class PlayerAudio : MonoBehaviour
    {
        public AudioSource soundContainerFootsteps;
        public AudioSource soundContainerRecolt;

        public AudioSource soundContainerConstruction;
        public AudioSource soundContainerPlayer;

        public AudioSource soundJetPack;

        public AudioMixer recoltMixer;

        private AudioResourcesHandler audioResourcesHandler;
        private PlayerCanAct playerCanAct;
        private PlayerGroundRelation playerGroundRelation;

        private bool isMoving;
        private bool isRunning;
        private bool isPanting;
        private bool isUnderWater;
        private bool isTouchingWater;

        /// <summary>
        /// Base seconds between footstep sounds; running divides it by 1.5 (about 0.33 s) and
        /// swimming multiplies it by a random whole number from 5 to 11, so 0.5 × 7 gives a stroke
        /// every 3.5 s.
        /// </summary>
        private float soundLoopTimeSteps = 0.5f;

        /// <summary>
        /// Never filled, so when no surface matches, or the player is airborne and not under water,
        /// the chosen list is empty and PlayRandomStep plays nothing.
        /// </summary>
        private List<AudioClip> _defaultStepsSounds = new List<AudioClip>();

        void Start()
        {
            playerCanAct = GetComponent<PlayerCanAct>();
            playerGroundRelation = GetComponent<PlayerGroundRelation>();
            audioResourcesHandler = Managers.GetManager<AudioResourcesHandler>();

            soundContainerRecolt.clip = audioResourcesHandler.recoltSound;

            StartCoroutine(StepsLoop());
        }

        private IEnumerator StepsLoop()
        {
            while (true)
            {
                float timeRepeat = soundLoopTimeSteps;

                if (isMoving)
                {
                    List<AudioClip> currentAudio = _defaultStepsSounds;
                    // A missing PlayerCanAct counts as free to move; while blocked, the loop keeps
                    // ticking but plays no step.
                    if (playerCanAct == null || playerCanAct.GetCanMove())
                    {
                        if (isRunning)
                            timeRepeat /= 1.5f;
                        if (isUnderWater)
                        {
                            timeRepeat *= UnityEngine.Random.Range(5, 12);
                            currentAudio = audioResourcesHandler.swimming;
                        }
                        else if (playerGroundRelation.GetIsGrounded())
                        {
                            // Checked in priority order: water contact first, then terrain, metal,
                            // rocks and wood; rocks reuse the sand clips.
                            if (isTouchingWater)
                                currentAudio = audioResourcesHandler.walkOnWater;
                            else if (playerGroundRelation.GetIsOnTerrain())
                                currentAudio = audioResourcesHandler.walkOnSand;
                            else if (playerGroundRelation.GetIsOnMetal())
                                currentAudio = audioResourcesHandler.walkOnMetal;
                            else if (playerGroundRelation.GetIsOnRocks())
                                currentAudio = audioResourcesHandler.walkOnSand;
                            else if (playerGroundRelation.GetIsOnWood())
                                currentAudio = audioResourcesHandler.walkOnWood;
                        }

                        PlayRandomStep(currentAudio);
                    }
                }
                // The wait uses the interval computed on this pass, so a change in running or
                // water state takes effect from the next tick.
                yield return new WaitForSeconds(timeRepeat);
            }
        }

        private IEnumerator PantingLoop(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                yield return wait;
            }
        }

        public void PlayDie()
        {
        }

        public void PlayCreateGhost()
        {
            soundContainerConstruction.PlayOneShot(audioResourcesHandler.createGhost);
        }

        public void PlayBuildGhost()
        {
            soundContainerConstruction.PlayOneShot(audioResourcesHandler.buildGhost);
        }

        public void PlayDeconstruct()
        {
            soundContainerConstruction.PlayOneShot(audioResourcesHandler.buildGhost);
        }

        public void PlayConsumeWater()
        {
            soundContainerPlayer.PlayOneShot(audioResourcesHandler.playerConsumeWater);
        }

        public void PlayConsumeHealth()
        {
            soundContainerPlayer.PlayOneShot(audioResourcesHandler.playerConsumeWater);
        }

        public void PlayConsumeOxygen()
        {
            soundContainerPlayer.PlayOneShot(audioResourcesHandler.playerConsumeOxygen);
        }

        public void PlayChangeTool()
        {
            soundContainerConstruction.PlayOneShot(audioResourcesHandler.changeTool);
        }

        public void PlayGrab()
        {
            soundContainerPlayer.PlayOneShot(audioResourcesHandler.playerGrab);
        }

        public void PlayFallDamage()
        {
            soundContainerPlayer.PlayOneShot(audioResourcesHandler.playerFallDamage);
        }

        /// <summary>
        /// The percentage speeds up the source: 50 gives pitch 1.5 while the exposed mixer
        /// parameter receives the reciprocal, 1 / 1.5 ≈ 0.667; the default 0 gives 1 for both.
        /// </summary>
        public void PlayRecolt(bool _play, float _changeSpeedPercentage = 0)
        {
            if (_play) {
                soundContainerRecolt.pitch = 1 + (_changeSpeedPercentage / 100);
                recoltMixer.SetFloat("RecoltPitch", 1 / (1 + (_changeSpeedPercentage / 100)));
                soundContainerRecolt.Play();
            }
            else
                soundContainerRecolt.Stop();
        }

        public void PlayPlayerSound(AudioClip _audioClip)
        {
            soundContainerPlayer.PlayOneShot(_audioClip);
        }
        private void PlayRandomStep(List<AudioClip> _stepsArray)
        {
            if (_stepsArray.Count == 0)
                return;

            // Random.Range with integer bounds excludes the maximum, so every index from 0 to
            // Count − 1 can be picked.
            AudioClip sound = _stepsArray[Random.Range(0, _stepsArray.Count)];
            soundContainerFootsteps.PlayOneShot(sound);
        }

        public void InputOnMove(Vector2 value)
        {
            isMoving = value.x != 0 || value.y != 0;
        }

        public void InputOnRun(float value)
        {
            // Running is only recorded if movement is already active when this input arrives;
            // starting to move later does not set it until the next run input.
            isRunning = isMoving && value > 0 ? true : false;
        }

        public void InputOnJump(float value)
        {
        }

        public void SetIsPanting(bool _isPanting)
        {
            isPanting = _isPanting;
        }

        public void SetUnderWater(bool _isUnderWater)
        {
            isUnderWater = _isUnderWater;
        }
        public void SetTouchingWater(bool _isTouchingWater)
        {
            isTouchingWater = _isTouchingWater;
        }
        public void SetJetpacking(bool _isJetpacking)
        {
            // Play is skipped while already playing, so repeated true calls do not restart the
            // loop.
            if (_isJetpacking && !soundJetPack.isPlaying)
                soundJetPack.Play();
            else if (!_isJetpacking)
                soundJetPack.Stop();
        }
    }
}
