// Stand-in for the Unity engine: video, inert: a played clip "ends" after its length in unscaled time, raising loopPointReached.
using System.Collections.Generic;
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length;
    }

    public class VideoPlayer : Behaviour
    {
        static readonly List<VideoPlayer> _playing = new List<VideoPlayer>();
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public event EventHandler prepareCompleted;
        public VideoClip clip;
        public bool isLooping, playOnAwake = true;
        public double time;
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool isPrepared { get; private set; }
        public void Prepare() { isPrepared = true; prepareCompleted?.Invoke(this); }
        public void Play()
        {
            isPrepared = true; isPlaying = true; isPaused = false;
            if (!_playing.Contains(this)) _playing.Add(this);
        }
        public void Stop() { isPlaying = false; isPaused = false; time = 0; _playing.Remove(this); }

        internal static void StepAll(float unscaledDeltaTime)
        {
            foreach (VideoPlayer p in _playing.ToArray())
            {
                if (p == null) { _playing.Remove(p); continue; }
                if (!p.isPlaying) continue;
                p.time += unscaledDeltaTime;
                double length = p.clip != null ? p.clip.length : 0;
                if (p.time < length) continue;
                if (p.isLooping) p.time -= length;
                else { p.isPlaying = false; p.time = 0; _playing.Remove(p); }
                p.loopPointReached?.Invoke(p);
            }
        }
    }
}
