using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Lists the received messages; clicking one shows it and marks it read.
    /// </summary>
    public class UiWindowMessages : UiWindow
    {
        public GameObject messagesList;
        public GameObject messageTitleBlockPrefab;
        public TextMeshProUGUI messageText;

        public override DataConfig.UiType GetUiIdentifier()
        {
            _uiIdentifier = DataConfig.UiType.Messages;
            return _uiIdentifier;
        }

        /// <summary>
        /// On open, rebuilds one title block per received message, in received order, and clears
        /// the reading pane. Clicking a block passes its index to ClickOnItem. That shows the
        /// message's date line and localized text and marks the message read.
        /// </summary>
        public override void OnOpen()
        {
            // Old blocks are destroyed first, so reopening does not duplicate titles.
            GameObjects.DestroyAllChildren(messagesList, false);
            messageText.text = "";
            MessagesHandler messagesHandler = Managers.GetManager<MessagesHandler>();
            for (int i = 0; i < messagesHandler.GetReceivedMessageCount(); i++)
            {
                Message message = messagesHandler.GetReceivedMessage(i);
                GameObject block = Instantiate(messageTitleBlockPrefab, messagesList.transform);
                // The block is given its position i, which ClickOnItem takes back to fetch the
                // same received message.
                block.GetComponent<MessageTitleBlock>().SetDisplay(i, messagesHandler.GetMessageData(message.hashCode), message.isRead);
            }
            base.OnOpen();
        }

        public void ClickOnItem(int index)
        {
            MessagesHandler messagesHandler = Managers.GetManager<MessagesHandler>();
            Message message = messagesHandler.GetReceivedMessage(index);
            MessageData messageData = messagesHandler.GetMessageData(message.hashCode);
            // The date and the text are joined with a TextMeshPro line-break tag.
            messageText.text = Readable.GetDateString(messageData) + "<br>" + Localization.GetLocalizedString(messageData.GetStringId());
            messagesHandler.MarkAsRead(message);
        }
    }
}
