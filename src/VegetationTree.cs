using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// A tree model whose grown parts (leaves, fruits) show once it is big enough.
    /// </summary>
    public class VegetationTree : MonoBehaviour
    {
        public List<GameObject> partsShownWhenGrown;
        public float scaleToShowParts = 1;

        public void UpdateConditions()
        {
            bool isGrown = transform.lossyScale.x >= scaleToShowParts;
            foreach (GameObject part in partsShownWhenGrown)
            {
                part.SetActive(isGrown);
            }
        }
    }
}
