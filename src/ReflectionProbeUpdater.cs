using UnityEngine;

namespace AlbetorTools
{
    /// <summary>
    /// Keeps the reflection probe in step with the sky; the probe itself only draws.
    /// </summary>
    public class ReflectionProbeUpdater : MonoBehaviour
    {
        public float refreshInterval = 1f;

        private Color _skyColor;
        private float _perfedRefreshInterval;

        public void UpdateProbe(Color skyColor)
        {
            _skyColor = skyColor;
        }

        public void UpdateProbePerfedValues()
        {
            _perfedRefreshInterval = SpaceCraft.Performances.ReduceFloatAccordingToLevel(refreshInterval, -30);
        }
    }
}
