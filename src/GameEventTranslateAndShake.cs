/*
 * Moves the object in a straight line from startPosition to endPosition as progress goes from 0 to
 * 1, adding random jitter and the base effects along the way.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class GameEventTranslateAndShake : GameEvent
    {
        public Vector3 startPosition;
        public Vector3 endPosition;

        public float shakeForce;

        public override void UpdateEvent()
        {
            if(eventState > 0 && eventState < 1)
            {
                transform.position = Vector3.Lerp(startPosition, endPosition, eventState);
                
                // Picks a magnitude between 0 and shakeForce and a random sign. The same offset
                // goes on all three axes, so the jitter runs along the diagonal; for example,
                // shakeForce 0.2 might give −0.13 on x, y and z.
                float random = Random.Range(0f,1f) > 0.5 ? Random.Range(0, shakeForce) : Random.Range(0, shakeForce) * -1;
                transform.position = new Vector3(transform.position.x + random, transform.position.y + random, transform.position.z + random);
                OnEventUpdating();
            }
            else if(eventState == 1 || eventState == 0)
            {
                // At exactly 0 or 1 the object snaps to the clean end point, with no jitter and no
                // effects.
                transform.position = Vector3.Lerp(startPosition, endPosition, eventState);
            }
        }

        void CopyTransformToStartPosition()
        {
            // Captures the object's current position as the start of the path.
            startPosition = transform.position;
        }
        void CopyTransformToEndPosition()
        {
            endPosition = transform.position;
        }
    }
}
