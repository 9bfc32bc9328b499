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

    public class NetworkSpawnManager
    {
        public readonly Dictionary<ulong, NetworkObject> SpawnedObjects = new Dictionary<ulong, NetworkObject>();
        internal ulong NextId = 1;
    }

    public class NotServerException : Exception { public NotServerException(string message) : base(message) { } }
    public class NotListeningException : Exception { public NotListeningException(string message) : base(message) { } }

    public class NetworkManager : MonoBehaviour
    {
        internal const ulong ServerClientId = 0;
        public static NetworkManager Singleton { get; private set; }

        public class ConnectionApprovalRequest
        {
            public byte[] Payload;
        }

        public class ConnectionApprovalResponse
        {
            public bool Approved;
            public bool CreatePlayerObject;
            public bool Pending;
            public string Reason;
        }

        public NetworkConfig NetworkConfig = new NetworkConfig();
        public Action<ConnectionApprovalRequest, ConnectionApprovalResponse> ConnectionApprovalCallback;
        public event Action<bool> OnClientStopped;

        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost { get; private set; }
        public bool IsListening { get; private set; }
        public ulong LocalClientId { get; private set; }
        public string DisconnectReason { get; private set; } = string.Empty;
        public NetworkSpawnManager SpawnManager { get; private set; } = new NetworkSpawnManager();

        readonly List<ulong> _clientIds = new List<ulong>();
        bool _shutdownInProgress;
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
            _clientIds.Clear();
            return true;
        }

        public bool StartHost()
        {
            if (!Begin(true, true))
                return false;
            SpawnSceneObjects();
            var request = new ConnectionApprovalRequest { Payload = NetworkConfig.ConnectionData };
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
                Shutdown();
                return;
            }
            _clientIds.Add(ServerClientId);
            if (response.CreatePlayerObject && NetworkConfig.PlayerPrefab != null)
                Instantiate(NetworkConfig.PlayerPrefab).GetComponent<NetworkObject>().SpawnInternal(ServerClientId, false);
        }

        public bool StartClient()
        {
            if (!Begin(false, true))
                return false;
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
            Shutdown();
        }

        /// <summary>
        /// Apart from the server check and the warning for the host's own id, nothing is
        /// disconnected in this stub, unlike Netcode, which drops the client and raises its
        /// disconnect callbacks.
        /// </summary>
        public void DisconnectClient(ulong clientId)
        {
            if (!IsServer)
                throw new NotServerException("Only server can disconnect remote clients. Please use `Shutdown()` instead.");
            if (clientId == ServerClientId)
                Debug.LogWarning("[Netcode] Disconnecting the local server-host client is not allowed. Use NetworkManager.Shutdown instead.");
        }

        /// <summary>
        /// Shutdown completes at once here: objects are despawned and OnClientStopped fires before
        /// the call returns, and discardMessageQueue is ignored, whereas Netcode only flags the
        /// shutdown and finishes it later in the frame.
        /// </summary>
        public void Shutdown(bool discardMessageQueue = false)
        {
            if (!IsListening || _shutdownInProgress)
                return;
            _shutdownInProgress = true;
            bool wasClient = IsClient, wasHost = IsHost;
            foreach (var networkObject in new List<NetworkObject>(SpawnManager.SpawnedObjects.Values))
                networkObject.DespawnOnShutdown();
            IsServer = IsClient = IsHost = IsListening = false;
            _clientIds.Clear();
            _shutdownInProgress = false;
            if (wasClient)
                OnClientStopped?.Invoke(wasHost);
        }

        void SpawnSceneObjects(Scene? scene = null)
        {
            foreach (var networkObject in FindObjectsByType<NetworkObject>(FindObjectsSortMode.None))
                if (!networkObject.IsSpawned && (scene == null || networkObject.gameObject.scene.name == scene.Value.name))
                    networkObject.SpawnInternal(ServerClientId, true);
        }
    }
}
