using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The particles around the local player: the rain, emitted at the rate it is given (none stops it).
    /// </summary>
    public class PlayerParticles : MonoBehaviour
    {
        public ParticleSystem rainParticles;

        public void SetRainParticlesEmission(float rate)
        {
            ParticleSystem.EmissionModule emission = rainParticles.emission;
            emission.rateOverTime = rate;
            if (rate > 0 && !rainParticles.isPlaying)
            {
                rainParticles.Play();
            }
            else if (rate <= 0 && rainParticles.isPlaying)
            {
                rainParticles.Stop();
            }
        }
    }
}
