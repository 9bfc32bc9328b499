/*
 * Keeps toShow inactive from Start. It then polls every 0.1 s until world units are initialised
 * and the stage's world unit is strictly above the stage start value, activates toShow once and
 * stops. Nothing here ever hides toShow again.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    public class ShowDependingOnTerraStage : MonoBehaviour
    {
        public TerraformStage terraformStage;
        public GameObject toShow;
        /// <summary>
        /// Static, so every instance shares the cached manager.
        /// </summary>
        private static WorldUnitsHandler worldUnitsHandler;
       

        private void Start()
        {
            toShow.SetActive(false);
            StartCoroutine(TryToShow(0.1f));
        }


        public IEnumerator TryToShow(float timeRepeat)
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
                    if (worldUnitsHandler.GetUnit(terraformStage.GetWorldUnitType()).GetValue() > terraformStage.GetStageStartValue())
                    {
                        toShow.SetActive(true);
                        // Leaving the loop ends the coroutine, so the check never runs again.
                        break;
                    }
                }

                yield return wait;
            }

        }
    }
}
