/*
 * Fades an object in as the active player approaches. A GhostFx added at start is given a 0–1
 * dissolve factor every frame, taken from the player's distance.
 */
using UnityEngine;

namespace SpaceCraft {

    public class AppearWhenPlayerIsNear : MonoBehaviour
    {
        public Material material;
        public float startShowingAt;
        public float fullShowingAt;
        public string materialBaseTextureId;


        private GameObject _player;
        private GhostFx _ghostFx;

        private void Start()
        {
            _ghostFx = gameObject.AddComponent<GhostFx>();
            // When no texture id is set, the "_BaseMap" property is passed with the material.
            if (materialBaseTextureId == "")
            {
                _ghostFx.ApplyMaterial(material, "_BaseMap");
            } else
            {
                _ghostFx.ApplyMaterial(material, materialBaseTextureId);
            }
        }
        void Update()
        {
            // The player is looked up each frame until an active controller exists and is then
            // cached. Until that happens the method returns early.
            if (_player == null)
            {
                PlayerMainController playerController = Managers.GetManager<PlayersManager>().GetActivePlayerController();
                if (playerController != null)
                {
                    _player = playerController.gameObject;
                }
            }

            if (_player == null)
            {
                return;
            }

            float distanceToPlayer = Vector3.Distance(_player.transform.position, gameObject.transform.position);

            // Gives 0 at or inside fullShowingAt and 1 at or beyond startShowingAt, so with 5 and
            // 15 a distance of 10 gives 0.5.
            float scaleT = Mathf.InverseLerp(fullShowingAt, startShowingAt, distanceToPlayer);

            _ghostFx.SetDisolveFactor(scaleT);
        }
    }
}
