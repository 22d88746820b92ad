// Stand-in for UnityEngine.RemoteSettings: values the host sets, the caller's default otherwise.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>Stand-in hook: the value the remote service would hold for key.</summary>
        public static void Set(string key, object value)
        {
            values[key] = value;
        }

        /// <summary>There is no remote service: the values are those the host set.</summary>
        public static void ForceUpdate()
        {
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return values.TryGetValue(key, out var v) ? Convert.ToSingle(v) : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out var v) ? Convert.ToString(v) : defaultValue;
        }
    }
}
