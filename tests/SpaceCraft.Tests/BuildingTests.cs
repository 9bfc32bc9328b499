using System.Collections.Generic;
using System.Linq;
using SpaceCraft.Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace SpaceCraft.Tests
{
    /// <summary>What the building and machine tests do as the player: start a session from the menu, aim, press, click.</summary>
    static class Builder
    {
        public static PlayerMainController Player() => Managers.GetManager<PlayersManager>().GetActivePlayerController();
        public static Inventory Backpack() => Player().GetPlayerBackpack().GetInventory();
        public static Inventory InventoryOf(WorldObject worldObject) => InventoriesHandler.Instance.GetInventoryById(worldObject.GetLinkedInventoryId());
        public static List<string> Ids(Inventory inventory) => inventory.GetInsideWorldObjects().Select(worldObject => worldObject.GetGroup().GetId()).ToList();
        public static void Add(string groupId, Inventory inventory) => InventoriesHandler.Instance.AddItemToInventory(GroupsHandler.GetGroupViaId(groupId), inventory);
        public static List<WorldObject> Placed(string groupId) => WorldObjectsHandler.Instance.GetConstructedWorldObjects().Where(worldObject => worldObject.GetGroup().GetId() == groupId && worldObject.GetIsPlaced()).ToList();
        static PointerEventData Pointer() => new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
        public static void PointerDown(GameObject image) => image.GetComponent<EventTrigger>().OnPointerDown(Pointer());
        public static void Click(GameObject parent, string path) => parent.transform.Find(path).GetComponent<Button>().OnPointerClick(Pointer());

        public static void StartSession() => LoadSave(true);

        /// <summary>Creates a standard game with the menu (or loads the one made before) and runs until the player is free to act.</summary>
        static void LoadSave(bool create)
        {
            if (create)
            {
                Game.Reset();
            }
            SceneManager.LoadScene("Intro");
            Game.Frames(2);
            Intro intro = Object.FindFirstObjectByType<Intro>(FindObjectsInactive.Include);
            intro.baseContainer.transform.Find("ButtonPlay").GetComponent<Button>().onClick.Invoke();
            Game.Frames(3);
            SaveFilesSelector selector = intro.saveFileSelector;
            if (create)
            {
                selector.newGame.onClick.Invoke();
                selector.newGameContainer.transform.Find("ButtonCreate").GetComponent<Button>().onClick.Invoke();
                Game.Frames(2);
            }
            Transform displayers = selector.displayersContainer.transform;
            for (int i = 0; i < displayers.childCount; i++)
            {
                if (displayers.GetChild(i).GetComponent<SaveFileDisplayer>().nameText.text == "Standard-1")
                {
                    displayers.GetChild(i).Find("ContentContainer/ButtonLoad").GetComponent<Button>().onClick.Invoke();
                }
            }
            for (int i = 0; i < 600 && (Player() == null || !Player().GetPlayerCanAct().GetCanMove()); i++)
            {
                Game.Frames(1);
            }
            Game.Frames(10);
        }

        public static void SaveAndReload()
        {
            Managers.GetManager<SavedDataHandler>().SaveWorldData(null);
            LoadSave(false);
        }

        /// <summary>Turns the player's camera to the point, as the mouse would, and lets the aim follow.</summary>
        public static void Aim(Vector3 target, int frames = 10)
        {
            Transform camera = Player().GetComponentInChildren<Camera>().transform;
            camera.rotation = Quaternion.LookRotation(target - camera.position);
            Game.Frames(frames);
        }

        /// <summary>Walks the player to the point, settles, and aims at the target.</summary>
        public static void WalkAndAim(Vector3 position, Vector3 target)
        {
            Player().SetPlayerPlacement(position, Quaternion.identity);
            Game.Frames(5);
            Aim(target);
        }

        public static void Press(InputAction action, object value = null)
        {
            action.Perform(value);
            Game.Frames(1);
            action.Release();
            Game.Frames(1);
        }

        /// <summary>Chooses the building in the construction window, as a click on its image would.</summary>
        public static void Choose(string groupId)
        {
            UiWindowConstruction construction = (UiWindowConstruction)Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.Construction);
            foreach (GroupListGridDisplayer grid in construction.GetComponentsInChildren<GroupListGridDisplayer>())
            {
                Transform image = grid.transform.Find(groupId);
                if (image != null)
                {
                    PointerDown(image.gameObject);
                    return;
                }
            }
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

    /// <summary>
    /// Building (jobs F1, F2): a session started from the menu, a building chosen in the construction window, turned and
    /// placed with the player's input, on the build ground of the main scene.
    /// </summary>
    public class BuildingTests
    {
        static readonly Vector3 Spot = MainScene.BuildGroundCenter + new Vector3(10, 0, 0);

        [Fact]
        public void F1_ABuildingChosenRotatedAndPlacedIsPaidForAndKeptInTheSave()
        {
            Builder.StartSession();
            Builder.Add("Iron", Builder.Backpack());
            Builder.WalkAndAim(Spot + new Vector3(6, 0, 0), Spot);
            Builder.Choose("Foundation");
            Assert.True(Builder.Player().GetPlayerBuilder().GetIsGhostExisting());

            for (int notch = 0; notch < 3; notch++)
            {
                Builder.Press(MainScene.RotateObjectInput, new Vector2(0, 120));
            }
            Game.Frames(20);
            Builder.Press(MainScene.ActionInput);

            WorldObject placed = Assert.Single(Builder.Placed("Foundation"));
            Assert.Equal(Spot.x, placed.GetPosition().x, 2);
            Assert.Equal(Spot.z, placed.GetPosition().z, 2);
            Assert.Equal(18f, placed.GetRotation().eulerAngles.y, 1);
            Assert.NotNull(placed.GetGameObject());
            Assert.Empty(Builder.Backpack().GetInsideWorldObjects());
            Assert.False(Builder.Player().GetPlayerBuilder().GetIsGhostExisting());

            Builder.SaveAndReload();
            WorldObject loaded = WorldObjectsHandler.Instance.GetWorldObjectViaId(placed.GetId());
            Assert.Equal(placed.GetPosition(), loaded.GetPosition());
            Assert.Equal(placed.GetPosition(), loaded.GetGameObject().transform.position);
        }

        [Fact]
        public void F1_PlacingOnAnotherBuildingOrOffTheSurfaceIsRefusedAndCancellingDropsTheGhost()
        {
            Builder.StartSession();
            Builder.Add("Iron", Builder.Backpack());
            Builder.Create("Foundation", Spot);
            Builder.WalkAndAim(Spot + new Vector3(6, 0, 0), Spot + new Vector3(1.5f, 0, 0));
            Builder.Choose("Foundation");
            Game.Frames(30);

            Builder.Press(MainScene.ActionInput);
            Assert.Single(Builder.Placed("Foundation"));
            Assert.False(Object.FindFirstObjectByType<GhostPlacementChecker>().GetPositioningStatus());

            Builder.Aim(Builder.Player().transform.position + new Vector3(0, 50, 5));
            Builder.Press(MainScene.ActionInput);
            Assert.Single(Builder.Placed("Foundation"));
            Assert.Equal(new[] { "Iron" }, Builder.Ids(Builder.Backpack()));

            Builder.Press(MainScene.CancelActionInput);
            Assert.False(Builder.Player().GetPlayerBuilder().GetIsGhostExisting());
            Assert.Null(Object.FindFirstObjectByType<ConstructibleGhost>());
        }

        [Fact]
        public void F2_AWorldObjectIsCreatedDroppedFoundByIdAndPositionAndDestroyed()
        {
            Builder.StartSession();
            WorldObject iron = WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupViaId("Iron"));
            Vector3 floor = MainScene.BuildGroundCenter + new Vector3(0, 0.5f, 5);

            WorldObjectsHandler.Instance.DropOnFloor(iron, floor);
            Game.Frames(10);
            Assert.Same(iron, WorldObjectsHandler.Instance.GetWorldObjectViaId(iron.GetId()));
            Assert.Same(iron, WorldObjectsHandler.Instance.GetWorldObjectAtPosition(floor));
            GameObject dropped = iron.GetGameObject();
            Assert.Equal(floor, dropped.transform.position);

            WorldObjectsHandler.Instance.DestroyWorldObject(iron, true);
            Game.Frames(2);
            Assert.Null(WorldObjectsHandler.Instance.GetWorldObjectViaId(iron.GetId()));
            Assert.True(dropped == null);
        }
    }
}
