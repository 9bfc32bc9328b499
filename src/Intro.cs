/*
 * Runs the title screen. Awake applies the saved language before other menu scripts run. Start
 * opens the main panel, adjusts the prologue and Steam-dependent elements, and jumps straight into
 * selecting a save named Server-1 when that file exists. Panels are plain GameObjects toggled with
 * SetActive, so each Show method decides for itself which other panels to hide.
 */
using System.IO;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The negative execution order makes Awake here run before components that use the default
    /// order, so the language is already set when they read translations.
    /// </summary>
    [DefaultExecutionOrder(-1)]
    public class Intro : MonoBehaviour
    {
        public GameObject saveFilesContainer;
        public GameObject baseContainer;
        public GameObject loadingContainer;
        public GameObject optionsMenu;
        public GameObject prologueSubtitle;
        public SaveFilesSelector saveFileSelector;
        public GameObject multiplayerButton;
        public GameObject multiplayerMenu;
        public GameObject multiplayerJoindCodeMenu;
        public GameObject socialCorner;
        public GameObject steamButton;

        void Awake()
        {
            Debug.unityLogger.filterLogType = LogType.Exception;
            Localization.SetAvailableLanguages(GameConfig.TranslatedLangages);
            Localization.SetCsvName("LocalizationSpaceCrafter");
            int langageIndex = GameOptionsUtility.GameOption.Get<GameOptionsUtility.GeneralOption>().language;
            // A stored index past the end of the language list falls back to the first language;
            // for example, index 4 with three languages becomes 0.
            if (langageIndex > Localization.GetLangagesIdentifiers().Count - 1)
            {
                langageIndex = 0;
            }
            Localization.SetLangage(Localization.GetLangagesIdentifiers()[langageIndex]);
            // Texts that already exist are re-translated under the chosen language; without the
            // inactive flag, this call finds only active objects.
            foreach (var loalizedText in FindObjectsByType<LocalizedText>(FindObjectsSortMode.None))
            {
                loalizedText.UpdateTranslation();
            }
        }

        void Start()
        {
            ShowMainMenu();
            prologueSubtitle.SetActive(GameConfig.IsPrologue);
            multiplayerButton.SetActive(true);
            multiplayerJoindCodeMenu.SetActive(SteamManager.Initialized);
            steamButton.SetActive(SteamManager.Initialized);
            // When the join-code menu is hidden, the save list's first child gets its bottom
            // offset set to 85, and its left offset is kept.
            if (!multiplayerJoindCodeMenu.activeSelf)
            {
                RectTransform rect = saveFilesContainer.transform.GetChild(0).GetComponent<RectTransform>();
                rect.offsetMin = new Vector2(rect.offsetMin.x, 85f);
            }

            if (File.Exists(Path.Combine(Application.persistentDataPath, "Server-1.json")))
            {
                FindFirstObjectByType<SaveFilesSelector>(FindObjectsInactive.Include).SelectedSaveFile("Server-1");
            }
        }

        public void ShowMainMenu()
        {
            baseContainer.SetActive(true);
            socialCorner.SetActive(true);
            saveFilesContainer.SetActive(false);
            loadingContainer.SetActive(false);
            optionsMenu.SetActive(false);
            multiplayerMenu.SetActive(false);
        }

        public void ShowOptionsMenu()
        {
            saveFilesContainer.SetActive(false);
            baseContainer.SetActive(false);
            loadingContainer.SetActive(false);
            socialCorner.SetActive(false);
            optionsMenu.SetActive(true);
        }

        public void ShowSaveFilesList()
        {
            baseContainer.SetActive(false);
            optionsMenu.SetActive(false);
            socialCorner.SetActive(false);
            saveFilesContainer.SetActive(true);
        }

        /// <summary>
        /// Only these three objects change here; the save list, options and loading panels keep
        /// whatever state they had.
        /// </summary>
        public void ShowMultiplayerMenu()
        {
            socialCorner.SetActive(false);
            baseContainer.SetActive(false);
            multiplayerMenu.SetActive(true);
        }

        public void OnClickUpdate()
        {
            Application.OpenURL("https://store.steampowered.com/news/app/1284190/view/3684556169315380060");
        }

        public void OnClickSteam()
        {
            Application.OpenURL("https://store.steampowered.com/developer/ExampleStudio");
        }

        public void OnClickTwitter()
        {
            Application.OpenURL("https://twitter.com/ExampleStudio");
        }

        public void OnClickYoutube()
        {
            Application.OpenURL("https://www.youtube.com/@ExampleStudio/videos");
        }

        public void OnQuit()
        {
            Application.Quit();
        }

        void Update()
        {
            // A negative target frame rate is replaced by 60, and because this runs every frame
            // the cap is reapplied if something resets it.
            if (Application.targetFrameRate < 0)
            {
                Application.targetFrameRate = 60;
            }
        }
    }
}
