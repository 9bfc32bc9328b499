/*
 * Tests for building in a started game session: the player picks a building in the construction
 * window, turns it and places it on the main scene's build ground. Each step is driven by text
 * commands passed to Act, such as "click", "press" and "look". After each step the tests read what
 * the game holds: the placed world objects, the backpack, the builder's ghost and the panels.
 * Several tests save and reload partway through, and then check that the world objects and their
 * game objects come back unchanged. Game.Frames advances the game between an input and the
 * assertion that depends on it.
 */
using System.Collections.Generic;
using SpaceCraft.Example;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    /// <summary>
    /// Building: a session started from the menu, a building chosen in the construction window, turned and
    /// placed with the player's input, on the build ground of the main scene.
    /// </summary>
    public class BuildingTests
    {
        /// <summary>
        /// Ten units along x from the build ground's centre, so the player can stand 6 units
        /// further out and aim back at it.
        /// </summary>
        static readonly Vector3 Spot = MainScene.BuildGroundCenter + new Vector3(10, 0, 0);

        /// <summary>Opens the construction window with its HUD button and clicks the building's image.</summary>
        static void Build(string groupId) => Act("click ButtonConstruction", "click " + groupId);

        [Fact]
        public void ABuildingChosenRotatedAndPlacedIsPaidForAndKeptInTheSave()
        {
            StartSession();
            Add("Iron", Backpack());
            // The player stands 6 units further along x and aims straight at Spot, so the ghost is
            // placed at Spot.
            WalkAndAim(Spot + new Vector3(6, 0, 0), Spot);
            Build("Foundation");
            Assert.True(Player.GetPlayerBuilder().GetIsGhostExisting());
            // Choosing the image both creates the ghost and leaves no UI window open.
            Assert.False(Managers.GetManager<WindowsHandler>().GetHasUiOpen());

            // The rotation is checked below as 18 degrees around y after these three presses,
            // which is 6 degrees a press.
            for (int notch = 0; notch < 3; notch++)
            {
                Act("press RotateObject 0,120");
            }
            // These frames run before Action, so the ghost has followed the aim and the rotation
            // when it is placed.
            Game.Frames(20);
            Act("press Action");

            // Only x and z are compared, to 2 decimals; the height is left to the game.
            WorldObject placed = Assert.Single(Placed("Foundation"));
            Assert.Equal(Spot.x, placed.GetPosition().x, 2);
            Assert.Equal(Spot.z, placed.GetPosition().z, 2);
            Assert.Equal(18f, placed.GetRotation().eulerAngles.y, 1);
            Assert.NotNull(placed.GetGameObject());
            // The single Iron in the backpack is spent on the foundation.
            Assert.Empty(Backpack().GetInsideWorldObjects());
            Assert.False(Player.GetPlayerBuilder().GetIsGhostExisting());

            SaveAndReload();
            // The placed object is found again by its id after the reload, so the id is kept in
            // the save.
            WorldObject loaded = WorldObjectsHandler.Instance.GetWorldObjectViaId(placed.GetId());
            Assert.Equal(placed.GetPosition(), loaded.GetPosition());
            // The reloaded world object and its rebuilt game object must both be at the saved
            // position.
            Assert.Equal(placed.GetPosition(), loaded.GetGameObject().transform.position);
        }

        [Fact]
        public void PlacingOnAnotherBuildingOrOffTheSurfaceIsRefusedCancellingDropsTheGhostAndANeighbourSnaps()
        {
            StartSession();
            Add("Iron", Backpack());
            // A foundation already stands at Spot, and the aim lands 1.5 units onto it, so the
            // ghost overlaps an existing building.
            Create("Foundation", Spot);
            WalkAndAim(Spot + new Vector3(6, 0, 0), Spot + new Vector3(1.5f, 0, 0));
            Build("Foundation");
            Game.Frames(30);

            Act("press Action");
            Assert.Single(Placed("Foundation"));
            // A false positioning status from the checker is what marks the refused spot.
            Assert.False(Object.FindFirstObjectByType<GhostPlacementChecker>().GetPositioningStatus());

            // The aim goes 50 units up, where there is no surface under it.
            Aim(Player.transform.position + new Vector3(0, 50, 5));
            Act("press Action");
            Assert.Single(Placed("Foundation"));
            // Both refusals leave the Iron unspent.
            Assert.Equal(new[] { "Iron" }, Ids(Backpack()));

            Act("press CancelAction");
            Assert.False(Player.GetPlayerBuilder().GetIsGhostExisting());
            // Cancelling destroys the ghost's object in the scene, not only the builder's flag.
            Assert.Null(Object.FindFirstObjectByType<ConstructibleGhost>());

            Build("Foundation");
            // The aim is 3.4 along x and 0.3 along z from the first foundation. The expected snap
            // is exactly 3 along x with no z offset, so both fractions are dropped.
            Aim(Spot + new Vector3(3.4f, 0, 0.3f), 40);
            Act("press Action");
            // Index 1 is taken as the foundation placed second.
            Vector3 snapped = Placed("Foundation")[1].GetPosition();
            Assert.Equal(Spot.x + 3, snapped.x, 3);
            Assert.Equal(Spot.z, snapped.z, 3);
        }

        [Fact]
        public void APodSitsOnTheGridAndADoorTakesItsWallPanel()
        {
            StartSession();
            for (int iron = 0; iron < 3; iron++)
            {
                Add("Iron", Backpack());
            }
            WalkAndAim(Spot + new Vector3(6, 0, 0), Spot + new Vector3(0.4f, 0, 0.3f));
            Build("Pod");
            Game.Frames(20);
            Act("press Action");
            Vector3 pod = Assert.Single(Placed("Pod")).GetPosition();
            // The aim was 0.4 and 0.3 off Spot, yet the tuples are compared exactly, so the pod
            // must land on Spot itself.
            Assert.Equal((Spot.x, Spot.z), (pod.x, pod.z));

            // The door is built on the first Panel found, and that panel's subtype is what
            // changes.
            Panel wall = Find<Panel>();
            Aim(wall.transform.position);
            Build("Door");
            Game.Frames(20);
            Act("press Action");
            Assert.Equal(DataConfig.BuildPanelSubType.WallDoor, wall.GetSubPanelType());
            // Three Iron were added, and the pod and the door together use all of them.
            Assert.Empty(Backpack().GetInsideWorldObjects());

            SaveAndReload();
            Assert.Equal(DataConfig.BuildPanelSubType.WallDoor, Find<Panel>().GetSubPanelType());
        }

        [Fact]
        public void AWorldObjectIsCreatedDroppedFoundByIdAndPositionDestroyedAndKeepsTheStateShown()
        {
            StartSession();
            WorldObject iron = WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupViaId("Iron"));
            // A point 5 units along z and half a unit above the build ground's centre.
            Vector3 floor = MainScene.BuildGroundCenter + new Vector3(0, 0.5f, 5);

            WorldObjectsHandler.Instance.DropOnFloor(iron, floor);
            Game.Frames(10);
            Assert.Same(iron, WorldObjectsHandler.Instance.GetWorldObjectViaId(iron.GetId()));
            // Lookup by position must hit the exact drop point.
            Assert.Same(iron, WorldObjectsHandler.Instance.GetWorldObjectAtPosition(floor));
            GameObject dropped = iron.GetGameObject();
            Assert.Equal(floor, dropped.transform.position);

            WorldObjectsHandler.Instance.DestroyWorldObject(iron, true);
            Game.Frames(2);
            Assert.Null(WorldObjectsHandler.Instance.GetWorldObjectViaId(iron.GetId()));
            // Unity's overloaded == treats a destroyed object as null even though the C# reference
            // is still set, so Assert.Null would not pass here.
            Assert.True(dropped == null);

            // State index 1 is set directly on the container's component before saving.
            Create("Container1", Spot).GetGameObject().GetComponent<WorldObjectMultipleStates>().SetStateIndex(1);
            SaveAndReload();
            WorldObjectMultipleStates states = Find<WorldObjectMultipleStates>();
            Assert.Equal(1, states.GetStateIndex());
            // After the reload only the chosen state's object is active: index 0 is off and index
            // 1 is on.
            Assert.Equal(new[] { false, true }, states.states.ConvertAll(state => state.activeSelf));
        }

        [Fact]
        public void ASceneContainerKeepsWhatIsPutInItThroughASave()
        {
            StartSession();
            Add("OxygenTank1", Backpack());
            // The aim goes at a container that is part of the scene itself, under PlayerWorld, not
            // a built one.
            WalkAndAim(new Vector3(0, 2, -3.5f), new Vector3(0, 2.8f, -6));
            // Action opens the container, clicking the tank moves it out of the backpack, and the
            // window is then closed.
            Act("press Action", "click OxygenTank1", "click ButtonClose");
            Inventory inventory = null;
            // The inventory arrives through a callback. The next line reads it at once, so the
            // callback must have run by the time GetInventory returns.
            GameObject.Find("PlayerWorld").transform.Find("Container1").GetComponent<InventoryAssociated>().GetInventory(result => inventory = result);
            List<string> inside = Ids(inventory);
            Assert.Contains("OxygenTank1", inside);

            SaveAndReload();
            GameObject.Find("PlayerWorld").transform.Find("Container1").GetComponent<InventoryAssociated>().GetInventory(result => inventory = result);
            // The same ids in the same order must come back from the save.
            Assert.Equal(inside, Ids(inventory));
        }
    }
}
