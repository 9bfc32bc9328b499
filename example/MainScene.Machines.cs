using System.Collections.Generic;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft.Example
{
    /// <summary>
    /// Building and machines: the build ground with an ore vein under a drill's spot, the managers of world instances, the
    /// map and the randomizer, a world instance with its player spawn, and the constructibles' prefabs given their
    /// building rules (what the ghost checks), their machine parts and a container's door.
    /// </summary>
    static partial class MainScene
    {
        /// <summary>Flat ground (top at y 0) for buildings, the vein a drill mines when placed on it, and the world instance's spawn.</summary>
        public static readonly Vector3 BuildGroundCenter = new Vector3(-25, 0, 0), VeinPosition = new Vector3(-25, 0, 10), WorldInstancePosition = new Vector3(0, 0, 1000);

        static void BuildMachines(GameObject root)
        {
            GameObject ground = new GameObject("BuildGround");
            ground.transform.position = BuildGroundCenter;
            BoxCollider groundCollider = ground.AddComponent<BoxCollider>();
            groundCollider.center = new Vector3(0, -0.5f, 0);
            groundCollider.size = new Vector3(30, 1, 30);

            MachineGenerationGroupVein vein = new GameObject("OreVein").AddComponent<MachineGenerationGroupVein>();
            vein.transform.position = VeinPosition + new Vector3(0, -2, 0);
            vein.gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 2, 4);
            vein.groups = new List<GroupData> { Data("Iron") };
            vein.oreVeinIdentifer = DataConfig.OreVeinIdentifer.Common;
            vein.showOnMap = true;

            WorldRandomizer randomizer = root.AddComponent<WorldRandomizer>();
            randomizer.oreVeinsGroups = new List<GroupData> { Data("Iron"), Data("Silicon") };
            randomizer.minablesGroups = new List<GroupData> { Data("Silicon") };
            root.AddComponent<MapDisplayerHandler>();
            root.AddComponent<WorldInstanceHandler>();

            GameObject worldInstance = new GameObject("WorldInstance");
            worldInstance.transform.position = WorldInstancePosition;
            GameObject playerSpawn = Child("PlayerSpawn", worldInstance);
            playerSpawn.transform.localPosition = new Vector3(0, 2, 0);
            worldInstance.AddComponent<WorldInstanceScene>().playerSpawn = playerSpawn;
            GameObject instanceGround = Child("Ground", worldInstance);
            instanceGround.transform.localPosition = new Vector3(0, -0.5f, 0);
            instanceGround.AddComponent<BoxCollider>().size = new Vector3(60, 1, 60);

            DecorateConstructibles();
        }

        /// <summary>
        /// The constructibles' prefabs persist from one scene load to the next: they get their parts once. Each gets the
        /// rules of its ghost: it sits where the aim meets a surface, and not where its detector overlaps something. Its
        /// triggers (detector, snaps) start 0.1 above its base and the detector keeps 0.05 inside its sides: a trigger of
        /// the ghost touching the ground, or a building flush beside it, would block it. A foundation is a solid floor,
        /// which another ghost's detector overlaps; its snaps sit above that floor. A pod sits on a grid and has a wall
        /// panel; a door is a panel: its ghost goes on a pod's wall, with none of the ground rules. A container shows one
        /// of two states, after its setting.
        /// </summary>
        static void DecorateConstructibles()
        {
            if (Resources.Load<GameObject>(PrefabsFolder + "Foundation").GetComponent<ConstraintNotColliding>() != null)
            {
                return;
            }
            foreach (string id in Constructibles)
            {
                if (id == "Door")
                {
                    continue;
                }
                GameObject prefab = Resources.Load<GameObject>(PrefabsFolder + id);
                prefab.AddComponent<ConstraintOnSurfaces>().allowedTaggedSurfaces = new List<DataConfig.HomemadeTag>();
                prefab.AddComponent<ConstraintNotColliding>();
                GameObject detector = IgnoredByRays(Child("CollisionDetector", prefab));
                detector.AddComponent<HomemadeTag>().homemadeTag = DataConfig.HomemadeTag.ConstructibleCollisionDetector;
                BoxCollider detectorBox = detector.AddComponent<BoxCollider>();
                detectorBox.isTrigger = true;
                detectorBox.center = new Vector3(0, 1.6f, 0);
                detectorBox.size = new Vector3(2.9f, 3, 2.9f);
                Child("Lights", prefab).AddComponent<DestroyIfGhost>();
            }
            GameObject foundation = Resources.Load<GameObject>(PrefabsFolder + "Foundation");
            BoxCollider floor = Child("Floor", foundation).AddComponent<BoxCollider>();
            floor.center = new Vector3(0, 0.25f, 0);
            floor.size = new Vector3(3, 0.5f, 3);
            SnapPoint snapPoint = IgnoredByRays(Child("SnapPoint", foundation)).AddComponent<SnapPoint>();
            snapPoint.transform.localPosition = new Vector3(-1.5f, 1, 0);
            snapPoint.identifiersToSnap = new List<DataConfig.SnapsIdentifier> { DataConfig.SnapsIdentifier.Foundation };
            SnapTrigger(snapPoint.gameObject);
            SnapReceiver snapReceiver = IgnoredByRays(Child("SnapReceiver", foundation)).AddComponent<SnapReceiver>();
            snapReceiver.transform.localPosition = new Vector3(1.5f, 1, 0);
            snapReceiver.snapsIdentifiers = new List<DataConfig.SnapsIdentifier> { DataConfig.SnapsIdentifier.Foundation };
            SnapTrigger(snapReceiver.gameObject);
            Child("SnapTarget", snapReceiver.gameObject);

            GameObject pod = Resources.Load<GameObject>(PrefabsFolder + "Pod");
            ConstraintOnGrid grid = pod.AddComponent<ConstraintOnGrid>();
            grid.gridSize = 1;
            grid.noYAxis = true;
            Panel wall = Child("Wall", pod).AddComponent<Panel>();
            wall.gameObject.layer = LayerMask.NameToLayer(GameConfig.layerPanelName);
            wall.transform.localPosition = new Vector3(1.45f, 1.5f, 0);
            wall.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.1f, 2.9f, 2.9f);
            wall.panelType = DataConfig.BuildPanelType.Wall;
            wall.subPanelType = DataConfig.BuildPanelSubType.WallPlain;
            wall.subPanelsModels = new List<GameObject> { null, null, Child("Plain", wall.gameObject), null, Child("Door", wall.gameObject) };
            wall.subPanelsModels[4].SetActive(false);
            ConstraintSamePanel door = Resources.Load<GameObject>(PrefabsFolder + "Door").AddComponent<ConstraintSamePanel>();
            door.panelType = DataConfig.BuildPanelType.Wall;
            door.panelSubType = DataConfig.BuildPanelSubType.WallDoor;

            GameObject container = Resources.Load<GameObject>(PrefabsFolder + "Container1");
            container.AddComponent<SettingProxy>();
            container.AddComponent<WorldObjectMultipleStates>().states = new List<GameObject> { Child("State0", container), Child("State1", container) };
            ContainerDoor(container).uiSettingType = DataConfig.UiSettingType.OnOff;

            BuildDrill(Resources.Load<GameObject>(PrefabsFolder + "Drill1"));
            BuildAutoCrafter(Resources.Load<GameObject>(PrefabsFolder + "AutoCrafter1"));
            BuildGrower(Resources.Load<GameObject>(PrefabsFolder + "Vegetube1"));
            BuildConverter(Resources.Load<GameObject>(PrefabsFolder + "Incubator1"));
            BuildPortalGenerator(Resources.Load<GameObject>(PrefabsFolder + "PortalGenerator1"));
            BuildOutsideGrower(Resources.Load<GameObject>(PrefabsFolder + "SeedSpreader1"));
        }

        /// <summary>Generates its vein's ore while powered.</summary>
        static void BuildDrill(GameObject drill)
        {
            MachineGenerator generator = drill.AddComponent<MachineGenerator>();
            generator.spawnEveryXSec = 2;
            generator.groupDatas = new List<GroupData>();
            generator.miningRays = 5;
            generator.oreAllowedToMine = new List<DataConfig.OreVeinIdentifer> { DataConfig.OreVeinIdentifer.Common };
            generator.groupDatasTerraStage = new List<GroupData>();
            MachineParts(drill);
        }

        /// <summary>Crafts its linked group from the items around it while powered.</summary>
        static void BuildAutoCrafter(GameObject autoCrafter)
        {
            MachineAutoCrafter crafter = autoCrafter.AddComponent<MachineAutoCrafter>();
            crafter.range = 20;
            crafter.craftEveryXSec = 3;
            crafter.craftableIdentifier = DataConfig.CraftableIn.CraftStationT1;
            crafter.craftSpawn = Child("CraftSpawn", autoCrafter);
            crafter.craftSpawn.transform.localPosition = new Vector3(0, 1, 0);
            crafter.craftSpawn.AddComponent<MeshRenderer>();
            crafter.particlesOnCraft = new List<ParticleSystem>();
            autoCrafter.AddComponent<LinkedGroupsProxy>();
            autoCrafter.AddComponent<ConstructibleProxy>();
            MachineParts(autoCrafter);
            GroupSelector(autoCrafter);
        }

        /// <summary>Grows the plant of the seed put in it while powered; the grown plant is picked from its spawn point.</summary>
        static void BuildGrower(GameObject vegetube)
        {
            MachineGrower grower = vegetube.AddComponent<MachineGrower>();
            grower.spawnPoint = Child("SpawnPoint", vegetube);
            // Behind the screen: a harvest turned any way stays clear of it.
            grower.spawnPoint.transform.localPosition = new Vector3(0, 1, -0.3f);
            grower.growSpeed = 0.1f;
            grower.rotateSpeed = 1;
            grower.chanceOfGettingSeedsOnHundred = 50;
            grower.thingsToRotate = new List<GameObject>();
            grower.spawnWorldObjectWhenFullyGrow = true;
            GameObject growLight = Child("GrowLight", vegetube);
            vegetube.AddComponent<MachineGrowerInteractive>().toShowOnGrowing = new List<GameObject> { growLight };
            vegetube.AddComponent<GrowthProxy>();
            vegetube.AddComponent<ConstructibleProxy>();
            MachineParts(vegetube);
        }

        /// <summary>Grows while powered and linked, its grow light on meanwhile, then turns its inventory into the linked group.</summary>
        static void BuildConverter(GameObject incubator)
        {
            incubator.AddComponent<MachineGrowerInteractive>().toShowOnGrowing = new List<GameObject> { Child("GrowLight", incubator) };
            incubator.AddComponent<MachineGrowerIfLinkedGroup>().timeToGrow = 0.1f;
            incubator.AddComponent<MachineConvertRecipe>();
            incubator.AddComponent<GrowthProxy>();
            incubator.AddComponent<LinkedGroupsProxy>();
            MachineParts(incubator);
            GroupSelector(incubator);
        }

        /// <summary>Opens a portal into the world instance, with a way back at the instance's spawn, by the on/off buttons of its screen, which frees the cursor.</summary>
        static void BuildPortalGenerator(GameObject portalGenerator)
        {
            MachinePortalGenerator generator = portalGenerator.AddComponent<MachinePortalGenerator>();
            generator.particlesOnOpen = new List<ParticleSystem> { Child("Particles", portalGenerator).AddComponent<ParticleSystem>() };
            generator.machinePortal = Portal(portalGenerator);
            generator.soundOnOpening = portalGenerator.AddComponent<AudioSource>();
            generator.soundOnClose = portalGenerator.AddComponent<AudioSource>();
            generator.soundIsOpen = portalGenerator.AddComponent<AudioSource>();
            generator.returnPortalGameObject = GameObject.CreatePrefab("ReturnPortal");
            Portal(generator.returnPortalGameObject);
            portalGenerator.AddComponent<RequireEnergy>();
            GameObject screen = Child("Screen", portalGenerator);
            screen.transform.localPosition = new Vector3(0, 1, 0.6f);
            screen.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.1f);
            screen.AddComponent<ActionFreeCursor>();
            UiOnOffButtons onOff = screen.AddComponent<UiOnOffButtons>();
            onOff.buttonOn = Ui<Button>("ButtonOn", screen);
            UnityEventTools.AddBoolPersistentListener(onOff.buttonOn.onClick, onOff.OnClick, true);
            onOff.buttonOff = Ui<Button>("ButtonOff", screen);
            UnityEventTools.AddBoolPersistentListener(onOff.buttonOff.onClick, onOff.OnClick, false);
            portalGenerator.AddComponent<WorldInstanceUpdater>().uiOnOffButtons = onOff;
        }

        /// <summary>Grows vegetables on the ground around it while powered, up to three standing at once.</summary>
        static void BuildOutsideGrower(GameObject spreader)
        {
            MachineOutsideGrower grower = spreader.AddComponent<MachineOutsideGrower>();
            grower.groupsToGrow = new List<GroupData> { Data("Vegetable0Growable") };
            grower.radius = 5;
            grower.spawnEveryXSec = 5;
            grower.maxGrown = 3;
            spreader.AddComponent<RequireEnergy>();
        }

        /// <summary>A portal's gate: a trigger the player walks into, and where one arrives through the other end.</summary>
        static MachinePortal Portal(GameObject parent)
        {
            MachinePortal portal = IgnoredByRays(Child("Portal", parent)).AddComponent<MachinePortal>();
            portal.transform.localPosition = new Vector3(0, 1.5f, 0);
            BoxCollider gate = portal.gameObject.AddComponent<BoxCollider>();
            gate.isTrigger = true;
            gate.size = new Vector3(2, 3, 0.5f);
            portal.exitPosition = Child("Exit", portal.gameObject);
            portal.exitPosition.transform.localPosition = new Vector3(0, 0, 3);
            return portal;
        }

        /// <summary>What every machine has: its inventory, its need of energy, and a screen that opens it.</summary>
        static void MachineParts(GameObject machine)
        {
            machine.AddComponent<InventoryAssociated>();
            machine.AddComponent<RequireEnergy>();
            GameObject screen = Child("Screen", machine);
            screen.transform.localPosition = new Vector3(0, 1, 0.6f);
            screen.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.1f);
            screen.AddComponent<ActionOpenable>();
        }

        /// <summary>The door the player opens a container by.</summary>
        static ActionOpenable ContainerDoor(GameObject container)
        {
            GameObject door = Child("ContainerDoor", container);
            door.AddComponent<BoxCollider>().size = new Vector3(0.9f, 0.9f, 0.9f);
            return door.AddComponent<ActionOpenable>();
        }

        /// <summary>A lever that opens the choice of the group the machine works on.</summary>
        static void GroupSelector(GameObject machine)
        {
            GameObject lever = Child("Selector", machine);
            lever.transform.localPosition = new Vector3(0.6f, 1, 0);
            lever.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.5f, 0.5f);
            ActionGroupSelector selector = lever.AddComponent<ActionGroupSelector>();
            selector.isAutoCrafter = true;
            selector.oreList = new List<GroupData>();
        }

        /// <summary>A snap's trigger, small enough to stay clear of the floor and of the next snap.</summary>
        static void SnapTrigger(GameObject snap)
        {
            BoxCollider trigger = snap.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            trigger.size = new Vector3(0.5f, 0.5f, 0.5f);
        }

        static GameObject IgnoredByRays(GameObject gameObject)
        {
            gameObject.layer = LayerMask.NameToLayer(GameConfig.layerIgnoreRaycast);
            return gameObject;
        }
    }
}
