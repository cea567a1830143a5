// Stand-in for Unity's UnityEngine.Time: a fixed step per frame (Engine.FrameTime), so runs repeat.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledD;
        internal static bool inFixedStep;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : Engine.FrameTime * timeScale;
        public static float unscaledDeltaTime => Engine.FrameTime;
        /// <summary>
        /// Unlike Unity's settable fixedDeltaTime, this is always the frame time.
        /// </summary>
        public static float fixedDeltaTime => Engine.FrameTime;
        public static float time => (float)timeD;
        public static float unscaledTime => (float)unscaledD;
        public static int frameCount { get; internal set; }
    }
}
