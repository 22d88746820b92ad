// Part of the Unity engine stand-in: Resources, answering from an asset registry the host fills.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly List<(string path, Object asset)> assets = new List<(string, Object)>();

        /// <summary>Host hook: an asset at a Resources path ("Achievements/First").</summary>
        public static void Register(string path, Object asset)
        {
            assets.Add((path, asset));
        }

        /// <summary>The asset at exactly that path, of type T (a prefab answers for its components);
        /// with "" the first registered asset of type T.</summary>
        public static T Load<T>(string path) where T : Object
        {
            return assets.Where(a => path == "" || a.path == path).Select(a => As<T>(a.asset)).FirstOrDefault(t => t != null);
        }

        /// <summary>Every asset of type T under the folder.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return assets.Where(a => a.path.StartsWith(path + "/")).Select(a => As<T>(a.asset)).Where(t => t != null).ToArray();
        }

        internal static T As<T>(Object asset) where T : Object
        {
            return asset as T ?? (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent<T>() : null);
        }

        internal static void Clear()
        {
            assets.Clear();
        }
    }
}
