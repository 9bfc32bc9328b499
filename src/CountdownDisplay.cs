/*
 * Counts down once per second from delayInSec in a text field, playing the optional sound for each
 * value above zero.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace SpaceCraft {
    public class CountdownDisplay : MonoBehaviour
    {
        public int delayInSec;
        public TextMeshProUGUI countdownText;
        public AudioSource countdownAudio;

        int newDelay;

        void Start()
        {
            newDelay = delayInSec;
            StartCoroutine(DecreaseTime(1));
        }

        IEnumerator DecreaseTime(float timeRepeat)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);
            while (true)
            {
                countdownText.text = newDelay.ToString();

                if (newDelay > 0)
                {
                    if (countdownAudio != null)
                    {
                        countdownAudio.Play();
                    }
                }
                else
                {
                    // Once "0" is shown, the counter is reset and every coroutine is stopped, so
                    // this loop is not resumed after its next yield. With delayInSec 3 it shows 3,
                    // 2 and 1 with a sound each, then 0 in silence.
                    newDelay = delayInSec;
                    StopAllCoroutines();
                }
                newDelay--;
                yield return wait;

            }
        }
    }
}
