using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Manager of the planet map: the markers it shows.
    /// </summary>
    public class MapDisplayerHandler : MonoBehaviour
    {
        private readonly List<(Vector3 position, Sprite icon)> _markers = new List<(Vector3, Sprite)>();

        public void AddMarker(Vector3 position, Sprite icon)
        {
            _markers.Add((position, icon));
        }
    }
}
