/*
 * Describes a music track as an asset: its clip and how many seconds it plays.
 */
using UnityEngine;

namespace SpaceCraft
{
    public class MusicData : ScriptableObject
    {
        public AudioClip audioClip;
        public float duration = 180f;
    }
}
