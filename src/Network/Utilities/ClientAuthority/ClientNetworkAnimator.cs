/*
 * Animator sync component whose OnIsServerAuthoritative returns false, so the owning client, not
 * the server, drives animation state.
 */
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft.Network.Utilities.ClientAuthority
{
    [DisallowMultipleComponent]
    public class ClientNetworkAnimator : Unity.Netcode.Components.NetworkAnimator
    {
        protected override bool OnIsServerAuthoritative()
        {
            return false;
        }
    }
}
