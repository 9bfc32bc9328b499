global using static SpaceCraft.Tests.Session;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SpaceCraft.Example;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace SpaceCraft.Tests
{
    /// <summary>What the tests do as the player: start a session from the menu (or on a written save), aim, press, click.</summary>
    static class Session
    {
        public const string Heater = "{\"id\":201000001,\"gId\":\"Heater1\",\"pos\":\"5:0:5\",\"rot\":\"0:0:0:1\"}";

        public static PlayerMainController Player => Managers.GetManager<PlayersManager>().GetActivePlayerController();
        public static Inventory Backpack() => Player.GetPlayerBackpack().GetInventory();
        public static Inventory InventoryOf(WorldObject worldObject) => InventoriesHandler.Instance.GetInventoryById(worldObject.GetLinkedInventoryId());
        public static List<string> Ids(Inventory inventory) => inventory.GetInsideWorldObjects().Select(worldObject => worldObject.GetGroup().GetId()).ToList();
        public static void Add(string groupId, Inventory inventory) => InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId(groupId), inventory);
        public static List<WorldObject> Placed(string groupId) => WorldObjectsHandler.Instance.GetConstructedWorldObjects().Where(worldObject => worldObject.GetGroup().GetId() == groupId && worldObject.GetIsPlaced()).ToList();
        public static WorldUnit Unit(DataConfig.WorldUnitType unitType) => Managers.GetManager<WorldUnitsHandler>().GetUnit(unitType);
        public static T Find<T>() where T : Object => Object.FindFirstObjectByType<T>(FindObjectsInactive.Include);
        public static string SavePath(string name) => Path.Combine(Application.persistentDataPath, name + ".json");
        public static void Seconds(float seconds, float deltaSeconds = 0.1f) => Game.Frames((int)System.Math.Ceiling(seconds / deltaSeconds), deltaSeconds);

        /// <summary>Performs the acts one after another, as the player types them at the start, and lets a frame pass after the last.</summary>
        public static void Act(params string[] lines)
        {
            foreach (string line in lines)
            {
                Acts.Add(line);
            }
            do
            {
                Game.Frames(1);
            }
            while (Acts.Busy);
            Game.Frames(1);
        }

        public static Intro StartIntro()
        {
            SceneManager.LoadScene("Intro");
            Game.Frames(2);
            return Find<Intro>();
        }

        /// <summary>Makes a new game of the mode with the menu; it is saved as "Mode-1".</summary>
        public static void CreateSave(Intro intro, DataConfig.GameSettingMode mode = DataConfig.GameSettingMode.Standard)
        {
            Act("click Play", "click New game", "choose DropDownGameMode " + (int)mode, "click Create");
        }

        /// <summary>Rewrites the game state of the save, as if it had been saved so.</summary>
        public static void ChangeGameState(string saveName, System.Action<JsonableGameState> change)
        {
            JsonableGameState gameState = ScriptableObject.CreateInstance<JsonableGameState>();
            JSONExport.ReadSectionOverwrite(saveName, JSONExport.SectionGameState, gameState);
            change(gameState);
            JSONExport.WriteSections(saveName, new Dictionary<string, object> { { JSONExport.SectionGameState, gameState } });
        }

        /// <summary>Clicks the save's row in the menu's list, opening the list first.</summary>
        public static void ClickLoad(Intro intro, string saveName)
        {
            if (!intro.saveFileSelector.filesListContainer.activeInHierarchy)
            {
                Act("click Play");
            }
            Act("click " + saveName);
        }

        /// <summary>Loads the save with the menu and runs until the player is free to act and the intro video has given the input back.</summary>
        static void LoadSave(Intro intro, string saveName)
        {
            ClickLoad(intro, saveName);
            for (int i = 0; i < 600 && (Player == null || !Player.GetPlayerCanAct().GetCanMove()); i++)
            {
                Game.Frames(1);
            }
            Seconds(4);
        }

        /// <summary>Creates a game of the mode with the menu (its dying consequences changed if given) and loads it.</summary>
        public static void StartSession(DataConfig.GameSettingMode mode = DataConfig.GameSettingMode.Standard, string dyingConsequences = null)
        {
            Game.Reset();
            Intro intro = StartIntro();
            CreateSave(intro, mode);
            if (dyingConsequences != null)
            {
                ChangeGameState(mode + "-1", gameState => gameState.dyingConsequencesLabel = dyingConsequences);
            }
            LoadSave(intro, mode + "-1");
        }

        /// <summary>Makes a Custom game with the rows set in its panel and loads it with the menu (its row shows "Standard-1").</summary>
        public static void StartCustom(params string[] rows)
        {
            Game.Reset();
            StartIntro();
            Act("click Play", "click New game", "choose DropDownGameMode Custom");
            Act(rows);
            Act("click Validate", "click Create", "click Standard-1", "wait 3", "press SkipIntro", "wait 3");
        }

        /// <summary>Saves, goes back to the menu and loads the standard game again.</summary>
        public static void SaveAndReload()
        {
            Managers.GetManager<SavedDataHandler>().SaveWorldData(null);
            LoadSave(StartIntro(), "Standard-1");
        }

        /// <summary>Writes a save as the game writes it and opens it with the menu.</summary>
        public static void Start(string worldState, string worldObjects = "", string save = "World")
        {
            Game.Reset();
            File.WriteAllText(SavePath(save), "{\n\"gameState\":{\"saveDisplayName\":\"" + save + "\",\"planetId\":\"Prime\",\"gameMode\":\"Standard\",\"dyingConsequencesLabel\":\"DropSomeItems\"},\n"
                + "\"worldState\":{" + worldState + "},\n\"worldObjects\":[" + worldObjects + "]\n}\n");
            Open(save);
        }

        public static void Open(string save)
        {
            ClickLoad(StartIntro(), save);
            Seconds(4);
        }

        /// <summary>Saves, goes back to the menu and opens the save again.</summary>
        public static void Reload(string save = "World")
        {
            Managers.GetManager<SavedDataHandler>().SaveWorldData(null);
            Open(save);
        }

        /// <summary>Turns the player's camera to the point, as the mouse would, and lets the aim follow.</summary>
        public static void Aim(Vector3 target, int frames = 10)
        {
            Act(System.FormattableString.Invariant($"look {target.x} {target.y} {target.z}"));
            Game.Frames(frames);
        }

        public static void MoveTo(Vector3 position)
        {
            Player.SetPlayerPlacement(position, Quaternion.identity);
            Game.Frames(5);
        }

        /// <summary>Walks the player to the point, settles, and aims at the target.</summary>
        public static void WalkAndAim(Vector3 position, Vector3 target)
        {
            MoveTo(position);
            Aim(target);
        }

        /// <summary>Makes a constructible at the place, as a placed ghost does.</summary>
        public static WorldObject Create(string groupId, Vector3 position)
        {
            GameObject created = null;
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId(groupId), position, Quaternion.identity, false, false, true, gameObject => created = gameObject);
            Game.Frames(2);
            return created.GetComponent<WorldObjectAssociated>().GetWorldObject();
        }
    }
}
