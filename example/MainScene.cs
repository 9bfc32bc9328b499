/*
 * Builds the session scene and its prefabs entirely in code. RegisterPrefabs runs before any scene
 * loads and registers item and constructible prefabs under "Prefabs/<id>". Build then registers
 * the planet scene's builder, creates the manager objects the session finds by the "Manager" tag,
 * and fills their fields with group data loaded by id, with scene objects and with reflection for
 * private fields. It ends with the SessionController, which receives the network manager prefab.
 * Two static fields are shared across calls: _groundLayer is set in Build and read by BuildPlanet,
 * and _networkManagerPrefab is cached until RegisterPrefabs clears it.
 */
using System.Collections.Generic;
using System.Reflection;
using AlbetorTools;
using Netcode.Transports;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SpaceCraft.Example
{
    /// <summary>
    /// The session scene, built in code: the managers the session looks up (tagged "Manager"), the network manager and the
    /// player prefab, and the planet scene loaded on top of it.
    /// </summary>
    public static partial class MainScene
    {
        /// <summary>
        /// Prefix joined to each id when registering, so "Iron" is registered as "Prefabs/Iron".
        /// </summary>
        public const string PrefabsFolder = "Prefabs/";
        /// <summary>
        /// Key under which Build registers BuildPlanet with the scene manager.
        /// </summary>
        public const string PlanetSceneName = "Prime";

        /// <summary>The group data assets with a prefab of their own: items (a model) and constructibles (networked).</summary>
        public static readonly string[] Items = { "Iron", "Silicon", "WaterBottle1", "WaterFilter", "Backpack1", "OxygenTank1", "MultiBuild", "Vegetable0Growable", "Seed0", "Drone1", "GeneticTrait", "DNASequence" };
        /// <summary>
        /// Each of these gets a networked root with a "Model" child. Several ids here and in Items
        /// are also loaded as group data by Data in Build.
        /// </summary>
        public static readonly string[] Constructibles = { "Foundation", "Pod", "Door", "Container1", "CraftStation1", "Drill1", "AutoCrafter1", "Vegetube1", "Recycler1", "PortalGenerator1", "Teleporter1", "SpaceTrader1", "WindTurbine1", "Heater1", "ScreenTerraformation", "ScreenUnlockables", "ScreenTerraStage", "RocketMoss1", "Incubator1", "SeedSpreader1" };

        /// <summary>The network manager outlives the scene and keeps its player prefab, so both are built once an engine run.</summary>
        static GameObject _networkManagerPrefab;
        /// <summary>
        /// The first read builds the prefab and later reads return the same object. Once
        /// RegisterPrefabs has set the field to null, the next read builds a new network manager
        /// and player prefab.
        /// </summary>
        public static GameObject NetworkManagerPrefab => _networkManagerPrefab ??= BuildNetworkManagerPrefab();

        /// <summary>The terrain layer asset that the planet's terrain is painted with and that the moss updater greens.</summary>
        static TerrainLayer _groundLayer;

        /// <summary>
        /// Prefabs are registered before any scene loads, so the group data read from then on finds them by path.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void RegisterPrefabs()
        {
            // Clears the cache so that no network manager from an earlier run is reused.
            _networkManagerPrefab = null;
            foreach (string id in Items)
            {
                // An item prefab is a single object whose only added component is a BoxCollider.
                GameObject prefab = GameObject.CreatePrefab(id);
                prefab.AddComponent<BoxCollider>();
                Resources.RegisterPrefab(PrefabsFolder + id, prefab);
            }
            foreach (string id in Constructibles)
            {
                // The networked parts sit on the root, while the collider and deconstruction
                // action sit on the "Model" child.
                GameObject prefab = GameObject.CreatePrefab(id);
                prefab.AddComponent<NetworkObject>();
                prefab.AddComponent<GroupNetworkBase>();
                prefab.AddComponent<WorldObjectAssociated>();
                GameObject model = Child("Model", prefab);
                model.AddComponent<BoxCollider>();
                // The action is pointed at the prefab root, not at the child it sits on.
                model.AddComponent<ActionDeconstructible>().gameObjectRoot = prefab;
                Resources.RegisterPrefab(PrefabsFolder + id, prefab);
            }
        }

        /// <summary>
        /// Only registers BuildPlanet here; the planet is built later. BuildPlanet reads
        /// _groundLayer, which is assigned further down this method, so a planet built before that
        /// line would get a null terrain layer.
        /// </summary>
        public static void Build()
        {
            SceneManager.RegisterScene(PlanetSceneName, BuildPlanet);
            BuildGamepadConfig();

            GameObject managers = new GameObject("Managers");
            managers.tag = "Manager";
            managers.AddComponent<SavedDataHandler>();
            managers.AddComponent<StaticDataHandler>();
            managers.AddComponent<PlayersManager>();
            managers.AddComponent<PlayersDataManager>();
            managers.AddComponent<WorldUnitsHandler>();
            managers.AddComponent<WaterHandler>();
            managers.AddComponent<TerrainPerformanceHandler>();
            managers.AddComponent<AsteroidsHandler>();
            managers.AddComponent<LogisticManager>();
            managers.AddComponent<MeteoHandler>();
            managers.AddComponent<RequireEnergyHandler>();
            // Each AddComponent<AudioSource> adds a separate source, so music and UI sounds each
            // get their own AudioSource on the same object.
            managers.AddComponent<MusicsHandler>().musicSource = managers.AddComponent<AudioSource>();
            managers.AddComponent<GlobalAudioHandler>().uiAudioSource = managers.AddComponent<AudioSource>();
            BuildEnvironmentUpdater(managers);

            PlanetLoader planetLoader = managers.AddComponent<PlanetLoader>();
            planetLoader.planetList = Resources.Load<PlanetList>("PlanetList");
            // The loading screen is a root object of its own, not parented under Managers.
            planetLoader.loadingScreen = new GameObject("LoadingScreen");
            Child("Content", planetLoader.loadingScreen);
            Child("Background", planetLoader.loadingScreen).AddComponent<Image>();

            GameObject networked = new GameObject("NetworkedManagers");
            networked.tag = "Manager";
            networked.AddComponent<NetworkObject>();
            WorldObjectsHandler worldObjectsHandler = networked.AddComponent<WorldObjectsHandler>();
            // The three container prefabs are built here with distinct names. The field names must
            // match the handler's private fields exactly, because SetField throws when GetField
            // finds nothing.
            SetField(worldObjectsHandler, "_groupNetworkContainer", NetworkContainerPrefab("GroupNetworkContainer"));
            SetField(worldObjectsHandler, "_groupNetworkContainerStatic", NetworkContainerPrefab("GroupNetworkContainerStatic"));
            SetField(worldObjectsHandler, "_groupNetworkContainerWithInventory", NetworkContainerPrefab("GroupNetworkContainerWithInventory"));
            networked.AddComponent<InventoriesHandler>();
            networked.AddComponent<PlanetNetworkLoader>();
            networked.AddComponent<UnlockedGroupsHandler>();
            networked.AddComponent<TerraformationEvolutionnersHandler>();
            networked.AddComponent<ProceduralInstancesHandler>();
            GameSettingsHandler gameSettingsHandler = networked.AddComponent<GameSettingsHandler>();
            // Each Data call loads a group asset by id, so these handlers refer to the same ids
            // that RegisterPrefabs used for prefabs.
            gameSettingsHandler.groupsExtractors = new List<GroupData> { Data("Drill1") };
            gameSettingsHandler.groupDrones = new List<GroupData> { Data("Drone1") };
            gameSettingsHandler.groupAutocrafter = Data("AutoCrafter1");
            gameSettingsHandler.groupTeleporters = Data("Teleporter1");
            gameSettingsHandler.groupSpaceTrading = Data("SpaceTrader1");
            GeneticTraitHandler geneticTraitHandler = networked.AddComponent<GeneticTraitHandler>();
            geneticTraitHandler.groupGeneticTrait = Data("GeneticTrait");
            geneticTraitHandler.groupDnaSequence = Data("DNASequence");
            TerrainVisualsHandler terrainVisualsHandler = networked.AddComponent<TerrainVisualsHandler>();
            TerrainMossUpdater mossUpdater = new GameObject("TerrainMossUpdater").AddComponent<TerrainMossUpdater>();
            mossUpdater.terrainVisualsHandler = terrainVisualsHandler;
            mossUpdater.startMossTerraStage = Resources.Load<TerraformStage>("TerraformStages/Moss");
            mossUpdater.endMossTerraStage = Resources.Load<TerraformStage>("TerraformStages/Trees");
            mossUpdater.rocketMossGroup = Data("RocketMoss1");
            // Stored statically because BuildPlanet assigns this same layer to the terrain, so the
            // moss updater works on the layer the terrain is painted with.
            _groundLayer = new TerrainLayer { name = "Ground", smoothness = 0.2f };
            mossUpdater.layersToMoss = new List<TerrainLayer> { _groundLayer };
            mossUpdater.naturalMossLayersCount = 1;
            mossUpdater.mossTimeToGrowAfterRocket = 2f;
            mossUpdater.mossPotentialColors = new List<Color> { new Color(0.3f, 0.5f, 0.2f) };
            terrainVisualsHandler.terrainMossUpdater = mossUpdater;

            // These builders run after the managers exist; BuildWorld and BuildMachines receive
            // the Managers object.
            BuildTutorial();
            BuildWorld(managers);
            BuildMachines(managers);
            BuildPlayerHud();
            BuildWindows(new GameObject("Windows"));

            // Built last. Reading NetworkManagerPrefab here builds the network manager and player
            // prefab if no cached one exists.
            GameObject session = new GameObject("SessionController");
            session.tag = "Manager";
            session.AddComponent<SessionController>().NetworkManagerPrefab = NetworkManagerPrefab;
        }

        /// <summary>The planet: its terrain (one layer), a water volume, the view from space and a tree set on the terrain.</summary>
        static void BuildPlanet()
        {
            // Uses the same PlanetList asset as the PlanetLoader in Build.
            new GameObject("PlanetScene").AddComponent<PlanetScene>().planetList = Resources.Load<PlanetList>("PlanetList");
            Terrain terrain = new GameObject("Terrain").AddComponent<Terrain>();
            terrain.terrainData = new TerrainData { terrainLayers = new[] { _groundLayer } };
            // The terrain is offset by half its size so that its collider is centred on the world
            // origin.
            terrain.transform.position = new Vector3(-500, 0, -500);
            BoxCollider terrainCollider = terrain.gameObject.AddComponent<BoxCollider>();
            // World centre = position + center = (-500+500, 0-0.5, -500+500) = (0, -0.5, 0). With
            // size 1000×1×1000 the box spans x and z from -500 to 500, and its top face lies at y
            // = 0.
            terrainCollider.center = new Vector3(500, -0.5f, 500);
            terrainCollider.size = new Vector3(1000, 1, 1000);
            BuildLake();
            BuildPlayerWorld(new GameObject("PlayerWorld"));
            BuildSpaceView();
            GameObject tree = new GameObject("Tree");
            // Placed above the terrain surface; the component added next orients it from the
            // terrain.
            tree.transform.position = new Vector3(40, 10, -40);
            tree.AddComponent<UpdateUpVectorBasedOnTerrain>();
        }

        static GameObject BuildNetworkManagerPrefab()
        {
            GameObject prefab = GameObject.CreatePrefab("NetworkManager");
            NetworkManager networkManager = prefab.AddComponent<NetworkManager>();
            // Both transports are added to the prefab.
            prefab.AddComponent<UnityTransport>();
            prefab.AddComponent<SteamNetworkingSocketsTransport>();
            // With approval on, every connecting client must be approved by a connection-approval
            // callback before it joins.
            networkManager.NetworkConfig.ConnectionApproval = true;
            networkManager.NetworkConfig.PlayerPrefab = BuildPlayerPrefab();
            return prefab;
        }

        /// <summary>The player: its main controller and the components the code gets from it.</summary>
        static GameObject BuildPlayerPrefab()
        {
            GameObject player = GameObject.CreatePrefab("Player");
            // The player is also tagged "Manager", so searches by that tag find it as well.
            player.tag = "Manager";
            player.AddComponent<NetworkObject>();
            player.AddComponent<CharacterController>();
            PlayerMainController playerMainController = player.AddComponent<PlayerMainController>();
            playerMainController.playerNameDisplayer = Child("PlayerName", player);
            player.AddComponent<PlayerBackpack>();
            player.AddComponent<PlayerEquipment>();
            player.AddComponent<PlayerMultitool>();
            player.AddComponent<PlayerAudio>();
            player.AddComponent<PlayerShareState>();
            player.AddComponent<PlayerAnimations>();
            player.AddComponent<PlayerCameraShake>();
            player.AddComponent<PlayerGaugesHandler>();
            player.AddComponent<PlayerMovable>();
            player.AddComponent<PlayerInputDispatcher>();
            player.AddComponent<PlayerCanAct>();
            player.AddComponent<PlayerStatus>();
            player.AddComponent<PlayerPerformances>();
            player.AddComponent<PlayerBuilder>();
            // The camera child sits 0.8 units above the player root. The same object is passed to
            // both part builders below.
            GameObject view = Child("Camera", player);
            view.transform.localPosition = new Vector3(0, 0.8f, 0);
            view.AddComponent<Camera>();
            player.AddComponent<PlayerAimController>();
            BuildPlayerParts(player, view);
            AddPlayerWorldParts(player, view);
            return player;
        }

        /// <summary>A networked container for a world object with no prefab of its own; its first child holds the object, which can be picked up.</summary>
        static GameObject NetworkContainerPrefab(string name)
        {
            // Build calls this three times, once for each container field on WorldObjectsHandler.
            GameObject prefab = GameObject.CreatePrefab(name);
            prefab.AddComponent<NetworkObject>();
            prefab.AddComponent<GroupNetworkContainer>();
            GameObject item = Child("Object", prefab);
            item.AddComponent<BoxCollider>();
            item.AddComponent<ActionGrabable>();
            return prefab;
        }

        static void BuildEnvironmentUpdater(GameObject managers)
        {
            EnvironmentUpdater environmentUpdater = managers.AddComponent<EnvironmentUpdater>();
            environmentUpdater.mainLight = new GameObject("Sun").AddComponent<Light>();
            environmentUpdater.globalVolume = new GameObject("GlobalVolume").AddComponent<Volume>();
            // Each of the three scene objects is a new root created here, not a child of Managers.
            environmentUpdater.probeUpdater = new GameObject("ReflectionProbe").AddComponent<ReflectionProbeUpdater>();
            // Two separate instances are created, so the final and previous environment values
            // never share one object.
            environmentUpdater.finalEnvironmentValues = ScriptableObject.CreateInstance<EnvironmentVolumeVariables>();
            environmentUpdater.previousFinalEnvironmentValues = ScriptableObject.CreateInstance<EnvironmentVolumeVariables>();
        }

        static void BuildTutorial()
        {
            GameObject tutorial = new GameObject("Tutorial");
            tutorial.tag = "Manager";
            TutorialHandler tutorialHandler = tutorial.AddComponent<TutorialHandler>();
            // A chained assignment, so all four backpack tiers hold the same Backpack1 asset; the
            // oxygen tank, turbine/solar, drill, heater and vegetube fields below work the same
            // way.
            tutorialHandler.backPackGroup = tutorialHandler.backPackGroupt2 = tutorialHandler.backPackGroupt3 = tutorialHandler.backPackGroupt4 = Data("Backpack1");
            tutorialHandler.oxygenTankGroup = tutorialHandler.oxygenTankGroupt2 = tutorialHandler.oxygenTankGroupt3 = tutorialHandler.oxygenTankGroupt4 = Data("OxygenTank1");
            tutorialHandler.buildChipGroup = Data("MultiBuild");
            tutorialHandler.podGroup = Data("Pod");
            tutorialHandler.doorGroup = Data("Door");
            tutorialHandler.windTurbineGroup = tutorialHandler.solarPanelGroup = Data("WindTurbine1");
            tutorialHandler.drillGroup = tutorialHandler.drillGroupT2 = Data("Drill1");
            tutorialHandler.heaterGroup = tutorialHandler.heaterGroupT2 = Data("Heater1");
            tutorialHandler.screenTerraformation = Data("ScreenTerraformation");
            tutorialHandler.screenUnlockables = Data("ScreenUnlockables");
            tutorialHandler.screenTerraStage = Data("ScreenTerraStage");
            tutorialHandler.vegetubeGroup = tutorialHandler.vegetubeGroupT2 = Data("Vegetube1");
            tutorialHandler.blueSkyTerraStage = Resources.Load<TerraformStage>("TerraformStages/BlueSky");
            tutorialHandler.grid = Child("Grid", tutorial);
            tutorialHandler.textFirstStep = Child("FirstStep", tutorial).AddComponent<TextMeshProUGUI>();
            // Made with CreatePrefab, as the other prefabs are, and then handed to the tutorial as
            // a template object.
            GameObject displayer = GameObject.CreatePrefab("InformationDisplayer");
            InformationDisplayer informationDisplayer = displayer.AddComponent<InformationDisplayer>();
            informationDisplayer.textContainer = Child("Text", displayer).AddComponent<TextMeshProUGUI>();
            informationDisplayer.imageContainer = Child("Image", displayer).AddComponent<Image>();
            tutorialHandler.informationDisplayerGameObject = displayer;
        }

        internal static void BuildGamepadConfig()
        {
            GameObject gamepad = new GameObject("GamepadConfig");
            // Because the object is inactive, GamepadConfig's Awake and OnEnable are deferred
            // until SetActive(true), so they run only after the input references below are set.
            gamepad.SetActive(false);
            GamepadConfig gamepadConfig = gamepad.AddComponent<GamepadConfig>();
            gamepadConfig.gamepadUsedInput = Controls.Reference("GamepadUsed");
            gamepadConfig.mouseUsedInput = Controls.Reference("MouseUsed");
            gamepadConfig.cancelInput = Controls.Reference("Cancel");
            gamepadConfig.pinInput = Controls.Reference("Pin");
            // An empty list, not null, so code that iterates the hint buttons finds nothing to
            // iterate.
            gamepadConfig.gamepadHintButtons = new List<GameObject>();
            gamepad.SetActive(true);
        }

        static GroupData Data(string id)
        {
            // The path is the group data folder joined with the id, the same id convention used
            // for the prefab names.
            return Resources.Load<GroupData>(StaticDataHandler.GroupsDataFolder + id);
        }

        static GameObject Child(string name, GameObject parent)
        {
            GameObject child = new GameObject(name);
            // Passing false keeps the child's local position, rotation and scale, so a new child
            // starts exactly at its parent's origin.
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>What the inspector does for a private serialized field.</summary>
        static void SetField(object target, string field, object value)
        {
            // Instance | NonPublic finds only non-public instance fields. A public, static or
            // misspelled name returns null from GetField, and SetValue then throws a
            // NullReferenceException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
