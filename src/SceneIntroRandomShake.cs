/*
 * Each frame, about eight frames in ten with outOfTen at 2, kicks the Rigidbody with a mostly
 * upward impulse tilted slightly toward positive x and z.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class SceneIntroRandomShake : MonoBehaviour
    {
        public float jumpForce = 2;

        public float outOfTen = 2;

        private void Update()
        {
            if (Random.Range(0f, 10f) > outOfTen)
            {
                Vector3 randomUpperBody = new Vector3(Random.Range(0f, 0.2f), 1, Random.Range(0f, 0.2f));

                gameObject.GetComponent<Rigidbody>().AddForce(randomUpperBody * jumpForce, ForceMode.Impulse);
            }
        }

    }
}
