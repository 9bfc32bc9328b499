// Stand-in for the Unity engine: the per-frame step of the physics triggers and video players, called once a frame by EngineLoop.
namespace UnityEngine
{
    public static class EngineSystems
    {
        public static void Step()
        {
            Physics.UpdateTriggers();
            Video.VideoPlayer.StepAll(Time.unscaledDeltaTime);
        }
    }
}
