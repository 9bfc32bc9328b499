/*
 * Deactivates its whole GameObject when the player is farther than disableIfPlayerIsFarerThan, and
 * reactivates it once the player is back in range.
 */
using UnityEngine;
namespace SpaceCraft
{
    public class PerformancerDisableIfFarAway : Performancer
    {
        public float disableIfPlayerIsFarerThan = 50;

        public override void CheckPerformancerConditions()
        {
            if (playerMainController == null)
                return;

            bool isFar = Vector3.Distance(playerMainController.gameObject.transform.position, gameObject.transform.position) > disableIfPlayerIsFarerThan;

            // An inactive object stays registered, because only OnDestroy unregisters it, so later
            // checks can reactivate it.
            gameObject.SetActive(!isFar);
        }
    }
}
