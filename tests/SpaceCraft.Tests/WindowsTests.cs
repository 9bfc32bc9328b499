/*
 * Tests windows driven the way the player drives them. StartSession or StartCustom starts a game
 * from the menu, and Act sends clicks, key presses, looks, hovers and typed text. The tests then
 * read window state, inventories and handlers. MoveTo positions put the player next to scene
 * machines, so a look followed by Action opens them. Several tests end with SaveAndReload to check
 * that a change is kept in the "Standard-1" save.
 */
using System.Linq;
using SpaceCraft.Example;
using TMPro;
using UnityEngine;
using Xunit;

namespace SpaceCraft.Tests
{
    /// <summary>
    /// The windows: a session started from the menu, windows opened by the HUD buttons or the machines,
    /// clicked and typed into as the player would.
    /// </summary>
    public class WindowsTests
    {
        /// <summary>
        /// GetManager runs on every call, so after a reload this returns the new scene's handler.
        /// </summary>
        static WindowsHandler Windows() => Managers.GetManager<WindowsHandler>();

        [Fact]
        public void AWindowOpensAndClosesAndCloseAllClosesAll()
        {
            StartSession();
            Act("click ButtonMessages");
            UiWindowMessages messages = Find<UiWindowMessages>();
            Assert.True(messages.IsOpen && messages.gameObject.activeSelf && Windows().GetHasUiOpen());

            // Opening Construction closes Messages, which is hidden as well as closed, so only one
            // window is open at a time.
            Act("click ButtonConstruction");
            UiWindowConstruction construction = Find<UiWindowConstruction>();
            Assert.False(messages.IsOpen || messages.gameObject.activeSelf);
            Assert.True(construction.IsOpen);

            // The close button closes the open window and clears the handler's any-UI-open flag.
            Act("click ButtonClose");
            Assert.False(construction.IsOpen || construction.gameObject.activeSelf || Windows().GetHasUiOpen());
        }

        [Fact]
        public void AnItemCraftedAtTheCrafterTakesItsIngredientsAndAMissingOneRefusesIt()
        {
            StartSession();
            // Two irons are exactly the OxygenTank1 recipe shown by the hover test.
            Add("Iron", Backpack());
            Add("Iron", Backpack());
            int crafted = CraftManager.GetTotalCraftedObjects();
            Act("look Crafter", "press Action");
            UiWindowCraft craft = (UiWindowCraft)Windows().GetWindowViaUiId(DataConfig.UiType.Craft);
            Assert.True(craft.IsOpen);

            // The craft uses both irons, closes the window and adds one to the total crafted
            // count.
            Act("click OxygenTank1");
            Assert.Equal(new[] { "OxygenTank1" }, Ids(Backpack()));
            Assert.False(craft.IsOpen);
            Assert.Equal(crafted + 1, CraftManager.GetTotalCraftedObjects());

            // With no iron left, the second craft changes nothing, and the window stays open.
            Act("press Action", "click OxygenTank1");
            Assert.Equal(new[] { "OxygenTank1" }, Ids(Backpack()));
            Assert.True(craft.IsOpen);
        }

        [Fact]
        public void AFreeCraftWithAFullBackpackIsNoCraft()
        {
            // The custom game turns on free craft, so the first craft needs no ingredients.
            StartCustom("click freeCraft");
            int crafted = CraftManager.GetTotalCraftedObjects();
            Act("look Crafter", "press Action", "click OxygenTank1");
            Assert.Equal(new[] { "OxygenTank1" }, Ids(Backpack()));
            // Starts at 1 because the tank already fills one slot. For example, a 12-slot backpack
            // gets 11 silicon and is then full.
            for (int i = 1; i < Backpack().GetSize(); i++)
            {
                Add("Silicon", Backpack());
            }

            // With no free slot, the window stays open, the crafted count does not rise, and the
            // backpack holds only one tank.
            Act("press Action", "click OxygenTank1");
            Assert.True(((UiWindowCraft)Windows().GetWindowViaUiId(DataConfig.UiType.Craft)).IsOpen);
            Assert.Equal(crafted + 1, CraftManager.GetTotalCraftedObjects());
            Assert.Single(Ids(Backpack()), "OxygenTank1");
        }

