/*
 * Bootstraps a networked session when the scene loads. Awake sets up localization. Start makes
 * sure a NetworkManager exists, picks the Steam or Unity transport, and then starts either a
 * client or a host. The choice depends on whether a save file name is set, and the host approves
 * connections by comparing version and session id. Then static and saved data load, the metrics
 * and autosave coroutines begin, and a planetIsLoaded handler initialises the planet subsystems.
 * The server runs its setup at once, while clients defer theirs until the local player starts.
 * When a client stops, the game returns to the Intro scene.
 */
using System;
using System.Collections;
using System.Text;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using Random = UnityEngine.Random;


namespace SpaceCraft
{
    /// <summary>
    /// Order -1 runs Awake and Start before scripts at the default order 0.
    /// </summary>
    [DefaultExecutionOrder(-1)]
    public class SessionController : MonoBehaviour
    {
        /// <summary>
        /// 10 minutes, so saves and metrics repeat every 600 s and the hidden autosave starts after
        /// 300 s.
        /// </summary>
        private float _autoSaveIntervalInMin = 10.0f;

        // A persistent network manager prefab for this game.
        public GameObject NetworkManagerPrefab;

        void Awake()
        {
            Localization.SetAvailableLanguages(GameConfig.TranslatedLangages);
            Localization.SetCsvName("LocalizationSpaceCrafter");

            // The stored language option is an index into the identifier list.
            var langageId = GameOptionsUtility.GameOption.Get<GameOptionsUtility.GeneralOption>().language;
            Localization.SetLangage(Localization.GetLangagesIdentifiers()[langageId]);
        }

        private void Start()
        {
            // Everything below relies on Singleton existing once the prefab has been instantiated.
            if (NetworkManager.Singleton == null)
                Instantiate(NetworkManagerPrefab);

            bool steamInitialized = SteamManager.Initialized;

            // Without Steam the Unity transport is swapped in. With Steam the configured transport
            // is left unchanged.
            if (!steamInitialized)
            {
                NetworkManager.Singleton.GetComponent<UnityTransport>().enabled = true;
                NetworkManager.Singleton.GetComponent<Netcode.Transports.SteamNetworkingSocketsTransport>().enabled = false;

                NetworkManager.Singleton.NetworkConfig.NetworkTransport = NetworkManager.Singleton.GetComponent<UnityTransport>();
            }

            // An empty save file name means this instance joins someone else's session.
            if (string.IsNullOrEmpty(Managers.GetManager<SavedDataHandler>().saveFileName))
            {
                //CLIENT
                if (steamInitialized)
                {
                    NetworkManager.Singleton.GetComponent<Netcode.Transports.SteamNetworkingSocketsTransport>().ConnectToSteamID = Managers.GetManager<SavedDataHandler>().hostId;
                }
                else
                {
                    string address = Managers.GetManager<SavedDataHandler>().serverJoinAddress;
                    ushort port = GameConfig.defaultMultiplayerPort;
                    // An address such as "name:7000" yields address "name" and port 7000. A
                    // non-numeric port keeps the default, and because the index must be greater
                    // than 0, a leading ':' is never split.
                    if(address.IndexOf(':') > 0)
                    {
                        port = ushort.TryParse(address.Substring(address.IndexOf(':') + 1), out var parsedPort) ? parsedPort : port;
                        address = address.Substring(0, address.IndexOf(':'));
                    }
                    NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Port = port;
                    NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Address = address;
                }

                // The "version|sessionId" payload is exactly what ApprovalCheck splits and
                // compares on the host.
                NetworkManager.Singleton.NetworkConfig.ConnectionData = Encoding.ASCII.GetBytes($"{Application.version}|{Managers.GetManager<SavedDataHandler>().sessionId}");

                NetworkManager.Singleton.OnClientStopped += ClientDisconnected;
                NetworkManager.Singleton.StartClient();                
            }
            else
            {
                //HOST
                if (!steamInitialized)
                {
                    // An optional JSON Server.conf in the persistent data path supplies the host
                    // name and port. Without it the default port is used.
                    string path = System.IO.Path.Combine(Application.persistentDataPath, "Server.conf");
                    ushort port = GameConfig.defaultMultiplayerPort;

                    if (File.Exists(path))
                    {
                        ServerConfiguration saveData = JsonUtility.FromJson<ServerConfiguration>(File.ReadAllText(path));
                        Managers.GetManager<SavedDataHandler>().localPlayerName = saveData.hostPlayerName;
                        port = saveData.hostPort;
                    }

                    NetworkManager.Singleton.GetComponent<UnityTransport>().ConnectionData.Port = port;
                    // A non-Steam host uses session id 0. A Steam host draws 0 to 9998, since the
                    // upper bound of Random.Range for integers is exclusive.
                    Managers.GetManager<SavedDataHandler>().sessionId = 0;
                }
                else
                {
                    Managers.GetManager<SavedDataHandler>().sessionId = Random.Range(0, 9999);
                }

                NetworkManager.Singleton.NetworkConfig.ConnectionData = Encoding.ASCII.GetBytes($"{Application.version}|{Managers.GetManager<SavedDataHandler>().sessionId}");
                // Only the host installs the approval callback.
                NetworkManager.Singleton.ConnectionApprovalCallback = ApprovalCheck;
                NetworkManager.Singleton.StartHost();
            }

            // Static and saved data load only after the network has started.
            Managers.GetManager<StaticDataHandler>().LoadStaticData();
            Managers.GetManager<SavedDataHandler>().LoadSavedData();
            // Metrics begin once the local player starts. They are sent immediately and then every
            // 600 s.
            Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() => StartCoroutine(CallMetrics(_autoSaveIntervalInMin * 60.0f)));

