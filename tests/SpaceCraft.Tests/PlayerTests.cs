/*
 * Drives a running session through player input and checks how the world and the HUD react: aiming
 * and acting, cursor lock, movement, environment and gauges, death by game mode, pickups, mining,
 * deconstruction, drinking, colour, events, explosions and hover helpers. Most tests begin with
 * StartSession, then aim with Aim or AimAway, press actions through Act, and advance time with
 * Game.Frames or Seconds before they assert. The static helpers at the top read things under
 * PlayerWorld, the HUD cursor text, gauge fills, information lines and runtime containers, so
 * asserts can name objects by scene path. Several tests call SaveAndReload to check that a change
 * survives a save.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SpaceCraft.Example;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace SpaceCraft.Tests
{
    /// <summary>
    /// The player and its actions in the world: a session started from the menu, the player aiming
    /// with its camera and acting with its input actions at the world things of the main scene.
    /// </summary>
    public class PlayerTests
    {
        /// <summary>
        /// Returns null rather than throwing when the child is missing, which lets tests assert
        /// that a thing was destroyed. PlayerWorld itself must exist.
        /// </summary>
        static GameObject World(string name) => GameObject.Find("PlayerWorld").transform.Find(name)?.gameObject;
        /// <summary>
        /// The cursor text is where the HUD shows prompts and refusals such as Climb, Inventory
        /// full or Empty the inventory first.
        /// </summary>
        static string CursorText() => Managers.GetManager<BaseHudHandler>().textCursor.text;
        /// <summary>
        /// fillAmount runs from 0 to 1, which is why tests compare gauges with values such as 0.9
        /// or 0.999.
        /// </summary>
        static float Gauge(string name) => GameObject.Find("BaseStack").transform.Find("UI/HUD/CanvasHudBase/Gauges/" + name).GetComponent<Image>().fillAmount;
        /// <summary>
        /// GetComponentsInChildren skips inactive children by default, so only the lines currently
        /// shown are read.
        /// </summary>
        static List<string> InformationLines() => Managers.GetManager<DisplayersHandler>().GetInformationsDisplayer().grid.GetComponentsInChildren<InformationDisplayer>().Select(line => line.textContainer.text).ToList();
        /// <summary>
        /// Picks the first Container1 whose id is not one of the scene's own, meaning one placed at
        /// runtime, or null when there is none. An example is the canister that holds the
        /// backpack's Iron after the out-of-oxygen respawn.
        /// </summary>
        static WorldObject Canister() => WorldObjectsHandler.Instance.GetAllWorldObjects().Values.FirstOrDefault(worldObject => worldObject.GetGroup().GetId() == "Container1" && !WorldObjectsIdHandler.IsWorldObjectFromScene(worldObject.GetId()));

        /// <summary>Runs frames until the camera has moved from where it was.</summary>
        static bool CameraShakes(Transform camera)
        {
            Vector3 position = camera.localPosition;
            bool moved = false;
            for (int i = 0; i < 20; i++)
            {
                Game.Frames(1);
                // Because |= keeps true once it is set, a shake that brings the camera back to its
                // start within the 20 frames still counts as moved.
                moved |= camera.localPosition != position;
            }
            return moved;
        }

        /// <summary>
        /// Aims at the thing's world position. frames is passed on to Session.Aim and is 10 unless
        /// the caller asks for more, as the WaterSource checks do with 60.
        /// </summary>
        static void Aim(string worldThing, int frames = 10) => Session.Aim(World(worldThing).transform.position, frames);

        /// <summary>Looks down at empty ground.</summary>
        static void AimAway() => Session.Aim(Player.GetComponentInChildren<Camera>().transform.position + new Vector3(0, -2.8f, 3));


        [Fact]
        public void TheAimHoversAndTheActionGoesToWhatIsAimedAt()
        {
            StartSession();
            GameObject lever = World("Lever");

            // The Highlight child shows only while the lever is aimed at, and the Action press
            // reaches the lever and turns on LeverLight.
            Aim("Lever");
            Assert.True(lever.transform.Find("Highlight").gameObject.activeSelf);
            Act("press Action");
            Assert.True(lever.transform.Find("LeverLight").gameObject.activeSelf);

            AimAway();
            Assert.False(lever.transform.Find("Highlight").gameObject.activeSelf);
        }

        [Fact]
        public void ThePlayerActsOnlyWhenFreeAndTheCursorFollows()
        {
            StartSession();
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

            Aim("Terminal");
            // Aiming at the Terminal frees the cursor, and aiming away locks it again.
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            AimAway();
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

            // For a while after the respawn, the player cannot move, the cursor is free, and
            // Action does nothing, as the unlit lever shows.
            Player.GetPlayerStatus().DieAndRespawn(true, DyingConsequencesHandler.Status.None);
            Game.Frames(2);
            Assert.False(Player.GetPlayerCanAct().GetCanMove());
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Aim("Lever");
            Act("press Action");
            Assert.False(World("Lever").transform.Find("LeverLight").gameObject.activeSelf);

            // After 200 frames the respawn period is over, and both movement and the cursor lock
            // are back.
            Game.Frames(200);
            Assert.True(Player.GetPlayerCanAct().GetCanMove());
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        }

        [Fact]
        public void TheEnvironmentAndTheGaugesActOnThePlayer()
        {
            StartSession();
            PlayerMainController player = Player;
            Animator animator = player.GetComponentInChildren<PlayerUpdateAnimator>().animator;

            // The oxygen gauge is read after 60 frames of swimming in the lake. Back on livable
            // ground, it must rise above that reading.
            player.SetPlayerPlacement(World("Lake").transform.position, Quaternion.identity);
            Game.Frames(60);
            Assert.True(animator.GetBool("Swimming"));
            float oxygenUnderWater = Gauge("Oxygen");
            player.SetPlayerPlacement(World("Livable").transform.position, Quaternion.identity);
            Game.Frames(60);
            Assert.False(animator.GetBool("Swimming"));
            Assert.True(Gauge("Oxygen") > oxygenUnderWater);

            // The HUD Effects container already holds one child, so activating the effect makes
            // two, and the new icon is child 1 carrying the effect's sprite.
            EffectOnPlayer effect = Resources.Load<EffectOnPlayer>("Effects/TimedEffect");
            player.GetComponent<PlayerEffects>().ActivateEffect(effect);
            Transform effects = GameObject.Find("BaseStack").transform.Find("UI/HUD/CanvasHudBase/Effects");
            Assert.Equal(2, effects.childCount);
            Assert.Same(effect.effectIcon, effects.GetChild(1).GetComponent<UiActiveEffectIcon>().image.sprite);
            // Waits up to 300 frames for the icon to disappear, stopping as soon as only the first
            // child is left.
            for (int i = 0; i < 300 && effects.childCount > 1; i++)
            {
                Game.Frames(1);
            }
            Assert.Equal(1, effects.childCount);
            // An effect taken just as the last one ran out lasts its whole time.
            player.GetComponent<PlayerEffects>().ActivateEffect(effect);
            // The icon still shows 1.5 s after the second activation and is gone 1 s later, so a
            // full run of the effect lasts between 1.5 and 2.5 seconds.
            Seconds(1.5f);
            Assert.Equal(2, effects.childCount);
            Seconds(1);
            Assert.Equal(1, effects.childCount);

            // The player carries Iron and is left at (0, 2, 30) for 60 s at the largest frame
            // step. It must end at BreathingPoint with an empty backpack, the Iron in a runtime
            // canister, and oxygen above 90%.
            Add("Iron", Backpack());
            player.SetPlayerPlacement(new Vector3(0, 2, 30), Quaternion.identity);
            Seconds(60, Time.maximumDeltaTime);
            Assert.Equal(World("BreathingPoint").transform.position, player.transform.position);
            Assert.Empty(Backpack().GetInsideWorldObjects());
            Assert.Equal(new[] { "Iron" }, Ids(InventoryOf(Canister())));
            Assert.True(Gauge("Oxygen") > 0.9f);
        }

        [Theory]
        [InlineData(DataConfig.GameSettingMode.Chill, null)]
        [InlineData(DataConfig.GameSettingMode.Standard, "DropAllItems")]
        [InlineData(DataConfig.GameSettingMode.Hardcore, null)]
        public void EachDyingConsequenceDoesWhatItSays(DataConfig.GameSettingMode mode, string dyingConsequences)
        {
            // dyingConsequences is null for Chill and Hardcore, so only Standard names a rule,
            // DropAllItems.
            StartSession(mode, dyingConsequences);
            Add("Iron", Backpack());

            Player.GetPlayerStatus().DieAndRespawn(true, DyingConsequencesHandler.Status.None);
            Game.Frames(5);

            // In Hardcore the save is deleted and the game returns to the intro, checked five
            // frames later than the other modes.
            if (mode == DataConfig.GameSettingMode.Hardcore)
            {
                Game.Frames(5);
                Assert.Equal("Intro", SceneManager.GetActiveScene().name);
                Assert.False(JSONExport.SaveFileExists("Hardcore-1"));

                // A Hardcore save of an older version has no dying label: its player, out of oxygen, loses the save all the same.
                File.WriteAllText(SavePath("Old"), "{\n\"gameState\":{\"saveDisplayName\":\"Old\",\"planetId\":\"Prime\",\"gameMode\":\"Hardcore\"},\n\"worldState\":{},\n\"worldObjects\":[]\n}\n");
                Open("Old");
                // Sixty seconds at maximumDeltaTime let the oxygen run out, which must lead back
                // to the intro and delete the Old save.
                Seconds(60, Time.maximumDeltaTime);
                Assert.Equal("Intro", SceneManager.GetActiveScene().name);
                Assert.False(JSONExport.SaveFileExists("Old"));
                return;
            }
            // Chill keeps the Iron and Standard empties the backpack. In neither mode is a runtime
            // canister left behind.
            Assert.Equal(mode == DataConfig.GameSettingMode.Chill ? new[] { "Iron" } : new string[0], Ids(Backpack()));
            Assert.Null(Canister());
        }

        [Fact]
        public void TheMultitoolScreenTheCameraTheSoundsAndTheTogglesFollowThePlayer()
        {
            StartSession();
            PlayerMainController player = Player;
            MultiToolScreen screen = player.GetComponentInChildren<MultiToolScreen>();

            // DeconstructMode is a toggle: one press shows the Deconstruct sprite on the multitool
            // screen, and a second press shows Build.
            Act("press DeconstructMode");
            Assert.Equal("Deconstruct", screen.imageContainer.sprite.name);
            Act("press DeconstructMode");
            Assert.Equal("Build", screen.imageContainer.sprite.name);

            Transform camera = player.GetComponentInChildren<Camera>().transform;
            Vector3 cameraPosition = camera.localPosition;
            // With 0 as the last argument the camera moves. With 1000, the camera is back at its
            // rest position three frames later.
            player.GetPlayerCameraShake().SetShaking(true, 0.1f, 0);
            Assert.True(CameraShakes(camera));
            player.GetPlayerCameraShake().SetShaking(true, 0.1f, 1000);
            Game.Frames(3);
            Assert.Equal(cameraPosition, camera.localPosition);

            // Acting on the Silicon rock starts the harvest sound and the Recolt animator flag,
            // and aiming away stops both.
            Aim("Silicon");
            Act("press Action");
            Assert.True(player.GetPlayerAudio().soundContainerRecolt.isPlaying);
            Assert.True(player.GetAnimations().animator.GetBool("Recolt"));
            AimAway();
            Assert.False(player.GetPlayerAudio().soundContainerRecolt.isPlaying);
            Assert.False(player.GetAnimations().animator.GetBool("Recolt"));

            VisualsToggler toggler = Managers.GetManager<VisualsToggler>();
            // ToggleUi hides the HUD canvas and IsHidden reports it, and ToggleHand hides the Body
            // under the camera.
            toggler.ToggleUi();
            Assert.False(GameObject.Find("BaseStack").transform.Find("UI/HUD/CanvasHudBase").gameObject.activeSelf);
            Assert.True(toggler.IsHidden());
            toggler.ToggleHand();
            Assert.False(camera.Find("Body").gameObject.activeSelf);
        }

        [Fact]
        public void ThePlayerWalksRunsJumpsFallsSwimsAndFlies()
        {
            StartSession();
            Vector3 start = Player.transform.position;
            // Half a second of forward Move covers 2 to 3 units of z. With Run held, the next half
            // second must cover more than 1.5 times that, and the height stays at start.y on flat
            // ground.
            Act("hold Move 0.5 0,1", "wait 0.5");
            float walked = Player.transform.position.z - start.z;
            Act("hold Move 0.5 0,1", "hold Run 0.5", "wait 0.5");
            float ran = Player.transform.position.z - start.z - walked;
            Assert.InRange(walked, 2f, 3f);
            Assert.True(ran > 1.5f * walked);
            Assert.Equal(start.y, Player.transform.position.y, 3);

            // 0.1 s after Jump the player is more than half a unit up, and 60 frames later it has
            // landed back at start.y.
            Act("press Jump", "wait 0.1");
            Assert.True(Player.transform.position.y > start.y + 0.5f);
            Game.Frames(60);
            Assert.Equal(start.y, Player.transform.position.y, 3);

            // After 60 frames at (20, 4, 0) the player's height is still about 4. In fly mode it
            // then holds y 6 at (8, 6, 8), and at (10, 6, 20) it ends back at start.y.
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
        public void AnItemPickedUpLandsInTheBackpackAndAFullBackpackRefusesIt()
        {
            StartSession();
            // Adds GetSize items so that the backpack has no free slot left for the Iron.
            for (int i = 0; i < Backpack().GetSize(); i++)
            {
                Add("Silicon", Backpack());
            }

            Aim("Iron");
            // Hovering the Iron names it in the item displayer before any pickup.
            Assert.Equal("Iron", Managers.GetManager<DisplayersHandler>().GetItemWorldDisplayer().textContainer.text);
            Act("press Action");
            Assert.Equal("Inventory full", CursorText());
            Assert.DoesNotContain("Iron", Ids(Backpack()));

            // Freeing one slot lets the same press succeed, and two frames later the Iron is in
            // the backpack and gone from the world.
            InventoriesHandler.Instance.RemoveItemFromInventory(Backpack().GetInsideWorldObjects()[0], Backpack(), true);
            Act("press Action");
            Game.Frames(2);
            Assert.Contains("Iron", Ids(Backpack()));
            Assert.Null(World("Iron"));
        }

        [Fact]
        public void InformationLinesTellWhatCameInWentOutOrFell()
        {
            StartSession();
            Aim("Iron");
            Act("press Action");
            // Picking up Iron adds a + Iron line.
            Assert.Contains("+ Iron", InformationLines());

            // Stands 16 units east of the build ground centre and aims 10 units east, so the
            // Foundation lands on that ground. Building it spends Iron and logs - Iron.
            WalkAndAim(MainScene.BuildGroundCenter + new Vector3(16, 0, 0), MainScene.BuildGroundCenter + new Vector3(10, 0, 0));
            Act("click ButtonConstruction", "click Foundation");
            Game.Frames(20);
            Act("press Action");
            Assert.Single(Placed("Foundation"));
            Assert.Contains("- Iron", InformationLines());

            // With the backpack full and the tier 2 chip equipped, the Iron refunded by the Pod
            // cannot fit, so after 90 frames it is reported as on the floor.
            for (int i = 0; i < Backpack().GetSize(); i++)
            {
                Add("Silicon", Backpack());
            }
            Add("MultiDeconstruct2", Player.GetPlayerEquipment().GetInventory());
            MoveTo(new Vector3(0, 2, 0));
            Act("press DeconstructMode");
            Aim("Pod");
            Act("press Action");
            Game.Frames(90);
            Assert.Contains("Iron (on the floor)", InformationLines());
        }

        [Fact]
        public void ARockMinedGivesItsItemAndHoveringOutStopsIt()
        {
            StartSession();

            // Aiming away after 10 frames interrupts the mining: 60 frames later nothing has been
            // gained and the rock remains.
            Aim("Silicon");
            Act("press Action");
            Game.Frames(10);
            AimAway();
            Game.Frames(60);
            Assert.Empty(Backpack().GetInsideWorldObjects());
            Assert.NotNull(World("Silicon"));

            // Mined again before an interrupted mining's time is out, the rock still takes its own mining time.
            Aim("Silicon");
            Act("press Action");
            AimAway();
            Aim("Silicon");
            Act("press Action");
            // Nothing is mined 20 frames after the second start, and by 60 frames the Silicon is
            // in the backpack, so the rock's mining time lies between 20 and 60 frames.
            Game.Frames(20);
            Assert.Empty(Backpack().GetInsideWorldObjects());
            Game.Frames(40);
            Assert.Equal(new[] { "Silicon" }, Ids(Backpack()));
            Assert.Null(World("Silicon"));
        }

        [Fact]
        public void ABuildingDeconstructedWithTheChipItNeedsRefundsItsRecipeAndOneWithSomethingInsideIsRefused()
        {
            StartSession();
            Act("press DeconstructMode");

            Aim("Pod");
            // In deconstruct mode, hovering the Pod prompts Deconstruct Pod, and hovering nothing
            // clears the cursor text.
            Assert.Equal("Deconstruct Pod", CursorText());
            AimAway();
            Assert.Equal("", CursorText());
            Aim("Pod");
            Act("press Action");
            // Without the chip the press is refused and the Pod stays. Once MultiDeconstruct2 is
            // in the equipment, the same press removes it within 90 frames and refunds two Iron.
            Assert.Equal("A tier 2 deconstruction chip is required", CursorText());
            Assert.NotNull(World("Pod"));
            Add("MultiDeconstruct2", Player.GetPlayerEquipment().GetInventory());
            Act("press Action");
            Game.Frames(90);
            Assert.Null(World("Pod"));
            Assert.Equal(new[] { "Iron", "Iron" }, Ids(Backpack()));

            Aim("Container1");
            Act("press Action");
            Assert.Equal("Empty the inventory first", CursorText());
            Assert.NotNull(World("Container1"));

            GameObject builtObject = null;
            // Builds a fresh Container1 at (0, 2.8, 4). The result callback hands back its
            // GameObject, from which the world object and its inventory are reached.
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Container1"), new Vector3(0, 2.8f, 4), Quaternion.identity, result: gameObject => builtObject = gameObject);
            WorldObject built = builtObject.GetComponent<WorldObjectAssociated>().GetWorldObject();
            Inventory inside = InventoryOf(built);
            Add("Silicon", inside);
            Session.Aim(new Vector3(0, 2.8f, 4));
            Act("press Action");
            // A single Silicon inside is enough to refuse. Once it is removed, the container comes
            // down and a third Iron joins the backpack.
            Assert.Equal("Empty the inventory first", CursorText());
            InventoriesHandler.Instance.RemoveItemFromInventory(inside.GetInsideWorldObjects()[0], inside, true);
            Act("press Action");
            Game.Frames(90);
            Assert.Equal(new[] { "Iron", "Iron", "Iron" }, Ids(Backpack()));
            Assert.Null(WorldObjectsHandler.Instance.GetWorldObjectViaId(built.GetId()));
            // Unity's overloaded == reports a destroyed object as null, which a plain reference
            // check such as Assert.Null would not see.
            Assert.True(built.GetGameObject() == null);
        }

        [Fact]
        public void DrinkingFillsTheWaterGaugeOnlyWithTheWaterFilter()
        {
            StartSession();
            Game.Frames(10, 1f);

            // Without a WaterFilter the press does not raise the water gauge.
            Aim("WaterSource", 60);
            float water = Gauge("Water");
            Act("press Action");
            Assert.True(Gauge("Water") <= water);

            // With the filter equipped, aiming again shows the Drink prompt, and drinking fills
            // the gauge above 0.999.
            Add("WaterFilter", Player.GetPlayerEquipment().GetInventory());
            AimAway();
            Aim("WaterSource", 60);
            Assert.Equal("Drink", Managers.GetManager<DisplayersHandler>().GetTextWorldDisplayer().textContainer.text);
            Act("press Action");
            Assert.True(Gauge("Water") > 0.999f);
        }

        [Fact]
        public void AnInventoryIsEmptied()
        {
            StartSession();
            // The trash bin's inventory is found through the id on its InventoryAssociated, and it
            // starts with items.
            Inventory trash = InventoriesHandler.Instance.GetInventoryById(World("TrashBin").GetComponent<InventoryAssociated>().GetInventoryId());
            Assert.NotEmpty(trash.GetInsideWorldObjects());
            Transform camera = Player.GetComponentInChildren<Camera>().transform;

            Aim("TrashBin/Button");
            Assert.Equal("Destroy the content", CursorText());
            // Pressing the button empties the bin and shakes the camera.
            Act("press Action");

            Assert.Empty(trash.GetInsideWorldObjects());
            Assert.True(CameraShakes(camera));
        }

        [Fact]
        public void AnObjectsColourIsSet()
        {
            StartSession();
            WorldObject sign = World("Sign").GetComponent<WorldObjectAssociated>().GetWorldObject();
            Assert.Equal(Color.white, sign.GetColor());

            Aim("Sign/Panel");
            Act("press Action");
            UiWindowColorPicker picker = Object.FindFirstObjectByType<UiWindowColorPicker>();
            Assert.True(picker.gameObject.activeInHierarchy);
            // Holding ColorNavigate right for 1.2 s and setting the hue slider to 0.5 gives (0, 1,
            // 1), both on the world object and on the panel material's _BaseColor. The colour must
            // survive a save and reload.
            Act("hold ColorNavigate 1.2 1,0", "wait 1.3", "choose HueSlider 0.5");

            Color cyan = new Color(0, 1, 1);
            Assert.Equal(cyan, sign.GetColor());
            Assert.Equal(cyan, World("Sign/Panel").GetComponent<MeshRenderer>().sharedMaterials[0].GetColor("_BaseColor"));
            SaveAndReload();
            Assert.Equal(cyan, World("Sign").GetComponent<WorldObjectAssociated>().GetWorldObject().GetColor());
        }

        [Fact]
        public void ThePlayerIsMoved()
        {
            StartSession();

            Aim("Ladder");
            Assert.Equal("Climb", CursorText());
            Act("press Action");

            // Climbing places the player exactly at LadderTop.
            Assert.Equal(World("LadderTop").transform.position, Player.transform.position);
        }

        [Fact]
        public void AGameEventRunsToItsEnd()
        {
            StartSession();
            GameObject door = World("Door");
            GameObject light = World("DoorLights/Light");
            bool lit = light.activeSelf;
            // The door lights change on their own, so within 120 frames the light must leave its
            // first state.
            for (int i = 0; i < 120 && light.activeSelf == lit; i++)
            {
                Game.Frames(1);
            }
            Assert.NotEqual(lit, light.activeSelf);
            Assert.False(World("DoorSigns/Open").activeSelf);

            // Pulling the lever starts the door event. After 60 frames the door has moved and the
            // signs read Open, and 120 frames later it rests at (-6, 6, 6) with its GameEvent
            // disabled.
            Aim("Lever");
            Act("press Action");
            Game.Frames(60);
            Assert.NotEqual(new Vector3(-6, 2, 6), door.transform.position);
            Assert.False(World("DoorSigns/Closed").activeSelf);
            Assert.True(World("DoorSigns/Open").activeSelf);
            Game.Frames(120);

            Assert.True(Vector3.Distance(new Vector3(-6, 6, 6), door.transform.position) < 0.001f);
            Assert.False(door.GetComponent<GameEvent>().enabled);
            Game.Frames(31);
            Assert.True(light.activeSelf);

            // The Open sign is restored from the save.
            SaveAndReload();
            Assert.True(World("DoorSigns/Open").activeSelf);
        }

        [Fact]
        public void AnExplosionRunsToItsResults()
        {
            StartSession();
            GameObject explosive = World("Explosive");
            GameObject wall = World("RockWall");

            Aim("Explosive/Model");
            Assert.Equal("Trigger", CursorText());
            Act("press Action");
            // 90 frames after triggering, the explosive's model is hidden, the wall shows Rubble,
            // the warden device shows Wreck, and the player's health lies between 1% and 60%.
            Game.Frames(90);

            Assert.False(explosive.transform.Find("Model").gameObject.activeSelf);
            Assert.False(wall.transform.Find("Intact").gameObject.activeSelf);
            Assert.True(wall.transform.Find("Rubble").gameObject.activeSelf);
            Assert.True(World("WardenDevice/Wreck").activeSelf);
            Assert.InRange(Gauge("Health"), 0.01f, 0.6f);
            // After 21 more seconds, both the explosive and the wall are removed from PlayerWorld.
            Seconds(21, Time.maximumDeltaTime);
            Assert.Null(World("Explosive"));
            Assert.Null(World("RockWall"));

            // The warden device destroyed, kept in the save, opens the Sentinel ending; the explosive stays gone.
            SaveAndReload();
            Assert.Null(World("Explosive"));
            // Places the player where the DeparturePlatform can be looked at and used.
            MoveTo(new Vector3(12.5f, 1.5f, -5.5f));
            Act("look DeparturePlatform", "press Action", "click ButtonSentinel");
            Assert.True(GameObject.Find("DeparturePlatform").transform.Find("EndingSentinel").gameObject.activeSelf);
        }

        [Fact]
        public void TheHoverHelpersShowAndClear()
        {
            StartSession();
            TMP_Text worldText = Managers.GetManager<DisplayersHandler>().GetTextWorldDisplayer().textContainer;
            Renderer rock = World("Silicon").GetComponent<Renderer>();

            // Aiming at InfoSign shows the terraformation text, highlights the Silicon rock's
            // material and spawns a Pointer clone. Aiming away clears all three within a frame.
            Aim("InfoSign");
            Assert.True(worldText.gameObject.activeSelf);
            Assert.StartsWith("Terraformation : ", worldText.text);
            Assert.Equal("Highlight", rock.sharedMaterials[0].name);
            Assert.NotNull(GameObject.Find("Pointer(Clone)"));

            AimAway();
            Game.Frames(1);
            Assert.False(worldText.gameObject.activeSelf);
            Assert.Equal("Rock", rock.sharedMaterials[0].name);
            Assert.Null(GameObject.Find("Pointer(Clone)"));
        }

        [Fact]
        public void APanelButtonPlaysItsOwnEffectsOnly()
        {
            StartSession();
            Transform panel = GameObject.Find("ControlPanel").transform;
            // Walks to (4.5, 2, -2.2) and aims at ButtonA, and only ButtonA's light must turn on,
            // not ButtonB's.
            WalkAndAim(new Vector3(4.5f, 2, -2.2f), panel.Find("ButtonA").position);
            Act("press Action");

            Assert.True(panel.Find("ButtonA/ButtonALight").gameObject.activeSelf);
            Assert.False(panel.Find("ButtonB/ButtonBLight").gameObject.activeSelf);
        }

        [Fact]
        public void ASignShowsTheTextThatItsWorldObjectHolds()
        {
            // The sign's world object is given with a text field, and the sign must show Base camp
            // and report its text as set.
            Start("", "{\"id\":101000007,\"gId\":\"Sign\",\"pos\":\"-1.8:2.8:1.8\",\"rot\":\"0:0:0:1\",\"text\":\"Base camp\"}");
            WorldObjectText sign = World("Sign").GetComponent<WorldObjectText>();

            Assert.Equal("Base camp", sign.textContainer.text);
            Assert.True(sign.GetTextIsSet());
        }
    }
}
