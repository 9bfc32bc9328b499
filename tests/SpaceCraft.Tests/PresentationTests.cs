/*
 * Checks the scene-side helpers of a running session: sleeping and collider swaps by distance,
 * hiding meshes behind a wall, flocking and animal looks, beacons and billboards, the intro video
 * and crash cutscene, and the trailer tools. StartSession skips the intro video and waits three
 * seconds. MovePlayer sets the position directly and waits three seconds so that helpers which
 * check periodically can react. Named searches every Transform, inactive ones included, because
 * many of the checked objects start inactive.
 */
using SpaceCraft.Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace SpaceCraft.Tests
{
    /// <summary>
    /// Presentation and performance helpers: a session opened from the menu, its intro video skipped, the
    /// player moved about the things the main scene places.
    /// </summary>
    public class PresentationTests
    {
        /// <summary>
        /// If no Transform has the name, Array.Find returns null and reading gameObject throws.
        /// </summary>
        static GameObject Named(string name) => System.Array.Find(Object.FindObjectsByType<Transform>(FindObjectsInactive.Include, FindObjectsSortMode.None), t => t.name == name).gameObject;

        static void StartSession()
        {
            Start("");
            Act("press SkipIntro");
            Seconds(3);
        }

        /// <summary>Puts the player at the point and lets the checks that run every few seconds see it.</summary>
        static void MovePlayer(Vector3 position)
        {
            Player.transform.position = position;
            Seconds(3);
        }

        [Fact]
        public void FarThingsSleepAndMeshesBehindAWallAreHidden()
        {
            StartSession();
            GameObject farRock = Named("FarRock"), bigRock = Named("BigRock");
            MeshRenderer pillar = Named("Pillar50").GetComponentInChildren<MeshRenderer>();

            // At the start the far rock is inactive, the big rock uses its BoxCollider rather than
            // its MeshCollider, the pillar behind the wall is not drawn, and the tree stands at
            // height 0.
            Assert.False(farRock.activeSelf);
            Assert.False(bigRock.GetComponentInChildren<MeshCollider>().enabled);
            Assert.True(bigRock.GetComponent<BoxCollider>().enabled);
            Assert.False(pillar.enabled);
            Assert.Equal(0f, Named("Tree").transform.position.y);

            // At (0, 2, 42) the far rock becomes active and the big rock switches to its
            // MeshCollider.
            MovePlayer(new Vector3(0, 2, 42));
            Assert.True(farRock.activeSelf);
            Assert.True(bigRock.GetComponentInChildren<MeshCollider>().enabled);
            Assert.False(bigRock.GetComponent<BoxCollider>().enabled);

            // From (0, 2, -80) the pillar is drawn again.
            MovePlayer(new Vector3(0, 2, -80));
            Assert.True(pillar.enabled);
        }

        [Fact]
        public void TheFlockMovesInItsAreaAndTheAnimalTakesItsLook()
        {
            StartSession();
            Transform insect = Named("Butterfly").transform, grazer = Named("Grazer").transform;
            Vector3 insectPosition = insect.position;
            // The walker tries the ground at a 5% chance an update, so a few seconds make it sure.
            Seconds(5);

            Assert.NotEqual(insectPosition, insect.position);
            Assert.Equal(-15f, grazer.position.y, 3);
            AnimalCustomizationController look = grazer.GetComponent<AnimalCustomizationController>();
            // Variant 0, scale 3 and a red top colour copy the variant's mesh onto the model, set
            // its x scale to 1.4, and colour _TopColor red.
            look.SetCustomizationData(new AnimalCustomizationController.CustomizationData { variantIndex = 0, scale = 3, colorTop = Color.red });
            Transform model = grazer.Find("Model");
            Assert.Equal(1.4f, model.localScale.x, 4);
            Assert.Same(grazer.Find("Variant").GetComponentInChildren<SkinnedMeshRenderer>(true).sharedMesh, model.GetComponentInChildren<SkinnedMeshRenderer>().sharedMesh);
            Assert.Equal(Color.red, model.GetComponentInChildren<SkinnedMeshRenderer>().material.GetColor("_TopColor"));
        }

        [Fact]
        public void HelpersShowHideAndAppearNearThePlayer()
        {
            StartSession();
            Material beacon = Named("Beacon").GetComponent<MeshRenderer>().sharedMaterials[0];
            GameObject billboard = Named("LateBillboard");

            // Before the player comes near, the beacon's _threshold is 1 and the billboard is
            // hidden. The EditorMarker has no MeshRenderer, and the LookAtCamOnStart sign faces
            // the camera to a dot product above 0.999.
            Assert.Equal(1f, beacon.GetFloat("_threshold"));
            Assert.Null(Named("EditorMarker").GetComponent<MeshRenderer>());
            Assert.False(billboard.activeSelf);
            Transform sign = Find<LookAtCamOnStart>().transform, view = Camera.main.transform;
            Assert.True(Vector3.Dot(sign.forward, (view.position - sign.position).normalized) > 0.999f);

            // With a one-second delay, the billboard shows within MovePlayer's three seconds, and
            // at (0, 0, 22) the beacon's threshold drops to 0.
            billboard.GetComponent<ShowMeAfterDelay>().SetDelay(1);
            MovePlayer(new Vector3(0, 0, 22));
            Assert.Equal(0f, beacon.GetFloat("_threshold"));
            Assert.True(billboard.activeSelf);
            Named("RangeView").GetComponent<RangeViewer>().SetRange(10);
            Assert.Equal(17.3205f, Named("RangeView").transform.localScale.x, 0.001f);
        }

        [Fact]
        public void TheIntroVideoIsSkippedAndTheCrashCutscenePlayedFromTheStartLeadsToTheMainScene()
        {
            Game.Reset();
            StartIntro();
            Act("click Play", "click New game", "click Create", "click Standard-1");
            // Runs up to 600 frames until the video pauses time. While it plays, the time scale is
            // 0 and the camera's far clip plane is 1.
            for (int i = 0; i < 600 && Time.timeScale > 0; i++)
            {
                Game.Frames(1);
            }
            GameObject video = Named("IntroVideo");
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(1f, Camera.main.farClipPlane);

            // Eleven seconds after the skip, time runs again and the far clip plane is restored.
            // IntroVideo is destroyed, which Unity's bool conversion reports as false.
            Act("press SkipIntro");
            Seconds(11);
            Assert.Equal(1f, Time.timeScale);
            Assert.NotEqual(1f, Camera.main.farClipPlane);
            Assert.False(video);

            // Nothing in the game leads to the cutscene: the start plays it when named as its scene, as the editor plays a scene.
            Game.Reset();
            // The cutscene is loaded directly by name. After 4.5 s the dying overlay is fully
            // opaque and the loose crate is moving upward, and 2 s later the main scene is active.
            SceneManager.LoadScene(IntroScene.CutsceneName);
            Game.Frames(2);
            Image overlay = Object.FindFirstObjectByType<SceneIntro>().dyingOveraly;
            Seconds(4.5f);
            Assert.Equal(1f, overlay.color.a);
            Assert.True(Named("LooseCrate").GetComponent<Rigidbody>().velocity.y > 0);
            Seconds(2);
            Assert.Equal(GameConfig.mainSceneName, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TrailerToolsReplayTheWorldAndFlickerTheHud()
        {
            StartSession();
            // The heater is placed before the trailer tools start, and it must still be active
            // after they build.
            GameObject heater = Create("Heater1", new Vector3(5, 0, 5)).GetGameObject();
            GameObject tools = Named("TrailerTools"), hud = Named("TrailerHud");
            // Activating the tools switches the save name to Trailer within two frames. For the
            // next 30 frames, the atmosphere colour must match the planet's every frame.
            tools.SetActive(true);
            Game.Frames(2);
            Assert.Equal("Trailer", Managers.GetManager<SavedDataHandler>().saveFileName);
            TrailerPlanetChanging planet = tools.GetComponentInChildren<TrailerPlanetChanging>();
            for (int i = 0; i < 30; i++)
            {
                Game.Frames(1);
                Assert.Equal(planet.planet.sharedMaterials[0].GetColor("_AtmosphereColor"), planet.atmosphere.sharedMaterials[0].GetColor("_AtmosphereColor"));
            }

            // Launching the trailer events starts Rain. Toggling the build then raises
            // Terraformation above 1 within 2 s, shows the HUD, and gives the planet its final
            // water colour.
            tools.GetComponentInChildren<TrailerAsteroid>().LaunchTrailerEvents();
            Assert.Equal("Rain", Managers.GetManager<MeteoHandler>().GetCurrentMeteoEvent().name);
            tools.GetComponentInChildren<TrailerEvolution>().ToggleBuild();
            Seconds(2);
            Assert.True(Unit(DataConfig.WorldUnitType.Terraformation).GetValue() > 1);
            Assert.True(heater.activeSelf);
            Assert.True(hud.activeSelf);
            Assert.Equal(planet.waterFinalColor, planet.planet.sharedMaterials[0].GetColor("_WaterColor"));

            TrailerPodDoor podDoor = tools.GetComponentInChildren<TrailerPodDoor>();
            Assert.False(podDoor.audioDoor.isPlaying);
            // At (0, 2, -200) the pod door sound plays, and the player's move speed is 4.
            MovePlayer(new Vector3(0, 2, -200));
            Assert.True(podDoor.audioDoor.isPlaying);
            Assert.Equal(4f, Player.GetPlayerMovable().moveSpeed);
        }
    }
}
