/*
 * Checks that a session started from the menu comes up whole. Each test resets the game and opens
 * the intro scene, makes a save with menu clicks, then loads it by clicking its row. The tests
 * then assert on the main scene, host networking, planet, player, settings and world units.
 * LoadSaveWithMenu polls PlanetLoaded frame by frame up to a cap, skips the intro video, and lets
 * the session settle. Some tests change the save between creating and loading it, either by
 * rewriting its game state or by letting the autosave write it.
 */
using System.Text;
using SpaceCraft.Example;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace SpaceCraft.Tests
{
    /// <summary>
    /// The session: a save made and loaded through the menu starts the main scene as the example builds it.
    /// </summary>
    public class SessionTests
    {
        /// <summary>Loads the save with its row of the menu's list and runs until the planet is loaded and the player is freed.</summary>
        static void LoadSaveWithMenu(Intro intro, string saveName)
        {
            ClickLoad(intro, saveName);
            // Stops as soon as the planet reports loaded, and gives up after 600 frames. With an
            // unknown planet id the planet never loads, so all 600 frames run and the code below
            // carries on regardless.
            for (int i = 0; i < 600 && !PlanetLoaded(); i++)
            {
                Game.Frames(1);
            }
            // A save's first session opens on the intro video, which freezes time until it is skipped.
            if (PlanetLoaded())
            {
                // The skip is sent only after a successful load. If the load failed and the
                // session fell back to the Intro scene, no key is pressed.
                Act("press SkipIntro");
            }
            // These 90 frames run whether or not the planet loaded, so callers read the state
            // after the skip has taken effect.
            Game.Frames(90);
        }

        /// <summary>
        /// PlanetLoader is null-checked before GetIsLoaded is called, because while the intro scene
        /// is active the manager may not exist yet.
        /// </summary>
        static bool PlanetLoaded() => SceneManager.GetActiveScene().name == GameConfig.mainSceneName && Managers.GetManager<PlanetLoader>() != null && Managers.GetManager<PlanetLoader>().GetIsLoaded();

        /// <summary>
        /// The save name is the mode's enum name plus "-1", matching the name CreateSave gives. For
        /// example, Chill loads "Chill-1".
        /// </summary>
        static void StartSessionWithMenu(DataConfig.GameSettingMode mode)
        {
            Game.Reset();
            Intro intro = StartIntro();
            CreateSave(intro, mode);
            LoadSaveWithMenu(intro, mode + "-1");
        }

        [Fact]
        public void ASaveLoadedFromTheMenuStartsTheSession()
        {
            Game.Reset();
            // Writes the server config into the persistent data folder before the intro starts.
            // The host name and port 7790 asserted below show that the session read it.
            System.IO.File.WriteAllText(System.IO.Path.Combine(Application.persistentDataPath, "Server.conf"), "{\"hostPlayerName\":\"Ada\",\"hostPort\":7790}");
            Intro intro = StartIntro();
            CreateSave(intro, DataConfig.GameSettingMode.Standard);
            LoadSaveWithMenu(intro, "Standard-1");

            Assert.Equal(GameConfig.mainSceneName, SceneManager.GetActiveScene().name);
            // The session runs as the network host, and the transport's port comes from the config
            // file written above.
            Assert.True(NetworkManager.Singleton.IsHost);
            Assert.Equal(7790, NetworkManager.Singleton.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().ConnectionData.Port);
            Assert.Equal("Ada", Managers.GetManager<SavedDataHandler>().localPlayerName);
            Assert.True(PlanetLoaded());
            Assert.Equal("Prime", Managers.GetManager<PlanetLoader>().GetPlanetData().GetPlanetId());
            Assert.True(SceneManager.GetSceneByName("Prime").isLoaded);
            PlayerMainController player = Player;
            Assert.NotNull(player);
            Assert.Equal(12, player.GetPlayerBackpack().GetInventory().GetSize());
            Assert.NotNull(player.GetPlayerEquipment().GetInventory());
            Assert.True(player.GetPlayerCanAct().GetCanMove());
            Assert.True(Managers.GetManager<WorldUnitsHandler>().AreUnitsInited());
        }

        [Fact]
        public void TheReadmeSessionPastedAtTheStartCraftsABottle()
        {
            string folder = System.AppContext.BaseDirectory;
            // Walks up from the test binary's folder, one parent at a time, until a folder with
            // README.md is found.
            while (!System.IO.File.Exists(System.IO.Path.Combine(folder, "README.md")))
            {
                folder = System.IO.Path.GetDirectoryName(folder);
            }
            string readme = System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "README.md"));
            // Splitting on the code fence puts the text of the first fenced block at index 1.
            string session = readme.Split("```")[1];
            Game.Reset();
            StartIntro();

            // Each non-empty, trimmed line of the block becomes one act, performed in order from
            // the intro scene. The session must create a Chill game and craft the bottle entirely
            // through these acts.
            Act(session.Split('\n', System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries));
            Assert.Equal(new[] { "WaterBottle1" }, Ids(Backpack()));
            Assert.Equal(DataConfig.GameSettingMode.Chill, Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetGameMode());
        }

        [Fact]
        public void TheAutosavedWorldIsLoadedAgain()
        {
            StartSessionWithMenu(DataConfig.GameSettingMode.Standard);
            GameObject placed = null;
            // The result callback captures the container's game object, which is used below to
            // reach its world object. The moss rocket on the next line needs no callback.
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Container1"), new Vector3(5, 0, 7), Quaternion.identity, result: go => placed = go);
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("RocketMoss1"), new Vector3(-5, 0, 3), Quaternion.identity);
            WorldObject container = placed.GetComponent<WorldObjectAssociated>().GetWorldObject();
            Add("Iron", InventoryOf(container));
            Add("Seed0", InventoryOf(container));

            // Runs ceil(601 / Time.maximumDeltaTime) frames, each using the largest step Unity
            // allows. This covers 601 seconds of game time in as few frames as possible, so the
            // autosave has time to happen.
            Seconds(601, Time.maximumDeltaTime);

            Assert.True(JSONExport.SaveFileExists(GameConfig.saveHiddenIdentifier));
            JsonableWorldState saved = JSONExport.ReadSection<JsonableWorldState>("Standard-1", JSONExport.SectionWorldState);
            // The saved plants level is read before reloading. The last assert can then require
            // the loaded value to be no lower than it and at most 100 above it.
            Assert.InRange(saved.unitPlantsLevel, 5000f, 6100f);
            // Reloads through a fresh intro scene. The container keeps its id, so it can be looked
            // up again after the load.
            LoadSaveWithMenu(StartIntro(), "Standard-1");

            WorldObject loaded = WorldObjectsHandler.Instance.GetWorldObjectViaId(container.GetId());
            Assert.Equal(new Vector3(5, 0, 7), loaded.GetPosition());
            Assert.Equal(new Vector3(5, 0, 7), loaded.GetGameObject().transform.position);
            Assert.Equal(new[] { "Iron", "Seed0" }, Ids(InventoryOf(loaded)));
            // The reloaded game object's InventoryAssociated must point at the same inventory id
            // that the world object links to.
            Assert.Equal(loaded.GetLinkedInventoryId(), loaded.GetGameObject().GetComponent<InventoryAssociated>().GetInventoryId());
            Assert.InRange(Managers.GetManager<WorldUnitsHandler>().GetUnit(DataConfig.WorldUnitType.Plants).GetValue(), saved.unitPlantsLevel, saved.unitPlantsLevel + 100f);
        }

        [Fact]
        public void AVersionMismatchIsRefused()
        {
            StartSessionWithMenu(DataConfig.GameSettingMode.Standard);
            var response = new NetworkManager.ConnectionApprovalResponse();
            // The approval callback fills in the response it is given. The ASCII payload carries a
            // version string unlike the game's, so the request is refused with the mismatch reason
            // key.
            NetworkManager.Singleton.ConnectionApprovalCallback(new NetworkManager.ConnectionApprovalRequest { Payload = Encoding.ASCII.GetBytes("0.0.0-other|0") }, response);
            Assert.False(response.Approved);
            Assert.Equal("MENU_Network_Error_version_mismatch", response.Reason);
        }

        [Fact]
        public void AnUnknownPlanetDisconnects()
        {
            Game.Reset();
            Intro intro = StartIntro();
            CreateSave(intro);
            // Rewrites planetId inside the save before it is loaded. The assert below expects the
            // session to fall back to the Intro scene.
            ChangeGameState("Standard-1", gameState => gameState.planetId = "Unknown");

            LoadSaveWithMenu(intro, "Standard-1");

            Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AManagerCreatedLaterIsFound()
        {
            StartSessionWithMenu(DataConfig.GameSettingMode.Standard);
            // Before the new object exists, no WaterVolume manager is found. Once an object tagged
            // "Manager" is created later, GetManager returns its component, so lookups pick up
            // managers added after the session started.
            Assert.Null(Managers.GetManager<WaterVolume>());

            GameObject late = new GameObject("LateManager");
            late.tag = "Manager";
            WaterVolume manager = late.AddComponent<WaterVolume>();

            Assert.Same(manager, Managers.GetManager<WaterVolume>());
            // GetManager and FindFirstObjectByType must return the same GameSettingsHandler
            // instance.
            Assert.Same(Managers.GetManager<GameSettingsHandler>(), Object.FindFirstObjectByType<GameSettingsHandler>());
        }

        [Fact]
        public void SettingsAndGaugeRatesFollowTheSave()
        {
            StartSessionWithMenu(DataConfig.GameSettingMode.Chill);

            JsonableGameState settings = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings();
            Assert.Equal(DataConfig.GameSettingMode.Chill, settings.GetGameMode());
            // Each expected value is a base rate times the Chill mode's factor. The factor is 0.5
            // on oxygen, thirst and the drill's energy draw, and 1.5 on the drill's pressure. The
            // wind turbine's 1.2 energy gets no factor. The final argument is the number of
            // decimal places compared.
            Assert.Equal(-1.9f * 0.5f, GaugesConsumptionHandler.GetOxygenConsumptionRate(), 4);
            Assert.Equal(-0.13f * 0.5f, GaugesConsumptionHandler.GetThirstConsumptionRate(), 4);
            GroupConstructible drill = (GroupConstructible)GroupsHandler.GetGroupViaId("Drill1");
            Assert.Equal(-0.5f * 0.5f, drill.GetGroupUnitGeneration(DataConfig.WorldUnitType.Energy), 4);
            Assert.Equal(0.2f * 1.5f, drill.GetGroupUnitGeneration(DataConfig.WorldUnitType.Pressure), 4);
            Assert.Equal(1.2f, ((GroupConstructible)GroupsHandler.GetGroupViaId("WindTurbine1")).GetGroupUnitGeneration(DataConfig.WorldUnitType.Energy), 4);
        }
    }
}
