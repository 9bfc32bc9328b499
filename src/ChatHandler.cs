/*
 * Carries chat lines from any client to all. SendChatMessage passes the local player name and the
 * text to the server, which relays both to every client. Each client then raises
 * OnChatMessageReceived with a PlayerData holding only the name. Instance points at the spawned
 * handler.
 */
using System;
using Unity.Netcode;

namespace SpaceCraft
{
    /// <summary>
    /// Sends a chat line through the server to every client, with the sender's name.
    /// </summary>
    public class ChatHandler : NetworkBehaviour
    {
        public static ChatHandler Instance;
        public event Action<PlayerData?, string> OnChatMessageReceived;

        public override void OnNetworkSpawn()
        {
            Instance = this;
        }

        public override void OnDestroy()
        {
            // Only the registered instance clears it, so a newer handler that has already spawned
            // keeps its place.
            if (Instance == this)
            {
                Instance = null;
            }
            base.OnDestroy();
        }

        public void SendChatMessage(string message)
        {
            SendChatMessageServerRpc(Managers.GetManager<SavedDataHandler>().localPlayerName, message);
        }

        [ServerRpc(RequireOwnership = false)]
        void SendChatMessageServerRpc(string playerName, string message)
        {
            ReceiveChatMessageClientRpc(playerName, message);
        }

        [ClientRpc]
        void ReceiveChatMessageClientRpc(string playerName, string message)
        {
            OnChatMessageReceived?.Invoke(new PlayerData { name = playerName }, message);
        }
    }
}
