// Stand-in for the Unity engine: Time, the frame clock advanced by Engine.Step.
namespace UnityEngine
{
    /// <summary>The frame clock.</summary>
    public sealed class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static int frameCount { get; internal set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            time += dt;
        }

        internal static void ResetClock()
        {
            time = deltaTime = 0f;
            frameCount = 0;
        }
    }
}
