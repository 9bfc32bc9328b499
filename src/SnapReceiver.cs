using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// A trigger that snap points with one of its identifiers pull onto its first child.
    /// </summary>
    public class SnapReceiver : MonoBehaviour
    {
        public List<DataConfig.SnapsIdentifier> snapsIdentifiers;

        public bool HasSnapIdentifier(DataConfig.SnapsIdentifier snapsIdentifier)
        {
            return snapsIdentifiers.Contains(snapsIdentifier);
        }
    }
}
