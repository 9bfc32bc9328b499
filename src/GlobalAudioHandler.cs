/*
 * Plays each UI clip once through one shared AudioSource, so that source's volume and output apply
 * to all of these sounds. PlayOneShot lets a new clip overlap one that is still playing rather
 * than cutting it off.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class GlobalAudioHandler : MonoBehaviour
    {
        public AudioSource uiAudioSource;
        public AudioClip uiHover;
        public AudioClip uiOpen;
        public AudioClip uiClose;
        public AudioClip uiSelectElement;
        public AudioClip cantDo;
        public AudioClip checkTutorial;

        public void PlayUiHover() => uiAudioSource.PlayOneShot(uiHover);
        public void PlayUiOpen() => uiAudioSource.PlayOneShot(uiOpen);
        public void PlayUiClose() => uiAudioSource.PlayOneShot(uiClose);
        public void PlayUiSelectElement() => uiAudioSource.PlayOneShot(uiSelectElement);
        public void PlayCantDo() => uiAudioSource.PlayOneShot(cantDo);
        public void PlayCheckTutorial() => uiAudioSource.PlayOneShot(checkTutorial);
    }
}
