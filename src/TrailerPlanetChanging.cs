using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Tweens the planet and atmosphere shader colours from their starting values toward the final
    /// colours, after a delay, on a fixed 0.05 second tick rather than per frame.
    /// </summary>
    public class TrailerPlanetChanging : MonoBehaviour
    {
        /* DOC
        Initialiser cet élément dans la scène et lui passer les objets contenant les renderer shader de la planète et son atmosphère. 
        pour créer une transformation douce, mettre changeSpeed un peu en dessous de 0, à -0.4
        delay permet de définir le temps d'attente avant de commencer la transformation, quand changeSpeed = -0.4, il faut x3 à 50
        */

        public float changeSpeed;
        public float delay;

        private float startTime;
        // =============================================================

        private float changeFactor = 0;

        public MeshRenderer planet;
        public MeshRenderer atmosphere;

        [ColorUsageAttribute(true, true)]
        public Color atmosphereFinalColor;
        public Color waterFinalColor;
        public Color baseFinalColor;
        public Color cloudsFinalColor;

        //_AtmosphereColor
        Color origAtmoPlanet;
        //_WaterColor
        Color origWaterColor;
        //  _BaseColormodifier
        Color origBaseColor;
        Color origCloudsColor;
        Color origAtmo;

        public bool loop;
        private void Start()
        {
            //IMPORTANT SINON ON MODIFIE LE MAT PLUSIEURS FOIS
            List<Material> materialPlanet = new List<Material>(planet.sharedMaterials.Length);
            // Only the first material is copied and kept, so any further material slots on the
            // renderer are dropped; the copy keeps the colour changes off the shared asset.
            Material mate = new Material(planet.sharedMaterials[0]);
            materialPlanet.Add(mate);
            planet.sharedMaterials = materialPlanet.ToArray();

            List<Material> materiaAtmo = new List<Material>(atmosphere.sharedMaterials.Length);
            Material atmomat = new Material(atmosphere.sharedMaterials[0]);
            materiaAtmo.Add(atmomat);
            atmosphere.sharedMaterials = materiaAtmo.ToArray();

            //on recupere les anciennes couleurs
            origAtmoPlanet = planet.sharedMaterials[0].GetColor("_AtmosphereColor");
            origWaterColor = planet.sharedMaterials[0].GetColor("_WaterColor");
            origBaseColor = planet.sharedMaterials[0].GetColor("_BaseColormodifier");
            origCloudsColor = planet.sharedMaterials[0].GetColor("_ColorA");

            origAtmo = atmosphere.sharedMaterials[0].GetColor("_AtmosphereColor");

            // The delay is measured from Start, not from when the object is enabled or the scene
            // is loaded.
            startTime = Time.time;

            //on update la transformation toutes les 0.05 secondes
            StartCoroutine(UpdateTerraformation(0.05f));
        }
        
        /// <summary>
        /// Each tick moves changeFactor by changeSpeed, so the tween's pace depends on timeRepeat
        /// as well as on changeSpeed. With 0.05 and 0.01, the factor reaches 1 after 100 ticks,
        /// about 5 seconds.
        /// </summary>
        IEnumerator UpdateTerraformation(float timeRepeat)
        {
            while (true)
            {
                if (Time.time > (startTime + delay))
                {
                    planet.sharedMaterials[0].SetColor("_AtmosphereColor", Color.Lerp(origAtmoPlanet, atmosphereFinalColor, changeFactor));
                    planet.sharedMaterials[0].SetColor("_WaterColor", Color.Lerp(origWaterColor, waterFinalColor, changeFactor));
                    planet.sharedMaterials[0].SetColor("_BaseColormodifier", Color.Lerp(origBaseColor, baseFinalColor, changeFactor));
                    planet.sharedMaterials[0].SetColor("_ColorA", Color.Lerp(origCloudsColor, cloudsFinalColor, changeFactor));
                    atmosphere.sharedMaterials[0].SetColor("_AtmosphereColor", Color.Lerp(origAtmo, atmosphereFinalColor, changeFactor));

                    changeFactor += changeSpeed;
                }

                if (loop)
                {
                    // Color.Lerp clamps its factor to 0..1, so the colours stay at their final
                    // values while the factor climbs from 1 to 2. The reset only fires on an
                    // upward count, never for a negative changeSpeed.
                    if (changeFactor >= 2)
                    {
                        changeFactor = 0;
                    }
                }
                yield return new WaitForSeconds(timeRepeat);
            }
        }

    }
}