        [Fact]
        public void AHoveredGroupShowsItsRecipeUnitsAndTrait()
        {
            StartSession();
            GroupInfosDisplayer infos = Managers.GetManager<DisplayersHandler>().GetGroupInfosDisplayer();
            Act("look Crafter", "press Action", "hover OxygenTank1");
            // The recipe text lists each ingredient, repeats included, joined by ", ".
            Assert.Equal("Iron, Iron", infos.textRecipe.text);

            Act("click ButtonClose", "click ButtonConstruction", "hover Heater1");
            Assert.Equal("Iron, Silicon", infos.textRecipe.text);
            // The units text shows the heater's heat rate per second.
            Assert.Contains("Heat : 0.3 /s", infos.textUnits.text);

            // Stands the player beside the DNA extractor so that the look and Action below reach
            // it.
            MoveTo(new Vector3(8, 1.5f, -5.5f));
            Act("click ButtonClose", "look DNAExtractor", "press Action", "hover Bacteria1");
            Assert.Equal("Species", infos.textGeneticTrait.text);
        }

        [Fact]
        public void AContainerOpenedByItsDoorTakesAnItemAndGivesItBackAndItsSettingRowSetsItsState()
        {
            StartSession();
            Add("Iron", Backpack());
            // Builds the container 10 units along x from the build ground centre. The player
            // stands 2.5 units further along x and aims 0.2 above the container's base.
            Vector3 spot = MainScene.BuildGroundCenter + new Vector3(10, 0, 0);
            WorldObject built = Create("Container1", spot);
            WalkAndAim(spot + new Vector3(2.5f, 0, 0), spot + new Vector3(0, 0.2f, 0));
            Act("press Action");
            UiWindowContainer window = (UiWindowContainer)Windows().GetWindowViaUiId(DataConfig.UiType.Container);
            Assert.True(window.IsOpen);

            // The first click moves the iron from the backpack into the container, and the second
            // click moves it back.
            Act("click Iron");
            Assert.Empty(Backpack().GetInsideWorldObjects());
            Assert.Equal(new[] { "Iron" }, Ids(InventoryOf(built)));
            Act("click Iron");
            Assert.Equal(new[] { "Iron" }, Ids(Backpack()));

            WorldObjectMultipleStates states = built.GetGameObject().GetComponent<WorldObjectMultipleStates>();
            // Each button turns on one state object: On makes states[1] active, and Off makes
            // states[0] active.
            Act("click ButtonOn");
            Assert.True(states.states[1].activeSelf);
            Act("click ButtonOff");
            Assert.True(states.states[0].activeSelf);

            // The scene's container opens on its own inventory, with no setting row.
            MoveTo(new Vector3(0, 2, -3.5f));
            Act("click ButtonClose", "look 0 2.8 -6", "press Action");
            // Given the backpack, the window's other inventory must be the scene container's own
            // inventory.
            Assert.Same(InventoryOf(WorldObjectsHandler.Instance.GetWorldObjectViaId(101000004)), window.GetOtherInventory(Backpack()));
            Assert.False(window.transform.Find("SettingOnOff").gameObject.activeSelf);
        }

        [Fact]
        public void ABlueprintChipDecodedUnlocksItsGroup()
        {
            StartSession();
            Add("BlueprintTeleporter1", Backpack());
            Group teleporter = GroupsHandler.GetGroupViaId("Teleporter1");
            Assert.False(teleporter.GetIsGloballyUnlocked());

            // Decoding uses up the chip, closes all windows and unlocks the teleporter globally.
            // The reload shows the unlock is saved.
            Act("click ButtonBlueprints", "press Decode");

            Assert.True(teleporter.GetIsGloballyUnlocked());
            Assert.Empty(Backpack().GetInsideWorldObjects());
            Assert.False(Windows().GetHasUiOpen());
            SaveAndReload();
            Assert.True(teleporter.GetIsGloballyUnlocked());
        }

