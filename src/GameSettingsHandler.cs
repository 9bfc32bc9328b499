/*
 * Holds the session's game settings and turns them into world effects: unlocking groups, scaling
 * unit generation per group and computing a per-player terraformation factor. On the server the
 * settings object arrives through InitGameSettings, which also stores the source JSON in a
 * replicated string. Other peers rebuild their own copy from that string when the object spawns.
 * The player count is also replicated, and the server writes it whenever the factor is computed.
 * AddUnlockedGroups and ChangeGenerationForGroups read _gameSettings, so it must be set before
 * they run.
 */
using System.Collections.Generic;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    public class GameSettingsHandler : NetworkBehaviour
    {
        /// <summary>
        /// Groups unlocked together when the matching setting is on; only their ids are used, to
        /// look up the registered group.
        /// </summary>
        public List<GroupData> groupsExtractors;
        public List<GroupData> groupDrones;
        public GroupData groupAutocrafter;
        public GroupData groupTeleporters;
        public GroupData groupSpaceTrading;
        
        /// <summary>
        /// Set by InitGameSettings on the server and by OnNetworkSpawn on other peers; null until
        /// then.
        /// </summary>
        JsonableGameState _gameSettings;

        /// <summary>
        /// Settings JSON as given to InitGameSettings, replicated so that non-server peers can
        /// parse it on spawn.
        /// </summary>
        NetworkVariable<FixedString4096Bytes> _source = 
            new NetworkVariable<FixedString4096Bytes>(new FixedString4096Bytes(), NetworkVariableReadPermission.Everyone);
        /// <summary>
        /// Player count seen by the server; zero means none counted yet and makes the
        /// terraformation factor 1.
        /// </summary>
        NetworkVariable<int> _numPlayers = 
            new NetworkVariable<int>(0, NetworkVariableReadPermission.Everyone);
        
        public override void OnNetworkSpawn()
        {
            // The server already received its settings object in InitGameSettings, so only other
            // peers parse the replicated JSON, then run the old-format and string-to-enum
            // conversions on the new instance.
            if (!IsServer)
            {
                _gameSettings = ScriptableObject.CreateInstance<JsonableGameState>();
                JsonUtility.FromJsonOverwrite(_source.Value.ToString(), _gameSettings);
                _gameSettings.ConvertOldFormatToNew();
                _gameSettings.ConvertStringsToEnum();
            }
        }

        public void InitGameSettings(JsonableGameState gameSettings, string source)
        {
            // An empty source leaves the replicated JSON as it was, so peers that spawn later
            // parse whatever was last stored.
            if (!string.IsNullOrEmpty(source))
            {
                _source.Value = source;
            }
           
            _gameSettings = gameSettings;
            
            // Editor sessions always get free crafting, everything unlocked and no gauge drain,
            // overriding the settings object passed in.
            if (Application.isEditor)
            {
                _gameSettings.SetFreeCraft(true);
                _gameSettings.SetEverythingUnlocked(true);
                _gameSettings.SetGaugeDrain(0);
            }
        }

        public void AddUnlockedGroups()
        {
            // Each enabled unlock flag unlocks its groups globally; a flag that is off unlocks
            // nothing and removes nothing.
            if (_gameSettings.GetUnlockedOreExtractors())
            {
                foreach (var g in groupsExtractors)
                {
                    UnlockedGroupsHandler.Instance.UnlockGroupGlobally(GroupsHandler.GetGroupViaId(g.id));
                }
            }
            
            if (_gameSettings.GetUnlockedDrones())
            {
                foreach (var g in groupDrones)
                {
                    UnlockedGroupsHandler.Instance.UnlockGroupGlobally(GroupsHandler.GetGroupViaId(g.id));
                }
            }
            
            if (_gameSettings.GetUnlockedAutocrafters())
            {
                UnlockedGroupsHandler.Instance.UnlockGroupGlobally(GroupsHandler.GetGroupViaId(groupAutocrafter.id));
            }
            
            if (_gameSettings.GetUnlockedTeleporters())
            {
                UnlockedGroupsHandler.Instance.UnlockGroupGlobally(GroupsHandler.GetGroupViaId(groupTeleporters.id));
            }
            
            if (_gameSettings.GetUnlockedSpaceTrading())
            {
                UnlockedGroupsHandler.Instance.UnlockGroupGlobally(GroupsHandler.GetGroupViaId(groupSpaceTrading.id));
            }
        }

        public void ChangeGenerationForGroups()
        {
            // Energy is scaled only for groups whose energy generation is negative, that is
            // consumers, by the power consumption modifier; the six terraformation units are
            // scaled for every group by the pace modifier.
            List<GroupConstructible> groups = GroupsHandler.GetGroupsConstructible();
            foreach (var g in groups)
            {
                if (g.GetGroupUnitGeneration(DataConfig.WorldUnitType.Energy) < 0)
                {
                    g.AddMultiplierToGroupUnitGeneration(DataConfig.WorldUnitType.Energy, 
                        _gameSettings.GetPowerConsumptionModifier());
                }
                g.AddMultiplierToGroupUnitGeneration(DataConfig.WorldUnitType.Heat, 
                    _gameSettings.GetTerraformationPaceModifier());
                g.AddMultiplierToGroupUnitGeneration(DataConfig.WorldUnitType.Oxygen, 
                    _gameSettings.GetTerraformationPaceModifier());
                g.AddMultiplierToGroupUnitGeneration(DataConfig.WorldUnitType.Pressure, 
                    _gameSettings.GetTerraformationPaceModifier());
                g.AddMultiplierToGroupUnitGeneration(DataConfig.WorldUnitType.Insects, 
                    _gameSettings.GetTerraformationPaceModifier());
                g.AddMultiplierToGroupUnitGeneration(DataConfig.WorldUnitType.Plants, 
                    _gameSettings.GetTerraformationPaceModifier());
                g.AddMultiplierToGroupUnitGeneration(DataConfig.WorldUnitType.Animals, 
                    _gameSettings.GetTerraformationPaceModifier());
            }
        }
        
        public JsonableGameState GetCurrentGameSettings() => _gameSettings;
        
        public float GetComputedTerraformationMultiplayerFactor(DataConfig.WorldUnitType unit)
        {
            // Only the server writes the replicated count, and only when it differs, so clients
            // just read the last synced value.
            if (IsServer) // Server sync its NetworkVariable with all connected players
            {
                int numPlayers = PlayersDataManager.Instance == null ? 0 : PlayersDataManager.Instance.GetPlayerDataCount();
                if (numPlayers != _numPlayers.Value) _numPlayers.Value = numPlayers;
            }
            
            // Example: 3 players and a modifier of 0.5 give 1 / (1 + 2 × 0.5) = 0.5; a single
            // player always gives 1, whatever the modifier.
            if (_numPlayers.Value == 0 || unit == DataConfig.WorldUnitType.Energy) return 1; // No need for a computation
            return 1f / (1 + (_numPlayers.Value - 1) * _gameSettings.GetMultiplayerTerraformationModifier());
        }
        
        public void TogglePlayMode()
        {
            // Everything-unlocked follows the new free-craft flag, and gauge drain drops to 0
            // while free craft is on.
            _gameSettings.SetFreeCraft(!_gameSettings.GetFreeCraft());
            _gameSettings.SetEverythingUnlocked(_gameSettings.GetFreeCraft());
            _gameSettings.SetGaugeDrain(_gameSettings.GetFreeCraft() ? 0 : Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetModifierGaugeDrain());
            string txt = _gameSettings.GetFreeCraft() ? "Creative mode ON" : "Creative mode OFF";
            Managers.GetManager<DisplayersHandler>().GetInformationsDisplayer().AddInformation(0.75f, txt);
        }
    }
}
