/*
 * Snaps the object's position down to a grid in every LateUpdate, after Update-time movement,
 * optionally leaving the height untouched.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class ConstraintOnGrid : BuildConstraint
    {
        private Vector3 positionSticked;
        public float gridSize;
        public bool noYAxis;

        private void Start()
        {
            isConstraintRespected = true;
            base.Start();
        }

        private void LateUpdate()
        {
            // A gridSize of 0 disables snapping and avoids dividing by zero.
            if (gridSize != 0)
            {
                if (!noYAxis)
                {
                    positionSticked.y = Mathf.Floor(transform.position.y / gridSize) * gridSize;
                }
                else
                {
                    positionSticked.y = transform.position.y;
                }
                // Floor rounds toward negative infinity: with gridSize 2, x=5.3 becomes 4 and
                // x=-0.5 becomes -2.
                positionSticked.x = Mathf.Floor(transform.position.x / gridSize) * gridSize;
                positionSticked.z = Mathf.Floor(transform.position.z / gridSize) * gridSize;
                transform.position = positionSticked;
            }
        }
    }
}
