using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Turns its object by TurnY degrees a second around the vertical, in world or local space.
    /// </summary>
    public class Turn_Move : MonoBehaviour
    {
        public float TurnY;
        public bool World;

        private void Update()
        {
            transform.Rotate(0, TurnY * Time.deltaTime, 0, World ? Space.World : Space.Self);
        }
    }
}
