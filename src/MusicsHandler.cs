/*
 * Initialization takes the track list and restarts a single loop. The loop waits
 * silenceBetweenTracks, picks a random track, plays it and waits the track's duration before the
 * next silence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SpaceCraft
{
    /// <summary>
    /// Plays the planet's music tracks in a random order, with a silence between two tracks.
    /// </summary>
    public class MusicsHandler : MonoBehaviour
    {
        public AudioSource musicSource;
        public float silenceBetweenTracks = 120f;

        private List<MusicData> _musicTracks = new List<MusicData>();

        public void InitMusicHandler(List<MusicData> musicTracks)
        {
            _musicTracks = musicTracks ?? new List<MusicData>();
            StopAllCoroutines();
            StartCoroutine(PlayTracks());
        }

        private IEnumerator PlayTracks()
        {
            // The count is checked each round, so an empty list ends the loop until the next init.
            while (_musicTracks.Count > 0)
            {
                yield return new WaitForSeconds(silenceBetweenTracks);
                MusicData track = _musicTracks[Random.Range(0, _musicTracks.Count)];
                musicSource.clip = track.audioClip;
                musicSource.Play();
                // The next silence begins after the duration field, whatever the clip's actual
                // length.
                yield return new WaitForSeconds(track.duration);
            }
        }
    }
}
