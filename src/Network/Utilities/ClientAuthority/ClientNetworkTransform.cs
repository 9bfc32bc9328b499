/*
 * Transform sync component whose OnIsServerAuthoritative returns false, so the owning client, not
 * the server, drives transform state.
 */
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft.Network.Utilities.ClientAuthority
{
    [DisallowMultipleComponent]
    public class ClientNetworkTransform : Unity.Netcode.Components.NetworkTransform
    {
        protected override bool OnIsServerAuthoritative()
        {
            return false;
        }
    }
}
