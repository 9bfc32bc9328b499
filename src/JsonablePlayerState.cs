using System;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// A player as the save holds it: where they stand and their backpack and equipment inventories.
    /// </summary>
    [Serializable]
    public class JsonablePlayerState
    {
        public ulong id;
        public string name;
        public string playerPosition;
        public string playerRotation;
        public int inventoryId;
        public int equipmentId;

        public Vector3 GetPlayerPosition() => DataTreatments.StringToVector3(playerPosition);
        public Quaternion GetPlayerRotation() => DataTreatments.StringToQuaternion(playerRotation);
    }
}
