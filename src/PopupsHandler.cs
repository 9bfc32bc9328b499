/*
 * Queues popups built from unlocks, messages and token gains, and feeds them one at a time to the
 * PopupDisplayer. A coroutine started in Start checks the queue once per timeRepeat. It pops the
 * head whenever the displayer is idle, or immediately when the head is flagged to force display.
 * Trailer builds still queue popups but never show them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class PopupsHandler : MonoBehaviour
    {
        public PopupDisplayer popupDisplayer;
        public AudioSource soundContainerAlert;
        public Sprite newMessageIcon;
        public Sprite tokensIcon;
        /// <summary>
        /// First-in first-out queue; index 0 is always the next popup to show.
        /// </summary>
        private List<PopupData> popupsToPop = new();
        private AudioResourcesHandler audioResourcesHandler;

        void Start()
        {
            audioResourcesHandler = Managers.GetManager<AudioResourcesHandler>();
            StartCoroutine(TryToDisplayPopup(1f));
        }

        public void PopNewUnlockable(Group _group, bool _forceDisplayImmediate = false)
        {
            var popupData = new PopupData(_group.GetImage(), Localization.GetLocalizedString("Alert_new_blueprint_unlocked") + " : " + Readable.GetGroupName(_group), 5f, _forceDisplayImmediate);
            AddToList(popupData);
        }

        public void PopupNewMessage()
        {
            var popupData = new PopupData(newMessageIcon, Localization.GetLocalizedString("Alert_new_message"), 5f, false);
            AddToList(popupData);
        }

        public void PopupNewTokens(int _number)
        {
            var popupData = new PopupData(tokensIcon, Localization.GetLocalizedString("Alert_new_tokens_gained") + " : " + _number.ToString(), 5f, true);
            AddToList(popupData);
        }

        private void AddToList(PopupData _popup)
        {
            popupsToPop.Add(_popup);
        }

        private IEnumerator TryToDisplayPopup(float timeRepeat)
        {
            while (true)
            {
                if (!GameConfig.IsTrailerBuild)
                {
                    // For example, a tokens popup (forced) replaces an unlock popup at the next
                    // tick, while a message popup (not forced) waits until the current one hides.
                    if (popupsToPop.Count > 0 && (!popupDisplayer.GetIsActivePopup() || popupsToPop[0].forceDisplayImmediate))
                    {
                        if (popupsToPop[0].forceDisplayImmediate)
                        {
                            popupDisplayer.HideNow();
                        }

                        popupDisplayer.Pop(popupsToPop[0]);
                        popupsToPop.RemoveAt(0);
                        soundContainerAlert.PlayOneShot(audioResourcesHandler.alertUnlockableUnlocked);
                    }
                }

                // This is a scaled-time wait, so polling stalls whenever Time.timeScale is 0.
                yield return new WaitForSeconds(timeRepeat);
            }
        }
    }
}
