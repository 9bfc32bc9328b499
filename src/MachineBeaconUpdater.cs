using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Shows a machine's beacon unless beacons are hidden (a player's visual toggle).
    /// </summary>
    public class MachineBeaconUpdater : MonoBehaviour
    {
        public static bool HideBeacons;
        public GameObject beacon;

        private void Update()
        {
            if (beacon.activeSelf == HideBeacons)
            {
                beacon.SetActive(!HideBeacons);
            }
        }
    }
}
