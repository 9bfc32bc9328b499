/*
 * Builds the example scene's window layer in code. It creates an event system if the scene has
 * none, a canvas holding every window, a separate popup canvas, and two manager objects tagged
 * "Manager": one local and one carrying a NetworkObject. Each window factory starts from
 * Window<T>, which makes an inactive object under the canvas, and then fills in the fields that
 * window component reads. Container<T> adds the two-inventory parts on top of that and is the base
 * for several machine windows. The finished list goes to the WindowsHandler, which the HUD buttons
 * call. Last, it places the crafter, two DNA machines and the departure platform.
 */
using System.Collections.Generic;
using HSVPicker;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SpaceCraft.Example
{
    /// <summary>
    /// The windows: their canvas with each window and its inspector fields, the windows' managers (popups, pinned recipes,
    /// messages, tokens, chat), the HUD buttons that open the player's own windows, and a crafter, the DNA machines and a
    /// departure platform to open the others from.
    /// </summary>
    public static partial class MainScene
    {
        static void BuildWindows(GameObject root)
        {
            // An EventSystem that already exists is reused, so this builder never adds a second
            // one.
            if (Object.FindFirstObjectByType<EventSystem>() == null)
            {
                Child("EventSystem", root).AddComponent<EventSystem>();
            }

            GameObject canvas = Child("WindowsCanvas", root);
            canvas.AddComponent<Canvas>();
            GameObject managers = Child("WindowsManagers", root);
            managers.tag = "Manager";
            // The gamepad prompt objects are created on the window canvas, not on the manager
            // object, so they are drawn with the windows.
            WindowsGamepadHandler gamepadHandler = managers.AddComponent<WindowsGamepadHandler>();
            gamepadHandler.selectButton = Child("GamepadSelect", canvas);
            gamepadHandler.pinButton = Child("GamepadPin", canvas);
            managers.AddComponent<CanvasPinedRecipes>().pinedRecipesContainer = Child("PinedRecipes", canvas);
            PopupsHandler popups = managers.AddComponent<PopupsHandler>();
            // Popups get their own canvas, so they are not part of the window canvas or its
            // windows.
            GameObject popupCanvas = Child("PopupCanvas", root);
            popupCanvas.AddComponent<Canvas>();
            GameObject popup = Child("Popup", popupCanvas);
            // The popup object starts inactive; PopupDisplayer is attached to it while it is
            // hidden.
            popup.SetActive(false);
            popups.popupDisplayer = popup.AddComponent<PopupDisplayer>();
            popups.popupDisplayer.iconContainer = Child("Icon", popup).AddComponent<Image>();
            popups.popupDisplayer.textPlaceholder = Child("Text", popup).AddComponent<TextMeshProUGUI>();
            popups.soundContainerAlert = managers.AddComponent<AudioSource>();
            // These sprites have a name and no texture. They are only the icon references for the
            // new-message and token popups.
            popups.newMessageIcon = new Sprite { name = "NewMessage" };
            popups.tokensIcon = new Sprite { name = "Tokens" };

            // Messages, tokens and chat sit on this networked object, apart from the local
            // managers. Because it carries a NetworkObject, those handlers live on a network
            // object.
            GameObject networked = Child("WindowsNetworkedManagers", root);
            networked.tag = "Manager";
            networked.AddComponent<NetworkObject>();
            // The welcome message is the only entry in the handler's default received messages.
            networked.AddComponent<MessagesHandler>().defaultReceivedMessages = new List<MessageData> { Resources.Load<MessageData>("Messages/MessageWelcome") };
            networked.AddComponent<TokensHandler>();
            networked.AddComponent<ChatHandler>();

            WindowsHandler windowsHandler = managers.AddComponent<WindowsHandler>();
            // Every window built here ends up in this one list. The HUD buttons and the machines'
            // openable parts reach their windows through this handler.
            windowsHandler.windows = new List<UiWindow>
            {
                CraftWindow(canvas), ConstructionWindow(canvas), Container<UiWindowContainer>(canvas, "Container"), ColorPickerWindow(canvas),
                GroupSelectorWindow(canvas), BlueprintsWindow(canvas), ChatWindow(canvas), DNAExtractorWindow(canvas),
                DNASynthetizerWindow(canvas), DeparturePlatformWindow(canvas), BalancingWindow(canvas), MessagesWindow(canvas)
            };

            GameObject hudButtons = Child("WindowsButtons", canvas);
            // Only these five types get a HUD button; the machine windows are opened from objects
            // in the world. Each button is named "Button" plus the type, for example "ButtonChat".
            foreach (DataConfig.UiType uiType in new[] { DataConfig.UiType.Construction, DataConfig.UiType.Blueprints, DataConfig.UiType.Chat, DataConfig.UiType.Messages, DataConfig.UiType.Balancing })
            {
                // The foreach variable is a fresh variable on each pass, so each lambda keeps its
                // own uiType. The Chat button therefore opens Chat, not the last type in the
                // array.
                UiButton("Button" + uiType, hudButtons, () => windowsHandler.OpenAndReturnUi(uiType));
            }

            BuildCrafter(root);
            // The two DNA machines and the platform stand 2 units apart on x (8, 10 and 12) at the
            // same y and z. Each has its own scene unique id.
            BuildDNAMachine(root, DataConfig.UiType.DNAExtractor, 101000102, new Vector3(8, 1.5f, -8));
            BuildDNAMachine(root, DataConfig.UiType.DNASynthetizer, 101000103, new Vector3(10, 1.5f, -8));
            BuildDeparturePlatform(root);
        }

        /// <summary>A window: inactive until opened, with its title and its close button.</summary>
        static T Window<T>(GameObject canvas, string name) where T : UiWindow
        {
            // The object is named "Window" plus the name, for example "WindowCraft". It is
            // deactivated before its component is added, so windows start closed.
            GameObject window = Child("Window" + name, canvas);
            window.SetActive(false);
            T uiWindow = window.AddComponent<T>();
            uiWindow.title = Child("Title", window).AddComponent<TextMeshProUGUI>();
            // The close button calls CloseAll on the window rather than only hiding this window's
            // object.
            UiButton("ButtonClose", window, uiWindow.CloseAll);
            return uiWindow;
        }

        /// <summary>
        /// Adding a RectTransform replaces the plain Transform of the new child. The UI component
        /// added afterwards then sits on a rect-based object.
        /// </summary>
        static T Ui<T>(string name, GameObject parent) where T : Component
        {
            GameObject child = Child(name, parent);
            child.AddComponent<RectTransform>();
            return child.AddComponent<T>();
        }

        static Button UiButton(string name, GameObject parent, UnityEngine.Events.UnityAction onClick)
        {
            Button button = Ui<Button>(name, parent);
            // The listener is added in code, so it does not appear in the button's serialized
            // persistent listeners.
            button.onClick.AddListener(onClick);
            return button;
        }

        static UiWindowCraft CraftWindow(GameObject canvas)
        {
            UiWindowCraft craft = Window<UiWindowCraft>(canvas, "Craft");
            craft.grid = Ui<GridLayoutGroup>("Grid", craft.gameObject);
            return craft;
        }

        static UiWindowConstruction ConstructionWindow(GameObject canvas)
        {
            UiWindowConstruction construction = Window<UiWindowConstruction>(canvas, "Construction");
            foreach (DataConfig.GroupCategory category in new[] { DataConfig.GroupCategory.BaseBuilding, DataConfig.GroupCategory.Machines })
            {
                // Each category gets its own grid, named "GridBaseBuilding" and "GridMachines",
                // with a GroupListGridDisplayer set to that category.
                GroupListGridDisplayer grid = Ui<GridLayoutGroup>("Grid" + category, construction.gameObject).gameObject.AddComponent<GroupListGridDisplayer>();
                grid.groupCategory = category;
                // The title text is two levels down, at Header<category>/Title. It is a sibling of
                // the grid, not a child of it.
                grid.title = Child("Title", Child("Header" + category, construction.gameObject)).AddComponent<TextMeshProUGUI>();
            }
            return construction;
        }

        /// <summary>A two-sided inventory window: the backpack, the container, the loading widget, the hover infos and a setting row.</summary>
        static T Container<T>(GameObject canvas, string name) where T : UiWindowContainer
        {
            T container = Window<T>(canvas, name);
            // Each side gets an InventoryDisplayer, but the window keeps only the GameObject
            // holding it.
            container.playerInventoryContainer = Ui<InventoryDisplayer>("PlayerInventory", container.gameObject).gameObject;
            container.containerInventoryContainer = Ui<InventoryDisplayer>("ContainerInventory", container.gameObject).gameObject;
            container.uIInfosHover = Ui<UiShowGameObjectsOnHover>("InfosHover", container.gameObject);
            // The infos box and its text are children of the hover object, which shows them on
            // hover.
            container.uIInfosHover.infosBox = Child("InfosBox", container.uIInfosHover.gameObject);
            GameObject infosText = Child("Text", container.uIInfosHover.infosBox);
            infosText.AddComponent<TextMeshProUGUI>();
            infosText.AddComponent<LocalizedText>().textId = "";
            container.groupLoadingDisplayer = Ui<GroupLoadingDisplayer>("GroupLoading", container.gameObject);
            container.groupLoadingDisplayer.groupImage = Ui<Image>("Image", container.groupLoadingDisplayer.gameObject);
            container.groupLoadingDisplayer.loader = Child("Loader", container.groupLoadingDisplayer.gameObject);
            GameObject row = Child("SettingOnOff", container.gameObject);
            // The setting row starts inactive, so an opened container does not show it unless the
            // window turns it on.
            row.SetActive(false);
            UiContainerSettingOnOffButton setting = row.AddComponent<UiContainerSettingOnOffButton>();
            setting.settingType = DataConfig.UiSettingType.OnOff;
            setting.localisationLabelIdentifier = "UI_Setting_OnOff";
            setting.localisationLabelText = Child("Label", row).AddComponent<TextMeshProUGUI>();
            UiOnOffButtons onOff = row.AddComponent<UiOnOffButtons>();
            // The lambdas read onOff when clicked. By then onOff is assigned, so the On and Off
            // buttons call OnClick(true) and OnClick(false) on this row's UiOnOffButtons.
            onOff.buttonOn = UiButton("ButtonOn", row, () => onOff.OnClick(true));
            onOff.buttonOff = UiButton("ButtonOff", row, () => onOff.OnClick(false));
            setting.uiOnOffButtons = onOff;
            return container;
        }

        static UiWindowColorPicker ColorPickerWindow(GameObject canvas)
        {
            UiWindowColorPicker colorPicker = Window<UiWindowColorPicker>(canvas, "ColorPicker");
            // Both sliders are children of the picker and reference it, so the box and hue sliders
            // work on the same ColorPicker.
            ColorPicker picker = Child("Picker", colorPicker.gameObject).AddComponent<ColorPicker>();
            GameObject box = Child("BoxSlider", picker.gameObject);
            box.AddComponent<SVBoxSlider>().picker = picker;
            // The window's private slider fields get the BoxSlider and Slider found on the objects
            // where the HSVPicker components were just added. They are not created separately.
            SetField(colorPicker, "_colorSlider", box.GetComponent<BoxSlider>());
            GameObject hue = Child("HueSlider", picker.gameObject);
            ColorSlider hueSlider = hue.AddComponent<ColorSlider>();
            hueSlider.hsvpicker = picker;
            // The hue slider is set to ColorValues.Hue; the box slider covers the other two HSV
            // values through SVBoxSlider.
            hueSlider.type = ColorValues.Hue;
            SetField(colorPicker, "_hueSlider", hue.GetComponent<Slider>());
            SetField(colorPicker, "_inputNavigate", Controls.Reference("ColorNavigate"));
            SetField(colorPicker, "_inputHue", Controls.Reference("ColorHue"));
            SetField(colorPicker, "_gamepadChangeColorButton", Child("GamepadChangeColor", colorPicker.gameObject));
            return colorPicker;
        }

        static UiWindowGroupSelector GroupSelectorWindow(GameObject canvas)
        {
            // Building on Container gives the group selector both inventories, the hover infos and
            // the setting row. The group list is added on top.
            UiWindowGroupSelector selector = Container<UiWindowGroupSelector>(canvas, "GroupSelector");
            selector.groupList = NewGroupList("GroupList", selector.gameObject);
            return selector;
        }

        static GroupList NewGroupList(string name, GameObject parent)
        {
            GroupList groupList = Child(name, parent).AddComponent<GroupList>();
            // Every group list made here has a child grid named "Grid" that it uses.
            groupList.grid = Ui<GridLayoutGroup>("Grid", groupList.gameObject);
            return groupList;
        }

        static UiWindowBlueprints BlueprintsWindow(GameObject canvas)
        {
            UiWindowBlueprints blueprints = Window<UiWindowBlueprints>(canvas, "Blueprints");
            GameObject window = blueprints.gameObject;
            blueprints.containerNeverUnlocked = Child("NeverUnlocked", window);
            blueprints.containerList = Child("List", window);
            // The window is given the BlueprintT1 group data and the Vegetube1 biodome group.
            blueprints.groupBlueprint = Data("BlueprintT1");
            blueprints.containerChipsGrid = Ui<GridLayoutGroup>("ChipsGrid", blueprints.containerList);
            // The list of groups given when all blueprints are unlocked starts empty.
            blueprints.giveWhenAllUnlocked = new List<GroupData>();
            blueprints.buttonsSwitch = Child("ButtonsSwitch", window);
            blueprints.gamepadButtonDecode = Child("GamepadDecode", window);
            // The gamepad decode prompt starts hidden.
            blueprints.gamepadButtonDecode.SetActive(false);
            blueprints.inputDecode = Controls.Reference("Decode");
            blueprints.biodomeGroup = Data("Vegetube1");
            // The decode button goes inside the list container, not directly under the window, so
            // it is shown or hidden with that container.
            UiButton("ButtonDecode", blueprints.containerList, blueprints.DecodeBlueprint);
            return blueprints;
        }

        static UiWindowChat ChatWindow(GameObject canvas)
        {
            UiWindowChat chat = Window<UiWindowChat>(canvas, "Chat");
            GameObject content = Child("Content", chat.gameObject);
            // Chat lines go under TextContent inside the scroll view. _textContent and _scrollView
            // below point at these objects.
            GameObject scrollView = Ui<ScrollRect>("ScrollView", content).gameObject;
            GameObject textContent = Child("TextContent", scrollView);
            // "Top" is the first child of TextContent, added before any chat line.
            Child("Top", textContent);
            // ChatLine is a template with a Text child. It is stored as _textField, not placed in
            // the window.
            GameObject textField = GameObject.CreatePrefab("ChatLine");
            Child("Text", textField).AddComponent<TextMeshProUGUI>();
            SetField(chat, "_gamepadSendButton", Child("GamepadSend", chat.gameObject));
            SetField(chat, "_inputField", Ui<TMP_InputField>("InputField", content));
            SetField(chat, "_textContent", textContent);
            SetField(chat, "_textField", textField);
            SetField(chat, "_inputSendText", Controls.Reference("SendText"));
            SetField(chat, "_inputNavigation", Controls.Reference("Navigation"));
            SetField(chat, "_content", content);
            SetField(chat, "_scrollView", scrollView);
            GameObject emotes = Child("Emotes", content);
            // Emotes are numbered 1 to 3, matching the button names ButtonEmote1 to ButtonEmote3.
            for (int emote = 1; emote <= 3; emote++)
            {
                // A for-loop variable is shared by all passes. Without this copy, every lambda
                // would read its final value and all three buttons would call PlayEmote(4).
                int value = emote;
                UiButton("ButtonEmote" + emote, emotes, () => chat.PlayEmote(value));
            }
            // Awake runs here: the chat listens to messages and hides until a message or an open shows it.
            chat.gameObject.SetActive(true);
            return chat;
        }

        static UiWindowDNAExtractor DNAExtractorWindow(GameObject canvas)
        {
            // The extractor is a container window with a group list added. The three Bacteria
            // groups are the species it is given.
            UiWindowDNAExtractor extractor = Container<UiWindowDNAExtractor>(canvas, "DNAExtractor");
            extractor.groupList = NewGroupList("GroupList", extractor.gameObject);
            extractor.groupDataSpecies1 = Data("Bacteria1");
            extractor.groupDataSpecies2 = Data("Bacteria2");
            extractor.groupDataSpecies3 = Data("Bacteria3");
            extractor.extractUiContainer = Child("Extract", extractor.gameObject);
            // The extract button goes inside the Extract container, so hiding that container hides
            // the button too.
            UiButton("ButtonExtract", extractor.extractUiContainer, extractor.OnClickExtractTraits);
            extractor.animationContainer = Child("Animation", extractor.gameObject);
            // The trait image sits in the animation container, next to the extract controls.
            extractor.traitImage = Ui<Image>("TraitImage", extractor.animationContainer);
            return extractor;
        }

        static UiWindowDNASynthetizer DNASynthetizerWindow(GameObject canvas)
        {
            UiWindowDNASynthetizer synthetizer = Container<UiWindowDNASynthetizer>(canvas, "DNASynthetizer");
            // Only the button's GameObject is kept, so the window works with the object rather
            // than the Button component.
            synthetizer.buttonSynthetize = UiButton("ButtonSynthetize", synthetizer.gameObject, synthetizer.OnClickSynthethize).gameObject;
            synthetizer.notAllTraitsContainer = Child("NotAllTraits", synthetizer.gameObject);
            return synthetizer;
        }

        static UiWindowDeparturePlatform DeparturePlatformWindow(GameObject canvas)
        {
            UiWindowDeparturePlatform departure = Window<UiWindowDeparturePlatform>(canvas, "DeparturePlatform");
            // There is one button per ending, each wired to its own launch method.
            departure.buttonSentinel = UiButton("ButtonSentinel", departure.gameObject, departure.LaunchEndingSentinel).gameObject;
            departure.buttonRiley = UiButton("ButtonRiley", departure.gameObject, departure.LaunchEndingRiley).gameObject;
            departure.buttonWardens = UiButton("ButtonWardens", departure.gameObject, departure.LaunchEndingWardens).gameObject;
            departure.deviceNotDestroyedContainer = Child("DeviceNotDestroyed", departure.gameObject);
            departure.groupWardenKey = Data("WardenKey");
            // Two WardenKey items are required.
            departure.wardenKeysRequired = 2;
            // This path is also one of the manual story events loaded in BuildWorld.
            departure.explosionStoryEventData = Resources.Load<StoryEventData>("StoryEvents/DeviceExplosion");
            // Riley needs 100 terra tokens and one DNASequence item.
            departure.requiredTerraTokensForRiley = 100;
            departure.requiredItemsForRiley = new List<GroupData> { Data("DNASequence") };
            return departure;
        }

        static UiWindowBalancing BalancingWindow(GameObject canvas)
        {
            UiWindowBalancing balancing = Window<UiWindowBalancing>(canvas, "Balancing");
            balancing.waterInfos = Child("WaterInfos", balancing.gameObject).AddComponent<TextMeshProUGUI>();
            balancing.terraStageMoreInfos = Child("TerraStageInfos", balancing.gameObject).AddComponent<TextMeshProUGUI>();
            balancing.terraStagesToList = new List<TerraformStage>();
            // The five stages are loaded by name and added in this order, BlueSky through Trees. A
            // missing asset is added as null.
            foreach (string stage in new[] { "BlueSky", "Clouds", "Water", "Moss", "Trees" })
            {
                balancing.terraStagesToList.Add(Resources.Load<TerraformStage>("TerraformStages/" + stage));
            }
            return balancing;
        }

        static UiWindowMessages MessagesWindow(GameObject canvas)
        {
            UiWindowMessages messages = Window<UiWindowMessages>(canvas, "Messages");
            messages.messagesList = Child("List", messages.gameObject);
            messages.messageText = Child("MessageText", messages.gameObject).AddComponent<TextMeshProUGUI>();
            // MessageTitleBlock is a template the messages window copies. Its read and not-read
            // icons are separate children.
            GameObject block = GameObject.CreatePrefab("MessageTitleBlock");
            MessageTitleBlock titleBlock = block.AddComponent<MessageTitleBlock>();
            titleBlock.title = Child("Title", block).AddComponent<TextMeshProUGUI>();
            titleBlock.notReadIcon = Child("NotRead", block);
            titleBlock.readIcon = Child("Read", block);
            messages.messageTitleBlockPrefab = block;
            return messages;
        }

        /// <summary>A craft station beside the spawn, with its relay for the craft visual and the spawn point of its crafts.</summary>
        static void BuildCrafter(GameObject root)
        {
            GameObject crafter = Child("Crafter", root);
            crafter.transform.position = new Vector3(-1.2f, 2.8f, -3f);
            crafter.AddComponent<NetworkObject>();
            // The NetworkObject and ConstructibleProxy are on the root, while the collider and
            // ActionCrafter are on the Model child.
            crafter.AddComponent<ConstructibleProxy>();
            GameObject model = Child("Model", crafter);
            model.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.8f);
            ActionCrafter actionCrafter = model.AddComponent<ActionCrafter>();
            // The crafter uses the CraftStationT1 craftable identifier.
            actionCrafter.craftableIdentifier = DataConfig.CraftableIn.CraftStationT1;
            actionCrafter.titleLocalizationId = "UI_Craft_Station";
            actionCrafter.particlesOnCraft = new List<ParticleSystem>();
            // The audio source is on the crafter root, not on the Model that holds the
            // ActionCrafter.
            actionCrafter.audioOnCraft = crafter.AddComponent<AudioSource>();
            // The craft spawn has its own MeshFilter and MeshRenderer, so a crafted item's mesh
            // can be shown there.
            actionCrafter.craftSpawn = Child("CraftSpawn", crafter);
            actionCrafter.craftSpawn.AddComponent<MeshFilter>();
            actionCrafter.craftSpawn.AddComponent<MeshRenderer>();
        }

        /// <summary>A DNA machine of the scene: its inventory, opened in the machine's window from its screen.</summary>
        static void BuildDNAMachine(GameObject root, DataConfig.UiType uiType, int uniqueId, Vector3 position)
        {
            // The object is named after the type, for example "DNAExtractor", and gets the given
            // id and position.
            GameObject machine = SceneWorldObject(uiType.ToString(), root, uniqueId, position);
            machine.AddComponent<InventoryFromScene>();
            machine.AddComponent<InventoryAssociated>();
            GameObject screen = Child("Screen", machine);
            screen.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.8f);
            // The screen carries the same UiType as the machine. Using it opens the matching
            // window from the list in BuildWindows.
            screen.AddComponent<ActionOpenable>().uiType = uiType;
        }

        /// <summary>
        /// A departure platform of the scene: its inventory, filled from its hatch, its console that opens its window, and one ending
        /// sequence (a countdown) per ending.
        /// </summary>
        static void BuildDeparturePlatform(GameObject root)
        {
            // The platform uses scene unique id 101000101, next to the DNA machines' 101000102 and
            // 101000103.
            GameObject platform = SceneWorldObject("DeparturePlatform", root, 101000101, new Vector3(12, 1.5f, -8));
            platform.AddComponent<InventoryFromScene>();
            platform.AddComponent<InventoryAssociated>();
            platform.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.8f);
            GameObject hatch = Child("PlatformHatch", platform);
            // The hatch sits 1.2 units along the platform's local x, with its own 0.8 box collider
            // next to the platform's.
            hatch.transform.localPosition = new Vector3(1.2f, 0, 0);
            hatch.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.8f);
            // Unlike the DNA screens, the hatch's ActionOpenable gets no uiType here, so it keeps
            // the component's default value.
            hatch.AddComponent<ActionOpenable>();
            MachineDeparturePlatform departurePlatform = platform.AddComponent<MachineDeparturePlatform>();
            departurePlatform.endingSequences = new List<GameObject>();
            // Sequences are added in the order Sentinel, Riley, Wardens, so index 0 is Sentinel
            // and index 2 is Wardens.
            foreach (MachineDeparturePlatform.EndingType ending in new[] { MachineDeparturePlatform.EndingType.Sentinel, MachineDeparturePlatform.EndingType.Riley, MachineDeparturePlatform.EndingType.Wardens })
            {
                GameObject sequence = Child("Ending" + ending, platform);
                // Each sequence starts inactive, so its 10-second countdown does not run until the
                // sequence is turned on.
                sequence.SetActive(false);
                CountdownDisplay countdown = sequence.AddComponent<CountdownDisplay>();
                countdown.delayInSec = 10;
                countdown.countdownText = Child("Countdown", sequence).AddComponent<TextMeshProUGUI>();
                countdown.countdownAudio = sequence.AddComponent<AudioSource>();
                departurePlatform.endingSequences.Add(sequence);
            }
        }
    }
}
