/*
 * Acts as the player's root component: it is registered with PlayersManager in Start and removed
 * in OnDestroy. It records the owning client's id when spawned on the network, gives other scripts
 * each sibling component through getters that look it up on every call, and moves the player in
 * one step for teleports.
 */
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The player's root: hands out the player's components and tells the players manager once the player has started.
    /// </summary>
    public class PlayerMainController : NetworkBehaviour
    {
        public ulong id;
        public GameObject playerNameDisplayer;

        public override void OnNetworkSpawn()
        {
            // OwnerClientId is read once the object is network-spawned; until then id is not set
            // here.
            id = OwnerClientId;
        }

        private void Start()
        {
            // Every instance registers, local or remote, so the manager gets each player that
            // starts.
            Managers.GetManager<PlayersManager>().AddPlayer(this);
        }

        public override void OnDestroy()
        {
            PlayersManager playersManager = Managers.GetManager<PlayersManager>();
            // A null manager is skipped, so destroying a player without a PlayersManager does not
            // throw; base.OnDestroy runs either way.
            if (playersManager != null)
            {
                playersManager.RemovePlayer(this);
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Each getter searches the GameObject on every call and returns null if the component is
        /// missing; GetAimController also searches the children.
        /// </summary>
        public PlayerBackpack GetPlayerBackpack() => GetComponent<PlayerBackpack>();
        public PlayerEquipment GetPlayerEquipment() => GetComponent<PlayerEquipment>();
        public PlayerMultitool GetMultitool() => GetComponent<PlayerMultitool>();
        public PlayerAudio GetPlayerAudio() => GetComponent<PlayerAudio>();
        public PlayerShareState GetPlayerShareState() => GetComponent<PlayerShareState>();
        public PlayerAnimations GetAnimations() => GetComponent<PlayerAnimations>();
        public PlayerCameraShake GetPlayerCameraShake() => GetComponent<PlayerCameraShake>();
        public PlayerAimController GetAimController() => GetComponentInChildren<PlayerAimController>();
        public PlayerGaugesHandler GetGaugesHandler() => GetComponent<PlayerGaugesHandler>();
        public PlayerMovable GetPlayerMovable() => GetComponent<PlayerMovable>();
        public PlayerInputDispatcher GetPlayerInputDispatcher() => GetComponent<PlayerInputDispatcher>();
        public PlayerCanAct GetPlayerCanAct() => GetComponent<PlayerCanAct>();
        public PlayerStatus GetPlayerStatus() => GetComponent<PlayerStatus>();
        public PlayerPerformances GetPlayerPerformances() => GetComponent<PlayerPerformances>();
        public PlayerBuilder GetPlayerBuilder() => GetComponent<PlayerBuilder>();

        public void SetPlayerPlacement(Vector3 position, Quaternion rotation)
        {
            // The character controller would move the player back to where it was: it is off while the player is moved.
            CharacterController characterController = GetComponent<CharacterController>();
            if (characterController != null)
            {
                characterController.enabled = false;
            }
            transform.position = position;
            transform.rotation = rotation;
            if (characterController != null)
            {
                // The controller is turned back on only if it was found, so a player without one
                // is simply moved.
                characterController.enabled = true;
            }
        }

        public void SetNameVisibility(bool visible)
        {
            if (playerNameDisplayer != null)
            {
                playerNameDisplayer.SetActive(visible);
            }
        }
    }
}
