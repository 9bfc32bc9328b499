/*
 * Holds a terrain layer's name, smoothness, metallic and two colour blends; the setters only store
 * values, and UpdateLayerColor turns the colours and blends into the layer's diffuse remap
 * maximum. Equals compares every field, so values with the same name but any other difference
 * count as different.
 */
using System;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// A terrain layer's state shared with the clients: its dry smoothness and metallic, and its colour as a blend of the
    /// layer's own (white) towards the base colour, then towards the custom colour, each blend from 0 to 100.
    /// </summary>
    public struct TerrainLayerData : IEquatable<TerrainLayerData>
    {
        public float smoothness;
        public float metallic;
        private string _name;
        private Color _colorBase;
        private Color _colorCustom;
        private int _colorBaseLerp;
        private int _colorCustomLerp;

        public TerrainLayerData(string name, float smoothness, float metallic)
        {
            _name = name;
            this.smoothness = smoothness;
            this.metallic = metallic;
            // Both colours start white and both blends at 0, so UpdateLayerColor leaves the layer
            // white until a colour and blend are set.
            _colorBase = Color.white;
            _colorCustom = Color.white;
            _colorBaseLerp = 0;
            _colorCustomLerp = 0;
        }

        public string GetName() => _name;
        public int GetColorBaseLerp() => _colorBaseLerp;
        public int GetColorCustomLerp() => _colorCustomLerp;
        public Color GetColorBase() => _colorBase;
        public Color GetColorCustom() => _colorCustom;
        public void SetColorBase(Color color) => _colorBase = color;
        public void SetColorCustom(Color color) => _colorCustom = color;
        public void SetColorBaseLerp(int lerp) => _colorBaseLerp = lerp;
        public void SetColorCustomLerp(int lerp) => _colorCustomLerp = lerp;

        public void UpdateLayerColor(TerrainLayer terrainLayer)
        {
            // Blends are stored as 0 to 100 and divided here; Color.Lerp clamps t, so values
            // beyond that range act as 0 or 100. Example: base red at 50 gives (1, 0.5, 0.5), and
            // a custom blend of 0 keeps it.
            Color color = Color.Lerp(Color.white, _colorBase, _colorBaseLerp / 100f);
            terrainLayer.diffuseRemapMax = Color.Lerp(color, _colorCustom, _colorCustomLerp / 100f);
        }

        public bool Equals(TerrainLayerData other)
        {
            // Smoothness and metallic are compared as exact floats.
            return _name == other._name && smoothness == other.smoothness && metallic == other.metallic && _colorBase == other._colorBase
                && _colorCustom == other._colorCustom && _colorBaseLerp == other._colorBaseLerp && _colorCustomLerp == other._colorCustomLerp;
        }
    }
}