            if (NetworkManager.Singleton.IsServer)
            {
                // Server only: the regular autosave first fires after 600 s. Invoke, called by
                // method name, starts the hidden one-minute autosave 300 s in.
                StartCoroutine(AutoSave(_autoSaveIntervalInMin * 60.0f));
                Invoke("StartHiddenAutoSave", _autoSaveIntervalInMin * 60.0f / 2.0f);
            }

            Managers.GetManager<PlanetLoader>().planetIsLoaded += () =>
            {
                var planetData = Managers.GetManager<PlanetLoader>().GetPlanetData();
                Managers.GetManager<TutorialHandler>().StartTutorial();
                Managers.GetManager<WaterHandler>().InitWaterVolumes();
                Managers.GetManager<TerrainPerformanceHandler>().InitTerrainsPerformancesHandler();
                Managers.GetManager<EnvironmentUpdater>().InitEnvironmentUpdate();
                Managers.GetManager<AsteroidsHandler>().InitAsteroidsHandler();
                GeneticTraitHandler.Instance.InitAvailableGeneticTraits(planetData.GetAvailableGeneticsTraits());

                Managers.GetManager<MusicsHandler>().InitMusicHandler(planetData.GetPlanetMusicTracks());

                // The server initialises logistics, groups, visuals, evolutionners and weather
                // straight away and frees the player when the local player starts. Clients do all
                // of it in that later callback.
                if (NetworkManager.Singleton.IsServer)
                {
                    Managers.GetManager<LogisticManager>().InitLogistics();
                    Managers.GetManager<GameSettingsHandler>().AddUnlockedGroups();

                    Managers.GetManager<TerrainVisualsHandler>().InitTerrainVisualsHandler();
                    Managers.GetManager<TerraformationEvolutionnersHandler>().AddTerraformationEvolutionners(planetData.GetPlanetEvolutionners());
                    Managers. GetManager<MeteoHandler>().InitMeteoHandler(planetData.GetPlanetMeteoEvents());

                    Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
                    {
                        Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerCanAct().LiberateAfterPlanetLoading();
                    });
                }
                else
                {
                    Managers.GetManager<PlayersManager>().RegisterToLocalPlayerStarted(() =>
                    {
                        Managers.GetManager<TerrainVisualsHandler>().InitTerrainVisualsHandler();
                        Managers.GetManager<TerraformationEvolutionnersHandler>().AddTerraformationEvolutionners(planetData.GetPlanetEvolutionners());
                        Managers.GetManager<MeteoHandler>().InitMeteoHandler(Managers.GetManager<PlanetLoader>().GetPlanetData().GetPlanetMeteoEvents());
                        Managers.GetManager<PlayersManager>().GetActivePlayerController().GetPlayerCanAct().LiberateAfterPlanetLoading();
                    });
                }
            };
        }

        /// <summary>
        /// A payload without a second field gives session id -1, which never matches the 0 or 0 to
        /// 9998 a host sets. The version must match byte for byte, and the reason is a localization
        /// key that the client logs.
        /// </summary>
        private void ApprovalCheck(NetworkManager.ConnectionApprovalRequest request, NetworkManager.ConnectionApprovalResponse response)
        {
            var splitted = Encoding.ASCII.GetString(request.Payload).Split('|');
            var version = splitted[0];
            var sessionId = splitted.Length > 1 && int.TryParse(splitted[1], out var parsedSessionId) ? parsedSessionId : -1;

            response.Approved = string.CompareOrdinal(version, Application.version) == 0 && sessionId == Managers.GetManager<SavedDataHandler>().sessionId;
            if (!response.Approved)
                response.Reason = "MENU_Network_Error_version_mismatch";
            else
                response.CreatePlayerObject = true;

            // Clearing Pending completes the approval within this call.
            response.Pending = false;
        }

        private void OnDestroy()
        {
            if (NetworkManager.Singleton != null)
            {
                NetworkManager.Singleton.OnClientStopped -= ClientDisconnected;
                // Passing false keeps the pending message queue, so queued messages are sent
                // before shutdown.
                NetworkManager.Singleton.Shutdown(false);
            }
        }

        public void ClientDisconnected(bool server)
        {
            // A non-empty disconnect reason is read as a declined approval.
            bool isApprovalDecined = !string.IsNullOrEmpty(NetworkManager.Singleton.DisconnectReason);
            if (isApprovalDecined)
            {
                Debug.Log($"SessionController Error: approval declined reason \"{Localization.GetLocalizedString(NetworkManager.Singleton.DisconnectReason)}\"");
            }

            // client can join a session and maybe search "Intro" is a security
            var introSceneName = "Intro";
            // Loads Intro only when it is not already active, unlocking the cursor and restoring
            // timeScale to 1 first.
            if (string.Compare(SceneManager.GetActiveScene().name, introSceneName) != 0)
            {
                CursorStateManager.SetLockCursorStatus(false);
                Time.timeScale = 1;
                SceneManager.LoadScene(introSceneName);
            }
        }

        /// <summary>
        /// One metrics call happens before the first wait.
        /// </summary>
        IEnumerator CallMetrics(float timeRepeat)
        {
            // yielding a new WaitForSeconds every tick regeneration seems bad for GC
            var wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                Metrics.CallPlayerMetrics();
                yield return wait;
            }
        }

        /// <summary>
        /// A null fileName is passed straight to SaveWorldData. The hidden variant passes the
        /// hidden save identifier.
        /// </summary>
        private IEnumerator AutoSave(float timeRepeat, string fileName = null)
        {
            // yielding a new WaitForSeconds every tick regeneration seems bad for GC
            var wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                yield return wait;
                Managers.GetManager<SavedDataHandler>().SaveWorldData(fileName);
            }
        }
        private void StartHiddenAutoSave()
        {
            StartCoroutine(AutoSave(60.0f, GameConfig.saveHiddenIdentifier));
        }
    }
}
