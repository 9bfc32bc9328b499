using System.Collections.Generic;
using System.IO;
using System.Linq;
using SpaceCraft.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace SpaceCraft.Tests
{
    /// <summary>
    /// Faults of the own classes met on the player's way: a custom game set in the menu, hover infos, a craft with no
    /// room, a save from an older version, trait rarity, a panel of interactive buttons, information lines, a portal.
    /// </summary>
    public class OwnClassFaultsBTests
    {
        static List<string> InformationLines() => Managers.GetManager<DisplayersHandler>().GetInformationsDisplayer().grid.GetComponentsInChildren<InformationDisplayer>().Select(line => line.textContainer.text).ToList();

        /// <summary>Makes a Custom game with the rows set in its panel and loads it with the menu (its row shows "Standard-1").</summary>
        static void StartCustom(params string[] rows)
        {
            Game.Reset();
            StartIntro();
            Act("click Play", "click New game", "choose DropDownGameMode Custom");
            Act(rows);
            Act("click Validate", "click Create", "click Standard-1", "wait 3", "press SkipIntro", "wait 3");
        }

        [Fact]
        public void A4_B8_ACustomGameSetInItsPanelKeepsItsModifierDeathAndRandomOres()
        {
            StartCustom("choose modifierGaugeDrain 2", "choose dyingConsequencesLabel None", "click randomizeMineables");
            JsonableGameState settings = Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings();
            Assert.Equal(2f, settings.GetModifierGaugeDrain());
            Assert.Equal(DataConfig.GameSettingDyingConsequences.None, settings.GetDyingConsequences());

            // Veins far apart get their ores from their places, not the same one everywhere.
            List<MachineGenerationGroupVein> veins = new List<MachineGenerationGroupVein>();
            for (int i = 0; i < 16; i++)
            {
                MachineGenerationGroupVein vein = new GameObject("FarVein").AddComponent<MachineGenerationGroupVein>();
                vein.transform.position = new Vector3(100 + 37 * i, -2, 200 + 53 * i);
                vein.groups = new List<GroupData> { Resources.Load<GroupData>("GroupsData/Iron") };
                veins.Add(vein);
            }
            Game.Frames(3);
            Assert.Equal(2, veins.Select(vein => vein.GetGroups()[0].id).Distinct().Count());
        }

        [Fact]
        public void E2_E3_E7_AHoveredGroupShowsItsRecipeUnitsAndTrait()
        {
            StartSession();
            GroupInfosDisplayer infos = Managers.GetManager<DisplayersHandler>().GetGroupInfosDisplayer();
            Act("look Crafter", "press Action", "hover OxygenTank1");
            Assert.Equal("Iron, Iron", infos.textRecipe.text);

            Act("click ButtonClose", "click ButtonConstruction", "hover Heater1");
            Assert.Equal("Iron, Silicon", infos.textRecipe.text);
            Assert.Contains("Heat : 0.3 /s", infos.textUnits.text);

            MoveTo(new Vector3(8, 1.5f, -5.5f));
            Act("click ButtonClose", "look DNAExtractor", "press Action", "hover Bacteria1");
            Assert.Equal("Species", infos.textGeneticTrait.text);
        }

        [Fact]
        public void E2_AFreeCraftWithAFullBackpackIsNoCraft()
        {
            StartCustom("click freeCraft");
            int crafted = CraftManager.GetTotalCraftedObjects();
            Act("look Crafter", "press Action", "click OxygenTank1");
            Assert.Equal(new[] { "OxygenTank1" }, Ids(Backpack()));
            for (int i = 1; i < Backpack().GetSize(); i++)
            {
                Add("Silicon", Backpack());
            }

            Act("press Action", "click OxygenTank1");
            Assert.True(((UiWindowCraft)Managers.GetManager<WindowsHandler>().GetWindowViaUiId(DataConfig.UiType.Craft)).IsOpen);
            Assert.Equal(crafted + 1, CraftManager.GetTotalCraftedObjects());
            Assert.Single(Ids(Backpack()), "OxygenTank1");
        }

        [Fact]
        public void B8_AWreckSiteSavedInAWorldInstanceKeepsItsOwner()
        {
            StartSession();
            Managers.GetManager<SavedDataHandler>().SaveWorldData(null);
            List<JsonableProceduralInstance> instances = JSONExport.ReadSectionList<JsonableProceduralInstance>("Standard-1", JSONExport.SectionProceduralInstances);
            instances[0].owner = 7;
            JSONExport.WriteSections("Standard-1", new Dictionary<string, object> { { JSONExport.SectionProceduralInstances, instances } });

            Open("Standard-1");
            Assert.Equal(7, Assert.Single(ProceduralInstancesHandler.Instance.SerializeInstances()).owner);
        }

        [Fact]
        public void C3_AnOldHardcoreSaveWithoutItsDyingLabelDeletesTheSaveOnDeath()
        {
            Game.Reset();
            File.WriteAllText(SavePath("Old"), "{\n\"gameState\":{\"saveDisplayName\":\"Old\",\"planetId\":\"Prime\",\"gameMode\":\"Hardcore\"},\n\"worldState\":{},\n\"worldObjects\":[]\n}\n");
            Open("Old");

            Player.GetPlayerStatus().DieAndRespawn(true, DyingConsequencesHandler.Status.None);
            Game.Frames(10);
            Assert.Equal("Intro", SceneManager.GetActiveScene().name);
            Assert.False(JSONExport.SaveFileExists("Old"));
        }

        [Fact]
        public void E7_RandomTraitsComeByTheirRarity()
        {
            StartSession();
            Inventory loot = null;
            InventoriesHandler.Instance.CreateNewInventory(300, 0, 0, null, null, inventory => loot = inventory);
            for (int i = 0; i < 300; i++)
            {
                Add("GeneticTrait", loot);
            }
            // Colour B has rarity 10: about one in twenty, where an even pick gives one in three.
            Assert.InRange(loot.GetInsideWorldObjects().Count(trait => trait.GetGeneticTraitType() == DataConfig.GeneticTraitType.ColorB), 1, 40);
        }

        [Fact]
        public void D11_APanelButtonPlaysItsOwnEffectsOnly()
        {
            StartSession();
            Transform panel = GameObject.Find("ControlPanel").transform;
            WalkAndAim(new Vector3(4.5f, 2, -2.2f), panel.Find("ButtonA").position);
            Act("press Action");

            Assert.True(panel.Find("ButtonA/ButtonALight").gameObject.activeSelf);
            Assert.False(panel.Find("ButtonB/ButtonBLight").gameObject.activeSelf);
        }

        [Fact]
        public void D1_D3_F1_InformationLinesTellWhatCameInWentOutOrFell()
        {
            StartSession();
            Aim(GameObject.Find("PlayerWorld").transform.Find("Iron").position);
            Act("press Action");
            Assert.Contains("+ Iron", InformationLines());

            WalkAndAim(MainScene.BuildGroundCenter + new Vector3(16, 0, 0), MainScene.BuildGroundCenter + new Vector3(10, 0, 0));
            Act("click ButtonConstruction", "click Foundation");
            Game.Frames(20);
            Act("press Action");
            Assert.Single(Placed("Foundation"));
            Assert.Contains("- Iron", InformationLines());

            for (int i = 0; i < Backpack().GetSize(); i++)
            {
                Add("Silicon", Backpack());
            }
            Add("MultiDeconstruct2", Player.GetPlayerEquipment().GetInventory());
            MoveTo(new Vector3(0, 2, 0));
            Act("press DeconstructMode");
            Aim(GameObject.Find("PlayerWorld").transform.Find("Pod").position);
            Act("press Action");
            Game.Frames(90);
            Assert.Contains("Iron (on the floor)", InformationLines());
        }

        [Fact]
        public void G5_ThroughTheEntryThePlayerRespawnsBackAtThePortal()
        {
            StartSession();
            Vector3 site = MainScene.BuildGroundCenter + new Vector3(0, 0, 8);
            MachinePortalGenerator generator = Create("PortalGenerator1", site).GetGameObject().GetComponent<MachinePortalGenerator>();
            WalkAndAim(site + new Vector3(0, 0, 3), generator.transform.Find("Screen").position);
            Act("click ButtonOn");
            MoveTo(generator.machinePortal.transform.position);

            MoveTo(new Vector3(0, -50, 0));
            Vector3 portalExit = generator.machinePortal.GetExitPosition().transform.position;
            Assert.Equal(portalExit.x, Player.transform.position.x, 1);
            Assert.Equal(portalExit.z, Player.transform.position.z, 1);
        }
    }
}
