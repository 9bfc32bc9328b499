/*
 * Every 0.1 s once world units are initialised, the GameObject is deactivated when hideIfGreater
 * is set and its stage's world unit is above the stage start value, or when hideIfLesser is set
 * and the unit is below it. If neither applies, it is optionally reactivated and polling stops.
 * Deactivating the GameObject halts coroutines running on it, so a hide also ends that run of the
 * loop.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    public class HideDependingOnTerraStage : MonoBehaviour
    {

        public bool hideIfGreater;
        public bool hideIfLesser;
        public TerraformStage terraformStage;
        /// <summary>
        /// Static, so every instance shares the same cached manager after the first successful
        /// lookup.
        /// </summary>
        private static WorldUnitsHandler worldUnitsHandler;

        private void Start()
        {
            StartCoroutine(TryToHide(0.1f));
        }

       
        /// <summary>
        /// showIfNotHidden defaults to false, so the run started from Start never reactivates the
        /// object.
        /// </summary>
        public IEnumerator TryToHide(float timeRepeat,bool showIfNotHidden=false)
        {
            WaitForSeconds wait = new WaitForSeconds(timeRepeat);

            while (true)
            {
                if (worldUnitsHandler == null)
                {
                    worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
                }
                if (worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited())
                {
                    if (hideIfGreater && worldUnitsHandler.GetUnit(terraformStage.GetWorldUnitType()).GetValue() > terraformStage.GetStageStartValue())
                    {
                        gameObject.SetActive(false);
                    }
                    else if (hideIfLesser && worldUnitsHandler.GetUnit(terraformStage.GetWorldUnitType()).GetValue() < terraformStage.GetStageStartValue())
                    {
                        gameObject.SetActive(false);
                    }
                    else
                    {
                        if (showIfNotHidden)
                        {
                            gameObject.SetActive(true);
                        }
                        // Stops every coroutine on this behaviour, including this loop, once the
                        // object is settled as visible.
                        StopAllCoroutines();
                    }
                }
                yield return wait;
            }

        }
    }
}
