/*
 * Watches for newly available unlockable groups and raises a popup for each one. Start schedules
 * LaunchAlertCheck one second later, which fills the list of world units and starts a coroutine
 * that polls every checkEvery seconds. Each pass asks UnlockingHandler for the groups under every
 * unit and remembers any it has not seen before. The first pass only records them, so groups
 * already available at load raise no popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace SpaceCraft
{
    public class AlertUnlockables : MonoBehaviour
    {
        private List<DataConfig.WorldUnitType> worldUnitsToCheck;

        /// <summary>
        /// Seconds between polling passes; it is passed to the coroutine only once, so changing it
        /// after launch has no effect.
        /// </summary>
        private float checkEvery = 2f;
        private List<Group> previouslyKnowUnlockedGroups = new List<Group>();
        /// <summary>
        /// False until the first full pass ends; while false, new groups are recorded without a
        /// popup.
        /// </summary>
        private bool hasInited = false;

        private UnlockingHandler unlockingHandler;

        private void Start()
        {
            unlockingHandler = Managers.GetManager<UnlockingHandler>();
            Invoke("LaunchAlertCheck", 1f);
        }

        private void LaunchAlertCheck()
        {
            worldUnitsToCheck = new List<DataConfig.WorldUnitType> {
                    DataConfig.WorldUnitType.Heat,
                    DataConfig.WorldUnitType.Oxygen,
                    DataConfig.WorldUnitType.Pressure,
                    DataConfig.WorldUnitType.Plants,
                    DataConfig.WorldUnitType.Insects,
                    DataConfig.WorldUnitType.Animals,
                    DataConfig.WorldUnitType.Biomass,
                    DataConfig.WorldUnitType.Terraformation
            };
        
            StartCoroutine(CheckIfNewUnlockableUnlocked(checkEvery));
        }

        private IEnumerator CheckIfNewUnlockableUnlocked(float timeRepeat)
        {
            var wait = new WaitForSeconds(timeRepeat);

            // Polls once per frame until the settings handler and its current settings both exist,
            // since the checks below read them.
            while(Managers.GetManager<GameSettingsHandler>() == null || Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings() == null)
            {
                yield return null;
            }

            // Outside the editor, games with everything unlocked or with free crafting get no
            // alerts at all, and the coroutine ends for good.
            if (!Application.isEditor && Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetEverythingUnlocked()) yield break;
            if (!Application.isEditor && Managers.GetManager<GameSettingsHandler>().GetCurrentGameSettings().GetFreeCraft()) yield break;

            while(true)
            {
                foreach (DataConfig.WorldUnitType wut in worldUnitsToCheck)
                {
                    foreach (Group group in unlockingHandler.GetUnlockableGroupsUnderUnit(wut))
                    {
                        if (!previouslyKnowUnlockedGroups.Contains(group))
                        {
                            if (hasInited) Managers.GetManager<PopupsHandler>().PopNewUnlockable(group, false);
                            previouslyKnowUnlockedGroups.Add(group);
                        }
                    }
                }
                hasInited = true;


                yield return wait;
            }
        }

        public void TotallyStopAlerts()
        {
            StopAllCoroutines();
        }
    }
}
