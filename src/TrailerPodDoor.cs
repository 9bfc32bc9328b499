using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Opens the pod door by spinning it on X at an accelerating rate once the player enters the
    /// trigger bounds. Steam particles and two sounds start at the same moment.
    /// </summary>
    public class TrailerPodDoor : MonoBehaviour
    {
        /* DOC
        Placer le "TrailerPodDoor" dans la scene
        lui donner un collider qui servira de "zone" quand le player y rentre, la porte s'ouvre
        lui donner la "pod_door_1" qui est dans "Door"
        lui donner la liste de particules pour les geyser de vapeur pour dissimuler l'ouverture de la porte
        */

        public float playerMoveSpeed;
        public float openSpeed;
        public float acceleration;
        public float maxAcceleration;

        public GameObject doorObject;
        public AudioSource audioDoor;
        public AudioSource audioDoor2;
        public Collider triggerOpenCollider;

        public List<ParticleSystem> particles;

        // internals.
        private bool shoudlOpen;
        private float currentAcceleration;
        private GameObject playerGameObject;
        private bool hasTriggered;

        // Start is called before the first frame update
        void Start()
        {
            // A quaternion with all four parts at 0 is not normalised, so the rotation Unity ends
            // up with here is not defined by this code.
            doorObject.transform.rotation = new Quaternion(0, 0, 0, 0);
            currentAcceleration = acceleration;

            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                playerGameObject = Managers.GetManager<PlayersManager>().GetActivePlayerController().gameObject;
                // Sets the player's movement speed for the scene as soon as the local player
                // exists.
                Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerMovable().SetMoveSpeed(playerMoveSpeed);
            });


        }

        // Update is called once per frame
        void Update()
        {
            Vector3 playerPos = playerGameObject.transform.position;

            if (!hasTriggered) {
                if (triggerOpenCollider.bounds.Contains(playerPos))
                {
                    OnOpening();
                    hasTriggered = true;
                }
            }

            // The door keeps turning only while its X euler angle is above 200 degrees, so that
            // angle is where it stops.
            if (hasTriggered && doorObject.transform.eulerAngles.x > 200)
            {
                if (currentAcceleration < maxAcceleration)
                {
                    // Acceleration grows per second up to maxAcceleration, but the rotation step
                    // below is per frame, so the opening speed still depends on frame rate.
                    currentAcceleration += acceleration * Time.deltaTime;
                }
                doorObject.transform.Rotate(((openSpeed * currentAcceleration) * -1), 0, 0);
            }

        }

        private void OnOpening()
        {
            audioDoor.Play();
            audioDoor2.Play();
            foreach(ParticleSystem part in particles)
            {
                part.Play();
            }
        }

    }
}
