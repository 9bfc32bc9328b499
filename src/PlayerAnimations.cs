/*
 * Drives Animator parameters for player actions: each boolean action flag is set directly and,
 * when given a positive duration, a coroutine clears it after that many seconds, while the pet
 * emote sets an integer parameter and resets it to none after half a second.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    public class PlayerAnimations : MonoBehaviour
    {
        public Animator animator;

        /// <summary>
        /// The default time of -1 leaves the flag on until the caller passes false; a timer from an
        /// earlier call is not cancelled and still clears the flag when it elapses.
        /// </summary>
        public void AnimateInStorm(bool isPlaying, float time = -1)
        {
            animator.SetBool("ActiveStorm", isPlaying);
            if (time > 0)
                StartCoroutine(StopAnimation("ActiveStorm", time));
        }

        public void AnimateRecolt(bool isPlaying, float time = -1)
        {
            animator.SetBool("Recolt", isPlaying);
            if (time > 0)
                StartCoroutine(StopAnimation("Recolt", time));
        }
        public void AnimateCrash(bool isPlaying, float time = -1)
        {
            animator.SetBool("Crash", isPlaying);
            if (time > 0)
                StartCoroutine(StopAnimation("Crash", time));
        }
        public void AnimateConstruct(bool isPlaying, float time = -1)
        {
            animator.SetBool("Construct", isPlaying);
            if (time > 0)
                StartCoroutine(StopAnimation("Construct", time));
        }
        public void AnimatePet()
        {
            animator.SetInteger("Emote", (int)AnimationId.Pet);
            StartCoroutine(StopEmoteAnimation(0.5f));
        }

        private IEnumerator StopAnimation(string name, float time)
        {
            yield return new WaitForSeconds(time);
            animator.SetBool(name, false);
        }

        private IEnumerator StopEmoteAnimation(float time)
        {
            yield return new WaitForSeconds(time);
            animator.SetInteger("Emote", (int)AnimationId.None);
        }
    }
}
