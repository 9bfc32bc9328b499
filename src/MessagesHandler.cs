/*
 * Keeps the replicated list of messages the players have received and the catalogue of all message
 * assets, keyed by each asset's hash code. The catalogue is filled from Resources on first need.
 * The received list lives in a NetworkList that only the server changes. Saved messages and
 * defaults come in through SetReceivedMessages, and new ones through a server RPC that skips
 * duplicates and can tell every client to show a popup. Readers index received entries and resolve
 * them to assets through GetMessageData.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public partial class MessagesHandler : NetworkBehaviour
    {
        public static MessagesHandler Instance;
        public List<MessageData> defaultReceivedMessages;
        Dictionary<int, MessageData> _allAvailableMessages;
        NetworkList<Message> _receivedMessages;

        void Awake()
        {
            // The NetworkList is built here, before spawn, so it exists by the time the object
            // spawns and starts syncing.
            _receivedMessages = new NetworkList<Message>();
        }
        
        public override void OnNetworkSpawn()
        {
            Debug.Log("MessagesHandler: Network Spawn!");
            Instance = this;
            Init();
        }

        public override void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
            base.OnDestroy();
        }

        void Init()
        {
            // Runs once; later calls return as soon as the catalogue has entries. Because of
            // TryAdd, an asset whose hash code is already present is skipped, so the first one
            // loaded wins.
            if (_allAvailableMessages != null && _allAvailableMessages.Count > 0) return;
            
            _allAvailableMessages = new Dictionary<int, MessageData>();
            foreach (MessageData data in Resources.LoadAll<MessageData>("Messages/"))
            {
                _allAvailableMessages.TryAdd(data.GetMessageHashCode(), data);
            }
        }

        public void SetReceivedMessages(List<Message> receivedMessageFromDb)
        {
            Init();
            // Saved messages are added without a duplicate check; the defaults then go through the
            // RPC path, which ignores any already present and shows no popup.
            foreach (Message m in receivedMessageFromDb)
            {
                _receivedMessages.Add(m);
            }

            foreach (MessageData def in defaultReceivedMessages)
            {
                AddNewReceivedMessage(def, false);
            }
        }
        
        /// <summary>
        /// Throws KeyNotFoundException for a hash code that is not in the catalogue.
        /// </summary>
        public MessageData GetMessageData(int hashCode) => _allAvailableMessages[hashCode];
        public Message GetReceivedMessage(int index) => _receivedMessages[index];
        public int GetReceivedMessageCount() => _receivedMessages.Count;
        
        public void MarkAsRead(Message message)
        {
            MarkAsReadServerRpc(message);
        }

        public void AddNewReceivedMessage(MessageData messageData, bool showPopup = true)
        {
            AddNewReceivedMessageServerRpc(messageData.GetMessageHashCode(), showPopup);
        }

        /// <summary>
        /// Any client may call this, not only the owner.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        void AddNewReceivedMessageServerRpc(int hashCode, bool showPopup)
        {
            // Compares against a Message built from the hash code, so a message already received
            // is not added again and no popup is sent.
            if (_receivedMessages.Contains((Message)hashCode)) return; // don't add duplicates
            _receivedMessages.Add(new Message{hashCode = hashCode});
            
            if (showPopup)
                AddNewReceivedMessageClientRpc();
        }

        [ClientRpc]
        void AddNewReceivedMessageClientRpc()
        {
            Managers.GetManager<PopupsHandler>().PopupNewMessage();
        }

        public MessageData GetMessageDataViaId(string id)
        {
            Init();
            // Linear scan by string id; returns null when no asset matches.
            foreach (KeyValuePair<int, MessageData> pair in _allAvailableMessages)
            {
                if (pair.Value.GetStringId() == id)
                {
                    return pair.Value;
                }
            }

            return null;
        }
    }
}
