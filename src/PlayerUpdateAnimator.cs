using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Keeps the body animator in step with the player's state.
    /// </summary>
    public class PlayerUpdateAnimator : MonoBehaviour
    {
        public Animator animator;

        public void StartSwimming()
        {
            animator.SetBool("Swimming", true);
        }

        public void StopSwimming()
        {
            animator.SetBool("Swimming", false);
        }
    }
}