        [Fact]
        public void AChatLineSentComesBackAndAnEmotePlays()
        {
            StartSession();
            // The typed text ends in a tag, which checks how the chat shows markup sent by a
            // player.
            Act("click ButtonChat", "type Hello <b>", "press SendText");

            UiWindowChat chat = Find<UiWindowChat>();
            Transform lines = chat.transform.Find("Content/ScrollView/TextContent");
            // The echoed line has a zero-width space after '<', which keeps TextMeshPro from
            // reading it as a bold tag. The input field is cleared after sending.
            Assert.Contains("Hello <\u200Bb>", lines.GetChild(lines.childCount - 1).GetComponentInChildren<TMP_Text>().text);
            Assert.Equal("", chat.GetComponentInChildren<TMP_InputField>().text);
            // The line saves the session's own save, no other slot.
            Assert.False(JSONExport.SaveFileExists("Server-1"));
            // The save holds exactly one player state.
            Assert.Single(JSONExport.ReadSectionList<JsonablePlayerState>("Standard-1", JSONExport.SectionPlayerStates));

            // An emote closes the chat and switches the player to the third-person view.
            Act("click ButtonEmote2");
            Assert.False(Windows().GetHasUiOpen());
            Assert.True(Player.GetComponent<PlayerThirdPersonView>().thirdPersonView.activeSelf);
        }

        static Inventory MachineInventory(string name)
        {
            // The value returned is whatever the callback has set by the time GetInventory
            // returns. If the callback has not run by then, the result is null.
            Inventory inventory = null;
            GameObject.Find(name).GetComponent<InventoryAssociated>().GetInventory(found => inventory = found);
            return inventory;
        }

        [Fact]
        public void TraitsExtractedAndASequenceSynthesizedAtTheDNAMachines()
        {
            StartSession();
            Add("Bacteria1", Backpack());
            MoveTo(new Vector3(8, 1.5f, -5.5f));
            // The window's list shows Bacteria1 too: the second is the backpack's.
            Act("look DNAExtractor", "press Action", "click Bacteria1#2", "click ButtonExtract");
            // Extracting takes the bacteria in and leaves a Species trait in the machine.
            Inventory extractor = MachineInventory("DNAExtractor");
            Assert.DoesNotContain("Bacteria1", Ids(extractor));
            Assert.Contains(extractor.GetInsideWorldObjects(), item => item.GetGroup().GetId() == "GeneticTrait" && item.GetGeneticTraitType() == DataConfig.GeneticTraitType.Species);

            Inventory synthetizer = MachineInventory("DNASynthetizer");
            // Fills the synthesizer with one trait object for each available trait.
            foreach (GeneticTraitData trait in GeneticTraitHandler.Instance.GetAllAvailableTraits())
            {
                GeneticTraitHandler.Instance.CreateNewTraitWorldObject(trait, synthetizer);
            }
            // With any trait of the machine's loot.
            int traits = synthetizer.GetInsideWorldObjects().Count(item => item.GetGroup().GetId() == "GeneticTrait");
            MoveTo(new Vector3(10, 1.5f, -5.5f));
            Act("click ButtonClose", "look DNASynthetizer", "press Action", "click ButtonSynthetize");

            // Synthesis leaves a single DNASequence in the machine, and its own inventory holds as
            // many traits as were put in.
            Assert.Equal(new[] { "DNASequence" }, Ids(synthetizer));
            Assert.Equal(traits, InventoryOf(synthetizer.GetInsideWorldObjects()[0]).GetInsideWorldObjects().Count(item => item.GetGroup().GetId() == "GeneticTrait"));
        }

        [Fact]
        public void RandomTraitsComeByTheirRarity()
        {
            StartSession();
            Inventory loot = null;
            // A 300-slot inventory of the test's own holds every added trait.
            InventoriesHandler.Instance.CreateNewInventory(300, 0, 0, null, null, inventory => loot = inventory);
            for (int i = 0; i < 300; i++)
            {
                // Each trait added by group id gets a trait type picked at random.
                Add("GeneticTrait", loot);
            }
            // Colour B has rarity 10: about one in twenty, where an even pick gives one in three.
            Assert.InRange(loot.GetInsideWorldObjects().Count(trait => trait.GetGeneticTraitType() == DataConfig.GeneticTraitType.ColorB), 1, 40);
        }

