// Stand-in for Netcode for GameObjects: NetworkObject and NetworkBehaviour spawned in place on the local host.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Unity.Netcode
{
    [DisallowMultipleComponent]
    public class NetworkObject : MonoBehaviour
    {
        public bool DontDestroyWithOwner;
        [field: NonSerialized] public bool IsSpawned { get; private set; }
        [field: NonSerialized] public ulong NetworkObjectId { get; private set; }
        [field: NonSerialized] internal ulong OwnerClientId { get; private set; }
        [NonSerialized] bool _isSceneObject;
        NetworkManager NetworkManager => NetworkManager.Singleton;
        public bool IsOwner => NetworkManager != null && OwnerClientId == NetworkManager.LocalClientId;

        /// <summary>
        /// Both Spawn and SpawnWithOwnership ignore destroyWithScene here; in Netcode it decides
        /// whether the object is destroyed when its scene unloads.
        /// </summary>
        public void Spawn(bool destroyWithScene = false) => SpawnInternal(NetworkManager.ServerClientId, false);
        public void SpawnWithOwnership(ulong clientId, bool destroyWithScene = false) => SpawnInternal(clientId, false);

        internal void SpawnInternal(ulong ownerClientId, bool sceneObject)
        {
            var manager = NetworkManager;
            if (manager == null || !manager.IsListening)
                throw new NotListeningException($"{nameof(NetworkManager)} is not listening, start a server or host before spawning objects");
            if (!manager.IsServer)
                throw new NotServerException($"Only server can spawn {nameof(NetworkObject)}s");
            if (IsSpawned)
            {
                Debug.LogError($"[Netcode] {name} is already spawned");
                return;
            }
            IsSpawned = true;
            _isSceneObject = sceneObject;
            OwnerClientId = ownerClientId;
            NetworkObjectId = manager.SpawnManager.NextId++;
            manager.SpawnManager.SpawnedObjects[NetworkObjectId] = this;
            foreach (var behaviour in ChildBehaviours())
                if (behaviour.gameObject.activeInHierarchy)
                    behaviour.OnNetworkSpawn();
        }

        public void Despawn(bool destroy = true)
        {
            if (!IsSpawned)
                throw new SpawnStateException("Object is not spawned");
            if (!NetworkManager.IsServer)
                throw new NotServerException($"Only server can despawn {nameof(NetworkObject)}s");
            DespawnInternal();
            if (destroy)
                Destroy(gameObject);
        }

        internal void DespawnOnShutdown()
        {
            DespawnInternal();
            if (!_isSceneObject)
                Destroy(gameObject);
        }

        void DespawnInternal()
        {
            if (!IsSpawned)
                return;
            if (NetworkManager != null)
                NetworkManager.SpawnManager.SpawnedObjects.Remove(NetworkObjectId);
            IsSpawned = false;
        }

        /// <summary>
        /// Visibility here means spawned and the client connected; Netcode checks the object's own
        /// observer set.
        /// </summary>
        public bool IsNetworkVisibleTo(ulong clientId) => IsSpawned && NetworkManager != null && NetworkManager.ConnectedClientsIds.Contains(clientId);

        List<NetworkBehaviour> ChildBehaviours()
        {
            var list = new List<NetworkBehaviour>();
            foreach (var behaviour in GetComponentsInChildren<NetworkBehaviour>(true))
                if (behaviour.GetComponentInParent<NetworkObject>(true) == this)
                    list.Add(behaviour);
            return list;
        }

        void OnDestroy()
        {
            if (IsSpawned)
                DespawnInternal();
        }
    }

    public class SpawnStateException : Exception { public SpawnStateException(string message) : base(message) { } }

    public abstract class NetworkBehaviour : MonoBehaviour
    {
        [NonSerialized] NetworkObject _networkObject;
        public NetworkObject NetworkObject => _networkObject != null ? _networkObject : (_networkObject = GetComponentInParent<NetworkObject>(true));
        public NetworkManager NetworkManager => NetworkManager.Singleton;
        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool IsClient => NetworkManager != null && NetworkManager.IsClient;
        public bool IsSpawned => NetworkObject != null && NetworkObject.IsSpawned;
        public bool IsOwner => NetworkObject != null && NetworkObject.IsOwner;
        public ulong OwnerClientId => NetworkObject != null ? NetworkObject.OwnerClientId : 0;

        public virtual void OnNetworkSpawn() { }
        public virtual void OnDestroy() { }
    }
}
