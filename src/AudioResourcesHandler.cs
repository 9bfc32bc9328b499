/*
 * Holds the sound clips assigned in the inspector: single clips for actions and alerts, and lists
 * of clips for swimming and for walking on water, sand, metal and wood.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// The game's shared sound clips.
    /// </summary>
    public class AudioResourcesHandler : MonoBehaviour
    {
        public AudioClip recoltSound;
        public AudioClip createGhost;
        public AudioClip buildGhost;
        public AudioClip changeTool;
        public AudioClip playerConsumeWater;
        public AudioClip playerConsumeOxygen;
        public AudioClip playerGrab;
        public AudioClip playerFallDamage;
        public AudioClip alertUnlockableUnlocked;
        public List<AudioClip> swimming;
        public List<AudioClip> walkOnWater;
        public List<AudioClip> walkOnSand;
        public List<AudioClip> walkOnMetal;
        public List<AudioClip> walkOnWood;
    }
}
