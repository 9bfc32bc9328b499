using System.Collections.Generic;
using System.IO;
using System.Linq;
using SpaceCraft.Example;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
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

        static GroupInfosDisplayer Hover(GameObject image)
        {
            image.GetComponent<EventHoverShowGroup>().OnPointerEnter(Pointer());
            return Managers.GetManager<DisplayersHandler>().GetGroupInfosDisplayer();
        }

        [Fact]
        public void A4_B8_ACustomGameSetInItsPanelKeepsItsModifierDeathAndRandomOres()
        {
            Game.Reset();
            Intro intro = StartIntro();
            Act("click ButtonPlay");
            Game.Frames(3);
            SaveFilesSelector selector = intro.saveFileSelector;
            selector.newGame.onClick.Invoke();
            selector.newGameContainer.GetComponent<SaveFilesCreateNew>().dropDownGameMode.dropdown.value = (int)DataConfig.GameSettingMode.Custom;
            GameSettingsUi settingsUi = Find<GameSettingsUi>();
            Assert.True(settingsUi.gameObject.activeSelf);
            Transform rows = settingsUi.rowsContainer.transform;
            rows.Find("modifierGaugeDrain").GetComponent<Slider>().value = 2;
            rows.Find("dyingConsequencesLabel").GetComponent<TMP_Dropdown>().value = (int)DataConfig.GameSettingDyingConsequences.None;
            rows.Find("randomizeMineables").GetComponent<Toggle>().isOn = true;
            PointerClick(settingsUi.validateButton);
            Act("click ButtonCreate");
            Game.Frames(2);

            Open("Custom-1");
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
            Aim(GameObject.Find("Crafter").transform.position);
            Act("press Action");
            UiWindowCraft craft = (UiWindowCraft)Managers.GetManager<WindowsHandler>().GetWindowViaUiId(DataConfig.UiType.Craft);
            GroupInfosDisplayer infos = null;
            foreach (Transform image in craft.grid.transform)
            {
                infos = Hover(image.gameObject);
                if (infos.textName.text == "OxygenTank1")
                {
                    break;
                }
            }
            Assert.Equal("Iron, Iron", infos.textRecipe.text);

            UiWindowConstruction construction = (UiWindowConstruction)Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.Construction);
            infos = Hover(construction.GetComponentsInChildren<GroupListGridDisplayer>().Select(grid => grid.transform.Find("Heater1")).First(image => image != null).gameObject);
            Assert.Equal("Iron, Silicon", infos.textRecipe.text);
            Assert.Contains("Heat : 0.3 /s", infos.textUnits.text);

            UiWindowDNAExtractor extractor = (UiWindowDNAExtractor)Managers.GetManager<WindowsHandler>().OpenAndReturnUi(DataConfig.UiType.DNAExtractor);
            infos = Hover(extractor.GetComponentInChildren<GroupList>().grid.transform.Find("Bacteria1").gameObject);
            Assert.Equal("Species", infos.textGeneticTrait.text);
        }

        [Fact]
        public void E2_AFreeCraftWithAFullBackpackIsNoCraft()
        {
            StartSession();
            Managers.GetManager<GameSettingsHandler>().TogglePlayMode();
            for (int i = 0; i < Backpack().GetSize(); i++)
            {
                Add("Silicon", Backpack());
            }
            int crafted = CraftManager.GetTotalCraftedObjects();
            Aim(GameObject.Find("Crafter").transform.position);
            Act("press Action");
            UiWindowCraft craft = (UiWindowCraft)Managers.GetManager<WindowsHandler>().GetWindowViaUiId(DataConfig.UiType.Craft);
            GameObject tank = craft.grid.transform.Cast<Transform>().First(image => Hover(image.gameObject).textName.text == "OxygenTank1").gameObject;

            PointerDown(tank);
            Assert.True(craft.IsOpen);
            Assert.Equal(crafted, CraftManager.GetTotalCraftedObjects());
            Assert.DoesNotContain("OxygenTank1", Ids(Backpack()));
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

            Assert.True(panel.Find("ButtonA/Light").gameObject.activeSelf);
            Assert.False(panel.Find("ButtonB/Light").gameObject.activeSelf);
        }

        [Fact]
        public void D1_D3_F1_InformationLinesTellWhatCameInWentOutOrFell()
        {
            StartSession();
            Aim(GameObject.Find("PlayerWorld").transform.Find("Iron").position);
            Act("press Action");
            Assert.Contains("+ Iron", InformationLines());

            WalkAndAim(MainScene.BuildGroundCenter + new Vector3(16, 0, 0), MainScene.BuildGroundCenter + new Vector3(10, 0, 0));
            Choose("Foundation");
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
            MachinePortalGenerator generator = Create("PortalGenerator1", MainScene.BuildGroundCenter + new Vector3(0, 0, 8)).GetGameObject().GetComponent<MachinePortalGenerator>();
            GameObject playerSpawn = GameObject.Find("WorldInstance").transform.Find("PlayerSpawn").gameObject;
            generator.OpenPortal(playerSpawn.GetComponentInParent<WorldInstanceScene>(), playerSpawn, true);
            MoveTo(generator.machinePortal.transform.position);

            MoveTo(new Vector3(0, -50, 0));
            Vector3 portalExit = generator.machinePortal.GetExitPosition().transform.position;
            Assert.Equal(portalExit.x, Player.transform.position.x, 1);
            Assert.Equal(portalExit.z, Player.transform.position.z, 1);
        }
    }
}
