/*
 * Keeps at most one window open. OpenAndReturnUi closes the current window, activates the one
 * whose identifier matches, calls its OnOpen and unlocks the cursor. CloseAllWindows reverses that
 * and locks the cursor again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class WindowsHandler : MonoBehaviour
    {
        public List<UiWindow> windows;

        private UiWindow _openedUi;

        public UiWindow OpenAndReturnUi(DataConfig.UiType uiType)
        {
            CloseAllWindows();
            UiWindow window = GetWindowViaUiId(uiType);
            window.gameObject.SetActive(true);
            _openedUi = window;
            window.OnOpen();
            CursorStateManager.SetLockCursorStatus(false);
            return window;
        }

        public UiWindow GetWindowViaUiId(DataConfig.UiType uiType)
        {
            // Returns null when no listed window has that identifier.
            return windows.Find(window => window.GetUiIdentifier() == uiType);
        }

        public bool GetHasUiOpen()
        {
            return _openedUi != null;
        }

        public void CloseAllWindows()
        {
            if (_openedUi == null)
            {
                return;
            }
            UiWindow window = _openedUi;
            // Cleared before OnClose, so GetHasUiOpen is already false while the window closes and
            // a nested close returns at once.
            _openedUi = null;
            window.OnClose();
            window.gameObject.SetActive(false);
            CursorStateManager.SetLockCursorStatus(true);
        }
    }
}
