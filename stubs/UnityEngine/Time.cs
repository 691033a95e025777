// Plain stand-in for Unity's engine: Time, simulated by EngineHost (a frame is 1/60 s; scaled values follow timeScale).
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameSeconds = 1f / 60f;
        internal static double s_Time, s_Unscaled;
        internal static float s_Delta;
        internal static int s_Frame;
        static float s_TimeScale = 1;

        public static float deltaTime => s_Delta;
        public static float unscaledDeltaTime => s_Frame > 0 ? FrameSeconds : 0;
        public static float time => (float)s_Time;
        public static float unscaledTime => (float)s_Unscaled;
        /// <summary>
        /// Advances exactly 1/60 s per simulated frame, not with wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static int frameCount => s_Frame;
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = value < 0 ? 0 : value; }

        internal static void Reset() { s_Time = s_Unscaled = 0; s_Delta = 0; s_Frame = 0; s_TimeScale = 1; }
        internal static void Advance()
        {
            s_Frame++;
            s_Delta = FrameSeconds * s_TimeScale;
            s_Time += s_Delta;
            s_Unscaled += FrameSeconds;
        }
    }
}
