/*
 * Exercises the game's outward network paths from the menu: a client join that times out and falls
 * back to the intro scene, an HTTP newsletter subscription, and the metrics request sent when a
 * session loads. The two HTTP tests point the static GameConfig URLs at a StandInServer on a free
 * local port and read what it received through Request, which runs game frames while it waits. The
 * class captures those URLs when it is constructed, and Dispose writes them back, so one test's
 * port never leaks into the next. Each test calls Game.Reset before it starts the intro.
 */
using System;
using SpaceCraft.Example;
using SpaceCraft.Servers;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace SpaceCraft.Tests
{
    /// <summary>
    /// What reaches out of the machine: joining a game from the menu, the newsletter form and the
    /// session's metrics, against the stand-in transport and the stand-in servers on 127.0.0.1.
    /// </summary>
    public class NetworkTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so these fields hold the URLs as they were
        /// before that test changed them.
        /// </summary>
        readonly string _newsletterUrl = GameConfig.newsletterUrl;
        readonly string _metricsUrl = GameConfig.metricsUrl;

        /// <summary>
        /// xUnit calls Dispose after each test, even a failing one, so both URLs are restored and
        /// are never left pointing at a closed local port.
        /// </summary>
        public void Dispose()
        {
            GameConfig.newsletterUrl = _newsletterUrl;
            GameConfig.metricsUrl = _metricsUrl;
        }

        /// <summary>
        /// Transform.Find returns null for a wrong path, and the GetComponent call on it then
        /// throws.
        /// </summary>
        static TMP_InputField Input(GameObject parent, string path) => parent.transform.Find(path).GetComponent<TMP_InputField>();

        /// <summary>The request's path and query as the server got them, unescaped.</summary>
        static string Request(StandInServer server, int index)
        {
            // Waits for at least index + 1 requests for up to 20 seconds, passing a callback that
            // advances one game frame so the game's request can progress. The test fails here if
            // the request never arrives.
            Assert.True(server.WaitForRequest(index + 1, TimeSpan.FromSeconds(20), () => Game.Frames(1)));
            // Received holds the request lines as escaped text, so unescaping lets the asserts
            // compare the mail's @ literally.
            return Uri.UnescapeDataString(server.Received[index]);
        }

        [Fact]
        public void JoiningByAddressWithNoHostReturnsToTheMenu()
        {
            Game.Reset();
            Intro intro = StartIntro();
            Act("click ButtonMultiplayer", "click PlayerNameInput", "type Ada", "click ServerInput", "type  127.0.0.1:7780 ", "click ButtonJoin");
            Assert.Equal(GameConfig.mainSceneName, SceneManager.GetActiveScene().name);
            Game.Frames(1);
            Assert.True(NetworkManager.Singleton.IsClient);
            // No host listens on 7780. The client is still in the main scene after the first 55
            // seconds and is expected back at the intro only after ten more, so the give-up point
            // lies between 55 and 65 seconds.
            Seconds(55, 1f);
            Assert.Equal(GameConfig.mainSceneName, SceneManager.GetActiveScene().name);
            Seconds(10, 1f);

            Assert.Equal("Intro", SceneManager.GetActiveScene().name);
            // Falling back after a timeout sets neither a disconnect reason nor an error message.
            Assert.Equal("", NetworkManager.Singleton.DisconnectReason);
            Assert.Equal("", GameObject.Find("ErrorText").GetComponent<TMP_Text>().text);
            // The intro scene was loaded again, so the earlier Intro reference belongs to a
            // destroyed scene and must be looked up afresh.
            intro = Find<Intro>();
            Act("click ButtonMultiplayer");
            Game.Frames(1);
            // The name and server typed before the timeout are remembered across the scene change.
            Assert.Equal("Ada", Input(intro.multiplayerMenu, "PlayerNameInput").text);
            Assert.Equal("127.0.0.1:7780", Input(intro.multiplayerMenu, "ServerInput").text);

            // Joining by code goes through Steam, which is not here: its panel stays hidden.
            Act("click Back", "click Play");
            Assert.False(intro.saveFileSelector.joinContainer.activeInHierarchy);

            // A port that is no number: the client starts on the default port.
            Act("click Back", "click ButtonMultiplayer", "click ServerInput", "type 127.0.0.1:77x80", "click ButtonJoin");
            Game.Frames(1);
            Assert.True(NetworkManager.Singleton.IsClient);
            var connection = NetworkManager.Singleton.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().ConnectionData;
            // Only the port falls back: 77x80 is not a number, so the transport keeps the address
            // and takes GameConfig.defaultMultiplayerPort.
            Assert.Equal(("127.0.0.1", GameConfig.defaultMultiplayerPort), (connection.Address, connection.Port));
        }

        [Fact]
        public void TheNewsletterFormSendsTheMail()
        {
            using StandInServer server = new StandInServer("newsletter", StandInServer.FreePort()).Start();
            // The game appends the typed mail straight after this URL, as the request check below
            // shows, so the URL must end with mail=.
            GameConfig.newsletterUrl = "http://127.0.0.1:" + server.Port + "/subscribe?mail=";
            Game.Reset();
            GameObject newsletter = StartIntro().transform.Find("Newsletter").gameObject;

            Act("click EmailInput", "type ada@example.com");
            Act("click Subscribe");

            // Only the prefix is fixed, because the game adds a source parameter whose value is
            // not checked.
            Assert.StartsWith("GET /subscribe?mail=ada@example.com&source=", Request(server, 0));
            // Once the request is sent, the Thanks panel shows its message and the Form is hidden.
            Assert.True(newsletter.transform.Find("Thanks").gameObject.activeSelf);
            Assert.Equal("Thank you for subscribing!", newsletter.transform.Find("Thanks").GetComponent<TMP_Text>().text);
            Assert.False(newsletter.transform.Find("Form").gameObject.activeSelf);
        }

        [Fact]
        public void TheSessionSendsItsMetrics()
        {
            using StandInServer server = new StandInServer("metrics", StandInServer.FreePort()).Start();
            // The first request starts with /metrics/&uId=, so the game appends its parameters
            // directly after this URL, each beginning with &.
            GameConfig.metricsUrl = "http://127.0.0.1:" + server.Port + "/metrics/";
            Game.Reset();
            Intro intro = StartIntro();
            CreateSave(intro);
            // Loading the created save starts the session, which sends the first metrics request
            // with no further call.
            ClickLoad(intro, "Standard-1");

            string first = Request(server, 0);
            Assert.StartsWith("GET /metrics/&uId=" + SystemInfo.deviceUniqueIdentifier + "&", first);
            Assert.Contains("&v=" + Application.version + "&", first);
            Assert.Contains("&project=" + MetricsData.project + "&", first);
            Assert.Contains("&crafts=" + CraftManager.GetTotalCraftedObjects(), first);
            // Nothing is built between that request and this read, so the live count must equal
            // the reported one.
            int constructions = WorldObjectsHandler.Instance.GetConstructedWorldObjects().Count;
            Assert.Contains("&constructions=" + constructions + "&", first);

            // Placing one Container1 adds one construction. Calling CallPlayerMetrics directly
            // sends a second request, read as index 1, which must carry constructions + 1.
            WorldObjectsHandler.Instance.CreateAndInstantiateWorldObject(GroupsHandler.GetGroupViaId("Container1"), new Vector3(5, 0, 7), Quaternion.identity);
            Metrics.CallPlayerMetrics();
            Assert.Contains("&constructions=" + (constructions + 1) + "&", Request(server, 1));
        }
    }
}
