using System.Collections.Generic;
using Unity.Netcode;

namespace SpaceCraft
{
    /// <summary>
    /// Relays to every peer the action effects of the ActionnableInteractive below it that the player used.
    /// </summary>
    public class ActionnableInteractiveProxy : NetworkBehaviour
    {
        public void BroadcastToAllClients()
        {
            // The one used is the one the local player acts on: among those aimed at.
            List<ActionnableInteractive> actionnableInteractives = new List<ActionnableInteractive>(GetComponentsInChildren<ActionnableInteractive>());
            foreach (Actionnable actionnable in Managers.GetManager<PlayersManager>().GetActivePlayerController().GetAimController().GetAimedActionnables())
            {
                int index = actionnableInteractives.IndexOf(actionnable.GetComponent<ActionnableInteractive>());
                if (index >= 0)
                {
                    BroadcastServerRpc(index);
                    return;
                }
            }
        }

        [ServerRpc(RequireOwnership = false)]
        private void BroadcastServerRpc(int index)
        {
            PlayActionClientRpc(index);
        }

        [ClientRpc]
        private void PlayActionClientRpc(int index)
        {
            GetComponentsInChildren<ActionnableInteractive>()[index].OnActionInteractive(false);
        }
    }
}
