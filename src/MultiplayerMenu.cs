/*
 * Joins a server by address. Start refills the name and server fields from PlayerPrefs. Join
 * stores the inputs back, hides this menu, and passes the name, the address and session id zero to
 * SavedDataHandler before starting an empty-named save selection.
 */
using TMPro;
using UnityEngine;

namespace SpaceCraft
{
    public class MultiplayerMenu : MonoBehaviour
    {
        const string _prefsName="Multiplayer.PlayerName";
        const string _prefsServer="Multiplayer.ServerAddress";
        
        public TMP_InputField playerName;
        public TMP_InputField server;
        public SaveFilesSelector saveFileSelector;

        void Start()
        {
            var prefsName=PlayerPrefs.GetString(_prefsName);
            var prefsServer=PlayerPrefs.GetString(_prefsServer);
            if (!string.IsNullOrEmpty(prefsName))
            {
                playerName.text=prefsName;
            }
            if (!string.IsNullOrEmpty(prefsServer))
            {
                server.text=prefsServer;
            }
        }

        public void Join()
        {
            var trimServer=server.text.Trim();
            // Only the server address is trimmed, so a name made of spaces passes this check and
            // is stored as typed.
            if (!string.IsNullOrEmpty(playerName.text) && !string.IsNullOrEmpty(trimServer))
            {
                PlayerPrefs.SetString(_prefsName, playerName.text);
                PlayerPrefs.SetString(_prefsServer, trimServer);
                gameObject.SetActive(false);
                Managers.GetManager<SavedDataHandler>().localPlayerName=playerName.text;
                Managers.GetManager<SavedDataHandler>().serverJoinAddress=trimServer;
                Managers.GetManager<SavedDataHandler>().sessionId=0;
                // The handler fields are set before this call, so the selection below sees the new
                // values.
                saveFileSelector.SelectedSaveFile("");
            }
        }
    }
}
