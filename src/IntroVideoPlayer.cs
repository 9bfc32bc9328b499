/*
 * Plays a one-time intro video once the local player has started, or destroys itself at once if
 * saved data says the intro was already played. While the video runs, game time is frozen, the
 * camera far plane is pulled in, and the whole input map is off except the skip action. Reaching
 * the video's end or pressing skip both lead to EndReached. EndReached restores the camera and
 * time scale, then runs two coroutines in parallel: StartSequence fades out the background and
 * turns input back on, and HUDFlicker brings the HUD in. The object destroys itself ten seconds
 * later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Video;

namespace SpaceCraft
{
    public class IntroVideoPlayer : MonoBehaviour
    {
        [SerializeField]
        private VideoClip _intro4K;

        [SerializeField]
        private VideoClip _intro1080p;

        [SerializeField]
        private VideoPlayer _player;

        [SerializeField]
        private GameObject _videoTexture;

        [SerializeField]
        private Image _background;

        [SerializeField]
        private CanvasGroup _hud;

        [SerializeField]
        private InputActionAsset _inputMap;

        [SerializeField]
        private InputActionReference _skipInput;

        /// <summary>
        /// Saved before the far plane is shrunk so EndReached can put it back; it is only set on
        /// the intro path.
        /// </summary>
        private float _initialFarPlane;

        private void Start()
        {
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                if (!Managers.GetManager<SavedDataHandler>().GetSavedDataPlayedIntro())
                {
                    _initialFarPlane = Camera.main.farClipPlane;
                    // A far plane of 1 clips everything further than one unit from the camera
                    // while the video covers the screen.
                    Camera.main.farClipPlane = 1f;
                    // Time is frozen from here until EndReached, which is why every wait in this
                    // class before that point uses WaitForSecondsRealtime.
                    Time.timeScale = 0f;
                    _inputMap.Disable();
                    // Enabled after the map is disabled, so skip is the only input that still
                    // responds.
                    _skipInput.action.Enable();

                    // A width of 2560 picks the 4K clip; exactly 1920 or less picks the 1080p
                    // clip.
                    _player.clip = Screen.width > 1920 ? _intro4K : _intro1080p;
                    _player.Prepare();
                    _player.loopPointReached += EndReached;
                    StartCoroutine(PlayDelayed());

                    _skipInput.action.performed += SkipIntro;
                }
                else
                {
                    Destroy(gameObject);
                }
            });
        }

        private void SkipIntro(InputAction.CallbackContext context)
        {
            // Unhooked before stopping so the end-of-clip event cannot run EndReached a second
            // time.
            _player.loopPointReached -= EndReached;
            _player.Stop();
            EndReached(null);
        }

        private void EndReached(VideoPlayer vp)
        {
            // Removing the skip handler keeps a later skip press from running EndReached again.
            _skipInput.action.performed -= SkipIntro;

            Camera.main.farClipPlane = _initialFarPlane;
            Time.timeScale = 1f;
            StartCoroutine(StartSequence());
            StartCoroutine(HUDFlicker());

            // Ten seconds outlasts both coroutines: StartSequence needs 1.5 + 5 = 6.5 s and
            // HUDFlicker needs 5 + 0.05 + 0.1 + 0.05 + 0.25 + 0.15 + 0.5 + 1 = 7.1 s. Destroying
            // the object also stops its coroutines.
            Destroy(gameObject, 10f);
        }

        private IEnumerator PlayDelayed()
        {
            // Waits half a real second, then polls once per frame until preparation started in
            // Start has finished.
            yield return new WaitForSecondsRealtime(0.5f);
            while (!_player.isPrepared)
            {
                yield return null;
            }
            _player.Play();
        }

        private IEnumerator StartSequence()
        {
            yield return new WaitForSecondsRealtime(1.5f);
            _videoTexture.SetActive(false);

            float time = 5f;
            float currentTime = 0f;
            while (currentTime < time)
            {
                var color = _background.color;
                // Alpha falls linearly from 1 to 0 over five seconds; for example, at 2.5 s it is
                // 0.5.
                color.a = 1f - currentTime / time;
                _background.color = color;
                yield return null;
                currentTime += Time.deltaTime;
                // Input comes back after 1.25 s (a quarter of the fade) and is re-enabled on every
                // later frame of the loop.
                if (currentTime > time * 0.25f)
                {
                    _inputMap.Enable();
                }
            }

            _background.gameObject.SetActive(false);
        }

        private IEnumerator HUDFlicker()
        {
            // The HUD is hidden at once. It then gets three brief flashes at rising alpha (0.15,
            // 0.2, 0.3), each with the UI-open sound, before a one-second fade up.
            _hud.alpha = 0f;

            yield return new WaitForSecondsRealtime(5f);
            Managers.GetManager<GlobalAudioHandler>().PlayUiOpen();
            _hud.alpha = 0.15f;
            yield return new WaitForSecondsRealtime(0.05f);
            _hud.alpha = 0f;

            yield return new WaitForSecondsRealtime(0.1f);
            Managers.GetManager<GlobalAudioHandler>().PlayUiOpen();
            _hud.alpha = 0.20f;
            yield return new WaitForSecondsRealtime(0.05f);
            _hud.alpha = 0f;

            yield return new WaitForSecondsRealtime(0.25f);
            Managers.GetManager<GlobalAudioHandler>().PlayUiOpen();
            _hud.alpha = 0.3f;
            yield return new WaitForSecondsRealtime(0.15f);
            _hud.alpha = 0f;

            yield return new WaitForSecondsRealtime(0.5f);
            Managers.GetManager<GlobalAudioHandler>().PlayUiOpen();
            float time = 1f;
            float currentTime = 0f;
            while (currentTime < time)
            {
                _hud.alpha = currentTime / time;
                yield return null;
                currentTime += Time.deltaTime;
            }
        }
    }
}
