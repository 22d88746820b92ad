// Stand-in for UnityEngine.RemoteSettings: no remote service, so every key reads as unset (0 or "").

namespace UnityEngine
{
    public static class RemoteSettings
    {
        /// <summary>There is no remote service: nothing is fetched.</summary>
        public static void ForceUpdate()
        {
        }

        public static float GetFloat(string key)
        {
            return 0;
        }

        public static string GetString(string key)
        {
            return "";
        }
    }
}
