/*
 * Mirrors an integer setting of the parent world object on every peer. On spawn, the server seeds
 * a network variable from the world object. A change from any peer goes through a server RPC that
 * writes both the world object and the variable. Every peer then hears the new value through
 * OnSettingUpdate.
 */
using System;
using Unity.Netcode;

namespace SpaceCraft
{
    /// <summary>
    /// A world object's setting (a state index), kept in the world object and shared with every peer.
    /// </summary>
    public class SettingProxy : NetworkBehaviour
    {
        public event Action<int> OnSettingUpdate;

        private NetworkVariable<int> _setting = new NetworkVariable<int>();

        public override void OnNetworkSpawn()
        {
            _setting.OnValueChanged += (previous, current) => OnSettingUpdate?.Invoke(current);
            // Only the server may write the variable, so clients wait for the value it sends.
            if (IsServer)
            {
                _setting.Value = GetComponentInParent<WorldObjectAssociated>().GetWorldObject().GetSetting();
            }
        }

        public int GetSetting()
        {
            return _setting.Value;
        }

        public void SetSetting(int setting)
        {
            SetSettingServerRpc(setting);
        }

        [ServerRpc(RequireOwnership = false)]
        private void SetSettingServerRpc(int setting)
        {
            GetComponentInParent<WorldObjectAssociated>().GetWorldObject().SetSetting(setting);
            _setting.Value = setting;
        }
    }
}
