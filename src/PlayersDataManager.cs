using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// How many players take part in the session, for the game rules that depend on it.
    /// </summary>
    public class PlayersDataManager : MonoBehaviour
    {
        public static PlayersDataManager Instance;

        private void Awake()
        {
            Instance = this;
        }

        public int GetPlayerDataCount()
        {
            return Managers.GetManager<PlayersManager>().playersControllers.Count;
        }
    }
}
