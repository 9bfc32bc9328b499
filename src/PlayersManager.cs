using System;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The players of the session; the local one is the active player. Callbacks wait for a player to start,
    /// or run at once when it has.
    /// </summary>
    public class PlayersManager : MonoBehaviour
    {
        public List<PlayerMainController> playersControllers = new List<PlayerMainController>();
        public int backpackInventorySize = 12;
        public int equipmentInventorySize = 6;

        private PlayerMainController _activePlayerController;
        private Action _onLocalPlayerStarted;
        private Action<PlayerMainController> _onPlayerStarted;

        public PlayerMainController GetActivePlayerController() => _activePlayerController;

        public PlayerMainController GetOwnedPlayerController(ulong clientId)
        {
            return playersControllers.Find(player => player.OwnerClientId == clientId);
        }

        public void RegisterToLocalPlayerStarted(Action callback)
        {
            if (_activePlayerController != null)
            {
                callback();
                return;
            }
            _onLocalPlayerStarted += callback;
        }

        public void RegisterToPlayerStarted(Action<PlayerMainController> callback)
        {
            foreach (PlayerMainController player in playersControllers.ToArray())
            {
                callback(player);
            }
            _onPlayerStarted += callback;
        }

        /// <summary>
        /// A player has started: on the server it gets its saved state (place, inventories); the local player becomes the active one.
        /// </summary>
        public void AddPlayer(PlayerMainController player)
        {
            playersControllers.Add(player);
            if (NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer)
            {
                Managers.GetManager<SavedDataHandler>().LoadPlayerState(player);
            }
            _onPlayerStarted?.Invoke(player);
            if (player.IsOwner && _activePlayerController == null)
            {
                _activePlayerController = player;
                Action callbacks = _onLocalPlayerStarted;
                _onLocalPlayerStarted = null;
                callbacks?.Invoke();
            }
        }

        public void RemovePlayer(PlayerMainController player)
        {
            playersControllers.Remove(player);
            if (_activePlayerController == player)
            {
                _activePlayerController = null;
            }
        }
    }
}
