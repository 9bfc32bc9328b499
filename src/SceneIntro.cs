/*
 * Plays an intro sequence: the camera shakes while a coroutine raises skybox exposure, particle
 * emission, post-exposure and light intensities at each interval, and now and then plays a metal
 * hit. After beforeFade seconds an overlay fades to black. At full black all audio stops and an
 * impact sound plays, and stayFaded seconds later the main scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace SpaceCraft
{
    public class SceneIntro : MonoBehaviour
    {
        public float updateInterval;
        public float sparklesValueChange;

        public float skyBoxExposureChangeValue;
        public float postExposureIncrease;
        public GameObject volume;

        public int chanceToSoundOnThousand;
        public List<AudioSource> metalHitsBoxes;


        public Light lightExtorior;
        public float lightExteriorChange;
        public Light lightInterior;
        public float lightInteriorChange;

        public List<ParticleSystem> particles;

        ColorAdjustments colorsVolume;


        private bool firstExposure;
        private float timeStartDying;
        private float timeFullFade;
        private bool isDying;
        private bool isFullFade;
        public float beforeFade;
        public float fadeDuration;
        public float stayFaded;
        public Image dyingOveraly;

        public AudioSource impactSound;

        void Start()
        {
            Managers.GetManager<PlayerMainController>().GetComponent<PlayerCameraShake>().SetShaking(true, 0.03f, 0);

            // The volume profile needs ColorAdjustments, because the coroutine writes to it.
            volume.GetComponent<Volume>().profile.TryGet(out colorsVolume);
            RenderSettings.skybox.SetFloat("_Exposure", 1);
            StartCoroutine(UpdateValues(updateInterval));
            Invoke("Finish", beforeFade);
        }

        private IEnumerator UpdateValues(float timeRepeat)
        {
            while (true)
            {
                // Adds to the value read back at each step, so exposure grows linearly: with a
                // change of 0.05 it reaches 2 after 20 steps from the 1 set in Start.
                float from_start = RenderSettings.skybox.GetFloat("_Exposure");
                RenderSettings.skybox.SetFloat("_Exposure", from_start + skyBoxExposureChangeValue);
                foreach (var p in particles)
                {
                    // The emission module is a handle to the particle system, so assigning through
                    // this copy changes the system itself.
                    var psEmission = p.emission;
                    psEmission.rateOverTime = p.emission.rateOverTime.constant + sparklesValueChange;
                }
                colorsVolume.contrast.Override(-100);
                colorsVolume.postExposure.value += postExposureIncrease;

                lightExtorior.intensity += lightExteriorChange;
                lightInterior.intensity += lightInteriorChange;

                // The integer range is 0 to 999, so the chance per step is chanceToSoundOnThousand
                // / 1000; a value of 25 gives 2.5%.
                if (Random.Range(0, 1000) < chanceToSoundOnThousand)
                {
                    metalHitsBoxes[Random.Range(0, metalHitsBoxes.Count)].Play();
                }

                yield return new WaitForSeconds(timeRepeat);
            }
        }

        private void Finish()
        {
            // Starts the overlay fade that Update checks.
            timeStartDying = Time.time;
            isDying = true;
        }

        private void Update()
        {
            if (isFullFade)
            {
                //oveerlay full fade
                dyingOveraly.color = new Color(0, 0, 0, 1);

                if (Time.time > timeFullFade + stayFaded)
                {
                    SceneManager.LoadScene(GameConfig.mainSceneName);
                }
            }
            else if (isDying && Time.time < timeStartDying + fadeDuration)
            {
                //overlay dying
                float value = Mathf.InverseLerp(timeStartDying, timeStartDying + fadeDuration, Time.time) * 1.5f;
                // The 1.5 factor makes the overlay opaque at two thirds of fadeDuration. With 3 s,
                // value passes 1 at 2 s, which switches to the full-fade branch.
                if (value > 1)
                {
                    timeFullFade = Time.time;
                    isFullFade = true;
                    ExplosionAudio();
                }
                dyingOveraly.color = new Color(dyingOveraly.color.r, dyingOveraly.color.g, dyingOveraly.color.b, value);
            }
        }

        private void ExplosionAudio()
        {
            // Stops every active audio source, the impact sound included, before playing the
            // impact sound.
            foreach (AudioSource source in FindObjectsByType<AudioSource>(FindObjectsSortMode.None))
                source.Stop();

            impactSound.Play();
        }



        private void OnDestroy()
        {
            // The skybox material is shared across scenes, so its exposure is set back to 1 when
            // this object is destroyed.
            RenderSettings.skybox.SetFloat("_Exposure", 1);
        }
    }
}
