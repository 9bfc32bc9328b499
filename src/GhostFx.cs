/*
 * Plays a dissolve effect on an object by swapping every MeshRenderer material that has a base map
 * for a copy of a dissolve material and animating its "_threshold" value. A start call waits one
 * frame, then applies the copies, sets the initial threshold and enables the component, whose
 * Update steps the threshold each frame. A falling threshold ends by restoring the original
 * materials and removing the component; a rising one stops at 1 and leaves the dissolve materials
 * in place. The copies are destroyed with the component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class GhostFx : MonoBehaviour
    {
        private Renderer[] renderers;
        private List<Material[]> originalMaterials = new List<Material[]>();
        private List<Material> toDestroyMaterials = new List<Material>();

        private float changeSpeedValue;

        private void Awake()
        {
            // Starts disabled so Update does nothing until an animation has applied materials.
            enabled = false;
        }

        private void Update()
        {
            // changeSpeedValue is a step per frame at 60 fps; scaling by 60 * deltaTime keeps the
            // rate independent of frame rate.
            ChangeDisolveFactor(changeSpeedValue * 60 * Time.deltaTime);
        }

        /// <summary>
        /// Appear
        /// </summary>
        public void StartConstructionDisolveAnimation(float time = 1)
        {
            // The threshold falls from 0.7 by 0.015/time per 60 fps frame; with time 1 it reaches
            // 0.1 after 40 frames, about 0.67 s.
            StartDisolveAnimation(-0.015f / time, 0.7f, Managers.GetManager<VisualsResourcesHandler>().GetConstructionMaterial());
        }

        /// <summary>
        /// Disapear
        /// </summary>
        public void StartDestructDisolveAnimation(float time)
        {
            // The threshold rises from 0.2 by 0.01/time; with time 1 it reaches 1 after 80 frames,
            // about 1.33 s at 60 fps, and then stays there.
            StartDisolveAnimation(0.01f / time, 0.2f, Managers.GetManager<VisualsResourcesHandler>().GetConstructionMaterial());
        }

        /// <summary>
        /// Connstruction anim
        /// </summary>
        public void StartDisolveAnimation(float _changeValue, float _initDisolveFactor, Material _materialWithDisolveTreshold)
        {
            StartCoroutine(StartDisolveAnimationDelayed(_changeValue, _initDisolveFactor, _materialWithDisolveTreshold));
        }

        private IEnumerator StartDisolveAnimationDelayed(float _changeValue, float _initDisolveFactor, Material _materialWithDisolveTreshold)
        {
            // Waits one frame before touching materials.
            yield return null;
            enabled = true;
            changeSpeedValue = _changeValue;
            ApplyMaterial(_materialWithDisolveTreshold);
            SetDisolveFactor(_initDisolveFactor);
        }

        private void ChangeDisolveFactor(float _factorValueIncrease)
        {
            // Ends up with the threshold of the first material of the last renderer that has one;
            // if none has it, the value stays 0.
            float currentDisolveFactor = 0;
            if (renderers == null) return;
            foreach (Renderer rend in renderers)
            {
                if (rend == null) continue;
                if (rend.sharedMaterials.Length > 0)
                {
                    if (rend.sharedMaterials[0] != null && rend.sharedMaterials[0].HasProperty("_threshold"))
                    {
                        currentDisolveFactor = rend.sharedMaterials[0].GetFloat("_threshold");
                    }
                }
            }

            // Destroy is deferred to the end of the frame, so SetDisolveFactor below still runs on
            // these branches.
            if (currentDisolveFactor <= 0.1f && changeSpeedValue < 0)
            {
                ResetMaterialsToOriginal();
                Destroy(this);
            }
            else if (currentDisolveFactor >= 1f && changeSpeedValue > 0)
            {
                enabled = false;
            }
            else if (_factorValueIncrease == 0)
            {
                ResetMaterialsToOriginal();
                Destroy(this);
            }
            SetDisolveFactor(currentDisolveFactor + _factorValueIncrease);

        }

        /// <summary>
        /// Writes to every non-null shared material, which after ApplyMaterial are this component's
        /// copies.
        /// </summary>
        public void SetDisolveFactor(float _factorValue)
        {
            foreach (Renderer rend in renderers)
            {
                if (rend == null) continue;
                for (int i = 0; i < rend.sharedMaterials.Length; i++)
                {
                    if (rend.sharedMaterials[i] == null) continue;
                    rend.sharedMaterials[i].SetFloat("_threshold", _factorValue);
                }
            }
        }

        public void ApplyMaterial(Material _material ,string materialProperty = "_BaseMap")
        {
            // Replaces the cached renderer list; originalMaterials gains one entry per renderer in
            // the same order, which the reset relies on.
            renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
            foreach (Renderer rend in renderers)
            {
                
                List<Material> newMaterialList = new List<Material>(rend.sharedMaterials.Length);
                originalMaterials.Add(rend.sharedMaterials);
                
                for (int i = 0; i<rend.sharedMaterials.Length; i++)
                {
                    // A null slot stays null through the else branch, so the new array keeps the
                    // original's slots and the reset maps them by index.
                    if (rend.sharedMaterials[i] != null && rend.sharedMaterials[i].HasProperty(materialProperty))
                    {
                        Texture textureSaved = rend.sharedMaterials[i].GetTexture(materialProperty);
                        Texture textureNormal = rend.sharedMaterials[i].GetTexture("_BumpMap");
                        
                        // One copy per slot, carrying the slot's base texture and, when present,
                        // its normal map.
                        Material newMaterial = new Material(_material);
                        toDestroyMaterials.Add(newMaterial);
                        
                        newMaterial.SetTexture("_texture", textureSaved);
                        if (textureNormal != null)
                        {
                            newMaterial.SetTexture("_mormal_map", textureNormal);
                        }
                        newMaterialList.Add(newMaterial);
                    } 
                    else
                    {
                        newMaterialList.Add(rend.sharedMaterials[i]);
                    }
                }

                for (int i = 0; i < rend.materials.Length; i++)
                {
                    // Destroys the renderer's instance materials before the new shared array is
                    // assigned.
                    Destroy(rend.materials[i]);
                }

                rend.sharedMaterials = newMaterialList.ToArray();
            }
        }

        private void ResetMaterialsToOriginal()
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                Renderer rend = renderers[i];
                if (rend == null) continue;
                Material[] materials = new Material[rend.sharedMaterials.Length];
                for (int j = 0; j < rend.sharedMaterials.Length; j++)
                {
                    // Slots whose current or saved material is null end up empty; materials with
                    // "Hover" in their name are kept rather than restored.
                    if (rend.sharedMaterials[j] == null || originalMaterials[i] == null) continue;
                    if (rend.sharedMaterials[j].name.Contains("Hover"))
                    {
                        materials[j] = rend.sharedMaterials[j];
                    }
                    else
                    {
                        materials[j] = originalMaterials[i][j];
                    }
                }
                rend.sharedMaterials = materials;
            }
        }

        private void OnDestroy()
        {
            // Frees the copies made in ApplyMaterial; the restored originals are left alone.
            foreach (Material material in toDestroyMaterials)
            {
                Destroy(material);
            }
        }
    }
}
