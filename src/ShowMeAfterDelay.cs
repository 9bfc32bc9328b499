/*
 * Hides this object at start and reactivates it a set number of seconds after SetDelay is called.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class ShowMeAfterDelay : MonoBehaviour
    {
        void Start()
        {
            gameObject.SetActive(false);
        }

        public void SetDelay(float _delay)
        {
            Invoke(nameof(ShowMe), _delay);
        }

        void ShowMe()
        {
            gameObject.SetActive(true);
        }
    }
}
