// Stand-in for UnityEngine's Time (the engine is a host: not rebuilt). No frame loop: the host sets the clock.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; set; }
    }
}
