/*
 * Mirrors the parent world object's text on every peer. On spawn, the server seeds a
 * fixed-capacity network string from the world object. A change from any peer goes through a
 * server RPC that writes both the world object and the variable. Every peer then hears the new
 * text through OnTextUpdate.
 */
using System;
using Unity.Collections;
using Unity.Netcode;

namespace SpaceCraft
{
    /// <summary>
    /// A world object's text, kept in the world object and shared with every peer.
    /// </summary>
    public class TextProxy : NetworkBehaviour
    {
        public event Action<string> OnTextUpdate;

        /// <summary>
        /// A fixed-size string type, so it can live in a NetworkVariable; its capacity bounds the
        /// shared text.
        /// </summary>
        private NetworkVariable<FixedString4096Bytes> _text = new NetworkVariable<FixedString4096Bytes>();

        public override void OnNetworkSpawn()
        {
            _text.OnValueChanged += (previous, current) => OnTextUpdate?.Invoke(current.ToString());
            if (IsServer)
            {
                _text.Value = GetComponentInParent<WorldObjectAssociated>().GetWorldObject().GetText();
            }
        }

        public string GetText()
        {
            return _text.Value.ToString();
        }

        public void SetText(string text)
        {
            SetTextServerRpc(text);
        }

        [ServerRpc(RequireOwnership = false)]
        private void SetTextServerRpc(string text)
        {
            GetComponentInParent<WorldObjectAssociated>().GetWorldObject().SetText(text);
            _text.Value = text;
        }
    }
}
