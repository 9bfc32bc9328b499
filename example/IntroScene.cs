/*
 * Builds the main menu scene in code: components on plain objects, with the inspector fields their
 * code reads filled by hand. Build creates the network manager once, then the event system, the
 * gamepad config, a managers object and the planet preview. Next comes a canvas whose menu stays
 * inactive while Intro and every panel are attached, and is activated only at the end. The helpers
 * Ui, Text and TextButton make RectTransform objects, localized texts and buttons wired to menu
 * methods. Their object names are what Acts' Find matches when no label matches.
 */
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SpaceCraft.Example
{
    /// <summary>
    /// The main menu scene, built in code: the menu's components with the inspector fields their code reads.
    /// </summary>
    public static partial class IntroScene
    {
        public static void Build()
        {
            // The network manager stands in the first scene and lives on through the others.
            if (Unity.Netcode.NetworkManager.Singleton == null) Object.Instantiate(MainScene.NetworkManagerPrefab);

            // Acts needs EventSystem.current for selection and pointer events.
            new GameObject("EventSystem").AddComponent<EventSystem>();

            MainScene.BuildGamepadConfig();

            GameObject managers = new GameObject("Managers");
            managers.tag = "Manager";
            managers.AddComponent<SavedDataHandler>();
            managers.AddComponent<StaticDataHandler>();
            GlobalAudioHandler audio = managers.AddComponent<GlobalAudioHandler>();
            audio.uiAudioSource = managers.AddComponent<AudioSource>();
            IntroGameFeedback feedback = managers.AddComponent<IntroGameFeedback>();
            feedback.soundContainer = audio.uiAudioSource;
            managers.AddComponent<IntroPressKeys>();
            // The action asset that Controls.Build installs project-wide.
            managers.AddComponent<PlayerInput>().actions = InputSystem.actions;

            IntroChangePlanet planetPreview = new GameObject("MenuPlanet").AddComponent<IntroChangePlanet>();
            planetPreview.planet = Renderer("Planet", planetPreview.gameObject);
            planetPreview.atmosphere = Renderer("Atmosphere", planetPreview.gameObject);
            planetPreview.atmosphereFinalColor = new Color(0.3f, 0.6f, 1f);
            planetPreview.waterFinalColor = new Color(0.1f, 0.3f, 0.8f);
            planetPreview.baseFinalColor = new Color(0.3f, 0.6f, 0.3f);
            // Resources.Load returns null for a path that holds no asset of that type.
            planetPreview.stageBlueSky = Resources.Load<TerraformStage>("TerraformStages/BlueSky");
            planetPreview.stageClouds = Resources.Load<TerraformStage>("TerraformStages/Clouds");
            planetPreview.stageWater = Resources.Load<TerraformStage>("TerraformStages/Water");
            planetPreview.stageMoss = Resources.Load<TerraformStage>("TerraformStages/Moss");
            planetPreview.stageTrees = Resources.Load<TerraformStage>("TerraformStages/Trees");

            GameObject canvas = Ui("Canvas", null);
            canvas.AddComponent<Canvas>();
            GameObject menu = Ui("Menu", canvas);
            // A component added to an inactive object gets no Awake or OnEnable until activation,
            // so Intro and the panels' components first run after every field is set.
            menu.SetActive(false);
            Intro intro = menu.AddComponent<Intro>();

            intro.baseContainer = Ui("BaseContainer", menu);
            Button play = TextButton("ButtonPlay", intro.baseContainer, "Menu_Play", intro.ShowSaveFilesList);
            TextButton("ButtonOptions", intro.baseContainer, "Menu_Options", intro.ShowOptionsMenu);
            intro.multiplayerButton = TextButton("ButtonMultiplayer", intro.baseContainer, "Menu_Multiplayer", intro.ShowMultiplayerMenu).gameObject;
            TextButton("ButtonQuit", intro.baseContainer, "Menu_Quit", intro.OnQuit);
            intro.prologueSubtitle = Text("PrologueSubtitle", menu, "Menu_Prologue").gameObject;

            intro.socialCorner = Ui("SocialCorner", menu);
            // An empty text id leaves no label, so Acts reaches these buttons by name only.
            TextButton("ButtonUpdate", intro.socialCorner, "", intro.OnClickUpdate);
            intro.steamButton = TextButton("ButtonSteam", intro.socialCorner, "", intro.OnClickSteam).gameObject;
            TextButton("ButtonTwitter", intro.socialCorner, "", intro.OnClickTwitter);
            TextButton("ButtonYoutube", intro.socialCorner, "", intro.OnClickYoutube);

            intro.loadingContainer = Ui("LoadingContainer", menu);
            Text("Loading", intro.loadingContainer, "Menu_Loading");

            intro.optionsMenu = Ui("OptionsMenu", menu);
            OptionsPanel options = intro.optionsMenu.AddComponent<OptionsPanel>();
            options.tabsContent = new List<GameObject>();
            options.tabsButtons = new List<GameObject>();
            string[] tabs = { "General", "Graphics", "Controls" };
            for (int i = 0; i < tabs.Length; i++)
            {
                // Each lambda captures its own copy. Capturing i itself would give every tab the
                // loop's final value, 3.
                int tab = i;
                options.tabsButtons.Add(TextButton("Tab" + tabs[i], intro.optionsMenu, "Options_Tab_" + tabs[i], () => options.OnClickTab(tab)).gameObject);
                GameObject content = Ui("Content" + tabs[i], intro.optionsMenu);
                // One slider per tab, named e.g. "SettingGeneral", which "choose SettingGeneral
                // 0.5" sets.
                Ui("Setting" + tabs[i], content).AddComponent<Slider>();
                options.tabsContent.Add(content);
            }
            TextButton("TabLeft", intro.optionsMenu, "", options.OnTabLeft);
            TextButton("TabRight", intro.optionsMenu, "", options.OnTabRight);
            TextButton("ButtonBack", intro.optionsMenu, "Menu_Back", intro.ShowMainMenu);

            intro.multiplayerMenu = Ui("MultiplayerMenu", menu);
            TextButton("ButtonBack", intro.multiplayerMenu, "Menu_Back", intro.ShowMainMenu);

            // _text is a private field, so it is set by reflection.
            SetField(Ui("ConnectionError", menu).AddComponent<ConnectionErrorDisplayer>(), "_text", Ui("ErrorText", menu).AddComponent<TextMeshProUGUI>());

            intro.saveFilesContainer = Ui("SaveFilesContainer", menu);
            // BuildSaveFiles creates saveFileSelector and its join container, which the next two
            // lines read.
            BuildSaveFiles(intro, play);
            intro.multiplayerJoindCodeMenu = intro.saveFileSelector.joinContainer;
            BuildJoinAndNewsletter(intro, menu);

            menu.SetActive(true);
        }

        static void BuildSaveFiles(Intro intro, Button play)
        {
            GameObject container = intro.saveFilesContainer;
            // Starts hidden, so the selector is attached while inactive.
            container.SetActive(false);
            SaveFilesSelector selector = container.AddComponent<SaveFilesSelector>();
            intro.saveFileSelector = selector;

            selector.filesListContainer = Ui("FilesList", container);
            GameObject scroll = Ui("Scroll", selector.filesListContainer);
            ScrollRect scrollRect = scroll.AddComponent<ScrollRect>();
            selector.displayersContainer = Ui("Displayers", scroll);
            scrollRect.content = selector.displayersContainer.GetComponent<RectTransform>();
            scroll.AddComponent<ScrollRectAutoScroll>();
            selector.newGame = TextButton("ButtonNewGame", selector.filesListContainer, "Menu_NewGame", selector.OpenNewFile);
            TextButton("ButtonBack", selector.filesListContainer, "Menu_Back", intro.ShowMainMenu);
            selector.backEvent = new UnityEvent();
            // The back event returns to the main menu, as the back button does.
            selector.backEvent.AddListener(intro.ShowMainMenu);

            selector.joinContainer = Ui("JoinContainer", container);
            selector.codeInput = Ui("CodeInput", selector.joinContainer);
            selector.codeInput.AddComponent<TMP_InputField>();

            // The loading container is shown while a save loads.
            selector.toShowOnLoading = new List<GameObject> { intro.loadingContainer };
            // The template for each row of the save list.
            selector.prefabSaveDisplayer = BuildSaveDisplayerPrefab();
            // References to the project-wide actions, so the selector reads the same actions Acts
            // performs.
            selector.saveDeleteInput = Controls.Reference("SaveDelete");
            selector.saveDetailsInput = Controls.Reference("SaveDetails");
            selector.gamepadButtons = Ui("GamepadButtons", container);
            selector.gamepadButtonDelete = Text("GamepadDelete", selector.gamepadButtons, "Menu_Delete").gameObject;
            selector.gamepadButtonDetails = Text("GamepadDetails", selector.gamepadButtons, "Menu_Settings").gameObject;
            selector.gamepadButtonSelect = Text("GamepadSelect", selector.gamepadButtons, "Menu_Load").gameObject;

            GameObject settings = Ui("GameSettings", container);
            GameSettingsUi settingsUi = settings.AddComponent<GameSettingsUi>();
            settingsUi.titleText = Text("Title", settings, "");
            settingsUi.rowsContainer = Ui("Rows", settings);
            settingsUi.validateButton = TextButton("ButtonValidate", settings, "Menu_Validate", settingsUi.OnClickValidate);
            TextButton("ButtonBack", settings, "Menu_Back", selector.HideSettings);
            // The three presets; index 0, Standard, is the default set below.
            settingsUi.presets = new List<JsonableGameState>
            {
                Resources.Load<JsonableGameState>("GameSettings/Standard"),
                Resources.Load<JsonableGameState>("GameSettings/Chill"),
                Resources.Load<JsonableGameState>("GameSettings/Hardcore"),
            };
            // Hidden until shown, for example by OnShowGameSettings.
            settings.SetActive(false);

            // The new-game panel starts hidden and is built while inactive.
            selector.newGameContainer = Ui("NewGame", container);
            selector.newGameContainer.SetActive(false);
            SaveFilesCreateNew createNew = selector.newGameContainer.AddComponent<SaveFilesCreateNew>();
            createNew.saveFilesSelector = selector;
            createNew.newNameInput = Ui("NameInput", selector.newGameContainer).AddComponent<TMP_InputField>();
            createNew.dropDownPlanet = DropDown("DropDownPlanet", selector.newGameContainer);
            createNew.dropDownGameMode = DropDown("DropDownGameMode", selector.newGameContainer);
            createNew.settingsButton = TextButton("ButtonSettings", selector.newGameContainer, "Menu_Settings", createNew.OnShowGameSettings);
            createNew.createButton = TextButton("ButtonCreate", selector.newGameContainer, "Menu_Create", createNew.CreateNewFile);
            TextButton("ButtonBack", selector.newGameContainer, "Menu_Back", selector.AbortCreateNewFile);
            createNew.gameSettingsUi = settingsUi;
            createNew.standardGameSettingPreset = settingsUi.presets[0];
            createNew.planets = Resources.Load<PlanetList>("PlanetList");
        }

        /// <summary>One row of the save list: load (name, terraformation, mode), settings, delete with its confirmation.</summary>
        static GameObject BuildSaveDisplayerPrefab()
        {
            // The prefab needs its own RectTransform, like the UI objects Ui makes.
            GameObject prefab = GameObject.CreatePrefab("SaveFileDisplayer");
            prefab.AddComponent<RectTransform>();
            SaveFileDisplayer displayer = prefab.AddComponent<SaveFileDisplayer>();
            displayer.defaultContainer = Ui("ContentContainer", prefab);
            Button load = TextButton("ButtonLoad", displayer.defaultContainer, "", displayer.SelectSaveFile);
            displayer.loadButton = load.gameObject;
            displayer.nameText = Text("Name", load.gameObject, "");
            displayer.informationsText = Text("Informations", load.gameObject, "");
            displayer.gameModeText = Text("GameMode", load.gameObject, "");
            TextButton("ButtonSettings", displayer.defaultContainer, "Menu_Settings", displayer.OnClickSettings);
            // The delete icon and the confirmation sit directly on the row, outside the content
            // container.
            displayer.deleteIcon = TextButton("DeleteIcon", prefab, "Menu_Delete", displayer.TryToDeleteSaveFile).gameObject;
            displayer.confirmDeleteContainer = Ui("ConfirmDelete", prefab);
            Text("Question", displayer.confirmDeleteContainer, "Menu_Delete_Confirm");
            TextButton("ButtonConfirm", displayer.confirmDeleteContainer, "Menu_Delete", displayer.ConfirmDelete);
            displayer.deleteCancelButton = TextButton("ButtonCancel", displayer.confirmDeleteContainer, "Menu_Cancel", displayer.CancelDelete).gameObject;
            return prefab;
        }

        /// <summary>A drop-down as laid out when closed: its selectable holds a label, an arrow and a template.</summary>
        static UiDropDownAndHover DropDown(string name, GameObject parent)
        {
            GameObject root = Ui(name, parent);
            // Inactive while built, so the drop-down components' Awake and OnEnable run only after
            // dropdown, caption and description are set.
            root.SetActive(false);
            UiDropDownAndHover dropDown = root.AddComponent<UiDropDownAndHover>();
            dropDown.dropdown = Ui("Dropdown", root).AddComponent<TMP_Dropdown>();
            dropDown.dropdown.captionText = Ui("Label", dropDown.dropdown.gameObject).AddComponent<TextMeshProUGUI>();
            Ui("Arrow", dropDown.dropdown.gameObject);
            // The template stays inactive when the root is activated.
            Ui("Template", dropDown.dropdown.gameObject).SetActive(false);
            dropDown.descriptionText = Text("Description", root, "");
            root.SetActive(true);
            return dropDown;
        }

        static GameObject Ui(string name, GameObject parent)
        {
            GameObject gameObject = new GameObject(name);
            // Adding a RectTransform replaces the plain Transform. With a null parent the object
            // stays at the scene root.
            gameObject.AddComponent<RectTransform>();
            if (parent != null)
            {
                // false keeps the local position, rotation and scale instead of preserving world
                // values.
                gameObject.transform.SetParent(parent.transform, false);
            }
            return gameObject;
        }

        static TextMeshProUGUI Text(string name, GameObject parent, string textId)
        {
            GameObject gameObject = Ui(name, parent);
            TextMeshProUGUI text = gameObject.AddComponent<TextMeshProUGUI>();
            // An empty text id is still set, as for unlabeled buttons and row texts.
            gameObject.AddComponent<LocalizedText>().textId = textId;
            return text;
        }

        static Button TextButton(string name, GameObject parent, string textId, UnityAction onClick)
        {
            GameObject gameObject = Ui(name, parent);
            Button button = gameObject.AddComponent<Button>();
            button.onClick.AddListener(onClick);
            // The label is a child named "Text". Because Acts' click check looks in parents, a
            // found label still reaches its button.
            Text("Text", gameObject, textId);
            return button;
        }

        static MeshRenderer Renderer(string name, GameObject parent)
        {
            // No RectTransform here, and parent must not be null.
            GameObject gameObject = new GameObject(name);
            gameObject.transform.SetParent(parent.transform, false);
            MeshRenderer renderer = gameObject.AddComponent<MeshRenderer>();
            renderer.sharedMaterials = new[] { new Material((Shader)null) };
            return renderer;
        }

        /// <summary>What the inspector does for a private serialized field.</summary>
        static void SetField(object target, string field, object value)
        {
            // Only a non-public instance field visible on the target's own type is found. A wrong
            // name makes GetField return null and the call throw.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
