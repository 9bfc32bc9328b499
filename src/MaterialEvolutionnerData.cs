/*
 * An evolution asset that writes one float property, named by valueToChangeName, to every listed
 * material. The value is lerped from startValue to stopValue as progress moves from 0 to 1, and
 * unchanged progress is skipped. SetOriginalValues reads the first material's value, and
 * ResetToOriginalValues writes that one value back to all of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    [CreateAssetMenu(fileName = "MaterialEvolutionData", menuName = "Planet Crafter/MaterialEvolutionData", order = 0)]
    public class MaterialEvolutionnerData : TerraformationEvolutionnerData
    {
        public string valueToChangeName;
        public List<Material> materials;
        public float startValue;
        public float stopValue;

        private float originalValue;

        public override void SetEvolutionnerLerpValue(float lerpValue)
        {
            if (IsLerpValueTheSameAsBefore(lerpValue))
            {
                return;
            }
            
            ChangeMaterialValue(lerpValue);
            // The base call records lerpValue, so the next identical value is skipped.
            base.SetEvolutionnerLerpValue(lerpValue);
        }

        private void ChangeMaterialValue(float lerpValue)
        {
            // For example, startValue 0, stopValue 2 and lerpValue 0.25 set 0.5.
            float valueToSet = Mathf.Lerp(startValue, stopValue, lerpValue);
            SetFloatOnMaterials(valueToSet);
        }

        private void SetFloatOnMaterials(float value)
        {
            foreach (Material material in materials)
            {
                material.SetFloat(valueToChangeName, value);
            }
        }

        public override void SetOriginalValues()
        {
            
            // Reads only materials[0], so the list must not be empty. On reset, every material
            // gets this single value.
            originalValue = materials[0].GetFloat(valueToChangeName);
           
        }

        public override void ResetToOriginalValues()
        {
            SetFloatOnMaterials(originalValue);
        }
    }
}
