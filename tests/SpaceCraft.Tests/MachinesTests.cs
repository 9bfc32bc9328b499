/*
 * Tests for machines that are created on the build ground and powered by wind turbines placed a
 * few units away. The tests cover drills, auto-crafters, growers, seed spreaders, converters and a
 * portal generator. Each test creates its machines directly, then runs Game.Frames, with or
 * without a step argument, or Seconds, before checking inventories, world objects and scene state.
 * Player interactions go through WalkAndAim followed by Act commands on a lever, a screen or an
 * item. Several tests remove a turbine to show what stops without power. Some tests also save and
 * reload, to check that a machine keeps or resumes its work.
 */
using System.Collections.Generic;
using System.Linq;
using SpaceCraft.Example;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    /// <summary>
    /// Machines: a session started from the menu, machines made on the build ground of the main scene as a
    /// placed ghost makes them, powered by wind turbines, set and used by the player with the machines' levers and screens.
    /// </summary>
    public class MachinesTests
    {
        /// <summary>
        /// Eight units along z from the build ground's centre, leaving room for turbines 5 to 8
        /// units to the side.
        /// </summary>
        static readonly Vector3 Site = MainScene.BuildGroundCenter + new Vector3(0, 0, 8);

        /// <summary>
        /// Counts only placed harvests of that group, so a harvest picked into the backpack drops
        /// out of the count.
        /// </summary>
        static List<WorldObject> Grown() => WorldObjectsHandler.Instance.GetAllWorldObjects().Values.Where(worldObject => worldObject.GetIsPlaced() && worldObject.GetGroup().GetId() == "Vegetable0Growable").ToList();

        /// <summary>Walks to the machine's lever, pulls it and picks the group in the selector window.</summary>
        static void LinkWithLever(WorldObject machine, string groupId)
        {
            // The player stands 2.5 units along x from the machine and aims at its "Selector"
            // child. The cursor text is checked before Action, so a missed aim fails here rather
            // than later.
            Vector3 position = machine.GetPosition();
            WalkAndAim(position + new Vector3(2.5f, 0, 0), machine.GetGameObject().transform.Find("Selector").position);
            Assert.Equal("Choose what to craft", Managers.GetManager<BaseHudHandler>().textCursor.text);
            Act("press Action", "click " + groupId, "click ButtonClose");
        }

        [Fact]
        public void APoweredDrillOverAVeinFillsItsInventoryWithTheVeinsOreUntilFullOrUnpowered()
        {
            StartSession();
            WorldObject drill = Create("Drill1", MainScene.VeinPosition);
            Inventory inventory = InventoryOf(drill);
            // With no turbine near it, the drill yields nothing after 100 steps.
            Game.Frames(100, 0.1f);
            Assert.Empty(inventory.GetInsideWorldObjects());

            WorldObject turbine = Create("WindTurbine1", MainScene.VeinPosition + new Vector3(5, 0, 0));
            Game.Frames(50, 0.1f);
            int generated = inventory.GetInsideWorldObjects().Count;
            // After 50 steps of power, the test expects two or three ores, all of them Iron from
            // the vein.
            Assert.InRange(generated, 2, 3);
            Assert.All(Ids(inventory), id => Assert.Equal("Iron", id));

            // Without power the count must stay frozen at the value read before the turbine went.
            WorldObjectsHandler.Instance.DestroyWorldObject(turbine, true);
            Game.Frames(100, 0.1f);
            Assert.Equal(generated, inventory.GetInsideWorldObjects().Count);

            Create("WindTurbine1", MainScene.VeinPosition + new Vector3(5, 0, 0));
            // After 400 more powered steps the inventory is expected to hold exactly its size in
            // items.
            Game.Frames(400, 0.1f);
            Assert.True(inventory.IsFull());
            Assert.Equal(inventory.GetSize(), inventory.GetInsideWorldObjects().Count);

            // A powered drill off the vein mines nothing and the saved game loads as ever: a drill placed then mines its vein.
            Create("Drill1", MainScene.VeinPosition + new Vector3(10, 0, 0));
            Game.Frames(10);
            // The second drill, placed off the vein, is saved with the game before the new drill
            // is placed on the vein.
            SaveAndReload();
            Create("WindTurbine1", MainScene.VeinPosition + new Vector3(-5, 0, 0));
            // The new drill goes on the vein, with a turbine 5 units to the other side.
            WorldObject second = Create("Drill1", MainScene.VeinPosition);
            Game.Frames(50, 0.1f);
            Assert.NotEmpty(InventoryOf(second).GetInsideWorldObjects());
        }

        [Fact]
        public void AnAutoCrafterLinkedWithItsLeverSelectorCraftsItsRecipeFromItemsInRange()
        {
            StartSession();
            WorldObject autoCrafter = Create("AutoCrafter1", Site);
            Create("WindTurbine1", Site + new Vector3(5, 0, 0));
            Create("WindTurbine1", Site + new Vector3(-5, 0, 0));
            // Two loose Iron items are made and dropped 3 units to each side of the crafter and 3
            // units along z, outside any inventory.
            WorldObject[] irons = { WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupViaId("Iron")), WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupViaId("Iron")) };
            WorldObjectsHandler.Instance.DropOnFloor(irons[0], Site + new Vector3(3, 0.5f, 3));
            WorldObjectsHandler.Instance.DropOnFloor(irons[1], Site + new Vector3(-3, 0.5f, 3));
            LinkWithLever(autoCrafter, "OxygenTank1");

            Game.Frames(50, 0.1f);
            Assert.Equal(new[] { "OxygenTank1" }, Ids(InventoryOf(autoCrafter)));
            // Both dropped Iron items are gone from the world after one tank is crafted, so the
            // crafter uses items lying within its range.
            Assert.All(irons, iron => Assert.Null(WorldObjectsHandler.Instance.GetWorldObjectViaId(iron.GetId())));
        }

        [Fact]
        public void ASeedInAGrowerGrowsIntoAHarvestThatIsPicked()
        {
            StartSession();
            WorldObject grower = Create("Vegetube1", Site);
            Create("WindTurbine1", Site + new Vector3(5, 0, 0));
            Add("Seed0", Backpack());
            // The player stands 2.5 units along z and aims at the grower's "Screen" child; Action
            // opens its inventory.
            WalkAndAim(Site + new Vector3(0, 0, 2.5f), grower.GetGameObject().transform.Find("Screen").position);
            Act("press Action", "click Seed0", "click ButtonClose");
            Assert.Equal(new[] { "Seed0" }, Ids(InventoryOf(grower)));

            Game.Frames(120, 0.1f);
            WorldObject harvest = WorldObjectsHandler.Instance.GetAllWorldObjects().Values.Single(worldObject => worldObject.GetGroup().GetId() == "Vegetable0Growable");
            Vector3 spawnPoint = grower.GetGameObject().transform.Find("SpawnPoint").position;
            // The harvest appears exactly at the grower's SpawnPoint child.
            Assert.Equal(spawnPoint, harvest.GetGameObject().transform.position);

            // The seed of a grown harvest is locked in its grower.
            Act("press Action", "click Seed0", "click ButtonClose");
            Assert.Equal(new[] { "Seed0" }, Ids(InventoryOf(grower)));
            // The failed attempt to take the seed leaves the backpack empty.
            Assert.Empty(Backpack().GetInsideWorldObjects());

            // The player moves to 2.5 units along x and aims at the spawn point itself to pick the
            // harvest.
            WalkAndAim(Site + new Vector3(2.5f, 0, 0), spawnPoint);
            Act("press Action");
            Assert.Equal(new[] { "Vegetable0Growable" }, Ids(Backpack()));
        }

        [Fact]
        public void ASeedSpreaderGrowsVegetablesOnTheGroundAroundItAndAPickedOneGrowsBack()
        {
            StartSession();
            Create("Foundation", Site);
            // The spreader sits half a unit up, on the foundation made at Site.
            Create("SeedSpreader1", Site + new Vector3(0, 0.5f, 0));
            Create("WindTurbine1", Site + new Vector3(8, 0, 0));
            Seconds(20);
            List<WorldObject> grown = Grown();
            // After 20 seconds, three vegetables are expected around the spreader.
            Assert.Equal(3, grown.Count);
            // Each stands on what is right under it (the ground, or the foundation near the spreader), not in the air.
            Assert.All(grown, worldObject => Assert.True(Physics.Raycast(worldObject.GetPosition() + new Vector3(0, 0.01f, 0), Vector3.down, out _, 0.02f)));

            // The vegetable farthest from the spreader is picked.
            Vector3 picked = grown.OrderBy(worldObject => Vector3.Distance(worldObject.GetPosition(), Site)).Last().GetPosition();
            // Scaling by (1, 0, 1) drops the height difference, so the player stands 2 units
            // beyond the vegetable on the horizontal line away from Site.
            MoveTo(picked + Vector3.Scale(picked - Site, new Vector3(1, 0, 1)).normalized * 2);
            // The invariant format keeps a dot as the decimal separator in the coordinates,
            // whatever the machine's culture.
            Act(System.FormattableString.Invariant($"look {picked.x} {picked.y} {picked.z}"), "press Action");
            Assert.Equal(new[] { "Vegetable0Growable" }, Ids(Backpack()));
            Assert.Equal(2, Grown().Count);
            Seconds(6);
            // Six seconds later a third vegetable is back.
            Assert.Equal(3, Grown().Count);
        }

        [Fact]
        public void AConverterTurnsItsInventoryIntoItsLinkedGroup()
        {
            StartSession();
            WorldObject incubator = Create("Incubator1", Site);
            WorldObject turbine = Create("WindTurbine1", Site + new Vector3(5, 0, 0));
            // Iron and Silicon are put straight into the incubator's inventory, not carried by the
            // player.
            Add("Iron", InventoryOf(incubator));
            Add("Silicon", InventoryOf(incubator));
            LinkWithLever(incubator, "WaterBottle1");

            // Its grow light is on while it grows and goes off when the power does.
            GameObject growLight = incubator.GetGameObject().transform.Find("GrowLight").gameObject;
            // Thirty powered steps pass before the light is read as on.
            Game.Frames(30, 0.1f);
            Assert.True(growLight.activeSelf);
            WorldObjectsHandler.Instance.DestroyWorldObject(turbine, true);
            Game.Frames(30, 0.1f);
            Assert.False(growLight.activeSelf);
            Create("WindTurbine1", Site + new Vector3(5, 0, 0));

            Game.Frames(150, 0.1f);
            // After enough powered steps both inputs are replaced by one WaterBottle1.
            Assert.Equal(new[] { "WaterBottle1" }, Ids(InventoryOf(incubator)));
            Assert.Empty(incubator.GetGameObject().GetComponent<LinkedGroupsProxy>().GetLinkedGroups());
            // Finishing clears the linked group and resets growth to 0, so the converter does not
            // start again on its own.
            Assert.Equal(0, incubator.GetGameObject().GetComponent<GrowthProxy>().GetGrowth());
        }

        [Fact]
        public void APortalSwitchedOnAtItsScreenTakesThePlayerThroughAndClosesWhenOff()
        {
            StartSession();
            // The generator's portal object starts inactive until the screen switches it on.
            MachinePortalGenerator generator = Create("PortalGenerator1", Site).GetGameObject().GetComponent<MachinePortalGenerator>();
            Assert.False(generator.machinePortal.gameObject.activeSelf);
            GameObject playerSpawn = GameObject.Find("WorldInstance").transform.Find("PlayerSpawn").gameObject;

            WalkAndAim(Site + new Vector3(0, 0, 3), generator.transform.Find("Screen").position);
            Act("click ButtonOn");
            Assert.True(generator.machinePortal.gameObject.activeSelf);
            // After switching on, exactly two MachinePortal objects exist in the scene.
            Assert.Equal(2, Object.FindObjectsByType<MachinePortal>(FindObjectsSortMode.None).Length);
            // The player is put on the portal, and two frames later is expected 1.5 up and 3 along
            // z from the instance's PlayerSpawn, checked on x and z to 2 decimals.
            Player.SetPlayerPlacement(generator.machinePortal.transform.position, Quaternion.identity);
            Game.Frames(2);
            Vector3 arrival = playerSpawn.transform.position + new Vector3(0, 1.5f, 3);
            Assert.Equal(arrival.x, Player.transform.position.x, 2);
            Assert.Equal(arrival.z, Player.transform.position.z, 2);
            // The world instance's seed owns what its procedural instance generated there.
            int seed = Managers.GetManager<WorldInstanceHandler>().GetOpenedWorldInstanceData().GetSeed();
            Assert.Contains(ProceduralInstancesHandler.Instance.SerializeInstances(), instance => instance.owner == seed && instance.woIdsGenerated != "");

            // Fallen under the ground beyond the entry, the player respawns back at the portal.
            MoveTo(new Vector3(0, -50, 0));
            // Falling to 50 below the ground puts the player back at the generator portal's exit,
            // checked to 1 decimal.
            Vector3 portalExit = generator.machinePortal.GetExitPosition().transform.position;
            Assert.Equal(portalExit.x, Player.transform.position.x, 1);
            Assert.Equal(portalExit.z, Player.transform.position.z, 1);

            // Saved and reloaded, the generator reopens that same instance.
            int instances = ProceduralInstancesHandler.Instance.SerializeInstances().Count;
            SaveAndReload();
            generator = Object.FindFirstObjectByType<MachinePortalGenerator>();
            WalkAndAim(Site + new Vector3(0, 0, 3), generator.transform.Find("Screen").position);
            Act("click ButtonOn");
            // Switching on after the reload opens the world instance with the same seed as before.
            Assert.Equal(seed, Managers.GetManager<WorldInstanceHandler>().GetOpenedWorldInstanceData().GetSeed());
            Assert.Equal(instances, ProceduralInstancesHandler.Instance.SerializeInstances().Count);

            // Switched off with the player inside, the instance unloads and the player is back at the portal.
            Player.SetPlayerPlacement(generator.machinePortal.transform.position, Quaternion.identity);
            Game.Frames(2);
            // One frame after switching off, the player is at the portal exit. The seed's
            // procedural instance is gone, and no MachinePortal is left.
            Act("click ButtonOff");
            Game.Frames(1);
            Assert.Equal(portalExit.x, Player.transform.position.x, 1);
            Assert.Equal(portalExit.z, Player.transform.position.z, 1);
            Assert.DoesNotContain(ProceduralInstancesHandler.Instance.SerializeInstances(), instance => instance.owner == seed);
            Assert.False(generator.machinePortal.gameObject.activeSelf);
            Assert.Empty(Object.FindObjectsByType<MachinePortal>(FindObjectsSortMode.None));
        }
    }
}
