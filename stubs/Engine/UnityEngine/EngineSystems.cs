// Stand-in for the Unity engine: the per-frame step of the physics triggers, renderer visibility and video players, called once a frame by EngineLoop.
namespace UnityEngine
{
    internal static class EngineSystems
    {
        internal static void Step()
        {
            Physics.UpdateTriggers();
            Renderer.UpdateVisibility();
            Video.VideoPlayer.StepAll(Time.unscaledDeltaTime);
        }
    }
}
