using System;
using Unity.Netcode;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// A world object's colour, kept in the world object and shared with every peer. Alpha 0 means
    /// no colour chosen yet.
    /// </summary>
    public class ColorProxy : NetworkBehaviour
    {
        public event Action<Color> OnColorUpdate;

        private NetworkVariable<Color> _color = new NetworkVariable<Color>();

        public override void OnNetworkSpawn()
        {
            _color.OnValueChanged += (previous, current) => OnColorUpdate?.Invoke(current);
            if (IsServer)
            {
                _color.Value = GetComponentInParent<WorldObjectAssociated>().GetWorldObject().GetColor();
            }
        }

        public Color GetColor()
        {
            return _color.Value;
        }

        public void SetColor(Color color)
        {
            SetColorServerRpc(color);
        }

        [ServerRpc(RequireOwnership = false)]
        private void SetColorServerRpc(Color color)
        {
            WorldObject worldObject = GetComponentInParent<WorldObjectAssociated>().GetWorldObject();
            worldObject.SetColor(color);
            // A scene object is saved once its colour changes.
            worldObject.SetDontSaveMe(false);
            _color.Value = color;
        }
    }
}
