using Unity.Netcode;

namespace SpaceCraft
{
    /// <summary>
    /// A machine's growth (0 to 100), kept in its world object and shared with every peer.
    /// </summary>
    public class GrowthProxy : NetworkBehaviour
    {
        private NetworkVariable<float> _growth = new NetworkVariable<float>();

        public override void OnNetworkSpawn()
        {
            if (IsServer)
            {
                InitGrowth();
            }
        }

        public void InitGrowth()
        {
            _growth.Value = GetComponentInParent<WorldObjectAssociated>().GetWorldObject().GetGrowth();
        }

        public float GetGrowth()
        {
            return _growth.Value;
        }

        /// <summary>
        /// By default only the server's call counts; a caller that means it from any peer passes false.
        /// </summary>
        public void SetGrowth(float growth, bool onlyOnServer = true)
        {
            if (onlyOnServer && !IsServer)
            {
                return;
            }
            SetGrowthServerRpc(growth);
        }

        [ServerRpc(RequireOwnership = false)]
        private void SetGrowthServerRpc(float growth)
        {
            _growth.Value = growth;
            GetComponentInParent<WorldObjectAssociated>().GetWorldObject().SetGrowth(growth);
        }
    }
}
