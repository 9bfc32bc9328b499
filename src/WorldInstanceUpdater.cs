using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// A portal generator's on/off buttons: on opens the world instance with a seed, which owns the procedural instance
    /// loaded in it, and opens the portal there, with a way back at the instance's player spawn; off unloads that instance,
    /// sending a player still inside back to the generator's exit, and closes the portal.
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
            WorldInstanceData worldInstanceData = Managers.GetManager<WorldInstanceHandler>().GetOpenedWorldInstanceData();
            if (!isOn)
            {
                if (worldInstanceData.seed != 0)
                {
                    ProceduralInstancesHandler.Instance.UnloadInstances(worldInstanceData.seed, machinePortalGenerator.machinePortal.GetExitPosition().transform.position);
                    worldInstanceData.seed = 0;
                }
                machinePortalGenerator.ClosePortal();
                return;
            }
            WorldInstanceScene worldInstanceScene = FindFirstObjectByType<WorldInstanceScene>();
            if (worldInstanceData.seed == 0)
            {
                // The instance's seed also owns the procedural instance generated in it.
                worldInstanceData.seed = Random.Range(1, int.MaxValue);
                ProceduralInstancesHandler.Instance.LoadInstance(worldInstanceData.seed, worldInstanceScene.transform.position, worldInstanceScene.transform.rotation, 0, worldInstanceData.seed);
            }
            machinePortalGenerator.OpenPortal(worldInstanceScene, worldInstanceScene.playerSpawn, true);
        }
    }
}
