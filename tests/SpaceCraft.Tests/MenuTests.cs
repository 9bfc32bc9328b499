/*
 * Tests for the main menu of the Intro scene: navigation, the save list, new and custom games,
 * deleting saves, settings, option tabs and the language choice. Each test starts from Game.Reset
 * in the constructor, may write save files as hand-built JSON, and then loads the menu with
 * StartIntro. From then on, any error or exception logged is collected and fails the test when
 * Dispose runs. Input goes through Act commands. Links, folders and unmatched clicks are checked
 * by capturing what is written to the console. The save list is read from the children of the save
 * selector's container.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SpaceCraft.Example;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace SpaceCraft.Tests
{
    /// <summary>
    /// The main menu through the Intro scene as the example builds it.
    /// </summary>
    public class MenuTests : System.IDisposable
    {
        /// <summary>
        /// Messages of the errors and exceptions logged since StartIntro, asserted empty at
        /// Dispose.
        /// </summary>
        readonly List<string> _exceptions = new List<string>();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with a reset game.
        /// </summary>
        public MenuTests() => Game.Reset();

        /// <summary>
        /// The handler is removed before the assertion, so a failing test does not leave it
        /// attached for the next test.
        /// </summary>
        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Assert.True(_exceptions.Count == 0, string.Join("\n", _exceptions));
        }

        void OnLog(string message, string stackTrace, LogType type)
        {
            // Warnings and plain logs are not collected.
            if (type == LogType.Exception || type == LogType.Error)
            {
                _exceptions.Add(message);
            }
        }

        /// <summary>Loads the menu as the host does; from here on, an exception or error logged fails the test.</summary>
        Intro StartIntro()
        {
            // The handler is attached before the scene loads, so errors raised while loading count
            // too.
            Application.logMessageReceived += OnLog;
            return Session.StartIntro();
        }

        /// <summary>
        /// Builds a minimal save by concatenation. Hardcore gets DeleteSaveFile as its death
        /// consequence and any other mode gets DropSomeItems. Oxygen and heat go into worldState as
        /// plain numbers.
        /// </summary>
        static void WriteSave(string fileName, string mode, string displayName, float oxygen, float heat)
        {
            File.WriteAllText(SavePath(fileName),
                "{\n\"gameState\":{\"saveDisplayName\":\"" + displayName + "\",\"planetId\":\"Prime\",\"gameMode\":\"" + mode + "\",\"dyingConsequencesLabel\":\"" + (mode == "Hardcore" ? "DeleteSaveFile" : "DropSomeItems") + "\"},\n"
                + "\"worldState\":{\"unitOxygenLevel\":" + oxygen + ",\"unitHeatLevel\":" + heat + "}\n}\n");
        }

        /// <summary>
        /// Opens the save list from the main menu. The three frames let the displayers be created
        /// before they are read.
        /// </summary>
        static List<SaveFileDisplayer> OpenSaveList(Intro intro)
        {
            Act("click ButtonPlay");
            Game.Frames(3);
            return Displayers(intro);
        }

        /// <summary>
        /// One entry per child of the displayers container, in child order.
        /// </summary>
        static List<SaveFileDisplayer> Displayers(Intro intro)
        {
            var list = new List<SaveFileDisplayer>();
            Transform container = intro.saveFileSelector.displayersContainer.transform;
            for (int i = 0; i < container.childCount; i++)
            {
                list.Add(container.GetChild(i).GetComponent<SaveFileDisplayer>());
            }
            return list;
        }

        /// <summary>
        /// Matches on the shown name, which is the display name when it is set. Returns null when
        /// no entry matches.
        /// </summary>
        static SaveFileDisplayer Named(Intro intro, string name) => Displayers(intro).Find(d => d.nameText.text == name);

        /// <summary>
        /// Runs the action with Console.Out redirected into a StringWriter, restores the previous
        /// writer, and returns all text written in between.
        /// </summary>
        static string Url(System.Action action)
        {
            var output = new StringWriter();
            var previous = System.Console.Out;
            System.Console.SetOut(output);
            action();
            System.Console.SetOut(previous);
            return output.ToString();
        }

        [Fact]
        public void StartShowsTheTranslatedMainMenu()
        {
            Intro intro = StartIntro();

            Assert.True(intro.baseContainer.activeSelf);
            Assert.False(intro.saveFilesContainer.activeSelf);
            Assert.False(intro.optionsMenu.activeSelf);
            Assert.False(intro.prologueSubtitle.activeSelf);
            Assert.False(intro.steamButton.activeSelf);
            Assert.Equal("Play", intro.baseContainer.transform.Find("ButtonPlay/Text").GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void AServer1SaveIsOpenedStraightAway()
        {
            // A save named Server-1 is loaded as soon as the menu starts, without any click; its
            // empty display name does not matter.
            WriteSave("Server-1", "Standard", "", 0, 0);
            StartIntro();

            Assert.Equal("Server-1", Managers.GetManager<SavedDataHandler>().GetCurrentSaveFileName());
            Assert.Equal(GameConfig.mainSceneName, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void MenuNavigationLinksHoverAndSaveFolder()
        {
            Intro intro = StartIntro();

            Act("click ButtonOptions");
            Assert.True(intro.optionsMenu.activeSelf);
            Assert.False(intro.baseContainer.activeSelf);
            Act("click ButtonBack");
            Assert.True(intro.baseContainer.activeSelf);
            Act("click ButtonMultiplayer");
            Assert.True(intro.multiplayerMenu.activeSelf);
            Act("click ButtonBack");
            // Opening the link only writes its address to the console, so the captured text is
            // what is checked.
            Assert.Contains("twitter.com/ExampleStudio", Url(() => Act("click ButtonTwitter")));
            // An unknown click target is reported on the console by name, and "hover Quit" grows
            // ButtonQuit to 1.05 of its scale.
            Assert.Contains("Nothing to click: Nowhere", Url(() => Act("click Nowhere", "hover Quit")));
            Assert.Equal(1.05f, intro.baseContainer.transform.Find("ButtonQuit").localScale.x, 3);
            Act("click ButtonPlay");
            Assert.True(intro.saveFilesContainer.activeSelf);
            // F1 in the save list writes the persistent data path, where the saves are kept.
            Assert.Contains(Application.persistentDataPath, Url(() => Act("press PressF1")));

            Act("click Back", "click ButtonQuit");
            Assert.True(EngineLoop.QuitRequested);
        }

        [Fact]
        public void SavesAreListedWithTheirValues()
        {
            WriteSave("Standard-1", "Standard", "", 150000, 50000);
            WriteSave("Hardcore-1", "Hardcore", "My colony", 10, 5);
            Intro intro = StartIntro();

            List<SaveFileDisplayer> displayers = OpenSaveList(intro);

            // Two saves were written, so exactly two displayers are listed.
            Assert.Equal(2, displayers.Count);
            SaveFileDisplayer standard = Named(intro, "Standard-1");
            Assert.Equal("Standard", standard.gameModeText.text);
            // Oxygen 150000 and heat 50000 add to 200000, shown as "200.00 kTi".
            Assert.Equal("200.00 kTi", standard.informationsText.text);
            // The Hardcore save is listed by its display name "My colony", while the Standard
            // save, with an empty display name, is listed by its file name.
            Assert.Equal("Hardcore", Named(intro, "My colony").gameModeText.text);

            Act("hover Standard-1");
            // Hovering a save makes the intro planet's first material show water.
            Assert.Equal(1f, Object.FindFirstObjectByType<IntroChangePlanet>().planet.sharedMaterials[0].GetFloat("_EnableWater"));
        }

        [Fact]
        public void CreateANewGame()
        {
            Intro intro = StartIntro();
            OpenSaveList(intro);
            SaveFilesSelector selector = intro.saveFileSelector;

            Act("click New game");
            SaveFilesCreateNew createNew = selector.newGameContainer.GetComponent<SaveFilesCreateNew>();
            Assert.True(selector.newGameContainer.activeSelf);
            // With no saves yet, the proposed name is the mode followed by "-1". Switching to
            // Hardcore renames it to "Hardcore-1".
            Assert.Equal("Standard-1", createNew.newNameInput.text);

            Act("choose DropDownGameMode Hardcore");
            Assert.Equal("Hardcore-1", createNew.newNameInput.text);
            Act("click Create");

            JsonableGameState saved = ScriptableObject.CreateInstance<JsonableGameState>();
            // The gameState section is read back from the file the Create click wrote.
            Assert.True(JSONExport.ReadSectionOverwrite("Hardcore-1", "gameState", saved));
            Assert.Equal(DataConfig.GameSettingMode.Hardcore, saved.gameMode);
            Assert.Equal("Prime", saved.planetId);
            Assert.Equal("Hardcore-1", saved.saveDisplayName);
            Assert.Equal("Hardcore-1", Assert.Single(Displayers(intro)).nameText.text);
            Assert.True(selector.filesListContainer.activeSelf);
        }

        [Fact]
        public void ACustomGameSetInItsPanelKeepsItsModifierDeathAndRandomOres()
        {
            // The panel is set with a gauge drain modifier of 2, no death consequence, and
            // randomized mineables.
            StartCustom("choose modifierGaugeDrain 2", "choose dyingConsequencesLabel None", "click randomizeMineables");
            JsonableGameState settings = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings();
            Assert.Equal(2f, settings.GetModifierGaugeDrain());
            Assert.Equal(DataConfig.GameSettingDyingConsequences.None, settings.GetDyingConsequences());

            // Veins far apart get their ores from their places, not the same one everywhere.
            List<MachineGenerationGroupVein> veins = new List<MachineGenerationGroupVein>();
            // Sixteen veins, each 37 along x and 53 along z from the one before, from (100, -2,
            // 200) up to (655, -2, 995). Each is configured with Iron alone.
            for (int i = 0; i < 16; i++)
            {
                MachineGenerationGroupVein vein = new GameObject("FarVein").AddComponent<MachineGenerationGroupVein>();
                vein.transform.position = new Vector3(100 + 37 * i, -2, 200 + 53 * i);
                vein.groups = new List<GroupData> { Resources.Load<GroupData>("GroupsData/Iron") };
                veins.Add(vein);
            }
            Game.Frames(3);
            // After randomizing, exactly two different ores appear among the sixteen veins.
            Assert.Equal(2, veins.Select(vein => vein.GetGroups()[0].id).Distinct().Count());
        }

        [Fact]
        public void DeleteASaveAfterConfirmationWithMouseAndGamepad()
        {
            WriteSave("Standard-1", "Standard", "", 0, 0);
            WriteSave("Standard-2", "Standard", "", 0, 0);
            Intro intro = StartIntro();
            OpenSaveList(intro);

            Act("click DeleteIcon");
            // The clicked displayer is found by its open confirmation, not by name. The other save
            // is then the one that must survive.
            SaveFileDisplayer first = Displayers(intro).Find(displayer => displayer.confirmDeleteContainer.activeSelf);
            string deleted = first.nameText.text, kept = deleted == "Standard-1" ? "Standard-2" : "Standard-1";
            Assert.True(File.Exists(SavePath(deleted)));
            Act("click ButtonConfirm");
            Assert.False(File.Exists(SavePath(deleted)));
            Game.Frames(1);
            // The list is rebuilt one frame after the file is deleted.
            Assert.Single(Displayers(intro));

            SaveFileDisplayer second = Named(intro, kept);
            // With the load button selected, the SaveDelete press acts on that save, as a gamepad
            // would.
            EventSystem.current.SetSelectedGameObject(second.loadButton);
            Act("press SaveDelete");
            Assert.True(second.confirmDeleteContainer.activeSelf);
            Act("press Cancel");
            Assert.False(second.confirmDeleteContainer.activeSelf);
            // Cancelling the gamepad confirmation keeps the file.
            Assert.True(File.Exists(SavePath(kept)));
        }

        [Fact]
        public void ViewASavesSettings()
        {
            WriteSave("Hardcore-1", "Hardcore", "My colony", 0, 0);
            Intro intro = StartIntro();
            OpenSaveList(intro);
            // The settings panel is found while still inactive, before it is opened.
            GameSettingsUi settingsUi = Object.FindAnyObjectByType<GameSettingsUi>(FindObjectsInactive.Include);

            Act("click ButtonSettings");
            Assert.True(settingsUi.gameObject.activeSelf);
            Assert.False(intro.saveFileSelector.filesListContainer.activeSelf);
            Assert.Equal("My colony", settingsUi.titleText.text);
            // "DeleteSaveFile" comes from WriteSave's Hardcore branch.
            Assert.Equal("On death : DeleteSaveFile", settingsUi.rowsContainer.transform.Find("dyingConsequencesLabel").GetComponent<TextMeshProUGUI>().text);
            // The validate button is hidden, so an existing save's settings are shown without
            // being changeable.
            Assert.False(settingsUi.validateButton.gameObject.activeSelf);
            Act("click ButtonBack");
            Assert.False(settingsUi.gameObject.activeSelf);

            EventSystem.current.SetSelectedGameObject(Named(intro, "My colony").loadButton);
            Act("press SaveDetails");
            Assert.True(settingsUi.gameObject.activeSelf);
            Act("press Cancel");
            Assert.False(settingsUi.gameObject.activeSelf);
            Assert.True(intro.saveFileSelector.filesListContainer.activeSelf);
        }

        [Fact]
        public void OptionsTabs()
        {
            Intro intro = StartIntro();
            Act("click ButtonOptions");
            Game.Frames(1);
            OptionsPanel options = intro.optionsMenu.GetComponent<OptionsPanel>();

            // Tab 0 is open first. TabControls opens tab 2 and makes its own button
            // non-interactable while it is shown.
            Assert.True(options.tabsContent[0].activeSelf);
            Act("click TabControls");
            Assert.True(options.tabsContent[2].activeSelf);
            Assert.False(options.tabsContent[0].activeSelf);
            Assert.False(options.tabsButtons[2].GetComponent<Selectable>().interactable);
            // TabLeft steps from tab 2 to tab 1, and TabRight steps back to tab 2.
            Act("click TabLeft");
            Assert.True(options.tabsContent[1].activeSelf);
            Assert.False(options.tabsContent[2].activeSelf);
            Act("click TabRight");
            Assert.True(options.tabsContent[2].activeSelf);
            Assert.False(options.tabsContent[1].activeSelf);
        }

        [Fact]
        public void TheChosenLanguageIsShownAndSwitched()
        {
            // Language index 1 in the stored options picks "french", the second identifier in the
            // list.
            PlayerPrefs.SetString("GeneralOption", "{\"language\":1}");
            Intro intro = StartIntro();
            LocalizedText play = intro.baseContainer.transform.Find("ButtonPlay/Text").GetComponent<LocalizedText>();

            Assert.Equal(new List<string> { "english", "french" }, Localization.GetLangagesIdentifiers());
            Assert.Equal("Jouer", play.GetComponent<TextMeshProUGUI>().text);
            // Changing the text id alone is not enough; UpdateTranslation is called to refresh the
            // shown text.
            play.ChangeTextId("Menu_Quit");
            play.UpdateTranslation();
            Assert.Equal("Quitter", play.GetComponent<TextMeshProUGUI>().text);
            Localization.SetLangage("english");
            play.UpdateTranslation();
            Assert.Equal("Quit", play.GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void AStoredLanguagePastTheListFallsBackToTheFirst()
        {
            // Index 7 is past the two languages, so the menu is shown in the first one, English.
            PlayerPrefs.SetString("GeneralOption", "{\"language\":7}");
            Intro intro = StartIntro();

            Assert.Equal("Play", intro.baseContainer.transform.Find("ButtonPlay/Text").GetComponent<TextMeshProUGUI>().text);
        }

        [Fact]
        public void ACorruptedSaveIsFlaggedAndOpensTheHelpPage()
        {
            // The JSON is cut off mid-value, so the file cannot be parsed.
            File.WriteAllText(SavePath("Broken"), "{\"gameState\":{\"saveDisplayName\":");
            Intro intro = StartIntro();
            OpenSaveList(intro);

            SaveFileDisplayer broken = Named(intro, "Broken");
            Assert.Equal("This save file is corrupted", broken.informationsText.text);
            // Loading a corrupted save prints the help page address and stays in the Intro scene.
            Assert.Contains(GameConfig.CorruptedFileUrl, Url(() => Act("click ButtonLoad")));
            Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TheHiddenAutosaveIsNotListed()
        {
            WriteSave("Standard-1", "Standard", "", 0, 0);
            // A save under the hidden identifier is written but must not be one of the listed
            // entries.
            WriteSave(GameConfig.saveHiddenIdentifier, "Standard", "", 0, 0);
            Intro intro = StartIntro();

            Assert.Equal("Standard-1", Assert.Single(OpenSaveList(intro)).nameText.text);
        }
    }
}
