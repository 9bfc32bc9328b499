/*
 * During the prologue, checks once a second whether the unit tied to prologueTerraformStage has
 * passed that stage's start value, and shows alertHud only while it has. Outside the prologue the
 * HUD is destroyed.
 */
using System.Collections;
using UnityEngine;

namespace SpaceCraft
{
    public class PrologueHandler : MonoBehaviour
    {
        public TerraformStage prologueTerraformStage;
        public GameObject alertHud;
        /// <summary>
        /// Static, so the first instance's lookup is shared by every later instance.
        /// </summary>
        private static WorldUnitsHandler worldUnitsHandler;
        private void Start()
        {
            if (worldUnitsHandler == null)
            {
                worldUnitsHandler = Managers.GetManager<WorldUnitsHandler>();
            }

            if (GameConfig.IsPrologue)
            {
                StartCoroutine(SetAlertDisplay(1f));
            }
            else
            {
                Destroy(alertHud);
            }
        }

        private IEnumerator SetAlertDisplay(float timeRepeat)
        {
            while (true)
            {
                yield return new WaitForSeconds(timeRepeat);
                if (worldUnitsHandler != null && worldUnitsHandler.AreUnitsInited())
                {
                    // The comparison is strictly greater, so a value equal to the start value
                    // keeps the alert hidden.
                    bool displayPrologue = worldUnitsHandler.GetUnit(prologueTerraformStage.GetWorldUnitType()).GetValue() > prologueTerraformStage.GetStageStartValue();
                    alertHud.SetActive(displayPrologue);
                }
            }
        }
    }
}
