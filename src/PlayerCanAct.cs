/*
 * Decides every frame whether the player is blocked from acting: open UI windows, a developer view
 * toggle, dying, the startup delay after planet loading, or a camera block each count. GetCanMove
 * reports the result, and the cursor lock is updated only when that result changes.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class PlayerCanAct : MonoBehaviour
    {
        private WindowsHandler _windowsHandler;
        /// <summary>
        /// Starts true so the first unblocked frame registers a change and locks the cursor.
        /// </summary>
        private bool _hasToBeBlocked = true;

        private bool _devBlockView = false;

        private bool _isDying = false;

        private bool _cameraBlock = false;

        private bool _canMoveAfterStart = false;

        private float _timeCantMoveAfterStart = 1f;

        void Start()
        {
            _windowsHandler = Managers.GetManager<WindowsHandler>();
        }

        public void LiberateAfterPlanetLoading()
        {
            CursorStateManager.SetLockCursorStatus(true);

            // Movement opens one second after loading; in the editor it opens at once, and the
            // delayed call still runs later.
            Invoke("LiberateAfterStart", _timeCantMoveAfterStart);

            if (Application.isEditor)
            {
                _canMoveAfterStart = true;
            }

        }

        private void LiberateAfterStart()
        {
            _canMoveAfterStart = true;
        }

        void Update()
        {
            bool needToBeBlocked = false;

            if (_windowsHandler != null)
                needToBeBlocked = _windowsHandler.GetHasUiOpen();

            if (_devBlockView)
            {
                needToBeBlocked = true;
            }
            else if (_isDying)
            {
                needToBeBlocked = true;
            }
            else if (!_canMoveAfterStart)
            {
                needToBeBlocked = true;
            }
            else if (_cameraBlock)
            {
                needToBeBlocked = true;
            }

            if (_hasToBeBlocked != needToBeBlocked)
            {
                _hasToBeBlocked = needToBeBlocked;
                // A camera block still counts as blocked for GetCanMove but keeps the cursor
                // locked.
                BlockCharacter(_hasToBeBlocked && !_cameraBlock);
            }
        }

        public bool GetCanMove()
        {
            return !_hasToBeBlocked;
        }

        public bool GetCanMoveAfterStart()
        {
            return _canMoveAfterStart;
        }

        private void BlockCharacter(bool isBlocked)
        {
            CursorStateManager.SetLockCursorStatus(!isBlocked);
        }

        public void SetIsDying(bool isDying)
        {
            _isDying = isDying;
        }

        public void SetCameraBlocked(bool blocked)
        {
            _cameraBlock = blocked;
        }

        public void SetDevBlockView()
        {
            // Toggles, so each call flips the developer block on or off.
            _devBlockView = !_devBlockView;
        }
    }
}
