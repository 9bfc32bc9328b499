/*
 * Replicates an animal's appearance over the network and rebuilds it locally. Writing data through
 * SetCustomizationData updates the shared NetworkVariable. The change callback hooked in Awake,
 * plus a manual raise when a client spawns, sends each value into UpdateCustomizationData. That
 * method copies meshes from the chosen variant, scales the model and assigns a colored material.
 * Materials are cached in a dictionary static to the class, so all instances reuse one material
 * per matching color, pattern and glow set.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Serialization;

namespace SpaceCraft
{
    public class AnimalCustomizationController : NetworkBehaviour
    {
        /// <summary>
        /// Sent as raw bytes, so every field must stay an unmanaged value type; scale 0 marks data
        /// that has not been set yet.
        /// </summary>
        [System.Serializable]
        public struct CustomizationData : INetworkSerializeByMemcpy
        {
            public short variantIndex;
            public Color colorBelly;
            public Color colorTop;
            public Color colorPattern;
            public short patternIndex;
            public short scale;
            public half bioluminescenceFactor;
        }

        [SerializeField] private GameObject _model;
        [SerializeField] private Texture[] _patternMasks;
        [SerializeField] private GameObject[] _variants;
        [SerializeField] private Material _material;

        [SerializeField] private string _colorBellyPropertyName = "_BellyColor";
        [SerializeField] private string _colorTopPropertyName = "_TopColor";
        [SerializeField] private string _colorPatternPropertyName = "_PatternColor";
        [SerializeField] private string _patternMaskPropertyName = "_PatternMask";
        [SerializeField] private string _bioLuminescenceFactorPropertyName = "_Biolumi";

        [SerializeField] private float _scaleFactorPerTraitValue = 0.2f;
        NetworkVariable<CustomizationData> _currentData = new NetworkVariable<CustomizationData>();

        public bool IsReady => _currentData.Value.scale > 0;

        void Awake()
        {
            _currentData.OnValueChanged += (prev, cur) =>
            {
                UpdateCustomizationData(in cur);
            };
        }

        public override void OnNetworkSpawn()
        {
            if (!IsServer)
            {
                // Clients raise the change handler themselves with the value received at spawn, so
                // an animal customized before this client joined still gets its look.
                _currentData.OnValueChanged?.Invoke(_currentData.Value, _currentData.Value);
            }
        }

        static Dictionary<CustomizationData, Material> _materialPool = new Dictionary<CustomizationData, Material>();

        void UpdateCustomizationData(in CustomizationData data)
        {
            if (data.scale == 0)
                return;
            
            var meshes = _model.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            var variantMeshes = _variants[data.variantIndex].GetComponentsInChildren<SkinnedMeshRenderer>(true);
            // Renderers are paired by index, so the selected variant needs at least as many
            // SkinnedMeshRenderers as the model, in the same hierarchy order.
            for (int i=0; i<meshes.Length; i++)
            {
                meshes[i].gameObject.SetActive(variantMeshes[i].gameObject.activeSelf);
                meshes[i].sharedMesh = variantMeshes[i].sharedMesh;
            }
            // Trait value 1 gives scale 1; with the default 0.2 per step, value 3 gives 1 + 2 *
            // 0.2 = 1.4.
            float scale = 1f + (data.scale-1) * _scaleFactorPerTraitValue;
            _model.transform.localScale = new Vector3(scale, scale, scale);

            Material m = null;
            // This linear search ignores variantIndex and scale, so animals that differ only in
            // those share one material; bioluminescence counts as equal within math.EPSILON.
            foreach (KeyValuePair<CustomizationData, Material> pair in _materialPool)
            {
                if (pair.Key.colorBelly.Equals(data.colorBelly) && pair.Key.colorTop.Equals(data.colorTop)
                    && pair.Key.colorPattern.Equals(data.colorPattern) && pair.Key.patternIndex==data.patternIndex
                    && math.abs(pair.Key.bioluminescenceFactor - data.bioluminescenceFactor) < math.EPSILON)
                {
                    m = pair.Value;
                break;
            }
            }

            if (m==null)
            {
                m = new Material(_material);
                m.SetColor(_colorBellyPropertyName, data.colorBelly);
                m.SetColor(_colorTopPropertyName, data.colorTop);
                m.SetColor(_colorPatternPropertyName, data.colorPattern);
                m.SetTexture(_patternMaskPropertyName, _patternMasks[data.patternIndex]);
                m.SetFloat(_bioLuminescenceFactorPropertyName, data.bioluminescenceFactor);
                _materialPool[data] = m;
            }
            
            // Without the includeInactive flag this reaches only active renderers, such as the
            // meshes the variant step left enabled.
            var renderers = _model.GetComponentsInChildren<Renderer>();
            foreach(var renderer in renderers)
            {
                renderer.material = m;
            }
        }

        public void SetCustomizationData(in CustomizationData data)
        {
            _currentData.Value = data;
        }

        public int GetVariantCount()
        {
            return _variants.Length;
        }

        public int GetPatternCount()
        {
            return _patternMasks.Length;
        }
    }
}
