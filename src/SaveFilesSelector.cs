/*
 * Builds the save-game list from the .json files in the persistent data folder, with one prefab
 * displayer per save. It switches between that list, the new-game panel and the join panel, and
 * wires controller navigation between the entries and the new-game button. Two input actions
 * delete, or show details of, the save that holds the selected UI element. Picking a save loads
 * the main scene. RefreshList rebuilds the entries and OnEnable must run after it to rewire
 * navigation, so ReturnToList and DestroySave call both in that order.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System.Collections;
using System.IO;

namespace SpaceCraft
{

    public class SaveFilesSelector : MonoBehaviour
    {

        public GameObject filesListContainer;
        public GameObject newGameContainer;
        public GameObject joinContainer;

        public List<GameObject> toShowOnLoading;
        public GameObject prefabSaveDisplayer;
        public GameObject displayersContainer;
        public GameObject codeInput;

        public Button newGame;
        public UnityEvent backEvent;

        public InputActionReference saveDeleteInput;
        public InputActionReference saveDetailsInput;
        public GameObject gamepadButtons;
        public GameObject gamepadButtonDelete;
        public GameObject gamepadButtonDetails;
        public GameObject gamepadButtonSelect;

        public string loadButtonPath = "ContentContainer/ButtonLoad";

        /// <summary>
        /// Holds the displayers in creation order. Each new one is placed first among its siblings,
        /// so the last entry here is shown at the top.
        /// </summary>
        private List<GameObject> _objectsInList = new List<GameObject>();
        /// <summary>
        /// OnEnable runs before Start, while the list is still empty; Start's ReturnToList
        /// refreshes the list and then calls OnEnable itself.
        /// </summary>
        private bool _first = true;

        void Start()
        {
            ReturnToList();

            ShowLoading(false);

            // The actions are enabled here, and their callbacks are removed in OnDestroy.
            saveDeleteInput.action.Enable();
            saveDeleteInput.action.performed += GamepadInputDelete;
            saveDetailsInput.action.Enable();
            saveDetailsInput.action.performed += GamepadInputDetails;
        }

        private void OnDestroy()
        {
            saveDeleteInput.action.performed -= GamepadInputDelete;
            saveDetailsInput.action.performed -= GamepadInputDetails;
        }
        private void GamepadInputDelete(InputAction.CallbackContext a)
        {
            // Acts on the EventSystem selection, so the input only does something while focus sits
            // inside a save displayer.
            GameObject selected = EventSystem.current.currentSelectedGameObject;
            if (selected == null)
            {
                return;
            }
            // we check if we are in the parent hierarchy of the selected object
            SaveFileDisplayer saveFileDisplayer = selected.GetComponentInParent<SaveFileDisplayer>();
            if (saveFileDisplayer != null)
            {
                saveFileDisplayer.TryToDeleteSaveFile();
            }
        }
        private void GamepadInputDetails(InputAction.CallbackContext a)
        {
            GameObject selected = EventSystem.current.currentSelectedGameObject;
            if (selected == null)
            {
                return;
            }
            // we check if we are in the parent hierarchy of the selected object
            SaveFileDisplayer saveFileDisplayer = selected.GetComponentInParent<SaveFileDisplayer>();
            if (saveFileDisplayer != null)
            {
                // Hides the select hint while details are shown; HideSettings shows it again.
                gamepadButtonSelect.SetActive(false);
                saveFileDisplayer.OnClickSettings();
            }
        }
        private void OnEnable()
        {
            if (_first)
            {
                _first = false;
            }
            else
            {
                // firstButton is the top entry, which was added last. lastButton is the bottom
                // entry, which the new-game button navigates up to.
                if (_objectsInList.Count > 0)
                {
                    Button firstButton = _objectsInList[_objectsInList.Count - 1].transform
                        .Find(loadButtonPath)
                        .GetComponent<Button>();

                    // Registers the top entry and Back with GamepadConfig.
                    GamepadConfig.Instance.SetCurrentStartOnInputChange(firstButton, Back);

                    if (GamepadConfig.Instance.GetIsUsingController())
                    {
                        firstButton.Select();
                    }

                    Button lastButton = _objectsInList[0].transform
                        .Find(loadButtonPath)
                        .GetComponent<Button>();

                    Navigation nav = newGame.navigation;

                    nav.selectOnUp = lastButton;
                    // When the code input is hidden, the down link already set on newGame is kept.
                    if (codeInput.activeInHierarchy)
                    {
                        nav.selectOnDown = codeInput.GetComponentInChildren<Selectable>();
                    }

                    newGame.navigation = nav;

                    // Only the bottom entry gets explicit navigation: down to the new-game button,
                    // and up to the entry above it when there is one. Other entries keep their own
                    // settings.
                    nav = new Navigation()
                    {
                        mode = Navigation.Mode.Explicit,
                        selectOnDown = newGame,
                    };

                    if (_objectsInList.Count > 1)
                    {
                        nav.selectOnUp = _objectsInList[1].transform
                            .Find(loadButtonPath)
                            .GetComponent<Button>();
                    }

                    lastButton.navigation = nav;
                }
                else
                {
                    // With no saves, the new-game button takes controller focus.
                    GamepadConfig.Instance.SetCurrentStartOnInputChange(newGame, Back);

                    if (GamepadConfig.Instance.GetIsUsingController())
                    {
                        newGame.Select();
                    }
                }
            }
        }

        private void OnDisable()
        {
            gamepadButtonDelete.SetActive(false);
            gamepadButtonDetails.SetActive(false);
        }

        private void Update()
        {
            // Hints are hidden every frame and shown again only when the selection is inside a
            // displayer whose delete confirmation is closed.
            GameObject currentElement = EventSystem.current.currentSelectedGameObject;

            gamepadButtonDelete.SetActive(false);
            gamepadButtonDetails.SetActive(false);

            if (
                currentElement != null &&
                currentElement.GetComponentInParent<SaveFileDisplayer>() != null &&
                !currentElement.GetComponentInParent<SaveFileDisplayer>().confirmDeleteContainer.activeSelf
            )
            {
                gamepadButtonDelete.SetActive(true);
                gamepadButtonDetails.SetActive(true);
            }
        }

        private void Back(InputAction.CallbackContext a)
        {
            backEvent.Invoke();
        }

        public void RefreshList()
        {
            // Only the top level of the folder is searched.
            string[] foundFiles = Directory.GetFiles(Application.persistentDataPath, "*.json");

            // delete all object in list
            foreach (GameObject o in _objectsInList)
            {
                // Destroyed at once rather than at frame end, so the old entries are gone before
                // the new ones are added.
                DestroyImmediate(o);
            }
            // clean list
            _objectsInList.Clear();

            // fill list with save files
            foreach (string fileName in foundFiles)
            {
                string saveName = GetNameOfSave(fileName);

                // The save named by GameConfig.saveHiddenIdentifier is never listed.
                if (saveName != GameConfig.saveHiddenIdentifier)
                {
                    GameObject newObjectInList = AddSaveToList(saveName);
                    _objectsInList.Add(newObjectInList);
                }
            }

            filesListContainer.GetComponentInChildren<ScrollRectAutoScroll>(true).Refresh();
        }

        public void OpenNewFile()
        {
            joinContainer.SetActive(false);

            filesListContainer.SetActive(false);

            // Init runs before the panel is shown; passing true finds the component while its
            // object is inactive.
            newGameContainer.GetComponentInChildren<SaveFilesCreateNew>(true).Init();

            newGameContainer.SetActive(true);
        }

        public void AbortCreateNewFile()
        {
            if (newGameContainer.GetComponentInChildren<SaveFilesCreateNew>().IsDropDownOpen())
            {
                // Back displayed in the Dropdown
                return;
            }
            ReturnToList();
        }

        public void ReturnToList()
        {
            // Runs as a coroutine so the list appears one frame after OnEnable has set up
            // navigation.
            StartCoroutine(ReturnToListDelayed());
        }

        private IEnumerator ReturnToListDelayed()
        {
            newGameContainer.SetActive(false);
            RefreshList();
            OnEnable();

            // we need to wait for the OnEnable to restart
            yield return null;

            filesListContainer.SetActive(true);

            // The join panel appears only when SteamManager reports it is initialized.
            joinContainer.SetActive(SteamManager.Initialized);
        }

        /// <summary>
        /// Strips the data folder and extension, then the leading separator, e.g.
        /// "&lt;data&gt;\slot1.json" becomes "slot1". WebGL paths use '/', other platforms their own separator.
        /// </summary>
        public string GetNameOfSave(string file)
        {
            string fileName = file.Split(new string[] { Application.persistentDataPath }, System.StringSplitOptions.None)[1];
            fileName = fileName.Split(new string[] { ".json" }, System.StringSplitOptions.None)[0];
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                fileName = fileName.Split('/')[1];
            }
            else
            {
                fileName = fileName.Split(Path.DirectorySeparatorChar)[1];
            }
            
            return fileName;
        }

        public void DestroySave(string fileName)
        {
            // DeleteSaveFile receives the save name, not the full path.
            JSONExport.DeleteSaveFile(fileName);
            RefreshList();
            // Runs again so navigation points at the remaining entries, or at new-game when none
            // are left.
            OnEnable();
        }

        public void SelectedSaveFile(string fileName)
        {
            // The save name is set on SavedDataHandler before the scene load is requested.
            Managers.GetManager<SavedDataHandler>().SetSaveFileName(fileName);

            // LoadScene switches scenes on a later frame, so the lines below still run and show
            // the loading objects in the meantime.
            SceneManager.LoadScene(GameConfig.mainSceneName);

            this.gameObject.SetActive(false);
            gamepadButtons.SetActive(false);
            ShowLoading(true);
        }

        private void ShowLoading(bool show)
        {
            foreach (GameObject g in toShowOnLoading)
            {
                g.SetActive(show);
            }
        }

        private GameObject AddSaveToList(string fileName)
        {
            GameObject newSaveFile = Object.Instantiate(prefabSaveDisplayer);

            SavedDataHandler savedDataHandler = Managers.GetManager<SavedDataHandler>();
            // Loads the save's information into the handler. The getters below read that state, so
            // they must come after this call.
            savedDataHandler.GetSavedDataInfos(fileName);

            bool corrupt = savedDataHandler.GetSavedDataInfosCorrupted();

            WorldUnit terraformUnit = savedDataHandler.GetSavedDataTerraformUnit();

            string gameModeLabel = Readable.GetModeLabel(savedDataHandler.GetSavedDataInfosMode());

            // Uses the file name when the save has no display name.
            newSaveFile.GetComponent<SaveFileDisplayer>().SetData(
                fileName,
                string.IsNullOrEmpty(savedDataHandler.GetSavedDataJsonableGameState().saveDisplayName) ?
                    fileName : savedDataHandler.GetSavedDataJsonableGameState().saveDisplayName,
                terraformUnit,
                this,
                corrupt,
                gameModeLabel);

            newSaveFile.transform.SetParent(displayersContainer.transform);
            // Index 0 puts the newest entry at the top.
            newSaveFile.transform.SetSiblingIndex(0);
            // Reset because SetParent keeps world scale by default, which can change the local
            // scale under a scaled canvas.
            newSaveFile.transform.localScale = new Vector3(1, 1, 1);
            return newSaveFile;
        }

        public void ShowSettingsForFile(string fileName)
        {
            SavedDataHandler savedDataHandler = Managers.GetManager<SavedDataHandler>();
            savedDataHandler.GetSavedDataInfos(fileName);

            // Includes inactive objects because the settings panel stays hidden until it is shown.
            GameSettingsUi gameSettingsUi = Object.FindAnyObjectByType<GameSettingsUi>(FindObjectsInactive.Include);

            //Make sure we're not in game
            if (gameSettingsUi != null)
            {
                gameSettingsUi.SetPresets(savedDataHandler.GetSavedDataJsonableGameState());
                gameSettingsUi.ShowGameSettingsUi(false, filesListContainer,
                    string.IsNullOrEmpty(savedDataHandler.GetSavedDataJsonableGameState().saveDisplayName) ?
                        fileName : savedDataHandler.GetSavedDataJsonableGameState().saveDisplayName);
            }

            // Pushes a handler with no button to focus. On the start input it hides the settings
            // and pops itself.
            GamepadConfig.Instance.AddCurrentStartOnInputChange(null, (InputAction.CallbackContext context) =>
            {
                HideSettings();
                GamepadConfig.Instance.PopCurrentStartOnInputChange();
            });
        }

        public void HideSettings()
        {
            GameSettingsUi gameSettingsUi = Object.FindAnyObjectByType<GameSettingsUi>(FindObjectsInactive.Include);

            if (gameSettingsUi != null)
            {
                gameSettingsUi.OnHideGameSettingsUi();
            }

            // Restores the select hint that was hidden when details were opened from the gamepad.
            gamepadButtonSelect.SetActive(true);
        }
    }
}
