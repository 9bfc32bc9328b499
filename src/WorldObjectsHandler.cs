/*
 * Keeps the registry of every WorldObject keyed by id, with side lists of constructed and
 * drone-pickable objects and replicated per-group counts, and turns these records into spawned
 * networked GameObjects. Clients act through ServerRpc and ClientRpc pairs: a public method stores
 * its callback in a single pending slot (a queue for genetic traits), sends a ServerRpc, and the
 * server does the work and answers only the sender, whose ClientRpc runs and clears the callback.
 * At load, SetAllWorldObjects fills the registry and raises the loaded flag, then
 * PlaceAllWorldObjects instantiates the placed records. New records pass through
 * CreateNewWorldObject, StoreNewWorldObject, AddToSpecificLists and ChangeStateIndex, and
 * DestroyWorldObject undoes those steps. Scene-placed objects keep their records on removal, and
 * their local GameObjects are destroyed per client.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Unity.Collections;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// This script is main storage of every WorldObjects in the game.
    /// The data stored in this script is sent to the database at given time interval.
    /// It is not done for every single worldobject that gets added or removed, because this allow us to do
    /// a few calls to the db as we can for the sheer amount of world objects in the game.
    /// At a given time interval, the worldobject is considered for being saved.
    /// Not every world objects need to be saved. For instance, the item that drops on creatures, or the ship right after the player crashed should be forgotten after a given time period.
    /// This script is also centrallizing the worldObjects placements in the game, but it cannot place worldObjects that are located in the scene by default.
    /// This script apply the worldobject values content witch changed the look of the placed worldObject (if the prefab contains the mechanisms).
    /// </summary>
    public class WorldObjectsHandler : NetworkBehaviour
    {
        #region Serialized Fields
        /// <summary>
        /// Set in OnNetworkSpawn and cleared in OnDestroy only if it still points at this
        /// component, so a newer handler is never cleared by an older one being destroyed.
        /// </summary>
        public static WorldObjectsHandler Instance;
        public Action<GameObject> onConstructibleInstantiated;
        public Action<GameObject> onConstructibleDestroyed;
        [SerializeField]
        private GameObject _groupNetworkContainer;
        [SerializeField]
        private GameObject _groupNetworkContainerStatic;
        [SerializeField]
        private GameObject _groupNetworkContainerWithInventory;
        #endregion

        #region Public fields
        /// <summary>
        /// Main registry keyed by WorldObject id; writes by id overwrite, so storing the same id
        /// twice keeps a single entry.
        /// </summary>
        private Dictionary<int, WorldObject> _allWorldObjects = new Dictionary<int, WorldObject>();
        /// <summary>
        /// Constructible objects that are not scene-placed, filled by AddToSpecificLists and
        /// searched by energy aggregation and GetWorldObjectForInventory.
        /// </summary>
        private List<WorldObject> _constructedWorldObjects = new List<WorldObject>();
        /// <summary>
        /// Item objects whose group allows drones to pick them up from the world.
        /// </summary>
        private List<WorldObject> _itemsPickablesWorldObjects = new List<WorldObject>();
        #endregion

        #region Private and Serialized Fields
        /// <summary>
        /// Counter bumped by ChangeStateIndex on every store and every removal of a non-scene
        /// constructible; readers compare it with their last seen value through HasNewConstructed.
        /// </summary>
        private float _stateConstructedObjectsIndex;
        /// <summary>
        /// Clients set it in OnNetworkSpawn; on the server it only becomes true once
        /// SetAllWorldObjects has run.
        /// </summary>
        private bool _hasLoadedData;
        private bool hasInitiatedAllObjects;
        #endregion

        #region Network callbacks
        /// <summary>
        /// Single-slot pending callbacks: while one is set, a new request of the same kind is
        /// refused, and the matching ClientRpc invokes then clears it.
        /// </summary>
        private Action<GameObject> _instantiateCallback;
        private Action<bool> _destroyWorldObjectFromSceneCallback;
        private Action<bool> _hasObjectAtPositionCallback;
        /// <summary>
        /// Genetic trait requests may overlap, so their callbacks queue and each response dequeues
        /// the oldest, which pairs requests and replies in send order.
        /// </summary>
        private Queue<Action<bool, short[], int[]>> _callbackUpdateTraits = new Queue<Action<bool, short[], int[]>>();
        #endregion

        #region Network things
        /// <summary>
        /// Replicated per-group counts of saved objects, keyed by the group's stable hash; only the
        /// server writes them and clients read the synced copy.
        /// </summary>
        private NetworkList<Group.GroupCountData> _allWorldObjectsGroups;
        /// <summary>
        /// Replicated per-group counts of constructed, non-scene objects, used by
        /// HasObjectInWorldObjects and GetObjectInWorldObjectsCount with checkOnlyOnConstructed.
        /// </summary>
        private NetworkList<Group.GroupCountData> _constructedWorldObjectsGroups;
        /// <summary>
        /// Replicated per-panel-type counts updated by PanelConstructed.
        /// </summary>
        private NetworkList<Group.GroupCountData> _constructedPanelTypes;
        #endregion

        #region Initial Calls
        /// <summary>
        /// Netcode NetworkVariables such as NetworkList must exist before the object spawns, so the
        /// three lists are built here rather than in OnNetworkSpawn.
        /// </summary>
        void Awake()
        {
            _allWorldObjectsGroups = new NetworkList<Group.GroupCountData>();
            _constructedWorldObjectsGroups = new NetworkList<Group.GroupCountData>();
            _constructedPanelTypes = new NetworkList<Group.GroupCountData>();
        }

        /// <summary>
        /// Called at network launch
        /// </summary>
        public override void OnNetworkSpawn()
        {
            Debug.Log("WorldObjectsHandler: Network Spawn!");

            Instance = this;
            if (IsClient)
            {
                _hasLoadedData = true;
            }
        }

        /// <summary>
        /// Clean instance if needed
        /// </summary>
        public override void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }

            base.OnDestroy();
        }
        #endregion

        #region Energy
        /// <summary>
        /// Server-side scratch list rebuilt on each energy request and sent to the requesting
        /// client as an array.
        /// </summary>
        private List<Group.EnergyGroupData> _energyGroupData = new List<Group.EnergyGroupData>();

        /// <summary>
        /// Get energy data of all energy group of constructed worldobject
        /// </summary>
        public void GetEnergyGroupData(Action<List<Group.EnergyGroupData>> callback)
        {
            if (_energyGroupDataCallback == null)
            {
                _energyGroupDataCallback = callback;
                GetEnergyGroupDataServerRpc();
            }
        }
        [ServerRpc(RequireOwnership = false)]
        private void GetEnergyGroupDataServerRpc(ServerRpcParams serverRpcParams = default)
        {
            if (NetworkManager == null)
                return;

            if (!NetworkManager.IsListening)
                return;

            // Sums energy generation per group over constructed objects; an object with non-zero
            // generation, positive or negative, is counted. Example: two objects of one group
            // generating 1.5 each give one entry with generation 3.0 and number raised once for
            // the second object.
            if (NetworkManager.IsServer)
            {
                // Loop over all group with energy generation
                _energyGroupData.Clear();
                foreach (var worldObject in _constructedWorldObjects)
                {
                    var generation = worldObject.GetUnitGeneration(DataConfig.WorldUnitType.Energy);
                    if (math.abs(generation) > 0)
                    {
                        // IndexOf is given the group's stable hash, converted to EnergyGroupData,
                        // so lookup matches an existing entry of the same group.
                        var energyIndex = _energyGroupData.IndexOf(worldObject.GetGroup().stableHashCode);
                        if (energyIndex < 0)
                        {
                            _energyGroupData.Add(new Group.EnergyGroupData(worldObject.GetGroup(), generation));
                        }
                        else
                        {
                            // EnergyGroupData is copied out, changed and written back, which
                            // updates the stored entry in the list.
                            var data = _energyGroupData[energyIndex];
                            data.generation += generation;
                            data.number++;
                            _energyGroupData[energyIndex] = data;
                        }
                    }
                }

                // Sends the result only to the client that asked, through the sender-targeted
                // params.
                GetEnergyGroupDataClientRpc(_energyGroupData.ToArray(), NetworkUtils.GetSenderClientParams(serverRpcParams));
            }
        }
        [ClientRpc]
        private void GetEnergyGroupDataClientRpc(Group.EnergyGroupData[] data, ClientRpcParams clientRpcParams = default)
        {
            if (NetworkManager == null)
                return;

            if (!NetworkManager.IsListening)
                return;

            if (NetworkManager.IsClient)
            {
                // Wraps the received array in a new list, then clears the slot so the next
                // GetEnergyGroupData call can go through.
                _energyGroupDataCallback?.Invoke(new List<Group.EnergyGroupData>(data));
                _energyGroupDataCallback = null;
            }
        }
        private Action<List<Group.EnergyGroupData>> _energyGroupDataCallback;
        #endregion

        #region World Getter
        /// <summary>
        /// Store all data sent at the launch of the game
        /// This data is all of the already placed world objects stored in DB
        /// </summary>
        /// <param name="allWorldObjects"></param>
        public void SetAllWorldObjects(List<WorldObject> allWorldObjects)
        {
            _constructedWorldObjects = new();
            _itemsPickablesWorldObjects = new();
            foreach (var worldObject in allWorldObjects)
            {
                _allWorldObjects[worldObject.GetId()] = worldObject;
                AddToSpecificLists(worldObject);
                ChangeStateIndex(worldObject);
            }
            _hasLoadedData = true;
        }

        /// <summary>
        /// Place all worldobjects in game (in the world at their actual position)
        /// This function needs to wait for all of the client game options are loaded
        /// </summary>
        public void PlaceAllWorldObjects()
        {
            var keys = _allWorldObjects.Keys;
            for (var i = 0; i < keys.Count; i++)
            {
                var worldObject = _allWorldObjects[keys.ElementAt(i)];
                if (worldObject.GetIsPlaced())
                {
                    InstantiateWorldObject(worldObject, true);
                }
            }

            hasInitiatedAllObjects = true;
        }
        /// <summary>
        /// Same placement as PlaceAllWorldObjects, plus a count of placed objects per group id
        /// logged from fewest to most; it does not set the initiation flag.
        /// </summary>
        public void PlaceAllWorldObjectsWithStats()
        {
            var keys = new Dictionary<string, int>();
            foreach (var kpv in Instance._allWorldObjects)
            {
                var isPlaced = kpv.Value.GetIsPlaced();
                if (isPlaced)
                {
                    InstantiateWorldObject(kpv.Value, true);

                    var groupId = kpv.Value.GetGroup().GetId();
                    // Counts by group id string. Example: three placed objects of one group and
                    // one of another log the single one first, then the group with 3.
                    if (keys.ContainsKey(groupId))
                    {
                        keys[groupId]++;
                    }
                    else
                    {
                        keys[groupId] = 1;
                    }
                }
            }

            // Order keys in ascending order
            IOrderedEnumerable<KeyValuePair<string, int>> orderedKeys = keys.OrderBy(entry => entry.Value);
            foreach (var entry in orderedKeys)
            {
                Debug.Log(entry.Key + " : " + entry.Value);
            }
        }
        #endregion

        #region New WorldObjects from local scripts

        /// <summary>
        /// A zero id asks WorldObjectsIdHandler for a new database id; a non-zero id reuses a known
        /// id, as the scene-object handlers below do. With save false the record is flagged not to
        /// save, so it is left out of GetWorldObjectsToSave and of the all-groups count.
        /// </summary>
        public WorldObject CreateNewWorldObject(Group group, int worldObjectId = 0, GameObject gameObject = null, bool save = true)
        {
            var worldObject = new WorldObject(
                worldObjectId == 0 ? WorldObjectsIdHandler.GetNewWorldObjectIdForDb() : worldObjectId,
                group
            );

            // A random genetic trait is rolled only for brand-new records of the genetic-trait
            // group; records recreated with an existing id keep their values.
            if (worldObjectId == 0 && group == GeneticTraitHandler.Instance.GetGroupOfGeneticTrait())
            {
                GeneticTraitData data = GeneticTraitHandler.Instance.GetRandomGeneticTraitWithRarity();
                if (data != null)
                {
                    GeneticTraitHandler.Instance.SetWorldObjectValuesForAGivenGeneticTrait(worldObject, data.AsSerializedData());
                }
            }

            worldObject.SetGameObject(gameObject);
            worldObject.SetDontSaveMe((!save));
            // Registers the record in the dictionary, side lists and state counter before
            // returning it.
            StoreNewWorldObject(worldObject);
            return worldObject;
        }

        /// <summary>
        /// Used from player and other scripts to instantiate new worldobject in game, for example for crafting machines.
        /// </summary>
        public GameObject InstantiateWorldObject(WorldObject worldObject, bool fromDb, ulong owner = 0)
        {
            if (worldObject.GetGroup() == null)
                return null;

            worldObject.SetIsFromDb(fromDb);

            GameObject prefab = worldObject.GetGroup().GetAssociatedGameObject();

            if (prefab == null)
                return null;

            GameObject go;
            WorldObjectAssociated assoWorldObject;
            // Two paths: a prefab with its own NetworkObject is instantiated directly, otherwise a
            // generic container is instantiated and told which group to show by stable hash.
            if (worldObject.GetGroup().GetAssociatedGameObject().GetComponent<NetworkObject>() != null)
            {
                // Do not instantiate the object if it has already been taken by a scene placed object
                if (WorldObjectsIdHandler.IsWorldObjectFromScene(worldObject.GetId()))
                {
                    return null;
                }

                go = Instantiate(prefab, worldObject.GetPosition(), worldObject.GetRotation());
                var groupNetworkBase = go.GetComponent<GroupNetworkBase>();
                if (groupNetworkBase != null)
                {
                    groupNetworkBase.SetGroup(worldObject.GetGroup().stableHashCode);
                }
                assoWorldObject = go.GetComponent<WorldObjectAssociated>();
                if (assoWorldObject == null)
                {
                    assoWorldObject = go.AddComponent<WorldObjectAssociated>();
                }
            }
            else
            {
                // Container choice: an inventory-sized group always uses the inventory container;
                // otherwise database-loaded objects use the static container and new ones the
                // plain container.
                go = Instantiate(
                    worldObject.GetGroup().GetInventorySize() > 0 ? _groupNetworkContainerWithInventory : (fromDb ? _groupNetworkContainerStatic : _groupNetworkContainer),
                    worldObject.GetPosition(), worldObject.GetRotation()
                );
                go.GetComponent<GroupNetworkContainer>().SetGroup(worldObject.GetGroup().stableHashCode);
                assoWorldObject = go.GetComponentInChildren<WorldObjectAssociated>();
                if (assoWorldObject == null)
                {
                    // In containers, WorldObjectAssociated lives on the first child, so it is
                    // added there when missing.
                    assoWorldObject = go.transform.GetChild(0).gameObject.AddComponent<WorldObjectAssociated>();
                }
            }

            worldObject.SetGameObject(go);
            assoWorldObject.SetWorldObject(worldObject);

            // Generate inventory
            if (worldObject.GetGroup().GetInventorySize() > 0 && worldObject.GetLinkedInventoryId() == 0)
            {
                InventoriesHandler.Instance.CreateNewInventory(worldObject.GetGroup().GetInventorySize(), 0, 0, null, null, (newInventory) =>
                {
                    worldObject.SetLinkedInventoryId(newInventory.GetId());
                });
            }
            // Runs only if a linked inventory id is already set when this line is reached.
            if (worldObject.GetLinkedInventoryId() != 0)
            {
                var assoInventory = go.GetComponent<InventoryAssociated>();
                // For containers, InventoryAssociated is searched in children before one is added
                // to the root.
                if (assoInventory == null && go.GetComponent<GroupNetworkContainer>() != null)
                {
                    assoInventory = go.GetComponentInChildren<InventoryAssociated>();
                }

                if (assoInventory == null)
                {
                    assoInventory = go.AddComponent<InventoryAssociated>();
                }

                InventoriesHandler.Instance.GetInventoryById(worldObject.GetLinkedInventoryId(), (inventory) =>
                {
                    assoInventory.SetInventory(inventory);
                }, null);
                // Only newly created container objects whose hierarchy holds an InventoryFromScene
                // get random contents; database-loaded ones keep their stored inventory.
                if (!fromDb && go.GetComponentInChildren<InventoryFromScene>() && go.GetComponent<GroupNetworkContainer>() != null)
                {
                    assoInventory.PopulateRandomInventory();
                }
            }

            // Add real time state for energy, biomass or oxygen generation
            if (worldObject.HasUnitGeneration() && go.GetComponent<ActionnableShowInfos>() == null)
            {
                go.AddComponent<ActionnableShowInfos>();
            }

            if (worldObject.GetGroup() is GroupConstructible constructible)
            {
                // Applies saved panel subtypes for constructibles; neighbouring panels are updated
                // only for new placements, since loaded ones were saved already matched.
                SetPanelsForNewlyInstantiatedWorldObject(worldObject, go);

                if (!fromDb)
                {
                    ChangeContingousPanels(go);
                }

                // check is new part of energy generation
                if (!fromDb && constructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Energy) != 0)
                {
                    Managers.GetManager<RequireEnergyHandler>().UpdateAllEnergyRequester(true);
                }
            }

            // An owner of zero means server ownership. A positive owner gets ownership unless the
            // container asks to keep server ownership, and DontDestroyWithOwner keeps the object
            // when that client leaves.
            if (owner > 0)
            {
                if (go.GetComponent<GroupNetworkContainer>() == null || !go.GetComponent<GroupNetworkContainer>().GetKeepServerOwnership())
                {
                    go.GetComponent<NetworkObject>().SpawnWithOwnership(owner, true);
                    go.GetComponent<NetworkObject>().DontDestroyWithOwner = true;
                }
                else
                {
                    go.GetComponent<NetworkObject>().Spawn(true);
                }
            }
            else
            {
                go.GetComponent<NetworkObject>().Spawn(true);
            }

            return go;
        }
        [ServerRpc(RequireOwnership = false)]
        private void CreateAndInstantiateWorldObjectServerRpc(int groupHash, Vector3 position, Quaternion rotation, bool disolve, bool checkSpawnPosition, bool save, ServerRpcParams serverRpcParams = default)
        {
            if (NetworkManager == null)
                return;

            if (!NetworkManager.IsListening)
                return;

            if (NetworkManager.IsServer)
            {
                if (checkSpawnPosition)
                {
                    if (GetWorldObjectAtPosition(position) != null)
                    {
                        CreateAndInstantiateWorldObjectClientRpc(0, NetworkUtils.GetSenderClientParams(serverRpcParams));
                        return;
                    }
                }
                // The group is resolved from its stable hash, since Group references are not sent
                // over RPC.
                var group = GroupsHandler.GetGroupFromHash(groupHash);
                var worldObject = CreateNewWorldObject(group, save: save);
                worldObject.SetPositionAndRotation(position, rotation);
                var instance = InstantiateWorldObject(worldObject, false);
                // The dissolve animation is started only when the instance has a GroupNetworkBase.
                if (disolve)
                {
                    var networkGW = instance.GetComponent<GroupNetworkBase>();
                    if (networkGW != null)
                    {
                        networkGW.StartDisolveAnimationClientRpc();
                    }
                }
                // Replies with the spawned NetworkObjectId so the requester can look the instance
                // up in its SpawnManager.
                CreateAndInstantiateWorldObjectClientRpc(instance.GetComponent<NetworkObject>().NetworkObjectId, NetworkUtils.GetSenderClientParams(serverRpcParams));
            }
        }
        [ClientRpc]
        private void CreateAndInstantiateWorldObjectClientRpc(ulong objectId, ClientRpcParams clientRpcParams = default)
        {
            if (NetworkManager == null)
                return;

            if (!NetworkManager.IsListening)
                return;

            if (NetworkManager.IsClient)
            {
                // Zero means refused; any other id is looked up among the objects spawned on this
                // client.
                _instantiateCallback.Invoke(objectId > 0 ? NetworkManager.Singleton.SpawnManager.SpawnedObjects[objectId].gameObject : null);
                _instantiateCallback = null;
            }
        }
        /// <summary>
        /// Returns false without sending anything while another request is pending; true means the
        /// request was sent and result will receive the GameObject or null.
        /// </summary>
        public bool CreateAndInstantiateWorldObject(Group group, Vector3 position, Quaternion rotation, bool disolve = false, bool checkSpawnPosition = false, bool save = true, Action<GameObject> result = null)
        {
            if (_instantiateCallback == null)
            {
                _instantiateCallback = (go) =>
                {
                    result?.Invoke(go);
                };
                CreateAndInstantiateWorldObjectServerRpc(group.stableHashCode, position, rotation, disolve, checkSpawnPosition, save);
                return true;
            }
            return false;
        }
        [ServerRpc(RequireOwnership = false)]
        private void CreateAndDropOnFloorServerRpc(int groupHash, Vector3 position, float dropSize, bool save, bool ownershipToNearestClient, float despawnTime, ServerRpcParams serverRpcParams = default)
        {
            if (NetworkManager == null)
                return;

            if (!NetworkManager.IsListening)
                return;

            if (NetworkManager.IsServer)
            {
                var group = GroupsHandler.GetGroupFromHash(groupHash);
                var worldObject = CreateNewWorldObject(group, save: save);
                DropOnFloorServerRpc(worldObject.GetId(), position, dropSize, false, ownershipToNearestClient, 0, despawnTime, serverRpcParams);
            }
        }

        /// <summary>
        /// Only the group's stable hash crosses the network; the record is created server side.
        /// </summary>
        public void CreateAndDropOnFloor(Group group, Vector3 position, float dropSize = 0, bool save = true, bool ownershipToNearestClient = true, float despawnTime = 0)
        {
            CreateAndDropOnFloorServerRpc(group.stableHashCode, position, dropSize, save, ownershipToNearestClient, despawnTime);
        }

        /// <summary>
        /// Used from player and other scripts to instantiate new worldobject in game, for example when the player is dropping items
        /// </summary>
        public void DropOnFloor(WorldObject worldObject, Vector3 position, float dropSize = 0, bool dropSound = true, bool ownershipToNearestClient = false, int settingValue = 0)
        {
            DropOnFloorServerRpc(worldObject.GetId(), position, dropSize, dropSound, ownershipToNearestClient, settingValue, 0);
        }
        [ServerRpc(RequireOwnership = false)]
        private void DropOnFloorServerRpc(int worldObjectId, Vector3 position, float dropSize, bool dropSound, bool ownershipToNearestClient, int settingValue, float despawnTime, ServerRpcParams serverRpcParams = default)
        {
            if (NetworkManager == null)
                return;

            if (!NetworkManager.IsListening)
                return;

            if (NetworkManager.IsServer)
            {
                // Only records the server knows can be dropped; unknown ids are logged and
                // ignored.
                var worldObject = GetWorldObjectViaId(worldObjectId);

                if (worldObject == null)
                {
                    Debug.Log("WorldObjectsHandler Error: Trying to drop a server unknown worldObject!");
                    return;
                }

                worldObject.SetPositionAndRotation(position, Quaternion.identity);
                // A setting value of zero leaves the record's setting unchanged.
                if (settingValue != 0)
                {
                    worldObject.SetSetting(settingValue);
                }

                if (ProceduralInstancesHandler.Instance != null)
                {
                    ProceduralInstancesHandler.Instance.CheckIfDroppedObjectIsInsideAnInstance(worldObject);
                }

                // Ownership goes either to the client nearest the drop position or to the client
                // that sent the RPC.
                var ownerId = ownershipToNearestClient ? NetworkUtils.GetNearestClientId(position) : serverRpcParams.Receive.SenderClientId;
                var instance = InstantiateWorldObject(worldObject, false, ownerId);
                // Adds a random yaw between 90 and 180 degrees on top of the identity rotation set
                // on the record.
                instance.transform.Rotate(0, UnityEngine.Random.Range(90, 180), 0);

                if (instance.GetComponent<WorldObjectFromScene>() != null)
                {
                    instance.GetComponent<WorldObjectFromScene>().SetDoNotRandomize();
                }
                // Physics is run on the owning client only, which then reports positions.
                instance.GetComponent<GroupNetworkContainer>().StartAndStopPhysicsAfterDelayClientRpc(dropSize, dropSound, NetworkUtils.GetSenderClientParams(ownerId));
                var assoWO = instance.GetComponentInChildren<WorldObjectAssociated>();
                // Schedules four position saves at 2, 7, 14 and 25 seconds while the dropped
                // object settles under physics.
                assoWO.AutoSavePositionAfterDelay(2);
                assoWO.AutoSavePositionAfterDelay(7);
                assoWO.AutoSavePositionAfterDelay(14);
                assoWO.AutoSavePositionAfterDelay(25);
                // A despawn time above float.Epsilon, such as 60, makes the container despawn
                // itself after that delay; zero keeps it.
                if (despawnTime > float.Epsilon)
                {
                    instance.GetComponent<GroupNetworkContainer>().DespawnAfterDelay(despawnTime);
                }
            }
        }
        #endregion

        #region Constructible
        /// <summary>
        /// Assigns saved panel subtypes to Panel components in the order GetComponentsInChildren
        /// returns them. The index advances only after a successful change; with more panels than
        /// stored ids, the out-of-range read throws, is caught, and the remaining panels keep their
        /// prefab subtype.
        /// </summary>
        private void SetPanelsForNewlyInstantiatedWorldObject(WorldObject worldObject, GameObject newPlacedWorldObject)
        {
            if (worldObject.GetPanelsId() != null && worldObject.GetPanelsId().Count > 0)
            {
                var panels = newPlacedWorldObject.GetComponentsInChildren<Panel>();
                int j = 0;
                foreach (var panel in panels)
                {
                    try
                    {
                        DataConfig.BuildPanelSubType newPanelSubType = (DataConfig.BuildPanelSubType)worldObject.GetPanelsId()[j];
                        panel.ChangePanel(newPanelSubType, false, false);
                        j++;
                    }
                    catch (System.Exception)
                    { }
                }
            }
        }
        /// <summary>
        /// For each panel of a newly placed object, updates it together with adjacent panels.
        /// </summary>
        private void ChangeContingousPanels(GameObject newPlacedWorldObject)
        {
            var wPanels = newPlacedWorldObject.GetComponentsInChildren<Panel>();
            foreach (var panel in wPanels)
            {
                panel.ChangePanelAndContigousPanel();
            }
        }
        /// <summary>
        /// Replicated count per panel type: the first construction adds an entry by type and later
        /// ones raise its count through a copy written back.
        /// </summary>
        public void PanelConstructed(int type)
        {
            int index = _constructedPanelTypes.IndexOf(type);
            if (index < 0)
            {
                _constructedPanelTypes.Add(type);
            }
            else
            {
                var countData = _constructedPanelTypes[index];
                countData.count++;
                _constructedPanelTypes[index] = countData;
            }
        }
        /// <summary>
        /// True once any panel of that type has been constructed, since entries are never removed
        /// here.
        /// </summary>
        public bool HasConstructedPanel(int type)
        {
            return _constructedPanelTypes.Contains(type);
        }
        #endregion

        #region Destroy WorldObjects
        /// <summary>
        /// Shared registration path for new records: dictionary by id, side lists and replicated
        /// counts, then the state counter.
        /// </summary>
        private void StoreNewWorldObject(WorldObject worldObject)
        {
            _allWorldObjects[worldObject.GetId()] = worldObject;
            AddToSpecificLists(worldObject);
            ChangeStateIndex(worldObject);
        }
        /// <summary>
        /// Clients forward the id to the server; the server resolves it and runs the record
        /// overload, which logs and returns when the id is unknown.
        /// </summary>
        public void DestroyWorldObject(int woId, bool destroyGameObject = false)
        {
            if (!IsServer)
            {
                DestroyWorldObjectServerRpc(woId, destroyGameObject);
            }
            else
            {
                DestroyWorldObject(GetWorldObjectViaId(woId), destroyGameObject);
            }
        }
        /// <summary>
        /// Server path: clears the object from inventories first. Scene-placed ids and ids missing
        /// from the registry stop there, so their counts, lists and GameObject are left unchanged.
        /// </summary>
        public void DestroyWorldObject(WorldObject worldObject, bool destroyGameObject = false)
        {
            if (worldObject == null)
            {
                Debug.Log("WorldObjectsHandler Error: Trying to delete a server unknown worldObject!");
                return;
            }

            // When the worldObject is deleted client side, this check is done to make sure the server is aware of this worldObject deletion.
            if (!IsServer)
            {
                DestroyWorldObjectServerRpc(worldObject.GetId(), destroyGameObject);
            }
            else
            {
                InventoriesHandler.Instance.RemoveFromInventoryWhenDeleted(worldObject);

                if (!WorldObjectsIdHandler.IsWorldObjectFromScene(worldObject.GetId()) && _allWorldObjects.Remove(worldObject.GetId()))
                {
                    _constructedWorldObjects.Remove(worldObject);
                    _itemsPickablesWorldObjects.Remove(worldObject);

                    // Decrements both replicated counts; a group missing from a list, as an
                    // unsaved object is in the all-groups list, is skipped by UpdateNetworkList.
                    UpdateNetworkList(_constructedWorldObjectsGroups, worldObject.GetGroup().stableHashCode);
                    UpdateNetworkList(_allWorldObjectsGroups, worldObject.GetGroup().stableHashCode);

                    if (worldObject.HasLinkedInventory())
                    {
                        InventoriesHandler.Instance.DestroyInventory(worldObject.GetLinkedInventoryId());
                    }

                    // Also counts removals, so readers of HasNewConstructed see a change after
                    // deletions as well as additions.
                    ChangeStateIndex(worldObject);

                    // Update network energy
                    if (worldObject.GetGroup() is GroupConstructible constructible)
                    {
                        if (constructible.GetGroupUnitGeneration(DataConfig.WorldUnitType.Energy) != 0)
                        {
                            Managers.GetManager<RequireEnergyHandler>().UpdateAllEnergyRequester(true);
                        }
                    }

                    // With destroyGameObject, networked objects are despawned on all peers, others
                    // destroyed locally.
                    if (destroyGameObject && worldObject.GetGameObject() != null)
                    {
                        if (worldObject.GetGameObject().GetComponent<NetworkObject>())
                        {
                            worldObject.GetGameObject().GetComponent<NetworkObject>().Despawn();
                        }
                        else
                        {
                            Destroy(worldObject.GetGameObject());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decrements a group's count and removes the entry at zero so Contains reports false.
        /// Example: 3 becomes 2 and is written back; 1 becomes 0 and the entry is removed.
        /// </summary>
        private void UpdateNetworkList(NetworkList<Group.GroupCountData> list, int groupHashCode)
        {
            var networkIndex = list.IndexOf(groupHashCode);
            if (networkIndex >= 0)
            {
                var countData = list[networkIndex];
                countData.count--;
                if (countData.count == 0)
                {
                    list.RemoveAt(networkIndex);
                }
                else
                {
                    list[networkIndex] = countData;
                }
            }
        }
        [ServerRpc(RequireOwnership = false)]
        private void DestroyWorldObjectServerRpc(int worlObjectId, bool destroyGameObject)
        {
            if (NetworkManager == null)
                return;

            if (!NetworkManager.IsListening)
                return;

            if (NetworkManager.IsServer)
            {
                DestroyWorldObject(GetWorldObjectViaId(worlObjectId), destroyGameObject);
            }
        }

        /// <summary>
        /// Destroys each object in turn; on clients this sends one ServerRpc per object.
        /// </summary>
        public void DestroyWorldObjects(ReadOnlyCollection<WorldObject> worldObjects, bool destroyGameObject = false)
        {
            foreach (var worldObject in worldObjects)
            {
                DestroyWorldObject(worldObject, destroyGameObject);
            }
        }
        #endregion

        #region Getters
        /// <summary>
        /// Get a WorldObject located with its unique id
        /// </summary>
        public WorldObject GetWorldObjectViaId(int id)
        {
            if (_allWorldObjects.TryGetValue(id, out var wo))
            {
                return wo;
            }
            return null;
        }
        /// <summary>
        /// Returns the live dictionary, not a copy, so callers see and can change the registry
        /// directly.
        /// </summary>
        public Dictionary<int, WorldObject> GetAllWorldObjects()
        {
            return _allWorldObjects;
        }
        public List<WorldObject> GetConstructedWorldObjects()
        {
            return _constructedWorldObjects;
        }

        /// <summary>
        /// Get the items that a drone can drag to player's inventory
        /// </summary>
        public List<WorldObject> GetPickablesByDronesWorldObjects()
        {
            return _itemsPickablesWorldObjects;
        }

        /// <summary>
        /// Linear scan comparing Group references; with several matches the one returned depends on
        /// dictionary enumeration order.
        /// </summary>
        public WorldObject GetFirstWorldObjectOfGroup(Group group)
        {
            foreach (var kpv in _allWorldObjects)
            {
                if (kpv.Value.GetGroup() == group)
                {
                    return kpv.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a new list each call holding every record not flagged to skip saving, placed or
        /// not.
        /// </summary>
        public List<WorldObject> GetWorldObjectsToSave()
        {
            List<WorldObject> toSave = new List<WorldObject>();

            foreach (var wo in _allWorldObjects)
            {
                if (!wo.Value.GetDontSaveMe())
                {
                    toSave.Add(wo.Value);
                }
            }

            return toSave;
        }
        #endregion

        #region DataLoaded condition check
        public bool GetHasLoadedData()
        {
            return _hasLoadedData;
        }
        public bool GetHasInitiatedAllObjects()
        {
            return hasInitiatedAllObjects;
        }
        #endregion

        #region WorldObbject At Position
        /// <summary>
        /// Linear scan for a record whose squared distance to the position is below float.Epsilon,
        /// which in practice means the same coordinates; returns the first match or null.
        /// </summary>
        public WorldObject GetWorldObjectAtPosition(Vector3 position)
        {
            foreach (var data in _allWorldObjects)
            {
                if (math.distancesq(data.Value.GetPosition(), position) < float.Epsilon)
                {
                    return data.Value;
                }
            }
            return null;
        }

        [ServerRpc(RequireOwnership = false)]
        private void HasWorldObjectAtPositionServerRpc(Vector3 position, ServerRpcParams rpcParams = default)
        {
            if (NetworkManager == null)
                return;

            if (!NetworkManager.IsListening)
                return;

            if (NetworkManager.IsServer)
            {
                // Replies only to the client that asked, with true when any record sits at that
                // exact position.
                HasWorldObjectAtPositionClientRpc(GetWorldObjectAtPosition(position) != null, NetworkUtils.GetSenderClientParams(rpcParams));
            }
        }
        [ClientRpc]
        private void HasWorldObjectAtPositionClientRpc(bool result, ClientRpcParams clientRpcParams = default)
        {
            if (NetworkManager == null)
                return;

            if (!NetworkManager.IsListening)
                return;

            if (NetworkManager.IsClient)
            {
                _hasObjectAtPositionCallback.Invoke(result);
                _hasObjectAtPositionCallback = null;
            }
        }
        /// <summary>
        /// Nothing is sent when the callback is null or another position query is pending, and in
        /// that case the given callback is never invoked.
        /// </summary>
        public void HasWorldObjectAtPosition(Vector3 position, Action<bool> callback)
        {
            if (_hasObjectAtPositionCallback == null && callback != null)
            {
                _hasObjectAtPositionCallback = callback;
                HasWorldObjectAtPositionServerRpc(position);
            }
        }
        #endregion

        #region Save State
        /// <summary>
        /// Reruns the classification so a record whose save flag has turned on becomes counted in
        /// the replicated all-groups list.
        /// </summary>
        public void UpdateWorldObjectSaveState(WorldObject worldObject)
        {
            AddToSpecificLists(worldObject);
        }

        private void AddToSpecificLists(WorldObject worldObject)
        {
            // Only the server counts, and only records meant to be saved; clients read the counts
            // from the synced lists.
            if (IsServer && !worldObject.GetDontSaveMe())
            {
                var networkIndex = _allWorldObjectsGroups.IndexOf(worldObject.GetGroup().stableHashCode);
                if (networkIndex < 0)
                {
                    _allWorldObjectsGroups.Add(worldObject.GetGroup().stableHashCode);
                }
                else
                {
                    var countData = _allWorldObjectsGroups[networkIndex];
                    countData.count++;
                    _allWorldObjectsGroups[networkIndex] = countData;
                }
            }

            // Constructibles go to the constructed list unless scene-placed; drone-pickable items
            // go to the pickable list; other groups are in neither.
            if (worldObject.GetGroup() is GroupConstructible)
            {
                if (!WorldObjectsIdHandler.IsWorldObjectFromScene(worldObject.GetId()))
                {
                    _constructedWorldObjects.Add(worldObject);
                    if (IsServer)
                    {
                        var networkIndex = _constructedWorldObjectsGroups.IndexOf(worldObject.GetGroup().stableHashCode);
                        if (networkIndex < 0)
                        {
                            _constructedWorldObjectsGroups.Add(worldObject.GetGroup().stableHashCode);
                        }
                        else
                        {
                            var countData = _constructedWorldObjectsGroups[networkIndex];
                            countData.count++;
                            _constructedWorldObjectsGroups[networkIndex] = countData;
                        }
                    }
                }
            }
            else if (worldObject.GetGroup() is GroupItem && ((GroupItem)worldObject.GetGroup()).GetCanBePickedUpFromWorldByDrones())
            {
                _itemsPickablesWorldObjects.Add(worldObject);
            }
        }
        #endregion

        #region Network groups check

        /// <summary>
        /// Check if a group id is present in the constructed lists
        /// </summary>
        /// <param name="checkOnlyOnConstructed"> if true, search only in constructed world objects </param>
        /// <returns> true if one of the constructed worldobject is matching the groupId
        /// False if the given group data is null.</returns>
        public bool HasObjectInWorldObjects(GroupData groupData, bool checkOnlyOnConstructed = false)
        {
            if (groupData == null)
            {
                return false;
            }

            return HasObjectInWorldObjects(groupData.id, checkOnlyOnConstructed);
        }
        /// <summary>
        /// Check if a group id is present in the constructed lists
        /// </summary>
        /// <param name="checkOnlyOnConstructed"> if true, search only in constructed world objects </param>
        /// <returns> true if one of the constructed worldobject is matching the groupId</returns>
        public bool HasObjectInWorldObjects(Group group, bool checkOnlyOnConstructed = false)
        {
            return HasObjectInWorldObjects(group.id, checkOnlyOnConstructed);
        }
        /// <summary>
        /// Checks the replicated count list by the id's stable hash, so it reflects the server's
        /// state on clients too; a group whose count fell to zero is absent.
        /// </summary>
        public bool HasObjectInWorldObjects(string groupId, bool checkOnlyOnConstructed = false)
        {
            if (checkOnlyOnConstructed)
            {
                return _constructedWorldObjectsGroups.Contains(groupId.GetStableHashCode());
            }

            return _allWorldObjectsGroups.Contains(groupId.GetStableHashCode());
        }
        public bool HasConstructedGroup(GroupData groupData)
        {
            return HasObjectInWorldObjects(groupData, true);
        }
        /// <summary>
        /// Returns the replicated count for the group, or 0 when the group has no entry.
        /// </summary>
        public int GetObjectInWorldObjectsCount(GroupData groupData, bool checkOnlyOnConstructed = false)
        {
            if (checkOnlyOnConstructed)
            {
                var networkIndex = _constructedWorldObjectsGroups.IndexOf(groupData.id.GetStableHashCode());
                if (networkIndex < 0)
                {
                    return 0;
                }
                return _constructedWorldObjectsGroups[networkIndex].count;
            }

            var networkIndex2 = _allWorldObjectsGroups.IndexOf(groupData.id.GetStableHashCode());
            if (networkIndex2 < 0)
            {
                return 0;
            }
            return _allWorldObjectsGroups[networkIndex2].count;
        }
        #endregion

        #region State For Monitoring
        /// <summary>
        /// Counts only constructibles that are not scene-placed, matching what AddToSpecificLists
        /// puts in the constructed list.
        /// </summary>
        private void ChangeStateIndex(WorldObject worldObject)
        {
            if (worldObject.GetGroup() is GroupConstructible)
            {
                if (!WorldObjectsIdHandler.IsWorldObjectFromScene(worldObject.GetId()))
                {
                    _stateConstructedObjectsIndex++;
                }
            }
        }
        /// <summary>
        /// Callers keep their own last seen value; it is updated through the ref parameter and true
        /// is returned once per change. Example: caller holds 4, counter is 6, so it returns true
        /// and sets 6; the next call returns false.
        /// </summary>
        public bool HasNewConstructed(ref float previousKnownIndex)
        {
            if (_stateConstructedObjectsIndex != previousKnownIndex)
            {
                previousKnownIndex = _stateConstructedObjectsIndex;
                return true;
            }
            return false;
        }
        #endregion

        #region No overlap objects
        [ClientRpc]
        private void DestroyWorldObjectGOClientRpc(int worldObjectId, int groupHash, float disolveTime, ClientRpcParams clientRpcParams = default)
        {
            if (NetworkManager == null)
                return;

            if (!NetworkManager.IsListening)
                return;

            if (NetworkManager.IsClient)
            {
                var worldObject = GetWorldObjectViaId(worldObjectId);
                // destroy preview object
                if (worldObject != null && worldObject.GetGameObject() != null)
                {
                    if (disolveTime > 0)
                    {
                        worldObject.GetGameObject().AddComponent<GhostFx>().StartDestructDisolveAnimation(disolveTime);
                        Destroy(worldObject.GetGameObject(), disolveTime);
                    }
                    else
                    {
                        Destroy(worldObject.GetGameObject());
                    }
                }

                if (worldObject == null)
                {
                    worldObject = CreateNewWorldObject(GroupsHandler.GetGroupFromHash(groupHash), worldObjectId);
                }
                worldObject.SetDontSaveMe(false);
                worldObject.ResetPositionAndRotation();
            }
        }

        /// <summary>
        /// Only one scene removal can be pending; a second call gets false at once. The callback
        /// receives the server's success result.
        /// </summary>
        public void DestroyWorldObjectFromScene(WorldObject worldObject, float disolveTime, Action<bool> callback = null)
        {
            if (_destroyWorldObjectFromSceneCallback == null)
            {
                _destroyWorldObjectFromSceneCallback = (success) =>
                {
                    callback?.Invoke(success);
                };
                DestroyWorldObjectFromSceneServerRpc(worldObject.GetId(), worldObject.GetGroup().stableHashCode, disolveTime);
            }
            else
            {
                callback?.Invoke(false);
            }
        }
        [ClientRpc]
        private void DestroyWorldObjectFromSceneResultClientRpc(bool success, ClientRpcParams clientRpcParams)
        {
            if (NetworkManager == null)
                return;

            if (!NetworkManager.IsListening)
                return;

            if (NetworkManager.IsClient)
            {
                _destroyWorldObjectFromSceneCallback.Invoke(success);
                _destroyWorldObjectFromSceneCallback = null;
            }
        }
        [ServerRpc(RequireOwnership = false)]
        private void DestroyWorldObjectFromSceneServerRpc(int worldObjectId, int groupHash, float disolveTime, ServerRpcParams serverRpcParams = default)
        {
            if (NetworkManager == null)
                return;

            if (!NetworkManager.IsListening)
                return;

            // A record unknown to the server is created with the scene object's id. Success
            // requires that new record or a record still placed; one already removed by another
            // client fails.
            if (NetworkManager.IsServer)
            {
                var worldObject = GetWorldObjectViaId(worldObjectId);
                bool success = false;
                bool isNewAssigned = false;
                if (worldObject == null)
                {
                    worldObject = CreateNewWorldObject(GroupsHandler.GetGroupFromHash(groupHash), worldObjectId);
                    isNewAssigned = true;
                }

                //It can happen that the world object is overlapped/destroyed by another client during the call of this function
                if (isNewAssigned || worldObject.GetIsPlaced())
                {
                    // Clearing the skip-save flag makes the record part of GetWorldObjectsToSave,
                    // and IsWorldObjectFromSceneActiveServerRpc then treats the id as removed.
                    worldObject.SetDontSaveMe(false);
                    worldObject.ResetPositionAndRotation();
                    // Destroy object for all clients
                    DestroyWorldObjectGOOnAllClients(worldObjectId, disolveTime);
                    success = true;
                }
                DestroyWorldObjectFromSceneResultClientRpc(success, NetworkUtils.GetSenderClientParams(serverRpcParams));
            }
        }

        /// <summary>
        /// Same record handling as DestroyWorldObjectFromScene but with no GameObject destruction
        /// and no reply.
        /// </summary>
        public void DisableWorldObjectFromScene(WorldObject worldObject)
        {
            DisableWorldObjectFromSceneServerRpc(worldObject.GetId(), worldObject.GetGroup().stableHashCode);
        }

        [ServerRpc(RequireOwnership = false)]
        private void DisableWorldObjectFromSceneServerRpc(int worldObjectId, int groupHash)
        {
            if (NetworkManager == null)
                return;

            if (!NetworkManager.IsListening)
                return;

            if (NetworkManager.IsServer)
            {
                var worldObject = GetWorldObjectViaId(worldObjectId);
                bool isNewAssigned = false;
                if (worldObject == null)
                {
                    worldObject = CreateNewWorldObject(GroupsHandler.GetGroupFromHash(groupHash), worldObjectId);
                    isNewAssigned = true;
                }

                //It can happen that the world object is overlapped/destroyed by another client during the call of this function
                if (isNewAssigned || worldObject.GetIsPlaced())
                {
                    worldObject.SetDontSaveMe(false);
                    worldObject.ResetPositionAndRotation();
                }
            }
        }

        /// <summary>
        /// Answers a client checking a scene object: when the server holds a record for that id
        /// that is meant to be saved, only that client is told to destroy its local copy.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void IsWorldObjectFromSceneActiveServerRpc(int worldObjectId, ServerRpcParams serverRpcParams = default)
        {
            if (NetworkManager == null)
                return;

            if (!NetworkManager.IsListening)
                return;

            if (NetworkManager.IsServer)
            {
                var worldObject = GetWorldObjectViaId(worldObjectId);
                if (worldObject != null)
                {
                    if (!worldObject.GetDontSaveMe())
                    {
                        // The worldObject exist, the client should destroy his version
                        DestroyWorldObjectGOOnClient(worldObjectId, serverRpcParams);
                    }
                }
            }
        }
        /// <summary>
        /// Sends the destroy order only to the client that made the request, with no dissolve time.
        /// </summary>
        private void DestroyWorldObjectGOOnClient(int worldObjectId, ServerRpcParams serverRpcParams)
        {
            DestroyWorldObjectGOClientRpc(
                worldObjectId,
                GetWorldObjectViaId(worldObjectId).GetGroup().stableHashCode,
                0,
                NetworkUtils.GetSenderClientParams(serverRpcParams)
            );
        }
        public void DestroyWorldObjectGOOnAllClients(int worldObjectId, float disolveTime = 0)
        {
            var worldObject = GetWorldObjectViaId(worldObjectId);
            if (worldObject == null)
            {
                Debug.Log("WorldObjectsHandler Error: Trying to destroy a server unknown worldObject GameObject!");
                return;
            }

            var go = worldObject.GetGameObject();
            // No GameObject, or one with a non-zero WorldUniqueId, means every client holds its
            // own local copy, so all clients are told to destroy theirs; otherwise the networked
            // parent is despawned, which removes it everywhere.
            if (go == null || (go.GetComponent<WorldUniqueId>() != null && go.GetComponent<WorldUniqueId>().GetWorldUniqueId() != 0))
            {
                DestroyWorldObjectGOClientRpc(worldObjectId, worldObject.GetGroup().stableHashCode, disolveTime);
            }
            else
            {
                if (go != null && go.GetComponentInParent<NetworkObject>() != null)
                {
                    go.GetComponentInParent<NetworkObject>().Despawn();
                }
            }
        }

        public void IsWorldObjectFromSceneActive(WorldObject worldObject)
        {
            IsWorldObjectFromSceneActiveServerRpc(worldObject.GetId());
        }

        /// <summary>
        /// Decides whether a scene object with a random chance of appearing is shown, from the
        /// requesting client's position and rotation.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        private void GenerateRandomAppearanceObjectServerRpc(float chanceToAppear,
            int groupHash, int worldObjectId, int inventoryId, Vector3 position,
            Quaternion rotation, ServerRpcParams serverRpcParams = default)
        {
            if (NetworkManager == null)
                return;

            if (!NetworkManager.IsListening)
                return;

            if (NetworkManager.IsServer)
            {
                var worldObject = GetWorldObjectViaId(worldObjectId);
                if (worldObject != null)
                {
                    // A known record that is unplaced or more than 2 units from the scene position
                    // means the object was taken or moved, so the requester hides its copy;
                    // otherwise it stays.
                    if (!worldObject.GetIsPlaced() || Vector3.Distance(worldObject.GetPosition(), position) > 2.0f)
                    {
                        // The world object exist for the server but the client should not see it anymore
                        DestroyWorldObjectGOOnClient(worldObjectId, serverRpcParams);
                    }
                    return;
                }
                // The record is created with the scene id and saved by default, so later requests
                // take the known-record branch above.
                worldObject = CreateNewWorldObject(GroupsHandler.GetGroupFromHash(groupHash), worldObjectId);

                // The roll is a float from 1 to 100. Example: a chance of 30 shows the object for
                // rolls up to 30, roughly 30 percent; 100 always shows it, and below 1 never does.
                if (chanceToAppear >= UnityEngine.Random.Range(1f, 100f))
                {
                    worldObject.SetPositionAndRotation(position, rotation);
                    // A negative inventory id means no inventory is linked.
                    if (inventoryId >= 0)
                    {
                        worldObject.SetLinkedInventoryId(inventoryId);
                    }
                }
                else
                {
                    DestroyWorldObjectGOOnClient(worldObjectId, serverRpcParams);
                }
            }
        }
        public void GenerateRandomAppearanceObject(float chanceToAppear, Group groupData, int worldObjectId, int inventoryId, Vector3 position, Quaternion rotation)
        {
            GenerateRandomAppearanceObjectServerRpc(chanceToAppear, groupData.stableHashCode, worldObjectId, inventoryId, position, rotation);
        }
        #endregion

        #region Updates
        public void GetGeneticsDetails(int[] worldObjectsIds, Action<bool> callback)
        {
            // The server already holds every trait, so it reports success at once without a round
            // trip.
            if (IsServer)
            {
                callback?.Invoke(true);
                return;
            }

            // The queued callback writes the returned types and values onto the local records, in
            // the same order as the ids sent.
            _callbackUpdateTraits.Enqueue((success, types, values) =>
            {
                if (success)
                {
                    for (int i = 0; i < worldObjectsIds.Length; i++)
                    {
                        WorldObject wo = _allWorldObjects[worldObjectsIds[i]];
                        DataConfig.GeneticTraitType type = (DataConfig.GeneticTraitType)types[i];
                        wo.SetGeneticTraitType(type);
                        // Color traits carry a packed color in the int; its bytes become r, g, b
                        // and a in the order the server packed them with BitConverter.
                        if (type.ToString().Contains("Color"))
                        {
                            byte[] argbValue = BitConverter.GetBytes(values[i]);
                            Color32 colorData = new Color32(argbValue[0], argbValue[1], argbValue[2], argbValue[3]);
                            wo.SetColor(colorData);
                        }
                        else
                        {
                            wo.SetGeneticTraitValue(values[i]);
                        }
                    }
                }

                callback?.Invoke(success);
            });
            GetGeneticsDetailsServerRpc(worldObjectsIds, default);
        }
        public void GetGeneticsDetails(ReadOnlyCollection<WorldObject> worldObjects, Action<bool> callback)
        {
            if (IsServer)
            {
                callback?.Invoke(true);
                return;
            }

            // Collects ids in enumeration order so responses line up with the list.
            int[] worldObjectsIds = new int[worldObjects.Count];
            int i = 0;
            foreach (var worldObject in worldObjects)
            {
                worldObjectsIds[i++] = worldObject.GetId();
            }
            GetGeneticsDetails(worldObjectsIds, callback);
        }
        public void GetGeneticsDetails(WorldObject worldObject, Action<bool> callback)
        {
            GetGeneticsDetails(new[] { worldObject.GetId() }, callback);
        }

        [ServerRpc(RequireOwnership = false)]
        public void GetGeneticsDetailsServerRpc(int[] worldObjects, ServerRpcParams serverRpcParams = default)
        {
            if (NetworkManager == null)
                return;

            if (!NetworkManager.IsListening)
                return;

            if (NetworkManager.IsServer)
            {
                // Arrays are filled by index to match the requested id order.
                short[] types = new short[worldObjects.Length];
                int[] values = new int[worldObjects.Length];

                for (int i = 0; i < worldObjects.Length; i++)
                {
                    if (_allWorldObjects.TryGetValue(worldObjects[i], out WorldObject worldObject))
                    {
                        int value = worldObject.GetGeneticTraitValue();
                        DataConfig.GeneticTraitType type = worldObject.GetGeneticTraitType();

                        if (type.ToString().Contains("Color"))
                        {
                            Color32 colorData = worldObject.GetColor();
                            // Packs r, g, b and a bytes into one int; the client unpacks with
                            // GetBytes in the same byte order. Example: r 255, g 0, b 0, a 255
                            // round-trips to the same four bytes.
                            value = BitConverter.ToInt32(new[] { colorData.r, colorData.g, colorData.b, colorData.a });
                        }
                        types[i] = (short)worldObject.GetGeneticTraitType();
                        values[i] = value;
                    }
                    else
                    {
                        // Object unknown, server might not be uo to date (like just after a new object is placed)
                        GetGeneticsDetailsClientRpc(false, types, values, NetworkUtils.GetSenderClientParams(serverRpcParams));
                        return;
                    }
                }

                GetGeneticsDetailsClientRpc(true, types, values, NetworkUtils.GetSenderClientParams(serverRpcParams));
            }
        }

        [ClientRpc]
        private void GetGeneticsDetailsClientRpc(bool success, short[] types, int[] values, ClientRpcParams clientRpcParams = default)
        {
            if (NetworkManager == null)
                return;

            if (!NetworkManager.IsListening)
                return;

            if (NetworkManager.IsClient)
            {
                // Dequeues the oldest pending callback, relying on replies arriving in the same
                // order as the requests.
                _callbackUpdateTraits.Dequeue()?.Invoke(success, types, values);
            }
        }
        #endregion

        #region utils 
        /// <summary>
        /// Searches only constructed objects, so inventories of items or scene-placed objects
        /// return null.
        /// </summary>
        public WorldObject GetWorldObjectForInventory(Inventory inventory)
        {
            foreach (WorldObject worldObject in _constructedWorldObjects)
            {
                if (worldObject.GetLinkedInventoryId() == inventory.GetId())
                {
                    return worldObject;
                }
            }
            return null;
        }
        #endregion
    } // class end
}
