/*
 * Chat window. Once the local player has started it listens to ChatHandler messages and appends
 * each one, rich-text escaped, to a capped history. When a message arrives while the window is
 * closed, it briefly shows only the scroll view and hides it five seconds later. Opening the
 * window shows the full content, focuses the input field and binds the send and navigation
 * actions. Closing removes those bindings.
 */
using System.Collections;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class UiWindowChat : UiWindow
    {
        [SerializeField]
        private GameObject _gamepadSendButton;

        /// <summary>
        /// Maximum number of history lines, checked before each new line is added.
        /// </summary>
        [SerializeField]
        private int _historySize = 50;

        [SerializeField]
        private TMP_InputField _inputField;

        [SerializeField]
        private GameObject _textContent;

        [SerializeField]
        private GameObject _textField;

        [SerializeField]
        private InputActionReference _inputSendText;

        [SerializeField]
        private InputActionReference _inputNavigation;

        [SerializeField]
        private GameObject _content;

        [SerializeField]
        private GameObject _scrollView;

        public override DataConfig.UiType GetUiIdentifier()
        {
            // Chat opens without the post-process layer.
            _shouldDisplayPostProcessLayer = false;
            _uiIdentifier = DataConfig.UiType.Chat;
            return _uiIdentifier;
        }

        private void Awake()
        {
            // Starts hidden; it becomes visible through OnOpen or when a message arrives.
            gameObject.SetActive(false);
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                ChatHandler.Instance.OnChatMessageReceived += OnTextReceived;
            });
        }

        private void OnDestroy()
        {
            // ChatHandler can be destroyed first during teardown, so the unsubscribe is guarded.
            if (ChatHandler.Instance != null)
            {
                ChatHandler.Instance.OnChatMessageReceived -= OnTextReceived;
            }
        }

        public override void OnOpen()
        {
            base.OnOpen();
            _gamepadSendButton.SetActive(true);
            // Cancels a pending CloseScrollView so the passive five-second timer cannot hide a
            // window the player just opened.
            StopAllCoroutines();

            for (var i = 0; i < _content.transform.childCount; i++)
            {
                // Restores the children that the passive message view switched off.
                _content.transform.GetChild(i).gameObject.SetActive(true);
            }

            StartCoroutine(ScrollToBottom());

            _inputField.Select();
            _inputSendText.action.performed += OnSendText;
            _inputNavigation.action.performed += OnNavigate;

            Managers.GetManager<WindowsGamepadHandler>().SelectForController(_inputField.gameObject);
        }

        public override void OnClose()
        {
            _gamepadSendButton.SetActive(false);
            base.OnClose();
            _inputSendText.action.performed -= OnSendText;
            _inputNavigation.action.performed -= OnNavigate;
        }

        private void OnNavigate(InputAction.CallbackContext context)
        {
            var navigationVector = context.action.ReadValue<Vector2>();
            // Normalized position 0 is the bottom; a full stick push (y = 1) moves the view by 0.1
            // per performed event.
            _textContent.GetComponentInParent<ScrollRect>().normalizedPosition += new Vector2(0f, navigationVector.y * 0.1f);
        }

        public void OnSendText(InputAction.CallbackContext context)
        {
            var text = _inputField.text.Trim();
            _inputField.text = string.Empty;
            // The field is cleared and reactivated so the player can keep typing without
            // reselecting it.
            _inputField.ActivateInputField();

            if (text.Length > 0)
            {
                ChatHandler.Instance.SendChatMessage(text);
            }
            else
            {
                // Submitting empty or whitespace-only text closes the windows instead of sending.
                Managers.GetManager<WindowsHandler>().CloseAllWindows();
            }
        }

        private void OnTextReceived(PlayerData? player, string message)
        {
            if (NetworkManager.Singleton.IsServer)
            {
                // On the server, each received message triggers a world save.
                Managers.GetManager<SavedDataHandler>().SaveWorldData(null);
            }

            // Trimming always removes child index 1, so child 0 is never removed. DestroyImmediate
            // is needed so childCount drops inside the loop. With a cap of 50, a history of 51 is
            // cut to 50 and then grows to 51 with the new line.
            while (_textContent.transform.childCount > _historySize)
            {
                DestroyImmediate(_textContent.transform.GetChild(1).gameObject);
            }

            var textField = Instantiate(_textField, _textContent.transform);
            // Player messages show the name in bold italics; messages without a player are shown
            // wholly in italics.
            textField.GetComponentInChildren<TMP_Text>().text = player.HasValue ? string.Format("<b><i>{0}</b></i>: {1}", EscapeRichText(player.Value.name), EscapeRichText(message)) : "<i>" + EscapeRichText(message) + "</i>";
            // When closed, only the scroll view is shown, and CloseScrollView hides it after five
            // seconds.
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);

                for (var i = 0; i < _content.transform.childCount; i++)
                {
                    _content.transform.GetChild(i).gameObject.SetActive(false);
                }

                _scrollView.SetActive(true);
                StopAllCoroutines();
                StartCoroutine(CloseScrollView());
            }

            StartCoroutine(ScrollToBottom());
        }

        private static string EscapeRichText(string text)
        {
            // A zero-width space after every '<' keeps user text from forming a rich-text tag; for
            // example, "<b>" is shown literally rather than turning text bold.
            return string.IsNullOrEmpty(text) ? text : text.Replace("<", "<\u200B");
        }

        private IEnumerator ScrollToBottom()
        {
            // Waits two frames before moving the scroll position, letting the layout grow to
            // include the new line.
            yield return null;
            yield return null;
            _textContent.GetComponentInParent<ScrollRect>().normalizedPosition = new Vector2(0f, 0f);
        }

        private IEnumerator CloseScrollView()
        {
            // This is a scaled-time wait, so it does not advance while the game is paused.
            yield return new WaitForSeconds(5f);
            gameObject.SetActive(false);
        }

        public void PlayEmote(int emote)
        {
            var playerController = Managers.GetManager<PlayersManager>().GetActivePlayerController();
            // With no active player controller, the emote is ignored and the windows stay open.
            if (playerController != null)
            {
                Managers.GetManager<WindowsHandler>().CloseAllWindows();
                playerController.GetComponent<PlayerThirdPersonView>().PlayEmote(emote);
            }
        }
    }
}
