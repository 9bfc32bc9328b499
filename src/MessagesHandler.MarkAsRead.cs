using Unity.Netcode;

namespace SpaceCraft
{
    public partial class MessagesHandler
    {
        [ServerRpc(RequireOwnership = false)]
        void MarkAsReadServerRpc(Message message)
        {
            // The list finds the message by its hash; the stored copy is replaced by a read one.
            _receivedMessages[_receivedMessages.IndexOf(message)] = new Message { hashCode = message.hashCode, isRead = true };
        }
    }
}
