/*
 * One clickable row in the messages list: it shows the sender and a read or unread icon, and on
 * press it hands its list index to the messages window.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SpaceCraft
{
    public class MessageTitleBlock : MonoBehaviour, IPointerDownHandler
    {
        public TextMeshProUGUI title;
        public GameObject notReadIcon;
        public GameObject readIcon;

        /// <summary>
        /// Position in the list, given by SetDisplay and sent back to the messages window on click.
        /// </summary>
        int indexInList;

        public void SetDisplay(int _index, MessageData _messageData, bool _isRead)
        {
            indexInList = _index;

            // Sender line is the localized "Message_From" text, a line break, then the sender id
            // run through localization as a key.
            title.text = Localization.GetLocalizedString("Message_From") + "<br>" + Localization.GetLocalizedString(_messageData.GetSenderId());
            
            readIcon.SetActive(_isRead);
            notReadIcon.SetActive(!_isRead);
            
            gameObject.AddComponent<EventAudio>().SetUiHoverAudio();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            (Managers.GetManager<WindowsHandler>().
                GetWindowViaUiId(DataConfig.UiType.Messages) as UiWindowMessages).ClickOnItem(indexInList);
            Managers.GetManager<GlobalAudioHandler>().PlayUiSelectElement();
            // The icons switch to read locally right away; the click itself reaches the window
            // through ClickOnItem.
            notReadIcon.SetActive(false);
            readIcon.SetActive(true);
        }
    }
}
