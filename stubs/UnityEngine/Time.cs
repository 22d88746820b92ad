// Part of the Unity engine stand-in: UnityEngine.Time, advanced by the Engine loop in fixed frame steps (deterministic).
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Slack for comparing sums of frame steps.</summary>
        internal const double Epsilon = 1e-5;
        internal static double timeD, unscaledTimeD;
        internal static bool inFixedStep;

        public static float timeScale { get; set; } = 1f;

        /// <summary>FrameStep * timeScale; the fixed step during FixedUpdate.</summary>
        public static float deltaTime { get { return inFixedStep ? Engine.FrameStep : Engine.FrameStep * timeScale; } }

        public static float unscaledDeltaTime { get { return Engine.FrameStep; } }

        public static float time { get { return (float)timeD; } }

        public static float unscaledTime { get { return (float)unscaledTimeD; } }

        /// <summary>Frame steps run so far, not the wall clock.</summary>
        public static float realtimeSinceStartup { get { return (float)unscaledTimeD; } }

        public static int frameCount { get; internal set; }

        public static int renderedFrameCount { get { return frameCount; } }
    }
}
