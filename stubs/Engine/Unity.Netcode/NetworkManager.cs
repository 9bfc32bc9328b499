// Stand-in for Netcode for GameObjects: NetworkManager as a local host (this process is server and client 0; a client finds no host and fails once the transport's connect attempts run out).
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace Unity.Netcode
{
    public abstract class NetworkTransport : MonoBehaviour { }

    [Serializable]
    public class NetworkConfig
    {
        public GameObject PlayerPrefab;
        public bool ConnectionApproval;
        public NetworkTransport NetworkTransport;
        [NonSerialized] public byte[] ConnectionData = new byte[0];
    }

    public class NetworkClient
    {
        public ulong ClientId;
        public NetworkObject PlayerObject;
    }

    public class NetworkSpawnManager
    {
        public readonly Dictionary<ulong, NetworkObject> SpawnedObjects = new Dictionary<ulong, NetworkObject>();
        public readonly HashSet<NetworkObject> SpawnedObjectsList = new HashSet<NetworkObject>();
        internal ulong NextId = 1;
    }

    public class NotServerException : Exception { public NotServerException(string message) : base(message) { } }
    public class NotListeningException : Exception { public NotListeningException(string message) : base(message) { } }

    public class NetworkManager : MonoBehaviour
    {
        public const ulong ServerClientId = 0;
        public static NetworkManager Singleton { get; private set; }

        public class ConnectionApprovalRequest
        {
            public ulong ClientNetworkId;
            public byte[] Payload;
        }

        public class ConnectionApprovalResponse
        {
            public bool Approved;
            public bool CreatePlayerObject;
            public Vector3? Position;
            public Quaternion? Rotation;
            public bool Pending;
            public string Reason;
        }

        public NetworkConfig NetworkConfig = new NetworkConfig();
        public Action<ConnectionApprovalRequest, ConnectionApprovalResponse> ConnectionApprovalCallback;
        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;
        public event Action OnServerStarted;
        public event Action OnClientStarted;
        public event Action<bool> OnServerStopped;
        public event Action<bool> OnClientStopped;

        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost { get; private set; }
        public bool IsListening { get; private set; }
        public bool ShutdownInProgress { get; private set; }
        public ulong LocalClientId { get; private set; }
        public string DisconnectReason { get; private set; } = string.Empty;
        public NetworkSpawnManager SpawnManager { get; private set; } = new NetworkSpawnManager();

        readonly Dictionary<ulong, NetworkClient> _clients = new Dictionary<ulong, NetworkClient>();
        readonly List<ulong> _clientIds = new List<ulong>();
        public IReadOnlyDictionary<ulong, NetworkClient> ConnectedClients => _clients;
        public IReadOnlyList<ulong> ConnectedClientsIds => _clientIds;

        static NetworkManager()
        {
            EngineLoop.OnReset += () => Singleton = null;
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (Singleton != null && Singleton.IsServer)
                    Singleton.SpawnSceneObjects(scene);
            };
        }

        void Awake() => SetSingleton();

        void OnEnable()
        {
            SetSingleton();
            if (transform.parent == null)
                DontDestroyOnLoad(gameObject);
        }

        void SetSingleton()
        {
            if (Singleton == null)
                Singleton = this;
        }

        void OnDestroy()
        {
            if (IsListening)
                Shutdown(true);
            if (Singleton == this)
                Singleton = null;
        }

        bool Begin(bool server, bool client)
        {
            if (IsListening)
            {
                Debug.LogWarning("[Netcode] Cannot start: the NetworkManager is already listening.");
                return false;
            }
            IsServer = server;
            IsClient = client;
            IsHost = server && client;
            IsListening = true;
            LocalClientId = ServerClientId;
            DisconnectReason = string.Empty;
            SpawnManager = new NetworkSpawnManager();
            _clients.Clear();
            _clientIds.Clear();
            return true;
        }

        public bool StartHost()
        {
            if (!Begin(true, true))
                return false;
            SpawnSceneObjects();
            var request = new ConnectionApprovalRequest { ClientNetworkId = ServerClientId, Payload = NetworkConfig.ConnectionData };
            var response = new ConnectionApprovalResponse { Approved = true, CreatePlayerObject = NetworkConfig.PlayerPrefab != null };
            if (NetworkConfig.ConnectionApproval && ConnectionApprovalCallback != null)
            {
                response.Approved = false;
                response.CreatePlayerObject = false;
                ConnectionApprovalCallback(request, response);
            }
            if (response.Pending)
                StartCoroutine(WaitApproval(response));
            else
                FinishHostApproval(response);
            return true;
        }

        IEnumerator WaitApproval(ConnectionApprovalResponse response)
        {
            while (response.Pending && IsListening)
                yield return null;
            if (IsListening)
                FinishHostApproval(response);
        }

        void FinishHostApproval(ConnectionApprovalResponse response)
        {
            if (!response.Approved)
            {
                DisconnectReason = response.Reason ?? string.Empty;
                OnClientDisconnectCallback?.Invoke(ServerClientId);
                Shutdown();
                return;
            }
            var client = new NetworkClient { ClientId = ServerClientId };
            _clients[ServerClientId] = client;
            _clientIds.Add(ServerClientId);
            if (response.CreatePlayerObject && NetworkConfig.PlayerPrefab != null)
            {
                var player = Instantiate(NetworkConfig.PlayerPrefab, response.Position ?? Vector3.zero, response.Rotation ?? Quaternion.identity);
                player.GetComponent<NetworkObject>().SpawnAsPlayerObject(ServerClientId);
            }
            OnServerStarted?.Invoke();
            OnClientConnectedCallback?.Invoke(ServerClientId);
            OnClientStarted?.Invoke();
        }

        public bool StartClient()
        {
            if (!Begin(false, true))
                return false;
            OnClientStarted?.Invoke();
            StartCoroutine(FailToConnect());
            return true;
        }

        IEnumerator FailToConnect()
        {
            var transport = (UnityTransport)NetworkConfig.NetworkTransport;
            yield return new WaitForSecondsRealtime(transport.MaxConnectAttempts * transport.ConnectTimeoutMS / 1000f);
            if (!IsListening || IsServer)
                yield break;
            Debug.Log("[Netcode] Client could not connect: the transport's connect attempts ran out.");
            OnClientDisconnectCallback?.Invoke(LocalClientId);
            Shutdown();
        }

        internal void RegisterPlayerObject(ulong clientId, NetworkObject playerObject)
        {
            if (_clients.TryGetValue(clientId, out var client))
                client.PlayerObject = playerObject;
        }

        public void DisconnectClient(ulong clientId) => DisconnectClient(clientId, null);

        public void DisconnectClient(ulong clientId, string reason)
        {
            if (!IsServer)
                throw new NotServerException("Only server can disconnect remote clients. Please use `Shutdown()` instead.");
            if (clientId == ServerClientId)
            {
                Debug.LogWarning("[Netcode] Disconnecting the local server-host client is not allowed. Use NetworkManager.Shutdown instead.");
                return;
            }
            if (!_clients.TryGetValue(clientId, out var client))
                return;
            foreach (var networkObject in new List<NetworkObject>(SpawnManager.SpawnedObjectsList))
                if (networkObject.OwnerClientId == clientId)
                {
                    if (networkObject.IsPlayerObject || !networkObject.DontDestroyWithOwner)
                        networkObject.Despawn(true);
                    else
                        networkObject.ChangeOwnership(ServerClientId);
                }
            _clients.Remove(clientId);
            _clientIds.Remove(clientId);
            OnClientDisconnectCallback?.Invoke(clientId);
        }

        public void Shutdown(bool discardMessageQueue = false)
        {
            if (!IsListening || ShutdownInProgress)
                return;
            ShutdownInProgress = true;
            bool wasServer = IsServer, wasClient = IsClient, wasHost = IsHost;
            foreach (var networkObject in new List<NetworkObject>(SpawnManager.SpawnedObjectsList))
                networkObject.DespawnOnShutdown();
            IsServer = IsClient = IsHost = IsListening = false;
            _clients.Clear();
            _clientIds.Clear();
            ShutdownInProgress = false;
            if (wasClient)
                OnClientStopped?.Invoke(wasHost);
            if (wasServer)
                OnServerStopped?.Invoke(wasHost);
        }

        void SpawnSceneObjects(Scene? scene = null)
        {
            foreach (var networkObject in FindObjectsByType<NetworkObject>(FindObjectsSortMode.None))
                if (!networkObject.IsSpawned && (scene == null || networkObject.gameObject.scene.name == scene.Value.name))
                    networkObject.SpawnInternal(ServerClientId, false, true, false);
        }
    }
}
