// Part of the Unity engine stand-in: Application, Screen, SleepTimeout, QualitySettings and SystemInfo.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        LinuxPlayer = 13
    }

    public static class Application
    {
        static string dataPath;

        /// <summary>Env GAME_DATA_PATH, else "savedata" in the current directory; created when read.</summary>
        public static string persistentDataPath
        {
            get
            {
                dataPath = dataPath ?? Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "savedata");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; }
        }

        public static string streamingAssetsPath { get { return Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets"); } }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static bool isPlaying { get { return true; } }

        public static bool isEditor { get { return false; } }

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Stand-in member: Quit was called (the frame loop then sends OnApplicationQuit once).</summary>
        public static bool quitRequested { get; set; }

        /// <summary>
        /// This stub only sets quitRequested and logs, unlike Unity, where Quit shuts the player
        /// down.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("Application.Quit");
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 in this stub, unlike Unity, which reports the actual screen or
        /// window size.
        /// </summary>
        public static int width { get { return 1080; } }

        public static int height { get { return 1920; } }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "PC"; } }
    }
}
