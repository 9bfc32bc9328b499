/*
 * Keeps a ghost on the player's aim ray at a distance chosen from its size, optionally rotating it
 * from a reference object's height relative to the player.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class ConstraintOnAim : BuildConstraint
    {
        public GameObject orientationReference;
        public float minDistance = 9f;
        private PlayerAimController playerAimController;
        private float distance;
        private void Start()
        {
            if (gameObject.GetComponent<ConstructibleGhost>() != null)
            {
                playerAimController = gameObject.GetComponent<ConstructibleGhost>().GetPlayerAimController();
                Vector3 size = BoundsHelper.GetBoundsOfChildren(gameObject).size;
                float size1 = (size.x + size.y) / 2;
                // Average of width and height, plus 3 when above minDistance: x=12, y=8 gives 10,
                // so 13; x=4, y=6 gives 5, so minDistance 9. Without a ghost, distance stays 0.
                distance = size1 > minDistance ? size1 + 3 : minDistance;
            }
            base.Start();
        }

        private void Update()
        {
            if (playerAimController != null)
            {
                gameObject.transform.position = playerAimController.GetAimRay().GetPoint(distance);
                if (orientationReference != null)
                {
                    Vector3 orientationVector = gameObject.transform.position - orientationReference.transform.position;
                    // Algebraically this equals the reference position minus the player position;
                    // only its vertical part is used below.
                    Vector3 orientationVector2 = gameObject.transform.position - playerAimController.gameObject.transform.position - orientationVector;
                    Debug.Log(orientationVector2.y);
                    Vector3 vup = new Vector3(0, orientationVector2.y, 0);
                    // Turns the ghost's right axis toward straight up or straight down, depending
                    // on the sign of that vertical offset.
                    Quaternion target = Quaternion.FromToRotation(transform.right, vup);
                    gameObject.transform.rotation = target;
                }
            }
        }
    }
}
