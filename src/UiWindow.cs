using System.Collections;
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Base class for windows. OnOpen and OnClose keep IsOpen in step and play the open/close
    /// sounds, and OnClose also hides the group info displayer. CheckTimeScale is a coroutine that
    /// subclasses can start to pause the game while only one player is connected.
    /// </summary>
    public class UiWindow : MonoBehaviour
    {
        public TextMeshProUGUI title;
        public bool IsOpen { get; protected set; }
        protected DataConfig.UiType _uiIdentifier;
        protected bool _shouldDisplayPostProcessLayer = true;

        /// <summary>
        /// Subclasses override this to assign and return their own identifier; the base returns
        /// whatever is in _uiIdentifier, which is the enum's default until set.
        /// </summary>
        public virtual DataConfig.UiType GetUiIdentifier()
        {
            return _uiIdentifier;
        }

        public bool GetShouldDisplayPostProcessLayer()
        {
            return _shouldDisplayPostProcessLayer;
        }

        public virtual void OnOpen()
        {
            Managers.GetManager<GlobalAudioHandler>().PlayUiOpen();
            IsOpen = true;
        }

        public virtual void OnClose()
        {
            Managers.GetManager<DisplayersHandler>().GetGroupInfosDisplayer().Hide();
            Managers.GetManager<GlobalAudioHandler>().PlayUiClose();
            IsOpen = false;
        }

        public virtual void CloseAll()
        {
            // Does nothing if no WindowsHandler is registered.
            if (Managers.GetManager<WindowsHandler>() != null)
            {
                Managers.GetManager<WindowsHandler>().CloseAllWindows();
            }
        }

        public void ChangeTitle(string textForTitle)
        {
            if (title == null)
            {
                return;
            }
            // A missing title field or null/empty text leaves the current title unchanged.
            if (string.IsNullOrEmpty(textForTitle))
            {
                return;
            }
            title.text = textForTitle;
        }

        protected IEnumerator CheckTimeScale(float timeRepeat)
        {
            // A realtime wait is needed because this loop itself can set timeScale to 0, which
            // would freeze a scaled wait.
            var wait = new WaitForSecondsRealtime(timeRepeat);
            while (true)
            {
                var playerCount = Managers.GetManager<PlayersManager>().playersControllers.Count;
                // With one player the game is paused (0); with two or more it runs at normal speed
                // (1).
                Time.timeScale = (playerCount > 1) ? 1.0f : 0.0f; ;
                yield return wait;
            }
        }
    }
}
