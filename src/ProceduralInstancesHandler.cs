/*
 * Spawns procedural instance generator prefabs over the network, keeps them in per-owner lists and
 * tears them down again. On the server, LoadInstanceFromScene creates or revives a world object
 * and hands off to LoadInstance, which uses a seeded random to pick a generator of the requested
 * difficulty, spawns it and records it. Clients forward that call through a server RPC.
 * UnloadInstance moves out or respawns players inside an instance's triggers, optionally stripping
 * generated items from their inventories, before unloading it. SerializeInstances and
 * DeserializeInstances turn the lists into save records and back, and wipe everything when a saved
 * generator version differs.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using Unity.Mathematics;
using System;

namespace SpaceCraft
{
    public class ProceduralInstancesHandler : NetworkBehaviour
    {
        /// <summary>
        /// Set in OnNetworkSpawn. OnDestroy clears it only while it still points at this object, so
        /// destroying an older handler leaves a newer one in place.
        /// </summary>
        static public ProceduralInstancesHandler Instance;

        /// <summary>
        /// The index into this array is what each tracked instance stores and what gets saved, so
        /// reordering it changes which prefab a save restores.
        /// </summary>
        [SerializeField] GeneratorData[] _generators;
        /// <summary>
        /// Its group is used both to create world objects for scene instances and to find the world
        /// objects deleted during a version cleanup.
        /// </summary>
        [SerializeField] GroupData _proceduralInstanceGeneratorGroup;
        //<Owner, List<GeneratorId, GameObject>>
        Dictionary<int, List<(int, GameObject)>> _instances = new();
        
        public bool IsReady { get; private set; }

        /// <summary>
        /// Raised and lowered by other code through the methods below, with no bounds check;
        /// CheckIsReady waits for it to reach zero.
        /// </summary>
        int _generatingCount = 0;

        public override void OnNetworkSpawn()
        {
            // Owner 0 holds instances placed from the scene. IsInsideAnInstance skips this key by
            // default.
            _instances.Add(0, new List<(int, GameObject)>());
            Debug.Log("ProceduralInstancesHandler: Network Spawn!");
            Instance = this;

            // The readiness check starts only after the local player has started.
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
            {
                StartCoroutine(CheckIsReady());
            });
        }

        public override void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
            base.OnDestroy();
        }

        public void IncrementGeneratingCount()
        {
            _generatingCount++;
        }

        public void DecrementGeneratingCount()
        {
            _generatingCount--;
        }

        public int GetGeneratingCount()
        {
            return _generatingCount;
        }

        /// <summary>
        /// Stores generator index 0 instead of a real prefab index, and creates the owner's list on
        /// first use.
        /// </summary>
        public void RegisterClientInstance(GameObject instance, int owner)
        {
            if (!_instances.ContainsKey(owner))
                _instances[owner] = new List<(int, GameObject)>();

            _instances[owner].Add((0, instance));
        }

        /// <summary>
        /// The owner must already have a list, or the dictionary indexer throws. Only the first
        /// matching entry is removed, and the owner key is dropped once its list is empty.
        /// </summary>
        public void UnRegisterClientInstance(GameObject instance, int owner)
        {
            List<(int, GameObject)> clientInstances = _instances[owner];
            for (int i = 0; i < clientInstances.Count; ++i)
            {
                if (clientInstances[i].Item2 == instance)
                {
                    clientInstances.RemoveAt(i);

                    if (clientInstances.Count <= 0)
                    {
                        _instances.Remove(owner);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// RequireOwnership = false lets any client invoke this on the handler object, which
        /// clients do not own.
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        void LoadInstanceFromSceneServerRpc(int worldObjectId, Vector3 position, Quaternion rotation, int difficultyLevel)
        {
            LoadInstanceFromScene(worldObjectId, position, rotation, difficultyLevel);
        }
        public void LoadInstanceFromScene(int worldObjectId, Vector3 position, Quaternion rotation, int difficultyLevel)
        {
            // Clients forward the request and stop here, so only the server spawns instances.
            if (!IsServer)
            {
                LoadInstanceFromSceneServerRpc(worldObjectId, position, rotation, difficultyLevel);
                return;
            }

            var wo = WorldObjectsHandler.Instance.GetWorldObjectViaId(worldObjectId);

            // A world object that exists and is marked for saving means nothing is spawned.
            if (wo == null || wo.GetDontSaveMe())
            {
                // The seed is half the world seed plus the truncated distance of the position from
                // the origin; for example, world seed 1000 at position (3, 4, 0) gives 500 + 5 =
                // 505.
                int seed = (int)(Managers.GetManager<SavedDataHandler>().GetSavedDataJsonableGameState().GetWorldSeed() * 0.5f) + (int)math.length(position);

                if (wo == null)
                {
                    wo = WorldObjectsHandler.Instance.CreateNewWorldObject(GroupsHandler.GetGroupViaId(_proceduralInstanceGeneratorGroup.id), worldObjectId, null, true);
                }
                // Clearing the flag marks the world object for saving, so later calls for this id
                // take no action.
                wo.SetDontSaveMe(false);
                
                // Scene-placed instances always belong to owner 0.
                LoadInstance(0, position, rotation, difficultyLevel, seed);
            }
        }

        public void LoadInstance(int owner, Vector3 position, Quaternion rotation, int difficultyLevel, int seed = 0)
        {
            // Falls back to prefab 0 when no generator matches the difficulty, so the check below
            // fails only when the array is empty.
            int generatorIndex = 0;

            List<int> possibleGenerators = new List<int>();
            for(int i = 0; i < _generators.Length; ++i)
            {
                if (_generators[i].difficulty == difficultyLevel)
                {
                    possibleGenerators.Add(i);
                }
            }
            if(possibleGenerators.Count > 0)
            {
                // The unchecked cast keeps a negative seed's bit pattern, and the same seed always
                // yields the same pick. Example: difficulties [1, 2, 1] with level 1 give
                // candidates [0, 2], and NextInt(0, 2) selects index 0 or 2.
                Unity.Mathematics.Random random = new(unchecked((uint)seed));
                generatorIndex = possibleGenerators[random.NextInt(0, possibleGenerators.Count)];
            }

            if (generatorIndex < _generators.Length)
            {
                var instance = Instantiate(_generators[generatorIndex].generator, position, rotation);
                // Spawn(true) ties the object's lifetime to the scene. The seed and owner are set
                // only after spawning.
                instance.GetComponent<NetworkObject>().Spawn(true);
                instance.GetComponent<GenerateOnTrigger>().SetSeed(seed);
                instance.GetComponent<GenerateOnTrigger>().SetOwner(owner);
                if (!_instances.ContainsKey(owner))
                    _instances[owner] = new List<(int, GameObject)>();

                // The recorded prefab index is what SerializeInstances later saves.
                _instances[owner].Add((generatorIndex, instance));
            }
        }

        /// <summary>
        /// Each pass unloads entry 0, which UnloadInstance removes by default, so the list shrinks
        /// until empty. An owner with no list makes the indexer throw.
        /// </summary>
        public void UnloadInstances(int owner, Vector3 respawnPosition)
        {
            while(_instances[owner].Count > 0)
            {
                UnloadInstance(owner, 0, respawnPosition);
            }
            _instances.Remove(owner);
        }

        /// <summary>
        /// Entries whose object is already destroyed are removed whatever removeFromList says. With
        /// removeFromList false the entry stays in the list after its trigger is unloaded.
        /// </summary>
        void UnloadInstance(int owner, int index, Vector3 respawnPosition, bool removeFromList = true, bool cleanInventory = true)
        {
            var instanceData = _instances[owner][index];
            if (instanceData.Item2 == null)
            {
                _instances[owner].RemoveAt(index);
                return;
            }

            var trigger = instanceData.Item2.GetComponent<GenerateOnTrigger>();

            var players = Managers.GetManager<PlayersManager>().playersControllers;
            // The ids of connected players let the second loop skip anyone already handled.
            HashSet<ulong> playerServerIds = new();
            foreach (var player in players)
            {
                playerServerIds.Add(player.id);

                if (trigger.IsInsideTriggers(player.transform.position))
                {
                    // The inventories are cleaned before the player dies and respawns at
                    // respawnPosition with the PortalClosed status.
                    if (cleanInventory)
                    {
                        CheckAndRemoveInventoryForGeneratedObjects(player.GetPlayerBackpack().GetInventory());
                        CheckAndRemoveInventoryForGeneratedObjects(player.GetPlayerEquipment().GetInventory());
                    }

                    player.GetPlayerStatus().DieAndRespawn(false, DyingConsequencesHandler.Status.PortalClosed, respawnPosition);
                }
            }

            foreach (var player in Managers.GetManager<SavedDataHandler>().GetLastLoadedPlayerData())
            {
                if (playerServerIds.Contains(player.id))
                    continue;

                if (trigger.IsInsideTriggers(player.GetPlayerPosition()))
                {
                    // Players from the last loaded save who are not connected are not killed.
                    // Their saved position is moved to the first livable position instead.
                    player.playerPosition = DataTreatments.Vector3ToString(PlayerStatus.GetFirstLivablePosition());
                    if (cleanInventory)
                    {
                        CheckAndRemoveInventoryForGeneratedObjects(InventoriesHandler.Instance.GetInventoryById(player.inventoryId));
                        CheckAndRemoveInventoryForGeneratedObjects(InventoriesHandler.Instance.GetInventoryById(player.equipmentId));
                    }
                }
            }

            // removeFromList is passed on to the trigger's own Unload as well.
            trigger.Unload(true, removeFromList);

            if (removeFromList)
            {
                _instances[owner].RemoveAt(index);
            }
        }

        /// <summary>
        /// Does nothing when the dying-consequences setting is None. Otherwise it removes every
        /// item whose id any tracked instance reports as generated by it.
        /// </summary>
        void CheckAndRemoveInventoryForGeneratedObjects(Inventory inventory)
        {
            if ((Managers.GetManager<GameSettingsHandler>() != null) && (Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings() != null) && (Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetDyingConsequences() == DataConfig.GameSettingDyingConsequences.None))
                return;

            var worldObjects = inventory.GetInsideWorldObjects();
            // Walks from the end, so removals cannot shift entries that are still to be visited.
            for (int i = worldObjects.Count - 1; i >= 0; i--)
            {
                if (IsGeneratedByAnInstance(worldObjects[i].GetId()))
                {
                    InventoriesHandler.Instance.RemoveItemFromInventory(worldObjects[i], inventory);
                }
            }
        }

        IEnumerator CheckIsReady()
        {
            // The counter is first read two frames after the local player started; then the loop
            // waits until it reaches zero.
            for(int i = 0; i < 2; ++i)
            {
                yield return null;
            }

            while (_generatingCount > 0)
            {
                yield return null;
            }

            IsReady = true;
        }

        /// <summary>
        /// Linear scan over every owner and instance, skipping destroyed objects.
        /// </summary>
        public bool IsGeneratedByAnInstance(int id)
        {
            foreach(var instance in _instances)
            {
                foreach (var instanceData in instance.Value)
                {
                    if (instanceData.Item2 != null && instanceData.Item2.GetComponent<GenerateOnTrigger>().IsGeneratedByThisInstance(id))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// By default, owner 0 (scene-placed instances) is skipped, so only the other owners'
        /// instances count.
        /// </summary>
        public bool IsInsideAnInstance(Vector3 position, bool onlyTemporaryInstances = true)
        {
            foreach (var instance in _instances)
            {
                if (onlyTemporaryInstances && instance.Key == 0)
                    continue;

                foreach (var instanceData in instance.Value)
                {
                    if (instanceData.Item2 != null && instanceData.Item2.GetComponent<GenerateOnTrigger>().IsInsideTriggers(position))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The break exits only the inner loop, so the id goes to the first containing instance of
        /// each owner's list, and it can be recorded under several owners.
        /// </summary>
        public void CheckIfDroppedObjectIsInsideAnInstance(WorldObject wo)
        {
            foreach (var instance in _instances)
            {
                foreach (var instanceData in instance.Value)
                {
                    if (instanceData.Item2 == null)
                        continue;
                    var trigger = instanceData.Item2.GetComponent<GenerateOnTrigger>();
                    if (trigger.IsInsideTriggers(wo.GetPosition()))
                    {
                        trigger.GetDroppedNetworkObjectIds().Add(wo.GetId());
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only the owner's first instance generates the props. If the owner has no list, the
        /// indexer throws.
        /// </summary>
        public void GenerateRandomPropsFromRoot(int owner, GameObject root, ref Unity.Mathematics.Random random)
        {
            if (_instances[owner].Count > 0 && _instances[owner][0].Item2 != null) // We suppose that randomize props aren't inside instances with chest or other instance specific stuff
            {
                _instances[owner][0].Item2.GetComponent<GenerateOnTrigger>().GenerateExternalProps(root, ref random);
            }
        }

        /// <summary>
        /// difficulty is matched against the requested level in LoadInstance; type is not read
        /// anywhere here.
        /// </summary>
        [Serializable]
        struct GeneratorData
        {
            public GameObject generator;
            public int difficulty;
            public int type;
        }

        public List<JsonableProceduralInstance> SerializeInstances()
        {
            // Joins the ids with commas in the set's enumeration order, for example {4, 7, 9}
            // becomes "4,7,9". An empty set gives an empty string.
            string GetListToString(HashSet<int> list)
            {
                string retVal = string.Empty;
                bool isFirst = true;
                foreach (int id in list)
                {
                    if (!isFirst)
                        retVal += ",";
                    isFirst = false;
                    retVal += id.ToString();
                }
                return retVal;
            }

            List<JsonableProceduralInstance> instancesData = new();

            foreach (var instance in _instances)
            {
                foreach (var instanceData in instance.Value)
                {
                    if (instanceData.Item2 == null)
                        continue;
                    var triggerData = instanceData.Item2.GetComponent<GenerateOnTrigger>();

                    // Each record holds the owner key, prefab index, seed, generated flag,
                    // generated and dropped id lists, position and rotation.
                    instancesData.Add(new JsonableProceduralInstance(instance.Key, instanceData.Item1, triggerData.GetSeed(), triggerData.GetHasGeneratedWorldObjects(), GetListToString(triggerData.GetGeneratedNetworkObjectIds()), GetListToString(triggerData.GetDroppedNetworkObjectIds()), DataTreatments.Vector3ToString(triggerData.transform.position), DataTreatments.QuaternionToString(triggerData.transform.rotation)));
                }
            }

            return instancesData;
        }

        public void DeserializeInstances(List<JsonableProceduralInstance> instancesData)
        {
            bool needsRecleanup = false;
            foreach (var instanceData in instancesData)
            {
                // Records whose prefab index is outside the array are skipped without notice.
                if (_generators.Length > instanceData.index)
                {
                    var instance = Instantiate(_generators[instanceData.index].generator, DataTreatments.StringToVector3(instanceData.pos), DataTreatments.StringToQuaternion(instanceData.rot));
                    var trigger = instance.GetComponent<GenerateOnTrigger>();
                    trigger.GetComponent<NetworkObject>().Spawn(true);                    
                    trigger.InitGeneratedNetworkObjects(instanceData.woIdsGenerated, instanceData.wrecksWOGenerated);
                    trigger.InitDroppedNetworkObjects(instanceData.woIdsDropped);
                    trigger.SetSeed(instanceData.seed);
                    // Records saved before version 3 take their owner from the opened world
                    // instance's seed.
                    if (instanceData.version < 3)
                    {
                        // Security if no owner system during saving
                        instanceData.owner = Managers.GetManager<WorldInstanceHandler>().GetOpenedWorldInstanceData().GetSeed();
                    }
                    trigger.SetOwner(instanceData.owner);

                    if (!_instances.ContainsKey(instanceData.owner))
                        _instances[instanceData.owner] = new List<(int, GameObject)>();

                    _instances[instanceData.owner].Add((instanceData.index, instance));

                    // A single record from another generator version triggers the full cleanup
                    // once all records are loaded.
                    if(instanceData.version != GameConfig.proceduralGeneratorsVersion)
                        needsRecleanup = true;
                }
            }

            if (needsRecleanup)
            {
                // Unload and Delete every instance, procedural generator one and cleanup installed objects 

                // Security because next line doesn't delete instance WO
                foreach (var instance in _instances)
                {
                    // Iterates backwards because owner 0 entries are removed while looping. Other
                    // owners' instances are unloaded but stay listed.
                    for (int i = instance.Value.Count - 1; i >= 0; --i)
                    {
                        // Respawn goes to the origin and inventories are left as they are.
                        UnloadInstance(instance.Key, i, Vector3.zero, removeFromList: instance.Key == 0, cleanInventory: false);
                    }
                }

                // The ids are collected first and removed afterwards, because a Dictionary cannot
                // be changed while it is being enumerated.
                var worldObjects = WorldObjectsHandler.Instance.GetAllWorldObjects();
                var group = GroupsHandler.GetGroupViaId(_proceduralInstanceGeneratorGroup.id);
                List<int> woToDelete = new();
                foreach (var wo in worldObjects)
                {
                    if(wo.Value.GetGroup() == group)
                    {
                        woToDelete.Add(wo.Key);
                    }
                }
                foreach (var id in woToDelete)
                {
                    worldObjects.Remove(id);
                }
            }
        }
    }
}
