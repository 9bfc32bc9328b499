/*
 * Shows the listed objects while the machine is growing and hides them otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class MachineGrowerInteractive : MonoBehaviour
    {
        public List<GameObject> toShowOnGrowing; 

        /// <summary>
        /// Every listed object takes the same active state.
        /// </summary>
        public void SetGrowingStatus(bool isGrowing)
        {
            foreach (GameObject go in toShowOnGrowing)
            {
                go.SetActive(isGrowing);
            }
        }
    }
}
