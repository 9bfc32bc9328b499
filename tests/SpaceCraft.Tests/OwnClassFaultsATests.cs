using System.Collections.Generic;
using System.Linq;
using SpaceCraft.Example;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    /// <summary>Faults mended in the added own classes: the player moving, a scene container kept in the save, a locked item, an outside grower.</summary>
    public class OwnClassFaultsATests
    {
        [Fact]
        public void C_ThePlayerWalksRunsJumpsFallsSwimsAndFlies()
        {
            StartSession();
            Vector3 start = Player.transform.position;
            Act("hold Move 0.5 0,1", "wait 0.5");
            float walked = Player.transform.position.z - start.z;
            Act("hold Move 0.5 0,1", "hold Run 0.5", "wait 0.5");
            float ran = Player.transform.position.z - start.z - walked;
            Assert.InRange(walked, 2f, 3f);
            Assert.True(ran > 1.5f * walked);
            Assert.Equal(start.y, Player.transform.position.y, 3);

            Act("press Jump", "wait 0.1");
            Assert.True(Player.transform.position.y > start.y + 0.5f);
            Game.Frames(60);
            Assert.Equal(start.y, Player.transform.position.y, 3);

            Player.SetPlayerPlacement(new Vector3(20, 4, 0), Quaternion.identity);
            Game.Frames(60);
            Assert.Equal(4f, Player.transform.position.y, 1);
            Player.GetPlayerMovable().SetFlyMode(true);
            MoveTo(new Vector3(8, 6, 8));
            Game.Frames(60);
            Assert.Equal(6f, Player.transform.position.y, 1);
            MoveTo(new Vector3(10, 6, 20));
            Game.Frames(60);
            Assert.Equal(start.y, Player.transform.position.y, 3);
        }

        [Fact]
        public void F2_ASceneContainerKeepsWhatIsPutInItThroughASave()
        {
            StartSession();
            Add("OxygenTank1", Backpack());
            WalkAndAim(new Vector3(0, 2, -3.5f), new Vector3(0, 2.8f, -6));
            Act("press Action", "click OxygenTank1", "click ButtonClose");
            Inventory inventory = null;
            GameObject.Find("PlayerWorld").transform.Find("Container1").GetComponent<InventoryAssociated>().GetInventory(result => inventory = result);
            List<string> inside = Ids(inventory);
            Assert.Contains("OxygenTank1", inside);

            SaveAndReload();
            GameObject.Find("PlayerWorld").transform.Find("Container1").GetComponent<InventoryAssociated>().GetInventory(result => inventory = result);
            Assert.Equal(inside, Ids(inventory));
        }

        [Fact]
        public void G3_TheSeedOfAGrownHarvestIsLockedInItsGrower()
        {
            StartSession();
            Vector3 site = MainScene.BuildGroundCenter + new Vector3(0, 0, 8);
            WorldObject grower = Create("Vegetube1", site);
            Create("WindTurbine1", site + new Vector3(5, 0, 0));
            Add("Seed0", InventoryOf(grower));
            Game.Frames(120, 0.1f);
            Assert.Single(WorldObjectsHandler.Instance.GetAllWorldObjects().Values, worldObject => worldObject.GetGroup().GetId() == "Vegetable0Growable");

            WalkAndAim(site + new Vector3(0, 0, 2.5f), grower.GetGameObject().transform.Find("Screen").position);
            Act("press Action", "click Seed0");
            Assert.Equal(new[] { "Seed0" }, Ids(InventoryOf(grower)));
            Assert.Empty(Backpack().GetInsideWorldObjects());
        }
    }
}
