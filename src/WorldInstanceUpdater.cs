using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// A portal generator's on/off buttons: on opens its portal into the world instance, with a way back at the instance's
    /// player spawn; off closes it.
    /// </summary>
    public class WorldInstanceUpdater : MonoBehaviour
    {
        public UiOnOffButtons uiOnOffButtons;

        private void Start()
        {
            uiOnOffButtons.SetStatusOfOnOffButtons(false);
            uiOnOffButtons.uiOnOffButtonsClick += OnClickOnOffButtons;
        }

        private void OnClickOnOffButtons(bool isOn)
        {
            MachinePortalGenerator machinePortalGenerator = GetComponent<MachinePortalGenerator>();
            if (!isOn)
            {
                machinePortalGenerator.ClosePortal();
                return;
            }
            WorldInstanceScene worldInstanceScene = FindFirstObjectByType<WorldInstanceScene>();
            machinePortalGenerator.OpenPortal(worldInstanceScene, worldInstanceScene.playerSpawn, true);
        }
    }
}
