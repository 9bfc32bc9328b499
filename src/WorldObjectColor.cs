/*
 * Paints lights, matching mesh materials, UI images and particle systems with the color held by a
 * ColorProxy in a parent. Start subscribes to the proxy's color updates and then chooses the first
 * color. The server gives a constructible with no color the default after a delay, the owner
 * applies the last chosen color or the default, and other instances only repaint. SetColor also
 * stores the color in a static field shared by every instance, so a new object takes the color
 * most recently chosen on that machine.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    public class WorldObjectColor : MonoBehaviour
    {
        public string materialIdentifier = "WorldObjectColorize";
        public Color defaultColor;
        public List<GameObject> gameObjectsToColor;
        public List<Light> lights;
        public List<Image> images;
        public List<ParticleSystem> particles;
        
        private ColorProxy _proxy;
        private Material _colorMaterial;
        /// <summary>
        /// Shared by all instances. An alpha of 0, the default, means no color has been chosen yet.
        /// </summary>
        private static Color _lastColor;

        private void Start()
        {
            _proxy = GetComponentInParent<ColorProxy>();
            // The handler ignores its argument, because UpdateMachineColors reads the color back
            // from the proxy.
            _proxy.OnColorUpdate += (color) =>
            {
                UpdateMachineColors();
            };
            // An alpha of 0 means no color is set. For a constructible with no color, the server
            // applies the default 0.75 seconds later through Invoke.
            if (_proxy.IsServer && GetColor().a == 0 && GetComponentInParent<ConstructibleProxy>() != null)
            {
                Invoke(nameof(SetDefaultColor), 0.75f);
            }
            else if (_proxy.IsOwner && GetColor().a == 0)
            {
                SetColor(_lastColor.a > 0 ? _lastColor : defaultColor);
            }
            else
            {
                UpdateMachineColors();
            }
        }

        private void SetDefaultColor()
        {
            SetColor(_lastColor.a > 0 ? _lastColor : defaultColor);
        }

        public Color GetColor()
        {
            return _proxy.GetColor();
        }
        
        public void SetColor(Color color)
        {
            _lastColor = color;
            _proxy.SetColor(color);
        }
        
        private void UpdateMachineColors()
        {
            foreach (Light light in lights)
            {
                if (light == null)
                {
                    continue;
                }
                light.color = GetColor();
            }
            // Starts from the cached clone, so later updates recolor the same instance instead of
            // cloning again.
            Material material = _colorMaterial;
            
            foreach (GameObject gameObjectToColor in gameObjectsToColor)
            {
                // Every listed GameObject must have a MeshRenderer.
                MeshRenderer meshRenderer = gameObjectToColor.GetComponent<MeshRenderer>();
                // The getter returns a copy of the array, so the edited copy is assigned back
                // after the loop.
                Material[] materials = meshRenderer.sharedMaterials;
                
                for (var i = 0; i < meshRenderer.sharedMaterials.Length; i++)
                {
                    Material sharedMaterial = meshRenderer.sharedMaterials[i];
                    if (!sharedMaterial.name.Contains(materialIdentifier))
                    {
                        continue;
                    }
                    
                    // One cloned material, kept for later updates, is reused for every matching slot
                    // on every renderer, so all tinted parts share a single instance and shared
                    // assets stay unmodified.
                    if (material == null)
                    {
                        material = _colorMaterial = new Material(sharedMaterial);
                    }
                    
                    // Base and emission both get the same color.
                    material.SetColor("_BaseColor", GetColor());
                    material.SetColor("_EmissionColor", GetColor());
                    materials[i] = material;
                }
                meshRenderer.sharedMaterials = materials;
            }
            foreach (Image image in images)
            {
                if (image == null)
                {
                    continue;
                }
                image.color = GetColor();
            }
            foreach (ParticleSystem particleSystem in particles)
            {
                // The main module is a struct handle, and setting startColor through it changes
                // the particle system.
                var main = particleSystem.main;
                main.startColor = GetColor();
            }
        }
    }
}
