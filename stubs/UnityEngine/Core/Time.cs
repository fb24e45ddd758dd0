// Stand-in for UnityEngine (Unity engine): Time. Holds only what src/ calls.
// The clock is the stand-in's frame loop (StandIn.Engine): each step advances the unscaled time
// by StandIn.Engine.FixedStep and the scaled time by that times timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_DeltaTime;
        internal static float s_UnscaledDeltaTime;
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static double s_FixedTime;
        internal static float s_TimeScale = 1f;
        internal static float s_FixedDeltaTime = 0.02f;
        internal static int s_FrameCount;
        internal static bool s_InFixedUpdate;

        internal static void ResetClock()
        {
            s_DeltaTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_Time = 0.0;
            s_UnscaledTime = 0.0;
            s_FixedTime = 0.0;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            s_FrameCount = 0;
            s_InFixedUpdate = false;
        }

        /// <summary>Scaled seconds of the last frame (fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime
        {
            get { return s_InFixedUpdate ? s_FixedDeltaTime : s_DeltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return s_UnscaledDeltaTime; }
        }

        /// <summary>Scaled seconds since the start (fixedTime inside FixedUpdate).</summary>
        public static float time
        {
            get { return (float)(s_InFixedUpdate ? s_FixedTime : s_Time); }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value < 0.0001f ? 0.0001f : value; }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        /// <summary>Seconds since the start on the loop's unscaled clock (not the wall clock).</summary>
        public static float realtimeSinceStartup
        {
            get { return (float)s_UnscaledTime; }
        }

        public static double realtimeSinceStartupAsDouble
        {
            get { return s_UnscaledTime; }
        }
    }
}
