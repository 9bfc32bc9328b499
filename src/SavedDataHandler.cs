/*
 * Reads and writes save files in named sections through JSONExport, and passes each section to the
 * handler that owns it. Menu code calls GetSavedDataInfos to preview a save. On the host,
 * LoadSavedData fills the world, and players added afterwards get their saved or new state from
 * LoadPlayerState. SaveWorldData later collects the same sections back into the file. Player
 * states live in one list that is loaded, extended for new players, updated with positions on save
 * and written whole.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The chosen save and the join details outlive the menu scene: they are kept across scene loads for the
    /// session scene's handler. The "saved data" getters reflect the save read last.
    /// </summary>
    public class SavedDataHandler : MonoBehaviour
    {
        /// <summary>
        /// These are static, so the values belong to the type and outlive this component and any
        /// instance created in the next scene.
        /// </summary>
        private static string _saveFileName;
        private static string _serverJoinAddress = "";
        private static string _localPlayerName;
        private static int _sessionId;
        private static ulong _hostId;

        /// <summary>
        /// Instance properties over the statics, so every instance reads and writes the same
        /// values.
        /// </summary>
        public string saveFileName { get => _saveFileName; set => _saveFileName = value; }
        public string serverJoinAddress { get => _serverJoinAddress; set => _serverJoinAddress = value; }
        public string localPlayerName { get => _localPlayerName; set => _localPlayerName = value; }
        public int sessionId { get => _sessionId; set => _sessionId = value; }
        public ulong hostId { get => _hostId; set => _hostId = value; }

        /// <summary>
        /// Only GetSavedDataInfos sets these two fields. SaveWorldData reuses the world state as
        /// the base of the next write.
        /// </summary>
        private JsonableGameState _savedGameState;
        private JsonableWorldState _savedWorldState;
        private bool _savedInfosCorrupted;
        /// <summary>
        /// Starts empty, so when no save has been loaded every player gets a new state.
        /// </summary>
        private List<JsonablePlayerState> _lastLoadedPlayerData = new List<JsonablePlayerState>();

        public void SetSaveFileName(string fileName)
        {
            saveFileName = fileName;
        }

        public string GetCurrentSaveFileName()
        {
            return saveFileName;
        }

        /// <summary>
        /// Reads a save's settings and world state. A file that is not valid JSON or lacks its settings is
        /// flagged corrupted and gets blank settings.
        /// </summary>
        public void GetSavedDataInfos(string fileName)
        {
            // A fresh instance for each read, filled in place by the overwrite read below.
            _savedGameState = ScriptableObject.CreateInstance<JsonableGameState>();
            // Cleared first, so a failed read cannot leave the world state of an earlier file
            // behind.
            _savedWorldState = null;
            try
            {
                // A false return from the overwrite read marks the file as corrupted, but reading
                // continues.
                _savedInfosCorrupted = !JSONExport.ReadSectionOverwrite(fileName, JSONExport.SectionGameState, _savedGameState);
                _savedWorldState = JSONExport.ReadSection<JsonableWorldState>(fileName, JSONExport.SectionWorldState);
                // Converted after reading, so callers see the new format with its enum values
                // filled in.
                _savedGameState.ConvertOldFormatToNew();
                _savedGameState.ConvertStringsToEnum();
            }
            catch (Exception)
            {
                // If the exception came after the world state was read, that world state stays
                // while the settings go blank.
                _savedInfosCorrupted = true;
                _savedGameState = ScriptableObject.CreateInstance<JsonableGameState>();
            }
        }

        public bool GetSavedDataInfosCorrupted()
        {
            return _savedInfosCorrupted;
        }

        public DataConfig.GameSettingMode GetSavedDataInfosMode()
        {
            return _savedGameState.GetGameMode();
        }

        public JsonableGameState GetSavedDataJsonableGameState()
        {
            return _savedGameState;
        }

        /// <summary>
        /// The terraformation index of the save read last: oxygen, heat, pressure and the biomass (plants,
        /// insects, animals) added up; null when the save has no world state.
        /// </summary>
        public WorldUnit GetSavedDataTerraformUnit()
        {
            // A corrupted save returns null even when its world state was read.
            if (_savedInfosCorrupted || _savedWorldState == null)
            {
                return null;
            }
            WorldUnit terraformation = new WorldUnit(DataConfig.WorldUnitType.Terraformation);
            // The six levels are simply added: 100 + 50 + 20 + 10 + 5 + 1 gives a total of 186.
            terraformation.SetCurrentTotalValue(_savedWorldState.unitOxygenLevel + _savedWorldState.unitHeatLevel + _savedWorldState.unitPressureLevel
                + _savedWorldState.unitPlantsLevel + _savedWorldState.unitInsectsLevel + _savedWorldState.unitAnimalsLevel);
            return terraformation;
        }

        /// <summary>
        /// The host reads the save into the session: game settings (with the groups' generation modifiers), world units,
        /// world objects, inventories, player states; the placed world objects are then put in the world. A client gets the
        /// world from its host.
        /// </summary>
        public void LoadSavedData()
        {
            // Without a chosen save, the method returns before touching any handler.
            if (string.IsNullOrEmpty(saveFileName))
            {
                return;
            }
            GetSavedDataInfos(saveFileName);
            GameSettingsHandler gameSettingsHandler = Managers.GetManager<GameSettingsHandler>();
            // The settings receive both the object and its JSON text. They are set before the
            // group generation modifiers are applied from them.
            gameSettingsHandler.InitGameSettings(_savedGameState, JsonUtility.ToJson(_savedGameState));
            gameSettingsHandler.ChangeGenerationForGroups();
            // A missing world state section falls back to a default one, both here and for the
            // tokens and seed below.
            Managers.GetManager<WorldUnitsHandler>().CreateAndSetUnits(_savedWorldState ?? new JsonableWorldState());
            WorldObjectsHandler.Instance.SetAllWorldObjects(JSONExport.ReadSectionList<JsonableWorldObject>(saveFileName, JSONExport.SectionWorldObjects).ConvertAll(worldObject => worldObject.ToWorldObject()));
            InventoriesHandler.Instance.SetAllInventories(JSONExport.ReadSectionList<JsonableInventory>(saveFileName, JSONExport.SectionInventories).ConvertAll(inventory => inventory.ToInventory()));
            // Kept for LoadPlayerState, so players added after this load find their saved state by
            // id.
            _lastLoadedPlayerData = JSONExport.ReadSectionList<JsonablePlayerState>(saveFileName, JSONExport.SectionPlayerStates);
            // Placement happens only after every world object and inventory has been set.
            WorldObjectsHandler.Instance.PlaceAllWorldObjects();
            StoryEventsHandler storyEventsHandler = Managers.GetManager<StoryEventsHandler>();
            // Events whose id no longer matches a known story event are dropped.
            storyEventsHandler.SetTriggeredEvents(JSONExport.ReadSectionList<JsonableStoryEvent>(saveFileName, JSONExport.SectionStoryEvents).ConvertAll(storyEvent => storyEventsHandler.GetStoryEventDataViaId(storyEvent.id)).FindAll(storyEvent => storyEvent != null));
            Managers.GetManager<TerrainVisualsHandler>().StoreTerrainDataFromDb(JSONExport.ReadSectionList<JsonableTerrainLayer>(saveFileName, JSONExport.SectionTerrainLayers));
            JsonableWorldState worldState = _savedWorldState ?? new JsonableWorldState();
            Managers.GetManager<WorldInstanceHandler>().GetOpenedWorldInstanceData().seed = worldState.openedWorldInstanceSeed;
            ProceduralInstancesHandler.Instance.DeserializeInstances(JSONExport.ReadSectionList<JsonableProceduralInstance>(saveFileName, JSONExport.SectionProceduralInstances));
            MessagesHandler.Instance.SetReceivedMessages(JSONExport.ReadSectionList<Message>(saveFileName, JSONExport.SectionMessages));
            TokensHandler.Instance.SetTotalTokens(worldState.terraTokens);
            TokensHandler.Instance.SetAllTimeTokensNumber(worldState.allTimeTerraTokens);
            TokensHandler.Instance.SetIsTradingActivated(worldState.tradingActivated);
            // The ids are stored as one comma-separated list. Empty entries are skipped, so "a,,b"
            // gives a and b, and an empty or missing list unlocks nothing.
            foreach (string groupId in (worldState.unlockedGroups ?? "").Split(',', System.StringSplitOptions.RemoveEmptyEntries))
            {
                UnlockedGroupsHandler.Instance.UnlockGroupGlobally(GroupsHandler.GetGroupViaId(groupId), false);
            }
        }

        /// <summary>
        /// Writes the world as its handlers hand it over into the save (the current one when no name is given).
        /// </summary>
        public void SaveWorldData(string fileName)
        {
            // The world state read at load is reused as the base, so any field not set below keeps
            // its loaded value.
            JsonableWorldState worldState = _savedWorldState ?? new JsonableWorldState();
            Managers.GetManager<WorldUnitsHandler>().SetUnitsInWorldState(worldState);
            worldState.terraTokens = TokensHandler.Instance.GetTokensNumber();
            worldState.allTimeTerraTokens = TokensHandler.Instance.GetAllTimeTokensNumber();
            worldState.tradingActivated = TokensHandler.Instance.GetIsTradingActivated();
            worldState.unlockedGroups = string.Join(",", UnlockedGroupsHandler.Instance.GetGloballyUnlockedGroups().ConvertAll(group => group.id));
            worldState.openedWorldInstanceSeed = Managers.GetManager<WorldInstanceHandler>().GetOpenedWorldInstanceData().GetSeed();
            List<Message> messages = new List<Message>();
            // Messages are copied out one by one, by index, into a list for the writer.
            for (int i = 0; i < MessagesHandler.Instance.GetReceivedMessageCount(); i++)
            {
                messages.Add(MessagesHandler.Instance.GetReceivedMessage(i));
            }
            // Only positions and rotations are refreshed here; inventories are written through
            // their own section. A player with no state in the list is not written.
            foreach (PlayerMainController player in Managers.GetManager<PlayersManager>().playersControllers)
            {
                JsonablePlayerState playerState = _lastLoadedPlayerData.Find(state => state.id == player.id);
                if (playerState != null)
                {
                    playerState.playerPosition = DataTreatments.Vector3ToString(player.transform.position);
                    playerState.playerRotation = DataTreatments.QuaternionToString(player.transform.rotation);
                }
            }
            // All sections are written in one call. The player section is the list itself, so
            // loaded states of players who are not present now are kept.
            JSONExport.WriteSections(string.IsNullOrEmpty(fileName) ? saveFileName : fileName, new Dictionary<string, object>
            {
                { JSONExport.SectionGameState, Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings() },
                { JSONExport.SectionWorldState, worldState },
                { JSONExport.SectionWorldObjects, WorldObjectsHandler.Instance.GetWorldObjectsToSave().ConvertAll(worldObject => new JsonableWorldObject(worldObject)) },
                { JSONExport.SectionInventories, InventoriesHandler.Instance.GetAllInventories().ConvertAll(inventory => new JsonableInventory(inventory)) },
                { JSONExport.SectionPlayerStates, _lastLoadedPlayerData },
                { JSONExport.SectionStoryEvents, Managers.GetManager<StoryEventsHandler>().GetTriggeredStoryEvents().ConvertAll(storyEvent => new JsonableStoryEvent { id = storyEvent.id }) },
                { JSONExport.SectionTerrainLayers, GetTerrainLayersToSave() },
                { JSONExport.SectionProceduralInstances, ProceduralInstancesHandler.Instance.SerializeInstances() },
                { JSONExport.SectionMessages, messages },
            });
        }

        private List<JsonableTerrainLayer> GetTerrainLayersToSave()
        {
            TerrainVisualsHandler terrainVisualsHandler = Managers.GetManager<TerrainVisualsHandler>();
            List<JsonableTerrainLayer> terrainLayers = new List<JsonableTerrainLayer>();
            // Terrain layers are copied out by index, one entry per layer.
            for (int i = 0; i < terrainVisualsHandler.GetTerrainLayerDataCount(); i++)
            {
                terrainLayers.Add(new JsonableTerrainLayer(terrainVisualsHandler.GetTerrainLayerData(i)));
            }
            return terrainLayers;
        }

        /// <summary>
        /// The intro is played in a save's first session: once a player has been saved in it, it was.
        /// </summary>
        public bool GetSavedDataPlayedIntro()
        {
            // Reads the file rather than memory, so during a save's first session this stays false
            // until the first write adds the player section.
            return !string.IsNullOrEmpty(saveFileName) && JSONExport.ReadSection(saveFileName, JSONExport.SectionPlayerStates) != null;
        }

        public List<JsonablePlayerState> GetLastLoadedPlayerData()
        {
            return _lastLoadedPlayerData;
        }

        /// <summary>
        /// A player gets its saved state, or a new one (empty backpack and equipment, at the planet's spawn for the game's start location).
        /// </summary>
        public void LoadPlayerState(PlayerMainController player)
        {
            // Matched by player id. Without a match, a new state is built and added to the list,
            // so a later save writes it.
            JsonablePlayerState playerState = _lastLoadedPlayerData.Find(state => state.id == player.id);
            if (playerState == null)
            {
                PlayersManager playersManager = Managers.GetManager<PlayersManager>();
                // Only a player owned by this peer gets the local player name; the others start
                // with an empty name.
                playerState = new JsonablePlayerState { id = player.id, name = player.IsOwner ? localPlayerName : "" };
                // The creation callbacks store the inventory ids, and the lines below read them
                // back when the inventories are set.
                InventoriesHandler.Instance.CreateNewInventory(playersManager.backpackInventorySize, 0, 0, null, null, inventory => playerState.inventoryId = inventory.GetId());
                InventoriesHandler.Instance.CreateNewInventory(playersManager.equipmentInventorySize, 0, 0, null, null, inventory => playerState.equipmentId = inventory.GetId());
                PositionAndRotation spawn = GetSpawnPosition();
                // With no spawn found, the player starts at the origin with no rotation.
                playerState.playerPosition = DataTreatments.Vector3ToString(spawn != null ? spawn.position : Vector3.zero);
                playerState.playerRotation = DataTreatments.QuaternionToString(spawn != null ? spawn.rotation : Quaternion.identity);
                _lastLoadedPlayerData.Add(playerState);
            }
            // The state links the player to its inventories by id.
            player.GetPlayerBackpack().SetInventory(InventoriesHandler.Instance.GetInventoryById(playerState.inventoryId));
            player.GetPlayerEquipment().SetInventory(InventoriesHandler.Instance.GetInventoryById(playerState.equipmentId));
            player.SetPlayerPlacement(playerState.GetPlayerPosition(), playerState.GetPlayerRotation());
        }

        /// <summary>
        /// A spawn of the game's start location on the saved planet; an unknown location takes the planet's first one.
        /// </summary>
        private PositionAndRotation GetSpawnPosition()
        {
            PlanetList planetList = Managers.GetManager<PlanetLoader>().planetList;
            // A negative index means the saved planet id is not in the list; the caller then uses
            // the origin.
            int planetIndex = planetList.GetPlanetIndex(_savedGameState.planetId);
            if (planetIndex < 0)
            {
                return null;
            }
            PlanetData planet = planetList.GetPlanetList()[planetIndex];
            return SpawnLocationHandler.GetPositionDependingOnSpawnSetting(planet.spawnPositions[planet.GetSpawnPositionIndex(_savedGameState.gameStartLocation)].id, planet);
        }

        /// <summary>
        /// Removes every state with this id, so a later save leaves that player out.
        /// </summary>
        public void RemovePlayerStateData(PlayerMainController player)
        {
            _lastLoadedPlayerData.RemoveAll(state => state.id == player.id);
        }

        /// <summary>
        /// A join code is "hostId-sessionId" (both decimal); an invalid code throws.
        /// </summary>
        public void ParseConnectionString(string connectionString)
        {
            // "12345-7" gives hostId 12345 and sessionId 7; any further parts separated by dashes
            // are ignored.
            string[] parts = connectionString.Split('-');
            hostId = ulong.Parse(parts[0]);
            sessionId = int.Parse(parts[1]);
        }
    }
}