        [Fact]
        public void KeysPutInTheDeparturePlatformLaunchTheWardensEnding()
        {
            StartSession();
            Add("WardenKey", Backpack());
            Add("WardenKey", Backpack());
            MoveTo(new Vector3(12.5f, 1.5f, -5.5f));
            // Both keys go from the backpack into the hatch, one per click.
            Act("look PlatformHatch", "press Action", "click WardenKey", "click WardenKey");
            Assert.Empty(Backpack().GetInsideWorldObjects());

            Act("click ButtonClose", "look DeparturePlatform", "press Action");
            UiWindowDeparturePlatform window = (UiWindowDeparturePlatform)Windows().GetWindowViaUiId(DataConfig.UiType.DeparturePlatform);
            // The sentinel ending button stays hidden. The wardens ending starts from its own
            // button, and after 130 frames the window is closed and the sequence is active.
            Assert.False(window.buttonSentinel.activeSelf);
            Act("click ButtonWardens");
            Game.Frames(130);

            Assert.False(window.IsOpen);
            GameObject sequence = GameObject.Find("DeparturePlatform").transform.Find("EndingWardens").gameObject;
            Assert.True(sequence.activeSelf);
            Assert.Equal("8", sequence.GetComponentInChildren<TextMeshProUGUI>().text);
        }

        [Fact]
        public void BalancingInfoShowsEachStagesThreshold()
        {
            StartSession();
            Act("click ButtonBalancing");

            // The thresholds shown in kTi, BlueSky at 1 and Clouds at 10, match the 1000 and 10000
            // heat values that the terraformation tests step through.
            Assert.Contains("BlueSky : 1 kTi<br>Clouds : 10 kTi<br>", Find<UiWindowBalancing>().terraStageMoreInfos.text);
            Assert.Equal("Lake : Water > Moss<br>", Find<UiWindowBalancing>().waterInfos.text);
        }

        [Fact]
        public void AMessageReceivedListedMarkedReadAndKeptInTheSave()
        {
            StartSession();
            // The new message joins the one already received, so the list has two rows and the new
            // one is at index 1, unread.
            MessagesHandler.Instance.AddNewReceivedMessage(MessagesHandler.Instance.GetMessageDataViaId("Message_Signal"));
            Act("click ButtonMessages");
            UiWindowMessages window = Find<UiWindowMessages>();
            Assert.Equal(2, window.messagesList.transform.childCount);
            MessageTitleBlock signal = window.messagesList.transform.GetChild(1).GetComponent<MessageTitleBlock>();
            Assert.True(signal.notReadIcon.activeSelf);

            // Clicking its title shows the text and marks only that message read. The reload shows
            // the read flag is kept.
            Act("click Message from<br>Unknown sender");
            Assert.Contains("We caught a signal.", window.messageText.text);
            Assert.True(MessagesHandler.Instance.GetReceivedMessage(1).isRead);
            Assert.False(MessagesHandler.Instance.GetReceivedMessage(0).isRead);

            SaveAndReload();
            Assert.Equal(2, MessagesHandler.Instance.GetReceivedMessageCount());
            Assert.True(MessagesHandler.Instance.GetReceivedMessage(1).isRead);
        }

        [Fact]
        public void PopupsQueuedAndShownOneByOne()
        {
            StartSession();
            PopupsHandler popups = Managers.GetManager<PopupsHandler>();
            PopupDisplayer displayer = popups.popupDisplayer;
            // Waits 400 frames before queuing the two popups.
            Game.Frames(400);
            popups.PopupNewMessage();
            popups.PopNewUnlockable(GroupsHandler.GetGroupViaId("Teleporter1"));

            // The message popup is shown at 70 frames and is still shown at 250. The unlock's name
            // appears only by 490 frames, after the first popup has gone.
            Game.Frames(70);
            Assert.True(displayer.GetIsActivePopup());
            Assert.Equal(popups.newMessageIcon, displayer.iconContainer.sprite);
            Game.Frames(180);
            Assert.Equal(popups.newMessageIcon, displayer.iconContainer.sprite);
            Game.Frames(240);
            Assert.Contains(Readable.GetGroupName(GroupsHandler.GetGroupViaId("Teleporter1")), displayer.textPlaceholder.text);
        }
    }
}
