/*
 * The server turns the saved planet id into a list index, publishes it in a network variable and
 * loads that planet, or disconnects when the id is not found. Clients load whatever index the
 * variable holds when they spawn.
 */
using Unity.Netcode;

namespace SpaceCraft
{
    public class PlanetNetworkLoader : NetworkBehaviour
    {
        private NetworkVariable<short> _planetIndex = new();

        private void Start()
        {
            if (IsServer == false) 
                return;
            var index = 
                Managers.GetManager<PlanetLoader>().planetList
                    .GetPlanetIndex(Managers.GetManager<SavedDataHandler>().GetSavedDataJsonableGameState().planetId);
            if (index >= 0)
            {
                // The index is cast to short, so it must fit in a short.
                _planetIndex.Value = (short)index;
                Managers.GetManager<PlanetLoader>().LoadPlanet(index);
            }
            else
                Managers.GetManager<SessionController>().ClientDisconnected(true);
        }

        public override void OnNetworkSpawn()
        {
            if(IsServer == false)
                Managers.GetManager<PlanetLoader>().LoadPlanet(_planetIndex.Value);
        }
    }
}
