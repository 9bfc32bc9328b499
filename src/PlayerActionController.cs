using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{

    /// <summary>
    /// Forwards the action input to everything the player is aiming at.
    /// </summary>
    public class PlayerActionController : MonoBehaviour
    {
        private PlayerAimController playerAimController;
        private PlayerCanAct playerCanAct;

        // Start is called before the first frame update
        void Start()
        {
            playerAimController = GetComponent<PlayerAimController>();
            playerCanAct = GetComponent<PlayerCanAct>();

        }
        // the name is important, it is called by UnityEvent and from the input system
        public void InputOnAction()
        {
            // Blocked whenever the player cannot move.
            if (!playerCanAct.GetCanMove())
                return;

            List<Actionnable> actionnables = playerAimController.GetAimedActionnables();
            if (actionnables == null)
                return;

            foreach (Actionnable actionnable in actionnables)
            {
                if (actionnable != null)
                {
                    actionnable.OnAction();
                }
            }
        }

    }
}
