/*
 * Builds the world side of the example scene in code. BuildWorld registers the crater sector's
 * builder, loads terraform stages from Resources by name, and adds the unlocking, stage,
 * environment, occlusion and prologue components to the root. It puts story events and day/night
 * on a separate networked object, then calls the other builders in a fixed order. Private fields
 * of components are filled through SetField. ProceduralInstancesHandler's non-public nested
 * GeneratorData type is built by reflection. BuildSpaceView, BuildLake and AddPlayerWorldParts are
 * not called from BuildWorld. Stage, Trigger and Renderer are helpers used across the builders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SpaceCraft.Network.Utilities.ClientAuthority;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

namespace SpaceCraft.Example
{
    /// <summary>
    /// The world around the session: terraformation stages, unlocks, story events, environment and day/night, the things
    /// shown, hidden or moved by stage, a sector with its triggers, a procedural wreck site, fauna, visual and performance
    /// helpers, the intro video and the trailer tools (inactive until a trailer maker turns them on).
    /// </summary>
    static partial class MainScene
    {
        /// <summary>
        /// SectorName is both the name registered with BuildSector and the name of the sector
        /// object, so the two must stay equal.
        /// </summary>
        public const string SectorName = "SectorCrater";
        /// <summary>
        /// The same group id is given to the instances handler as its generator group and to the
        /// wreck site as its world object group.
        /// </summary>
        public const string GeneratorGroupId = "ProceduralWreck";
        public const int WreckSiteId = 120001;
        public static readonly Vector3 SectorPosition = new Vector3(300, 0, 0), WreckSitePosition = new Vector3(-300, 0, 200), FlockPosition = new Vector3(60, 0, 60);

        static void BuildWorld(GameObject root)
        {
            // Only the builder for the sector is registered here. The crater's contents are built
            // by BuildSector, not by this method.
            SceneManager.RegisterScene(SectorName, BuildSector);
            TerraformStage blueSky = Stage("BlueSky"), water = Stage("Water"), moss = Stage("Moss"), trees = Stage("Trees");

            root.AddComponent<UnlockingHandler>().unlockingData = Resources.Load<UnlockingData>("Unlocking/UnlockingData");
            // GetComponent returns the handler added on the line above.
            root.GetComponent<UnlockingHandler>().audioSource = root.AddComponent<AudioSource>();
            root.AddComponent<AlertUnlockables>();
            TerraformStagesHandler stagesHandler = root.AddComponent<TerraformStagesHandler>();
            stagesHandler.updateInterval = 1f;
            // LoadAll's order is not relied on. Stages are sorted by their start value, so stages
            // starting at 0, 100 and 50 end up ordered 0, 50, 100.
            stagesHandler.allGlobalTerraStage = Resources.LoadAll<TerraformStage>("TerraformStages").OrderBy(stage => stage.GetStageStartValue()).ToList();
            root.AddComponent<WorldUnitPositioningHandler>();
            root.AddComponent<PerformancersManager>();
            MeshOccluderHandler occluderHandler = root.AddComponent<MeshOccluderHandler>();
            // With a minimum of 1, any object with at least one renderer can be registered,
            // including each ruins pillar.
            occluderHandler.minRenderersToBeRegistered = 1;
            occluderHandler.isWorking = true;
            PrologueHandler prologue = root.AddComponent<PrologueHandler>();
            // The prologue is tied to the Water stage.
            prologue.prologueTerraformStage = water;
            prologue.alertHud = new GameObject("PrologueAlert");
            EnvironmentGlobalValues globalValues = root.AddComponent<EnvironmentGlobalValues>();
            globalValues.updateTimer = 1f;
            globalValues.blueSkyTerraformStage = blueSky;
            globalValues.envDataStart = Resources.Load<EnvironmentVolumeVariables>("Environment/Start");
            globalValues.envDataEnd = Resources.Load<EnvironmentVolumeVariables>("Environment/End");
            globalValues.envDataNight = Resources.Load<EnvironmentVolumeVariables>("Environment/Night");

            // Unlike the windows' networked managers, this object is created at the scene root,
            // not as a child of root.
            GameObject networked = new GameObject("WorldNetworkedManagers");
            networked.tag = "Manager";
            networked.AddComponent<NetworkObject>();
            StoryEventsHandler storyEvents = networked.AddComponent<StoryEventsHandler>();
            storyEvents.eventsTryEveryHour = 12;
            storyEvents.availableEvents = new List<StoryEventData> { Resources.Load<StoryEventData>("StoryEvents/Signal"), Resources.Load<StoryEventData>("StoryEvents/Reply") };
            // DeviceExplosion is a manual event. The departure platform window loads the same
            // asset as its explosion event.
            storyEvents.manualEvents = new List<StoryEventData> { Resources.Load<StoryEventData>("StoryEvents/OpenTheDoor"), Resources.Load<StoryEventData>("StoryEvents/DeviceExplosion") };
            EnvironmentDayNightCycle dayNight = networked.AddComponent<EnvironmentDayNightCycle>();
            dayNight.fullDayStayTime = 1f;
            dayNight.nightFallSpeed = 2f;

            // The water and moss stages loaded above are passed on, so all builders share the same
            // assets.
            BuildStages(water, moss);
            BuildSectorTriggers();
            BuildWreckSite();
            BuildFauna();
            BuildHelpers();
            BuildIntroVideo();
            BuildTrailerTools(water, moss, trees);
        }

        /// <summary>The view from space, in the planet scene: it shows the world's values once they are loaded.</summary>
        static void BuildSpaceView()
        {
            SpaceViewHandler spaceView = new GameObject("SpaceView").AddComponent<SpaceViewHandler>();
            spaceView.mainContainer = Child("Container", spaceView.gameObject);
            spaceView.rocketIconsContainer = Child("Rockets", spaceView.mainContainer);
            spaceView.rocketIconTemplate = Child("RocketIcon", spaceView.mainContainer);
            Child("SpaceCamera", spaceView.gameObject).AddComponent<Camera>();
            IntroChangePlanet planet = Child("Planet", spaceView.mainContainer).AddComponent<IntroChangePlanet>();
            // Renderer gives each part a child with a single material, used here for the planet
            // surface and its atmosphere.
            planet.planet = Renderer("Surface", planet.gameObject);
            planet.atmosphere = Renderer("Atmosphere", planet.gameObject);
            planet.atmosphereFinalColor = new Color(0.3f, 0.6f, 1f);
            planet.waterFinalColor = new Color(0.1f, 0.3f, 0.8f);
            planet.baseFinalColor = new Color(0.3f, 0.6f, 0.3f);
            // All five stages are loaded again by name here rather than passed in, because this
            // builder is not called from BuildWorld.
            planet.stageBlueSky = Stage("BlueSky");
            planet.stageClouds = Stage("Clouds");
            planet.stageWater = Stage("Water");
            planet.stageMoss = Stage("Moss");
            planet.stageTrees = Stage("Trees");
            spaceView.planetRotation = planet.gameObject.AddComponent<Turn_Move>();
            // Turn_Move with TurnY 5 turns the planet about its y axis.
            spaceView.planetRotation.TurnY = 5;
        }

        /// <summary>Flowers shown at the moss stage, frost hidden past the water stage and a moon.</summary>
        static void BuildStages(TerraformStage water, TerraformStage moss)
        {
            ShowDependingOnTerraStage flowers = new GameObject("Flowers").AddComponent<ShowDependingOnTerraStage>();
            // The flower beds are the only object this component shows, and only from the moss
            // stage.
            flowers.terraformStage = moss;
            flowers.toShow = Child("FlowerBeds", flowers.gameObject);
            HideDependingOnTerraStage frost = new GameObject("Frost").AddComponent<HideDependingOnTerraStage>();
            // Frost is hidden when the stage is greater than water. It has no child, so only its
            // own object is affected.
            frost.hideIfGreater = true;
            frost.terraformStage = water;

            // The moon is a renderer child of a "Sky" object, and the EnvironmentOtherPlanet
            // component sits on the moon itself.
            Renderer("Moon", new GameObject("Sky")).gameObject.AddComponent<EnvironmentOtherPlanet>();
        }

        /// <summary>The crater sector: entering its trigger loads the crater's scene on top, leaving the wider one unloads it; a decoy stands in meanwhile.</summary>
        static void BuildSectorTriggers()
        {
            GameObject sectors = new GameObject("Sectors");
            Sector sector = Child(SectorName, sectors).AddComponent<Sector>();
            // ShowChildSectors gets this one sector in its list.
            sectors.AddComponent<ShowChildSectors>().sectorsInChildren = new List<Sector> { sector };
            sector.transform.position = SectorPosition;
            // The decoy is a child of the sector, so it sits at SectorPosition with it.
            sector.decoyGameObjects = new List<GameObject> { Child("CraterDecoy", sector.gameObject) };
            SectorEnter enter = Child("Enter", sector.gameObject).AddComponent<SectorEnter>();
            enter.sector = sector;
            // The enter box is 40 units on a side and the exit box is 60. If both share a centre,
            // the 10-unit margin means reaching the enter box and then stepping just outside it
            // does not fire the exit.
            enter.collider = Trigger(enter.gameObject, 40);
            SectorExit exit = Child("Exit", sector.gameObject).AddComponent<SectorExit>();
            exit.sector = sector;
            exit.collider = Trigger(exit.gameObject, 60);
        }

        static void BuildSector()
        {
            // The crater rocks are placed at SectorPosition, with a default 1-unit box collider.
            GameObject crater = new GameObject("CraterRocks");
            crater.transform.position = SectorPosition;
            crater.AddComponent<BoxCollider>();
        }

        /// <summary>The wreck site asks for a procedural instance; the handler picks one of its generators by the site's difficulty.</summary>
        static void BuildWreckSite()
        {
            // The handler already in the scene is reconfigured, not created here.
            ProceduralInstancesHandler handler = UnityEngine.Object.FindFirstObjectByType<ProceduralInstancesHandler>();
            SetField(handler, "_proceduralInstanceGeneratorGroup", Data(GeneratorGroupId));
            // GeneratorData is non-public, so it is reached by reflection.
            Type generatorType = typeof(ProceduralInstancesHandler).GetNestedType("GeneratorData", BindingFlags.NonPublic);
            // Array.CreateInstance makes a real GeneratorData[]. A plain object[] could not be
            // assigned to the handler's field.
            Array generators = Array.CreateInstance(generatorType, 2);
            for (int difficulty = 0; difficulty < 2; difficulty++)
            {
                object generator = Activator.CreateInstance(generatorType);
                // GetField(string) with no binding flags finds public instance fields only, so
                // generator and difficulty must be public fields of GeneratorData.
                generatorType.GetField("generator").SetValue(generator, BuildGeneratorPrefab("WreckGenerator" + difficulty));
                generatorType.GetField("difficulty").SetValue(generator, difficulty);
                // Each entry's index equals its difficulty: entry 0 holds WreckGenerator0 with
                // difficulty 0, and entry 1 holds WreckGenerator1 with difficulty 1.
                generators.SetValue(generator, difficulty);
            }
            SetField(handler, "_generators", generators);

            GameObject site = new GameObject("WreckSite");
            site.transform.position = WreckSitePosition;
            // The site takes WreckSiteId, 120001, as its world object id.
            site.AddComponent<WorldUniqueId>().ChangeWorldObjectIdLive(WreckSiteId);
            site.AddComponent<WorldObjectAssociated>();
            SetField(site.AddComponent<WorldObjectFromScene>(), "groupData", Data(GeneratorGroupId));
            // Difficulty 1 matches the second GeneratorData entry, which uses WreckGenerator1.
            SetField(site.AddComponent<ProceduralSceneInstance>(), "_difficultyLevel", 1);
        }

        /// <summary>A generator: its trigger area, the props it may place (a crate or a rock, the rock turned at random).</summary>
        static GameObject BuildGeneratorPrefab(string name)
        {
            GameObject prefab = GameObject.CreatePrefab(name);
            prefab.AddComponent<NetworkObject>();
            prefab.AddComponent<GenerateOnTrigger>();
            // The trigger is a 50-unit cube on the prefab root, the same object that holds
            // GenerateOnTrigger.
            Trigger(prefab, 50);
            RandomizePropData props = Child("Props", prefab).AddComponent<RandomizePropData>();
            // An empty array means this prop data skips nothing because of other prop data.
            props.ignoreIfGenerated = new RandomizePropData[0];
            // The two props have 50 percent chances each. Only the Silicon entry randomizes its y
            // rotation.
            props.props = new[]
            {
                new RandomizePropData.RandomData { chancePourcentage = 50, prop = Resources.Load<GameObject>(PrefabsFolder + "Iron") },
                new RandomizePropData.RandomData { chancePourcentage = 50, prop = Resources.Load<GameObject>(PrefabsFolder + "Silicon"), randomizeRotationY = true },
            };
            return prefab;
        }

        /// <summary>A flock of insects and a walking animal with its look, led inside their area.</summary>
        static void BuildFauna()
        {
            FlockController flock = new GameObject("Flock").AddComponent<FlockController>();
            flock.transform.position = FlockPosition;
            // The area is a 30-unit cube, so it spans 15 units each side of the flock centre.
            flock.area = Trigger(flock.gameObject, 30);
            // Kept out of the ground rays: a walker's starts 0.25 above its spot, which may lie at the area's top.
            flock.gameObject.layer = LayerMask.NameToLayer(GameConfig.layerIgnoreRaycast);
            GameObject insect = Child("Butterfly", flock.gameObject);
            insect.AddComponent<Animation>();
            FlockChildInsect flyer = insect.AddComponent<FlockChildInsect>();
            // The insect moves at speed 3 and the walker at speed 1, and both belong to the Seed0
            // group.
            flyer.speed = 3;
            flyer.flockGroup = Data("Seed0");
            GameObject walker = Child("Grazer", flock.gameObject);
            walker.AddComponent<NetworkObject>();
            walker.AddComponent<Animator>();
            FlockChildWalking grazer = walker.AddComponent<FlockChildWalking>();
            grazer.flockGroup = Data("Seed0");
            grazer.speed = 1;
            grazer.animParamIdleAnimations = new List<string> { "IdleEat", "IdleLook" };
            grazer.animParamWalking = "Walking";
            // The walker is set back on the floor every fifth frame, not every frame.
            grazer.setOnFloorEveryXFrame = 5;
            GameObject ground = Child("Ground", flock.gameObject);
            ground.transform.localPosition = new Vector3(0, -15.5f, 0);
            // The ground is placed at local y -15.5 and is 1 unit thick, so its top face is at
            // -15, the bottom of the 30-unit area. It is 60 wide, twice the area's width.
            ground.AddComponent<BoxCollider>().size = new Vector3(60, 1, 60);
            AnimalCustomizationController look = walker.AddComponent<AnimalCustomizationController>();
            GameObject model = Child("Model", walker);
            Child("Body", model).AddComponent<SkinnedMeshRenderer>();
            GameObject variant = Child("Variant", walker);
            // The variant starts inactive. Its body has its own mesh, unlike the main model's
            // body.
            variant.SetActive(false);
            Child("Body", variant).AddComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh();
            // The customization's private model, variants, pattern masks and material are filled
            // by name.
            SetField(look, "_model", model);
            SetField(look, "_variants", new[] { variant });
            SetField(look, "_patternMasks", new Texture[] { new Texture2D(4, 4) });
            SetField(look, "_material", new Material((Shader)null));
        }

        /// <summary>Performance and visual helpers placed about the base.</summary>
        static void BuildHelpers()
        {
            GameObject farRock = new GameObject("FarRock");
            farRock.transform.position = new Vector3(0, 0, 120);
            // FarRock is 120 units out and is disabled when the player is farther than 80 units
            // away.
            farRock.AddComponent<PerformancerDisableIfFarAway>().disableIfPlayerIsFarerThan = 80;
            GameObject bigRock = new GameObject("BigRock");
            bigRock.transform.position = new Vector3(0, 0, 30);
            bigRock.AddComponent<BoxCollider>();
            GameObject bigRockMesh = Child("Mesh", bigRock);
            // The mesh has 600 vertices, all at the origin, on a child of the rock that holds
            // PerformancerCreateComplexMesh.
            bigRockMesh.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[600] };
            bigRock.AddComponent<PerformancerCreateComplexMesh>();
            GameObject beacon = new GameObject("Beacon");
            beacon.transform.position = new Vector3(0, 0, 25);
            Material beaconMaterial = new Material((Shader)null);
            // The beacon's own material has a texture under _BaseMap, separate from the material
            // given to AppearWhenPlayerIsNear.
            beaconMaterial.SetTexture("_BaseMap", new Texture2D(4, 4));
            beacon.AddComponent<MeshRenderer>().sharedMaterials = new[] { beaconMaterial };
            AppearWhenPlayerIsNear appear = beacon.AddComponent<AppearWhenPlayerIsNear>();
            appear.material = new Material((Shader)null);
            // Showing starts at 20 and is full at 5, so the full value is the smaller of the two.
            appear.startShowingAt = 20;
            appear.fullShowingAt = 5;
            appear.materialBaseTextureId = "";
            MeshRenderer sign = Renderer("Sign", new GameObject("Signs"));
            sign.transform.position = new Vector3(0, 3, 2);
            sign.gameObject.AddComponent<LookAtCamOnStart>();
            GameObject helperMesh = new GameObject("EditorMarker");
            helperMesh.AddComponent<MeshFilter>();
            helperMesh.AddComponent<MeshRenderer>();
            helperMesh.AddComponent<HideMeshRendererOnStart>();
            helperMesh.AddComponent<IgnoreForPanelBounds>();
            new GameObject("RangeView").AddComponent<RangeViewer>();
            new GameObject("LateBillboard").AddComponent<ShowMeAfterDelay>();
            new GameObject("Replacer").AddComponent<ReplaceGameObjects>().growthModifier = 1;
            new GameObject("DevTools").AddComponent<LiveDevTools>();

            GameObject ruins = new GameObject("Ruins");
            GameObject wall = Child("Wall", ruins);
            // The wall is 80 wide, 20 tall and 1 deep at z -40, on the "Occlusion" layer, between
            // the origin and the pillar row at z -60.
            wall.layer = LayerMask.NameToLayer("Occlusion");
            wall.transform.position = new Vector3(0, 2, -40);
            wall.AddComponent<BoxCollider>().size = new Vector3(80, 20, 1);
            // The 101 pillars run from x -50 (i = 0) to x 50 (i = 100), so those beyond x ±40 lie
            // outside the wall's width.
            for (int i = 0; i < 101; i++)
            {
                GameObject pillar = Child("Pillar" + i, ruins);
                pillar.transform.position = new Vector3(i - 50, 2, -60);
                pillar.AddComponent<MeshOccluder>();
                // Each pillar gets one renderer child, enough for the occluder handler's minimum
                // of 1.
                Renderer("Mesh", pillar);
            }
        }

        /// <summary>The intro video of a save's first session, its skip input, and the screen it fades from.</summary>
        static void BuildIntroVideo()
        {
            GameObject intro = new GameObject("IntroVideo");
            IntroVideoPlayer player = intro.AddComponent<IntroVideoPlayer>();
            // The 4K and 1080p clips are both set, each 0.5 long.
            SetField(player, "_intro4K", new VideoClip { length = 0.5 });
            SetField(player, "_intro1080p", new VideoClip { length = 0.5 });
            SetField(player, "_player", intro.AddComponent<VideoPlayer>());
            SetField(player, "_videoTexture", Child("VideoTexture", intro));
            SetField(player, "_background", Child("Background", intro).AddComponent<Image>());
            SetField(player, "_hud", Child("Hud", intro).AddComponent<CanvasGroup>());
            // The player is given the project-wide actions from InputSystem.actions, plus the
            // SkipIntro reference as its skip input.
            SetField(player, "_inputMap", InputSystem.actions);
            SetField(player, "_skipInput", Controls.Reference("SkipIntro"));
        }

        /// <summary>Tools for filming trailers, inactive in play; the one who films turns them on.</summary>
        static void BuildTrailerTools(TerraformStage water, TerraformStage moss, TerraformStage trees)
        {
            GameObject tools = new GameObject("TrailerTools");
            // Deactivating the parent first keeps every child inactive in the hierarchy, so none
            // of the trailer components runs until the tools are turned on.
            tools.SetActive(false);
            Child("Asteroids", tools).AddComponent<TrailerAsteroid>().meteoEvents = new List<MeteoEventData> { Resources.Load<MeteoEventData>("Meteo/Rain") };
            Child("CleanVar", tools).AddComponent<TrailerCleanVar>().saveFileName = "Trailer";
            TrailerEvolution evolution = Child("Evolution", tools).AddComponent<TrailerEvolution>();
            evolution.buildEvery = 0.5f;
            evolution.terraformationSpeed = 0.5f;
            evolution.increaseTiFactor = 4;
            evolution.increaseMoss = 10;
            evolution.startMoss = moss;
            evolution.mossColor = new Color(0.3f, 0.5f, 0.2f);
            // TrailerTree is a template listed as an object to plant around. It is not placed in
            // the scene.
            evolution.objectsToPlantAround = new List<GameObject> { GameObject.CreatePrefab("TrailerTree") };
            evolution.startTreesStage = trees;
            evolution.increasePlantsFactor = 0.1f;
            evolution.treeSpawnCount = 3;
            evolution.treesMaxSize = 1;
            evolution.treesRadius = 20;
            evolution.planetRotationSpeed = 10;
            // Rain and water positioning both run from the water stage to the moss stage.
            evolution.rainStageStart = water;
            evolution.rainStageEnd = moss;
            evolution.waterStartPositioning = water;
            evolution.waterEndPositioning = moss;
            TrailerHudFlicker flicker = Child("HudFlicker", tools).AddComponent<TrailerHudFlicker>();
            // The flicker is given the name of the TrailerHud object created under the tools
            // below.
            flicker.hudGameObjectName = "TrailerHud";
            flicker.timeBetweenFlick = 0.1f;
            flicker.flickerNumber = 3;
            // Flickering is set to 3 flicks, 0.1 apart, inside a 10-unit trigger.
            flicker.triggerFlickCollider = Trigger(flicker.gameObject, 10);
            flicker.audio = flicker.gameObject.AddComponent<AudioSource>();
            Child("TrailerHud", tools);
            TrailerPodDoor podDoor = Child("PodDoor", tools).AddComponent<TrailerPodDoor>();
            // The pod door is placed 200 units behind the origin. A second audio source sits on
            // the door child.
            podDoor.transform.position = new Vector3(0, 0, -200);
            podDoor.doorObject = Child("Door", podDoor.gameObject);
            podDoor.triggerOpenCollider = Trigger(podDoor.gameObject, 10);
            podDoor.audioDoor = podDoor.gameObject.AddComponent<AudioSource>();
            podDoor.audioDoor2 = podDoor.doorObject.AddComponent<AudioSource>();
            podDoor.particles = new List<ParticleSystem> { Child("Steam", podDoor.gameObject).AddComponent<ParticleSystem>() };
            podDoor.playerMoveSpeed = 4;
            podDoor.openSpeed = 10;
            podDoor.acceleration = 1;
            podDoor.maxAcceleration = 5;
            TrailerPlanetChanging planetChanging = Child("PlanetChanging", tools).AddComponent<TrailerPlanetChanging>();
            // The planet-changing tool gets the same final colors as the space view's planet.
            planetChanging.planet = Renderer("Planet", planetChanging.gameObject);
            planetChanging.atmosphere = Renderer("Atmosphere", planetChanging.gameObject);
            planetChanging.changeSpeed = 0.5f;
            planetChanging.atmosphereFinalColor = new Color(0.3f, 0.6f, 1f);
            planetChanging.waterFinalColor = new Color(0.1f, 0.3f, 0.8f);
            planetChanging.baseFinalColor = new Color(0.3f, 0.6f, 0.3f);
        }

        /// <summary>The lake of the planet: a water volume that rises from the water stage to the moss stage (hidden before).</summary>
        static void BuildLake()
        {
            GameObject lake = new GameObject("Lake");
            lake.AddComponent<WaterVolume>();
            WorldUnitPositioning rising = lake.AddComponent<WorldUnitPositioning>();
            // The chained assignment gives both startTerraformStage and hideBefore the same Water
            // asset.
            rising.startTerraformStage = rising.hideBefore = Stage("Water");
            rising.endTerraformStage = Stage("Moss");
            rising.startPosition = new Vector3(0, -20, 0);
            // From water to moss, the lake moves from y -20 to y 5 and scales from (1, 1, 1) to
            // (2, 1, 2), widening without getting taller.
            rising.endPosition = new Vector3(0, 5, 0);
            rising.changeScale = true;
            rising.startScale = Vector3.one;
            rising.endScale = new Vector3(2, 1, 2);
        }

        /// <summary>What the world asks of the player: the rain around them, and their view is the main camera.</summary>
        static void AddPlayerWorldParts(GameObject player, GameObject view)
        {
            // Camera.main looks for an enabled camera with this tag, so the player's view is
            // tagged here.
            view.tag = "MainCamera";
            player.AddComponent<ClientNetworkTransform>();
            player.AddComponent<ClientNetworkAnimator>();
            // The rain particle system is a child of the player, so it moves with them.
            player.AddComponent<PlayerParticles>().rainParticles = Child("Rain", player).AddComponent<ParticleSystem>();
        }

        /// <summary>
        /// Every stage is loaded from TerraformStages by id. A missing id gives null.
        /// </summary>
        static TerraformStage Stage(string id) => Resources.Load<TerraformStage>("TerraformStages/" + id);

        /// <summary>
        /// The box is a cube of the given size centred on the object's origin, so Trigger(x, 40)
        /// spans 20 units each way.
        /// </summary>
        static BoxCollider Trigger(GameObject gameObject, float size)
        {
            BoxCollider collider = gameObject.AddComponent<BoxCollider>();
            collider.isTrigger = true;
            collider.size = new Vector3(size, size, size);
            return collider;
        }

        /// <summary>
        /// Each renderer is made on a new child with one material built from a null shader.
        /// </summary>
        static MeshRenderer Renderer(string name, GameObject parent)
        {
            MeshRenderer renderer = Child(name, parent).AddComponent<MeshRenderer>();
            renderer.sharedMaterials = new[] { new Material((Shader)null) };
            return renderer;
        }
    }
}
