/*
 * Keeps the timed effects on the player and a matching list of HUD icons at the same indices.
 * Adding the first effect starts a once-per-second countdown that updates each icon's remaining
 * fraction and removes effects and icons as they expire; the countdown stops itself when none
 * remain. Start must have found the HUD effects container, whose first child serves as the icon
 * template.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    public class PlayerEffects : MonoBehaviour
    {
        private List<ActiveEffectOnPlayer> activeEffects = new List<ActiveEffectOnPlayer>();
        private List<UiActiveEffectIcon> activeEffectsUi = new List<UiActiveEffectIcon>();
        private GameObject listOfEffects;
        private GameObject effectVisualContainer;


        /// <summary>
        /// Seconds between ticks and also the amount subtracted per tick, so durations count down
        /// in seconds.
        /// </summary>
        private int decreaseEffectsEvery = 1;

        void Start()
        {
            if (GameObject.Find("BaseStack") != null)
            {
                GameObject baseScene = GameObject.Find("BaseStack");
                listOfEffects = baseScene.transform.Find("UI/HUD/CanvasHudBase/Effects").gameObject;
            }

            // The first child is a hidden template; each icon is an active clone of it.
            var containerInScene = listOfEffects.transform.GetChild(0).gameObject;

            effectVisualContainer = containerInScene;
            containerInScene.SetActive(false);
        }

        public void ActivateEffect(EffectOnPlayer _effectOnPlayer)
        {
            ActiveEffectOnPlayer active = new ActiveEffectOnPlayer(_effectOnPlayer);
            activeEffects.Add(active);
            CreateNewEffectUi(_effectOnPlayer);
            // A countdown is started only when the list goes from empty to one entry; later
            // additions join the running loop.
            if (activeEffects.Count == 1)
                StartCoroutine(DecreaseEffects(decreaseEffectsEvery));
        }

        private IEnumerator DecreaseEffects(float timeRepeat)
        {
            while (true)
            {
                for (int i = activeEffects.Count - 1; i > -1; i--)
                {
                    var effect = activeEffects[i];
                    effect.SetDurationLeft(effect.GetDurationLeft() - decreaseEffectsEvery);
                    // Fraction left: a 10-second effect after 3 ticks has 7 left and shows 0.7;
                    // the float casts keep integer division from rounding it to 0.
                    float percentDuration = (float)effect.GetDurationLeft() / (float)effect.GetActiveEffect().GetEffectDuration();

                    activeEffectsUi[i].SetDurationAmount(percentDuration);
                    if (effect.GetDurationLeft() <= 0)
                    {
                        // Iterating backward keeps the index shared by both lists valid while
                        // removing.
                        activeEffects.Remove(effect);
                        Destroy(activeEffectsUi[i].gameObject);
                        activeEffectsUi.RemoveAt(i);
                    }
                }
                // Stops every coroutine on this component, ending the loop as soon as no effects
                // remain, so the next effect starts the only countdown.
                if (activeEffects.Count == 0)
                    this.StopAllCoroutines();
                yield return new WaitForSeconds(timeRepeat);
            }
        }

        public ActiveEffectOnPlayer GetActiveFirstEffectOfType(DataConfig.EffectOnPlayerType _effect)
        {
            foreach (var effect in activeEffects)
            {
                if (effect.GetActiveEffect().GetEffectType() == _effect)
                    return effect;
            }
            return null;
        }

        private void CreateNewEffectUi(EffectOnPlayer _effectOnPlayer)
        {
            GameObject effectVisual = Instantiate(effectVisualContainer, listOfEffects.transform);
            effectVisual.SetActive(true);
            UiActiveEffectIcon uiActiveColorIcon = effectVisual.GetComponent<UiActiveEffectIcon>();
            uiActiveColorIcon.SetImage(_effectOnPlayer.GetEffectIcon());
            activeEffectsUi.Add(uiActiveColorIcon);
        }
    }
}
