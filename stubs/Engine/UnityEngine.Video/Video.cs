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
        public VideoClip clip;
        double _time;
        public bool isPrepared { get; private set; }
        public void Prepare() => isPrepared = true;
        public void Play()
        {
            isPrepared = true;
            if (!_playing.Contains(this)) _playing.Add(this);
        }
        public void Stop() { _time = 0; _playing.Remove(this); }

        internal static void StepAll(float unscaledDeltaTime)
        {
            foreach (VideoPlayer p in _playing.ToArray())
            {
                if (p == null) { _playing.Remove(p); continue; }
                p._time += unscaledDeltaTime;
                // Only unscaled time is counted and no frames are decoded. A missing clip counts
                // as length zero, so that player ends on its next step.
                if (p._time < (p.clip != null ? p.clip.length : 0)) continue;
                p._time = 0;
                _playing.Remove(p);
                p.loopPointReached?.Invoke(p);
            }
        }
    }
}
