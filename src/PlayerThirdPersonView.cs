using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Plays an emote seen from behind the player: the third-person view shows for emoteTime, then
    /// the emote goes back to none.
    /// </summary>
    public class PlayerThirdPersonView : MonoBehaviour
    {
        public Animator animator;
        public GameObject thirdPersonView;
        public float emoteTime = 3f;

        public void PlayEmote(int emote)
        {
            StopAllCoroutines();
            StartCoroutine(Emote(emote));
        }

        private IEnumerator Emote(int emote)
        {
            thirdPersonView.SetActive(true);
            animator.SetInteger("Emote", emote);
            yield return new WaitForSeconds(emoteTime);
            animator.SetInteger("Emote", (int)AnimationId.None);
            thirdPersonView.SetActive(false);
        }
    }
}
