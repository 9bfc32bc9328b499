/*
 * Builds the player's side of the scene: a HUD canvas with the managers that fill it, the player's
 * own parts and input bindings, and a test area of things to act on around the spawn.
 * BuildPlayerParts adds some components and fills others it only fetches with GetComponent, so the
 * player object must already carry those before the call. BuildPlayerWorld wires objects to each
 * other: a lever drives a door event whose story event is shared by its lights and signs, and an
 * info sign points at a rock and an iron made earlier in the same method, so their order matters.
 * SceneWorldObject, Deconstructible and Volume are small builders the world code repeats; each
 * returns what it made so the caller can adjust it afterwards.
 */
using System.Collections.Generic;
using TMPro;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace SpaceCraft.Example
{
    /// <summary>
    /// The player's parts, its HUD, and the world things the player acts on (in the planet scene, whose networked
    /// objects spawn once the world is loaded).
    /// </summary>
    public static partial class MainScene
    {
        /// <summary>The HUD and the managers of the player's feedback.</summary>
        static void BuildPlayerHud()
        {
            // The Child calls run innermost-first: BaseStack is made at the scene root, then UI,
            // HUD and CanvasHudBase are nested below it, so canvas ends up the deepest object and
            // every HUD element below hangs under it.
            GameObject canvas = Child("CanvasHudBase", Child("HUD", Child("UI", new GameObject("BaseStack"))));
            // A single template effect icon sits under Effects, holding two images: one for the
            // effect itself and one for its remaining duration.
            GameObject effectTemplate = Child("EffectTemplate", Child("Effects", canvas));
            UiActiveEffectIcon effectIcon = effectTemplate.AddComponent<UiActiveEffectIcon>();
            effectIcon.image = Child("Image", effectTemplate).AddComponent<Image>();
            effectIcon.durationImage = Child("Duration", effectTemplate).AddComponent<Image>();
            GameObject gauges = Child("Gauges", canvas);
            // Each gauge is an Image child of Gauges, named after the stat it stands for.
            foreach (string gauge in new[] { "Oxygen", "Water", "Health" })
            {
                Child(gauge, gauges).AddComponent<Image>();
            }

            GameObject hud = new GameObject("PlayerHud");
            // Assigning a tag that is not defined in the project's tag list throws in Unity, so
            // "Manager" must exist there.
            hud.tag = "Manager";
            hud.AddComponent<BaseHudHandler>().textCursor = Child("CursorText", canvas).AddComponent<TextMeshProUGUI>();
            // The displayers handler is given every displayer built below: the information list,
            // the world text and world item labels, the group infos panel and the builder.
            DisplayersHandler displayers = hud.AddComponent<DisplayersHandler>();
            displayers.informationsDisplayer = Child("Informations", canvas).AddComponent<InformationsDisplayer>();
            displayers.informationsDisplayer.grid = Child("Grid", displayers.informationsDisplayer.gameObject);
            // InformationLine is a template holding a text and an image; it is handed to the
            // informations displayer as its line object, beside the Grid child made above.
            GameObject line = GameObject.CreatePrefab("InformationLine");
            InformationDisplayer informationDisplayer = line.AddComponent<InformationDisplayer>();
            informationDisplayer.textContainer = Child("Text", line).AddComponent<TextMeshProUGUI>();
            informationDisplayer.imageContainer = Child("Image", line).AddComponent<Image>();
            displayers.informationsDisplayer.informationDisplayerGameObject = line;
            // The world text and item displayers sit on the hud object itself, while their
            // TextMeshPro labels are new objects at the scene root, outside the canvas.
            displayers.textWorldDisplayer = hud.AddComponent<TextWorldDisplayer>();
            displayers.textWorldDisplayer.textContainer = new GameObject("TextWorld").AddComponent<TextMeshPro>();
            displayers.itemWorldDisplayer = hud.AddComponent<ItemWorldDislpayer>();
            displayers.itemWorldDisplayer.textContainer = new GameObject("ItemWorld").AddComponent<TextMeshPro>();
            // Group infos holds five text fields: name, description, recipe, units and genetic
            // trait.
            GameObject groupInfos = Child("GroupInfos", canvas);
            displayers.groupInfosDisplayer = groupInfos.AddComponent<GroupInfosDisplayer>();
            displayers.groupInfosDisplayer.textName = Child("Name", groupInfos).AddComponent<TextMeshProUGUI>();
            displayers.groupInfosDisplayer.textDescription = Child("Description", groupInfos).AddComponent<TextMeshProUGUI>();
            displayers.groupInfosDisplayer.textRecipe = Child("Recipe", groupInfos).AddComponent<TextMeshProUGUI>();
            displayers.groupInfosDisplayer.textUnits = Child("Units", groupInfos).AddComponent<TextMeshProUGUI>();
            displayers.groupInfosDisplayer.textGeneticTrait = Child("GeneticTrait", groupInfos).AddComponent<TextMeshProUGUI>();
            displayers.builderDisplayer = Child("Builder", canvas).AddComponent<BuilderDisplayer>();
            displayers.builderDisplayer.snapsIcon = Child("SnapsIcon", displayers.builderDisplayer.gameObject);

            VisualsResourcesHandler visuals = hud.AddComponent<VisualsResourcesHandler>();
            // Each material is its own instance; ghostMaterial and ghostMaterialError share the
            // Ghost shader and differ only by name here, so changing one's properties leaves the
            // other as it was.
            visuals.constructionMaterial = new Material(Shader.Find("Construction")) { name = "Construction" };
            visuals.ghostMaterial = new Material(Shader.Find("Ghost")) { name = "Ghost" };
            visuals.ghostMaterialError = new Material(Shader.Find("Ghost")) { name = "GhostError" };
            visuals.geneticTraitSprites = new List<Sprite> { new Sprite(), new Sprite(), new Sprite() };

            AudioResourcesHandler audio = hud.AddComponent<AudioResourcesHandler>();
            // Chained assignment: one clip object is shared by these four fields, and the next
            // line shares another single clip among five more.
            audio.recoltSound = audio.createGhost = audio.buildGhost = audio.changeTool = new AudioClip();
            audio.playerConsumeWater = audio.playerConsumeOxygen = audio.playerGrab = audio.playerFallDamage = audio.alertUnlockableUnlocked = new AudioClip();
            // Each footstep and swimming list gets its own one-clip list rather than a shared one.
            audio.swimming = new List<AudioClip> { new AudioClip() };
            audio.walkOnWater = new List<AudioClip> { new AudioClip() };
            audio.walkOnSand = new List<AudioClip> { new AudioClip() };
            audio.walkOnMetal = new List<AudioClip> { new AudioClip() };
            audio.walkOnWood = new List<AudioClip> { new AudioClip() };

            // Only the canvas is hidden by the toggler; the TextWorld and ItemWorld labels made
            // above are not in the list.
            hud.AddComponent<VisualsToggler>().uisToHide = new List<GameObject> { canvas };
        }

        /// <summary>
        /// The player's parts below its camera (body, multitool, explosion receiver) and the inspector fields of its
        /// components; its input actions are made here.
        /// </summary>
        static void BuildPlayerParts(GameObject player, GameObject camera)
        {
            // These four components are added here; the ones fetched below with GetComponent
            // (animations, multitool, audio, status, equipment, input dispatcher) must already be
            // on the player, or those assignments fail on a missing component.
            player.AddComponent<PlayerActionController>();
            player.AddComponent<PlayerDirectEnvironment>();
            player.AddComponent<PlayerEffects>();
            player.AddComponent<PlayerGroundRelation>();

            // Body and Multitool are made under the camera, while the third person view is made
            // under the player and starts inactive.
            GameObject body = Child("Body", camera);
            // One Animator is shared by three components: PlayerUpdateAnimator on the body,
            // PlayerAnimations and PlayerThirdPersonView on the player.
            Animator animator = body.AddComponent<Animator>();
            body.AddComponent<PlayerUpdateAnimator>().animator = animator;
            player.GetComponent<PlayerAnimations>().animator = animator;
            PlayerThirdPersonView thirdPersonView = player.AddComponent<PlayerThirdPersonView>();
            thirdPersonView.animator = animator;
            thirdPersonView.thirdPersonView = Child("ThirdPersonView", player);
            thirdPersonView.thirdPersonView.SetActive(false);

            GameObject multitool = Child("Multitool", camera);
            // The mining tool gets three particle systems and one collider object; only the rocks'
            // particles get a renderer added here.
            MultiToolMine mine = multitool.AddComponent<MultiToolMine>();
            mine.particlesRocks = Child("ParticlesRocks", multitool).AddComponent<ParticleSystem>();
            mine.particlesRocks.gameObject.AddComponent<ParticleSystemRenderer>();
            mine.particlesRay = Child("ParticlesRay", multitool).AddComponent<ParticleSystem>();
            mine.particlesImpact = Child("ParticlesImpact", multitool).AddComponent<ParticleSystem>();
            mine.particlesCollider = Child("ParticlesCollider", multitool);
            // The screen gets one sprite per tool mode (default, build, light, deconstruct), two
            // arrows and a light icon.
            MultiToolScreen screen = multitool.AddComponent<MultiToolScreen>();
            screen.imageContainer = Child("Screen", multitool).AddComponent<Image>();
            screen.illustrationDefault = new Sprite { name = "Default" };
            screen.illustrationBuild = new Sprite { name = "Build" };
            screen.illustrationLight = new Sprite { name = "Light" };
            screen.illustrationDeconstruct = new Sprite { name = "Deconstruct" };
            screen.arrowLeft = Child("ArrowLeft", multitool);
            screen.arrowRight = Child("ArrowRight", multitool);
            screen.lightContainer = Child("LightIcon", multitool);
            // Each of the three light tiers is its own child object of the multitool.
            MultiToolLight light = multitool.AddComponent<MultiToolLight>();
            light.toolLightT1 = Child("LightT1", multitool);
            light.toolLightT2 = Child("LightT2", multitool);
            light.toolLightT3 = Child("LightT3", multitool);
            // PlayerMultitool is handed the mine and the screen built above.
            PlayerMultitool playerMultitool = player.GetComponent<PlayerMultitool>();
            playerMultitool.multiToolMine = mine;
            playerMultitool.multiToolScreen = screen;

            PlayerAudio playerAudio = player.GetComponent<PlayerAudio>();
            // Five separate AudioSources are added, one per sound channel, so footsteps,
            // harvesting, building, player sounds and the jetpack can play at the same time.
            playerAudio.soundContainerFootsteps = player.AddComponent<AudioSource>();
            playerAudio.soundContainerRecolt = player.AddComponent<AudioSource>();
            playerAudio.soundContainerConstruction = player.AddComponent<AudioSource>();
            playerAudio.soundContainerPlayer = player.AddComponent<AudioSource>();
            playerAudio.soundJetPack = player.AddComponent<AudioSource>();
            playerAudio.recoltMixer = new AudioMixer();

            // The canister uses the Container1 group, the same group the container and trash bin
            // in BuildPlayerWorld are made from.
            player.GetComponent<PlayerStatus>().canisterGroupData = Data("Container1");
            PlayerEquipment equipment = player.GetComponent<PlayerEquipment>();
            equipment.deconstructionChips = new List<GroupData> { Data("MultiDeconstruct2") };
            equipment.cleanConstructionChip = Data("MultiCleanConstruction");

            // The receiver sits on the explosion layer with a 1 by 2 by 1 box; each ExplodedEvent
            // in this file is given a new event taking a GameObject and two floats.
            GameObject receiver = Child("ExplosionReceiver", player);
            receiver.layer = LayerMask.NameToLayer(GameConfig.layerExplositionName);
            receiver.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
            receiver.AddComponent<ExplodedEvent>().OnExploded = new UnityEvent<GameObject, float, float>();
            receiver.AddComponent<ExplodedDamages>();
            receiver.AddComponent<ExplodedForceToCharacterController>();

            PlayerInputDispatcher dispatcher = player.GetComponent<PlayerInputDispatcher>();
            // Each input is looked up by action name through Controls, so these strings must match
            // the names of the actions it holds.
            dispatcher.inputAction = Controls.Reference("Action");
            dispatcher.inputCancelAction = Controls.Reference("CancelAction");
            dispatcher.inputRotateObject = Controls.Reference("RotateObject");
            dispatcher.inputAccessibilityKey = Controls.Reference("AccessibilityKey");
            dispatcher.inputDeconstructMode = Controls.Reference("DeconstructMode");
            dispatcher.inputMove = Controls.Reference("Move");
            dispatcher.inputRun = Controls.Reference("Run");
            dispatcher.inputJump = Controls.Reference("Jump");
        }

        /// <summary>
        /// Around the spawn (0, 2, 0), each in its own direction within reach: an item to pick up, a rock to mine, water to drink, buildings to deconstruct, a trash bin,
        /// an explosive and what it blows up, a sign, a lever and its door with its lights and signs, a panel of two buttons sharing one
        /// relay of their effects, a ladder, info signs, and the volumes of a livable place, a lake, a no-fly zone and the
        /// underground, all on a ground plate under the player's feet. The pod takes a tier 2 deconstruction chip.
        /// </summary>
        static void BuildPlayerWorld(GameObject root)
        {
            // This Rock material is used only by the mined rock's renderer.
            Material material = new Material(Shader.Find("Standard")) { name = "Rock" };
            GameObject ground = Child("Ground", root);
            // The plate is centered at (8, 0.5, 5) with size 34 by 1 by 62, so it spans x from -9
            // to 25, y from 0 to 1 and z from -26 to 36; the spawn at (0, 2, 0) stands above its
            // top and the lake, no-fly and livable volumes lie over it.
            ground.transform.position = new Vector3(8, 0.5f, 5);
            ground.AddComponent<BoxCollider>().size = new Vector3(34, 1, 62);

            // Each scene world object gets its own unique id, 101000001 to 101000009 across this
            // method; two of them with the same id would clash.
            GameObject iron = SceneWorldObject("Iron", root, 101000001, new Vector3(2.5f, 2.8f, 0));
            iron.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
            iron.AddComponent<ActionGrabable>();

            // The rock uses the Silicon group, which the RockWall below also uses; a sphere of
            // radius 0.4 is its minable collider.
            GameObject rock = SceneWorldObject("Silicon", root, 101000002, new Vector3(-2.5f, 2.8f, 0));
            rock.AddComponent<SphereCollider>().radius = 0.4f;
            rock.AddComponent<MeshFilter>();
            rock.AddComponent<MeshRenderer>().sharedMaterials = new[] { material };
            rock.AddComponent<ActionMinable>();

            GameObject water = Child("WaterSource", root);
            // The water slab sits on the water layer, 1.5 wide and 0.2 thick at y 1.8; drinking
            // gives 30 and involves the WaterFilter group.
            water.layer = LayerMask.NameToLayer(GameConfig.layerWaterName);
            water.transform.position = new Vector3(0, 1.8f, -2.5f);
            water.AddComponent<BoxCollider>().size = new Vector3(1.5f, 0.2f, 1.5f);
            ActionDrink drink = water.AddComponent<ActionDrink>();
            drink.drinkValue = 30;
            drink.groupDataWaterFilter = Data("WaterFilter");

            GameObject pod = SceneWorldObject("Pod", root, 101000003, new Vector3(0, 2.8f, 4));
            // The pod's deconstruct collider asks for level 2; the container below keeps the
            // component's default level.
            Deconstructible(pod).levelRequiredToDeconstruct = 2;
            // The container holds an inventory from the scene, opened by the door ContainerDoor
            // adds.
            GameObject container = SceneWorldObject("Container1", root, 101000004, new Vector3(0, 2.8f, -6));
            container.AddComponent<InventoryFromScene>();
            container.AddComponent<InventoryAssociated>();
            ContainerDoor(container);
            Deconstructible(container);
            // The trash bin is also made from the Container1 group; SceneWorldObject names it
            // after its group, so it is renamed to tell it apart from the container. It is
            // networked, and its button empties its inventory through ActionDestroyInventory.
            GameObject trashBin = SceneWorldObject("Container1", root, 101000008, new Vector3(1.2f, 1.4f, 1.2f));
            trashBin.name = "TrashBin";
            trashBin.AddComponent<Unity.Netcode.NetworkObject>();
            trashBin.AddComponent<InventoryFromScene>();
            trashBin.AddComponent<InventoryAssociated>();
            trashBin.AddComponent<InventoryAssociatedProxy>();
            GameObject trashButton = Child("Button", trashBin);
            trashButton.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
            trashButton.AddComponent<ActionDestroyInventory>();

            // The explosive has two colliders: a 0.4 box on its root on the explosion layer and a
            // 0.5 box on its Model child carrying ActionExplodable.
            GameObject explosive = SceneWorldObject("Explosive", root, 101000005, new Vector3(1.8f, 2.8f, 1.8f));
            explosive.AddComponent<Unity.Netcode.NetworkObject>();
            explosive.AddComponent<SettingProxy>();
            Explode explode = explosive.AddComponent<Explode>();
            explosive.GetComponent<ExplodedEvent>().OnExploded = new UnityEvent<GameObject, float, float>();
            explosive.layer = LayerMask.NameToLayer(GameConfig.layerExplositionName);
            explosive.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.4f);
            GameObject model = Child("Model", explosive);
            model.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            model.AddComponent<ActionExplodable>();
            // Exploded and Explode both get the same model to hide; debris and timer start
            // inactive so they only appear when shown. The private fields are set through SetField
            // by their names, so a renamed field would no longer be found.
            Exploded explosiveExploded = explosive.AddComponent<Exploded>();
            SetField(explosiveExploded, "_toHideOnExplode", model);
            GameObject debris = Child("Debris", explosive);
            debris.SetActive(false);
            SetField(explosiveExploded, "_toShowOnExplode", debris);
            GameObject timer = Child("Timer", explosive);
            timer.SetActive(false);
            SetField(explode, "_toHideOnExplode", model);
            SetField(explode, "_toShowOnTimer", timer);
            SetField(explode, "_explosionFX", GameObject.CreatePrefab("ExplosionFX"));
            // Worked numbers: the rock wall at (4, 2.8, 4) is about 3.1 from the explosive at
            // (1.8, 2.8, 1.8) (dx 2.2, dz 2.2), and the device at (4, 2.8, 1.5) about 2.2; both
            // are inside the radius of 4 set here.
            SetField(explode, "_explosionRadius", 4f);
            // The wall reuses the Silicon group and is renamed; its Intact child is hidden and its
            // Rubble child, inactive until then, shown on explosion.
            GameObject wall = SceneWorldObject("Silicon", root, 101000006, new Vector3(4, 2.8f, 4));
            wall.name = "RockWall";
            wall.layer = LayerMask.NameToLayer(GameConfig.layerExplositionName);
            wall.AddComponent<BoxCollider>();
            wall.AddComponent<ExplodedEvent>().OnExploded = new UnityEvent<GameObject, float, float>();
            Exploded exploded = wall.AddComponent<Exploded>();
            SetField(exploded, "_toHideOnExplode", Child("Intact", wall));
            GameObject rubble = Child("Rubble", wall);
            rubble.SetActive(false);
            SetField(exploded, "_toShowOnExplode", rubble);
            // The device copies the wall's layer, which is the explosion layer.
            GameObject device = SceneWorldObject("WardenDevice", root, 101000009, new Vector3(4, 2.8f, 1.5f));
            device.layer = wall.layer;
            device.AddComponent<BoxCollider>();
            ExplodedEvent deviceEvent = device.AddComponent<ExplodedEvent>();
            deviceEvent.OnExploded = new UnityEvent<GameObject, float, float>();
            // The listener is persistent and takes no arguments, so it is stored with the scene
            // and calls the DeviceExplosion story event's ActivateEvent while ignoring the three
            // values the event passes.
            UnityEventTools.AddVoidPersistentListener(deviceEvent.OnExploded, Resources.Load<StoryEventData>("StoryEvents/DeviceExplosion").ActivateEvent);
            Exploded deviceExploded = device.AddComponent<Exploded>();
            SetField(deviceExploded, "_toHideOnExplode", Child("Intact", device));
            GameObject wreck = Child("Wreck", device);
            wreck.SetActive(false);
            SetField(deviceExploded, "_toShowOnExplode", wreck);

            // The sign is networked; its text and color each pair a proxy with the world object
            // component.
            GameObject sign = SceneWorldObject("Sign", root, 101000007, new Vector3(-1.8f, 2.8f, 1.8f));
            sign.AddComponent<Unity.Netcode.NetworkObject>();
            sign.AddComponent<TextProxy>();
            sign.AddComponent<WorldObjectText>().textContainer = Child("Text", sign).AddComponent<TextMeshProUGUI>();
            sign.AddComponent<ColorProxy>();
            WorldObjectColor signColor = sign.AddComponent<WorldObjectColor>();
            signColor.defaultColor = Color.white;
            GameObject panel = Child("Panel", sign);
            // The panel's material is named WorldObjectColorize; with the light, image and
            // particle lists left empty, the panel is the only thing the sign's color is applied
            // to.
            panel.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material(Shader.Find("Standard")) { name = "WorldObjectColorize" } };
            signColor.gameObjectsToColor = new List<GameObject> { panel };
            signColor.lights = new List<Light>();
            signColor.images = new List<Image>();
            signColor.particles = new List<ParticleSystem>();
            panel.AddComponent<BoxCollider>();
            // The panel's collider is what the player aims at to recolor, pointed at the sign's
            // color component rather than one of its own.
            panel.AddComponent<ActionColorWorldObject>().worldObjectColor = signColor;

            GameObject door = Child("Door", root);
            GameEventTranslateAndShake doorEvent = door.AddComponent<GameEventTranslateAndShake>();
            // Chained assignment: the door is placed at (-6, 2, 6) and that same point becomes its
            // start, so it rises by 4 to its end at (-6, 6, 6).
            doorEvent.startPosition = door.transform.position = new Vector3(-6, 2, 6);
            doorEvent.endPosition = new Vector3(-6, 6, 6);
            doorEvent.eventSpeed = 0.5f;
            doorEvent.shakeForce = 0.2f;
            doorEvent.particlesOnEvent = new List<ParticleSystem>();
            doorEvent.soundsOnEvent = new List<AudioSource> { door.AddComponent<AudioSource>() };
            doorEvent.enableOnEvent = new List<GameObject>();
            // The OpenTheDoor story event is loaded once and shared by the door, its blinking
            // lights and its signs.
            doorEvent.linkedStoryEvent = Resources.Load<StoryEventData>("StoryEvents/OpenTheDoor");
            GameEventBlink doorLights = Child("DoorLights", root).AddComponent<GameEventBlink>();
            doorLights.transform.position = new Vector3(-4.5f, 4, 6);
            doorLights.toBlinkGameObjects = new List<GameObject> { Child("Light", doorLights.gameObject) };
            doorLights.eventSpeed = 0.5f;
            doorLights.particlesOnEvent = new List<ParticleSystem>();
            doorLights.soundsOnEvent = new List<AudioSource>();
            doorLights.linkedStoryEvent = doorEvent.linkedStoryEvent;
            GameEventShowDependingOnStoryEvent doorSigns = Child("DoorSigns", root).AddComponent<GameEventShowDependingOnStoryEvent>();
            doorSigns.transform.position = new Vector3(-7.5f, 3, 6);
            // Signs show Open and hide Closed once the story event is set.
            doorSigns.toShowWhenStoryEventIsSet = new List<GameObject> { Child("Open", doorSigns.gameObject) };
            doorSigns.toHideWhenStoryEventIsSet = new List<GameObject> { Child("Closed", doorSigns.gameObject) };
            doorSigns.particlesOnEvent = new List<ParticleSystem>();
            doorSigns.soundsOnEvent = new List<AudioSource>();
            doorSigns.linkedStoryEvent = doorEvent.linkedStoryEvent;
            GameObject lever = Child("Lever", root);
            lever.transform.position = new Vector3(-1.8f, 2.8f, -1.8f);
            lever.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
            // The lever launches the door event; its LeverLight starts inactive so it only turns
            // on through enableOnAction.
            lever.AddComponent<ActionLaunchGameEvent>().gameEvent = doorEvent;
            ActionnableInteractive interactive = lever.AddComponent<ActionnableInteractive>();
            interactive.enableOnHover = new List<GameObject> { Child("Highlight", lever) };
            interactive.disableOnHover = new List<GameObject>();
            interactive.soundsOnAction = new List<AudioSource> { lever.AddComponent<AudioSource>() };
            interactive.particlesOnAction = new List<ParticleSystem>();
            interactive.enableOnAction = new List<GameObject> { Child("LeverLight", lever) };
            interactive.enableOnAction[0].SetActive(false);

            GameObject controlPanel = Child("ControlPanel", root);
            controlPanel.transform.position = new Vector3(6, 2.8f, -1.8f);
            controlPanel.AddComponent<Unity.Netcode.NetworkObject>();
            // One proxy on the panel serves both buttons below, which are Actionnable children
            // with no action of their own.
            controlPanel.AddComponent<ActionnableInteractiveProxy>();
            foreach (string name in new[] { "ButtonA", "ButtonB" })
            {
                GameObject button = Child(name, controlPanel);
                // The buttons sit at z -0.4 and 0.4, 0.8 apart, so their 0.3 boxes do not overlap.
                button.transform.localPosition = new Vector3(0, 0, name == "ButtonA" ? -0.4f : 0.4f);
                button.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
                button.AddComponent<Actionnable>();
                ActionnableInteractive buttonInteractive = button.AddComponent<ActionnableInteractive>();
                buttonInteractive.enableOnHover = new List<GameObject>();
                buttonInteractive.disableOnHover = new List<GameObject>();
                buttonInteractive.soundsOnAction = new List<AudioSource>();
                buttonInteractive.particlesOnAction = new List<ParticleSystem>();
                buttonInteractive.enableOnAction = new List<GameObject> { Child(name + "Light", button) };
                buttonInteractive.enableOnAction[0].SetActive(false);
            }

            GameObject ladder = Child("Ladder", root);
            ladder.transform.position = new Vector3(1.8f, 2.8f, -1.8f);
            ladder.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
            ActionMovePlayer movePlayer = ladder.AddComponent<ActionMovePlayer>();
            movePlayer.uiLocalizationCode = "UI_Climb";
            movePlayer.destination = Child("LadderTop", root);
            // The destination is at (2.5, 8, -4); the landing box is centered 1.5 below it,
            // spanning y 6 to 7, so the destination point lies 1 above its top.
            movePlayer.destination.transform.position = new Vector3(2.5f, 8, -4);
            BoxCollider landing = movePlayer.destination.AddComponent<BoxCollider>();
            landing.center = new Vector3(0, -1.5f, 0);
            landing.size = new Vector3(2, 1, 2);

            GameObject infoSign = Child("InfoSign", root);
            infoSign.transform.position = new Vector3(0.5f, 5.3f, 0.5f);
            infoSign.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
            // The info sign shows a localized text together with the Moss terraform stage.
            ActionDisplayTextAndTerraValu infoText = infoSign.AddComponent<ActionDisplayTextAndTerraValu>();
            infoText.localizedStringId = "UI_Info_Terraformation";
            infoText.terraStage = Resources.Load<TerraformStage>("TerraformStages/Moss");
            ActionnableChangeMaterialsOfWorldObjects highlighter = infoSign.AddComponent<ActionnableChangeMaterialsOfWorldObjects>();
            highlighter.SetMaterialWhenHovering(new Material(Shader.Find("Highlight")) { name = "Highlight" });
            // The highlighter and the pointer target the rock and the iron made earlier, which is
            // why they must be built before this sign.
            highlighter.Add(rock);
            ActionnablePointWorldObjects pointer = infoSign.AddComponent<ActionnablePointWorldObjects>();
            pointer.SetPointerGameObject(GameObject.CreatePrefab("Pointer"));
            pointer.Add(iron);

            GameObject terminal = Child("Terminal", root);
            terminal.transform.position = new Vector3(-1.2f, 1.4f, 1.2f);
            terminal.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
            // The terminal only frees the cursor.
            terminal.AddComponent<ActionFreeCursor>();

            // Livable and BreathingPoint share the point (0, 2, -20); the breathing point's box is
            // shrunk from 6 to 1 after Volume returns it.
            Volume(root, "Livable", new Vector3(0, 2, -20), DataConfig.HomemadeTag.IsInsideLivable);
            Volume(root, "BreathingPoint", new Vector3(0, 2, -20), DataConfig.HomemadeTag.ResetLastBreathingPosition).GetComponent<BoxCollider>().size = Vector3.one;
            Volume(root, "Lake", new Vector3(20, 2, 0), DataConfig.HomemadeTag.IsUnderWater);
            Volume(root, "NoFlyZone", new Vector3(10, 4, 20), DataConfig.HomemadeTag.NoFlyZone);
            // The underground box spans y -53 to -47, well below the ground plate's bottom at 0.
            Volume(root, "Underground", new Vector3(0, -50, 0), DataConfig.HomemadeTag.IsUnderTerrain);
        }

        /// <summary>A world object placed in the scene: its group, its unique id, and its place.</summary>
        static GameObject SceneWorldObject(string groupId, GameObject root, int uniqueId, Vector3 position)
        {
            // groupId is both the object's name and the key of its group data, so objects of the
            // same group share a name until a caller renames them.
            GameObject gameObject = Child(groupId, root);
            gameObject.transform.position = position;
            SetField(gameObject.AddComponent<WorldUniqueId>(), "worldUniqueId", uniqueId);
            SetField(gameObject.AddComponent<WorldObjectFromScene>(), "groupData", Data(groupId));
            gameObject.AddComponent<WorldObjectAssociated>();
            return gameObject;
        }

        /// <summary>The collider aimed at in deconstruct mode.</summary>
        static ActionDeconstructible Deconstructible(GameObject building)
        {
            // gameObjectRoot points back at the building passed in, not at the Deconstruct child
            // holding the 1.5 box.
            GameObject collider = Child("Deconstruct", building);
            collider.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1.5f);
            ActionDeconstructible deconstructible = collider.AddComponent<ActionDeconstructible>();
            deconstructible.gameObjectRoot = building;
            return deconstructible;
        }

        /// <summary>
        /// A 6 by 6 by 6 trigger tagged with the given homemade tag, on the Ignore Raycast layer so
        /// default raycasts pass through it; it is returned so callers can resize it.
        /// </summary>
        static GameObject Volume(GameObject root, string name, Vector3 position, DataConfig.HomemadeTag tag)
        {
            GameObject volume = Child(name, root);
            volume.layer = LayerMask.NameToLayer(GameConfig.layerIgnoreRaycast);
            volume.transform.position = position;
            BoxCollider box = volume.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(6, 6, 6);
            volume.AddComponent<HomemadeTag>().homemadeTag = tag;
            return volume;
        }
    }
}
