/*
 * Switches the multitool light by tier, keeping at most one of the three light objects active.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class MultiToolLight : MonoBehaviour
    {
        public GameObject toolLightT1, toolLightT2, toolLightT3;

        public void SetLightStatus(bool isOn, int lightTier)
        {
            // All three lights are switched off first, so a tier change never leaves two lights
            // on.
            toolLightT1.SetActive(false);
            toolLightT2.SetActive(false);
            toolLightT3.SetActive(false);
            if (lightTier == 2)
            {
                toolLightT2.SetActive(isOn);
                return;
            }
            if (lightTier == 3)
            {
                toolLightT3.SetActive(isOn);
                return;
            }
            // Any tier other than 2 or 3, including 0, falls back to the tier 1 light.
            toolLightT1.SetActive(isOn);
        }
    }
}
