/*
 * Each frame one ray down records whether it hit, whether the hit carries a Terrain, and its tag;
 * the getters only read these, so they reflect the latest Update.
 */
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// What the player stands on, from a ray down through the feet: the terrain, or a surface
    /// tagged Metal, Rocks or Wood.
    /// </summary>
    public class PlayerGroundRelation : MonoBehaviour
    {
        public float groundDistance = 0.3f;

        private bool _isGrounded;
        private string _groundTag = "";
        private bool _isOnTerrain;

        void Update()
        {
            // The ray reaches half the controller height plus groundDistance: a height of 2 gives
            // 1.3.
            float feet = GetComponent<CharacterController>().height / 2;
            // The inverted mask hits every layer except the common ignored ones.
            _isGrounded = Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, feet + groundDistance, ~LayerMask.GetMask(GameConfig.commonIgnoredLayers));
            _isOnTerrain = _isGrounded && hit.collider.GetComponent<Terrain>() != null;
            // No hit leaves the tag empty, so every surface getter returns false.
            _groundTag = _isGrounded ? hit.collider.gameObject.tag : "";
        }

        public bool GetIsGrounded()
        {
            return _isGrounded;
        }

        public bool GetIsOnTerrain()
        {
            return _isOnTerrain;
        }

        public bool GetIsOnMetal()
        {
            return _groundTag == "Metal";
        }

        public bool GetIsOnRocks()
        {
            return _groundTag == "Rocks";
        }

        public bool GetIsOnWood()
        {
            return _groundTag == "Wood";
        }
    }
}
