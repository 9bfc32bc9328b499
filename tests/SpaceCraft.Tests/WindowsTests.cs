using System.Linq;
using SpaceCraft.Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace SpaceCraft.Tests
{
    /// <summary>
    /// The windows (jobs E1–E12): a session started from the menu, windows opened by the player's actions or by the
    /// windows handler, clicked and typed into as the engine would.
    /// </summary>
    public class WindowsTests
    {
        static WindowsHandler Windows() => Managers.GetManager<WindowsHandler>();
        static T Open<T>(DataConfig.UiType uiType) where T : UiWindow => (T)Windows().OpenAndReturnUi(uiType);

        static Inventory NewInventory(int size)
        {
            Inventory created = null;
            InventoriesHandler.Instance.CreateNewInventory(size, 0, 0, null, null, inventory => created = inventory);
            return created;
        }

        /// <summary>The image of a group in a grid, found by hovering each as a player would and reading the infos shown.</summary>
        static GameObject Hovered(GameObject grid, string groupId)
        {
            string name = Readable.GetGroupName(GroupsHandler.GetGroupViaId(groupId));
            foreach (Transform image in grid.transform)
            {
                image.GetComponent<EventHoverShowGroup>().OnPointerEnter(Pointer());
                if (Managers.GetManager<DisplayersHandler>().GetGroupInfosDisplayer().textName.text == name)
                {
                    return image.gameObject;
                }
            }
            return null;
        }

        [Fact]
        public void E1_AWindowOpensAndClosesAndCloseAllClosesAll()
        {
            StartSession();
            UiWindowMessages messages = Open<UiWindowMessages>(DataConfig.UiType.Messages);
            Assert.True(messages.IsOpen && messages.gameObject.activeSelf && Windows().GetHasUiOpen());

            UiWindowConstruction construction = Open<UiWindowConstruction>(DataConfig.UiType.Construction);
            Assert.False(messages.IsOpen || messages.gameObject.activeSelf);
            Assert.True(construction.IsOpen);

            construction.CloseAll();
            Assert.False(construction.IsOpen || construction.gameObject.activeSelf || Windows().GetHasUiOpen());
        }

        [Fact]
        public void E2_AnItemCraftedAtTheCrafterTakesItsIngredientsAndAMissingOneRefusesIt()
        {
            StartSession();
            Add("Iron", Backpack());
            Add("Iron", Backpack());
            int crafted = CraftManager.GetTotalCraftedObjects();
            Aim(GameObject.Find("Crafter").transform.position);
            Act("press Action");
            UiWindowCraft craft = (UiWindowCraft)Windows().GetWindowViaUiId(DataConfig.UiType.Craft);
            Assert.True(craft.IsOpen);

            PointerDown(Hovered(craft.grid.gameObject, "OxygenTank1"));
            Assert.Equal(new[] { "OxygenTank1" }, Ids(Backpack()));
            Assert.False(craft.IsOpen);
            Assert.Equal(crafted + 1, CraftManager.GetTotalCraftedObjects());

            Game.Frames(1);
            Act("press Action");
            PointerDown(Hovered(craft.grid.gameObject, "OxygenTank1"));
            Assert.Equal(new[] { "OxygenTank1" }, Ids(Backpack()));
            Assert.True(craft.IsOpen);

            // The creative toggle makes crafting free.
            Managers.GetManager<GameSettingsHandler>().TogglePlayMode();
            PointerDown(Hovered(craft.grid.gameObject, "OxygenTank1"));
            Assert.Equal(new[] { "OxygenTank1", "OxygenTank1" }, Ids(Backpack()));
            Assert.Equal(crafted + 2, CraftManager.GetTotalCraftedObjects());
        }

        [Fact]
        public void E3_ABuildingChosenInTheConstructionWindowBecomesTheGhost()
        {
            StartSession();
            Add("Iron", Backpack());
            UiWindowConstruction construction = Open<UiWindowConstruction>(DataConfig.UiType.Construction);
            GameObject grid = construction.GetComponentsInChildren<GroupListGridDisplayer>().First(displayer => displayer.groupCategory == DataConfig.GroupCategory.BaseBuilding).gameObject;

            PointerDown(grid.transform.Find("Container1").gameObject);

            Assert.True(Player.GetPlayerBuilder().GetIsGhostExisting());
            Assert.False(construction.IsOpen);
        }

        [Fact]
        public void E4_AnItemMovesBetweenTheBackpackAndAContainerAndASettingRowToggles()
        {
            StartSession();
            Add("Iron", Backpack());
            Inventory container = NewInventory(5);
            UiWindowContainer window = Open<UiWindowContainer>(DataConfig.UiType.Container);
            window.SetInventories(Backpack(), container, false);

            PointerClick(window.playerInventoryContainer, "Iron");
            Assert.Empty(Backpack().GetInsideWorldObjects());
            Assert.Equal(new[] { "Iron" }, Ids(container));
            PointerClick(window.containerInventoryContainer, "Iron");
            Assert.Equal(new[] { "Iron" }, Ids(Backpack()));
            Assert.Empty(container.GetInsideWorldObjects());

            int setting = -1;
            window.SetSettingsData(value => setting = value, 0, DataConfig.UiSettingType.OnOff);
            PointerClick(window.gameObject, "SettingOnOff/ButtonOn");
            Assert.Equal(1, setting);
            PointerClick(window.gameObject, "SettingOnOff/ButtonOff");
            Assert.Equal(0, setting);
        }

        [Fact]
        public void E5_ABlueprintChipDecodedUnlocksItsGroup()
        {
            StartSession();
            Add("BlueprintTeleporter1", Backpack());
            Group teleporter = GroupsHandler.GetGroupViaId("Teleporter1");
            Assert.False(teleporter.GetIsGloballyUnlocked());
            UiWindowBlueprints blueprints = Open<UiWindowBlueprints>(DataConfig.UiType.Blueprints);
            Assert.True(blueprints.containerList.activeSelf);

            Act("press Decode");

            Assert.True(teleporter.GetIsGloballyUnlocked());
            Assert.Empty(Backpack().GetInsideWorldObjects());
            Assert.False(blueprints.IsOpen);
            SaveAndReload();
            Assert.True(teleporter.GetIsGloballyUnlocked());
        }

        [Fact]
        public void E6_AChatLineSentComesBackAndAnEmotePlays()
        {
            StartSession();
            UiWindowChat chat = Open<UiWindowChat>(DataConfig.UiType.Chat);
            chat.GetComponentInChildren<TMP_InputField>().text = "Hello <b>";
            Act("press SendText");

            Transform lines = chat.transform.Find("Content/ScrollView/TextContent");
            Assert.Contains("Hello <\u200Bb>", lines.GetChild(lines.childCount - 1).GetComponentInChildren<TMP_Text>().text);
            Assert.Equal("", chat.GetComponentInChildren<TMP_InputField>().text);

            PointerClick(chat.gameObject, "Content/Emotes/ButtonEmote2");
            Assert.False(Windows().GetHasUiOpen());
            Assert.True(Player.GetComponent<PlayerThirdPersonView>().thirdPersonView.activeSelf);
        }

        [Fact]
        public void E7_TraitsExtractedAndASequenceSynthesized()
        {
            StartSession();
            Inventory machine = NewInventory(5);
            foreach (string groupId in new[] { "Bacteria1", "Iron", "Silicon" })
            {
                Add(groupId, machine);
            }
            UiWindowDNAExtractor extractor = Open<UiWindowDNAExtractor>(DataConfig.UiType.DNAExtractor);
            extractor.SetInventories(Backpack(), machine, false);
            PointerClick(extractor.gameObject, "Extract/ButtonExtract");
            Assert.Equal(new[] { "GeneticTrait", "GeneticTrait", "GeneticTrait" }, Ids(machine));
            Game.Frames(200);

            UiWindowDNASynthetizer synthetizer = Open<UiWindowDNASynthetizer>(DataConfig.UiType.DNASynthetizer);
            synthetizer.SetInventories(Backpack(), machine, false);
            Assert.True(synthetizer.buttonSynthetize.activeSelf);
            PointerClick(synthetizer.buttonSynthetize.GetComponent<Button>());

            Assert.Equal(new[] { "DNASequence" }, Ids(machine));
            Inventory sequence = InventoriesHandler.Instance.GetInventoryById(machine.GetInsideWorldObjects()[0].GetLinkedInventoryId());
            Assert.Equal(3, sequence.GetInsideWorldObjects().Count);
        }

        [Fact]
        public void E8_AnEndingLaunchedAtTheDeparturePlatform()
        {
            StartSession();
            MachineDeparturePlatform platform = Object.FindFirstObjectByType<MachineDeparturePlatform>();
            InventoryAssociated inventoryAssociated = platform.GetComponent<InventoryAssociated>();
            inventoryAssociated.GetInventory(inventory => { Add("WardenKey", inventory); Add("WardenKey", inventory); });
            UiWindowDeparturePlatform window = Open<UiWindowDeparturePlatform>(DataConfig.UiType.DeparturePlatform);
            window.SetInventoryDeparturePlatform(inventoryAssociated, platform);
            Assert.False(window.buttonSentinel.activeSelf);
            Assert.True(window.buttonWardens.activeSelf);

            PointerClick(window.buttonWardens.GetComponent<Button>());
            Game.Frames(130);

            Assert.False(window.IsOpen);
            GameObject sequence = platform.transform.Find("EndingWardens").gameObject;
            Assert.True(sequence.activeSelf);
            Assert.Equal("8", sequence.GetComponentInChildren<TextMeshProUGUI>().text);
        }

        [Fact]
        public void E9_BalancingInfoShown()
        {
            StartSession();
            UiWindowBalancing balancing = Open<UiWindowBalancing>(DataConfig.UiType.Balancing);

            Assert.Contains("BlueSky : ", balancing.terraStageMoreInfos.text);
            Assert.Equal(5, balancing.terraStageMoreInfos.text.Split("<br>").Length - 1);
        }

        [Fact]
        public void E10_AMessageReceivedListedMarkedReadAndKeptInTheSave()
        {
            StartSession();
            MessagesHandler.Instance.AddNewReceivedMessage(MessagesHandler.Instance.GetMessageDataViaId("Message_Signal"));
            UiWindowMessages window = Open<UiWindowMessages>(DataConfig.UiType.Messages);
            Assert.Equal(2, window.messagesList.transform.childCount);
            MessageTitleBlock signal = window.messagesList.transform.GetChild(1).GetComponent<MessageTitleBlock>();
            Assert.True(signal.notReadIcon.activeSelf);

            signal.OnPointerDown(Pointer());
            Assert.Contains("We caught a signal.", window.messageText.text);
            Assert.True(MessagesHandler.Instance.GetReceivedMessage(1).isRead);
            Assert.False(MessagesHandler.Instance.GetReceivedMessage(0).isRead);

            SaveAndReload();
            Assert.Equal(2, MessagesHandler.Instance.GetReceivedMessageCount());
            Assert.True(MessagesHandler.Instance.GetReceivedMessage(1).isRead);
        }

        [Fact]
        public void E11_PopupsQueuedAndShownOneByOne()
        {
            StartSession();
            PopupsHandler popups = Managers.GetManager<PopupsHandler>();
            PopupDisplayer displayer = popups.popupDisplayer;
            Game.Frames(400);
            popups.PopupNewMessage();
            popups.PopNewUnlockable(GroupsHandler.GetGroupViaId("Teleporter1"));

            Game.Frames(70);
            Assert.True(displayer.GetIsActivePopup());
            Assert.Equal(popups.newMessageIcon, displayer.iconContainer.sprite);
            Game.Frames(180);
            Assert.Equal(popups.newMessageIcon, displayer.iconContainer.sprite);
            Game.Frames(240);
            Assert.Contains(Readable.GetGroupName(GroupsHandler.GetGroupViaId("Teleporter1")), displayer.textPlaceholder.text);
        }

        [Fact]
        public void E12_TokensGainedAndSpentAreKeptInTheSave()
        {
            StartSession();
            TokensHandler.Instance.GainTokens(50);
            TokensHandler.Instance.LoseTokens(20);
            Assert.Equal(30, TokensHandler.Instance.GetTokensNumber());
            Assert.Equal(50, TokensHandler.Instance.GetAllTimeTokensNumber());

            SaveAndReload();
            Assert.Equal(30, TokensHandler.Instance.GetTokensNumber());
            Assert.Equal(50, TokensHandler.Instance.GetAllTimeTokensNumber());
        }
    }
}
