// Part of the Unity engine stand-in: AssetBundle, answering from bundles the host registers by name.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, Object[]> registered = new Dictionary<string, Object[]>();
        static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();
        Object[] assets;

        /// <summary>Host hook: a bundle's content; assets are found by their name.</summary>
        public static void Register(string bundleName, params Object[] assets)
        {
            registered[bundleName] = assets;
        }

        /// <summary>The registered bundle of the file's name, null if none or already loaded.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            var bundle = Find(Path.GetFileName(path));
            if (bundle == null)
                Debug.LogError("Unable to open archive file: " + path);
            return bundle;
        }

        /// <summary>Loads the registered bundle of that name (for requests too); null if there is none,
        /// or, as in the engine, if it is loaded already.</summary>
        internal static AssetBundle Find(string bundleName)
        {
            if (!registered.TryGetValue(bundleName, out var assets))
                return null;
            if (loaded.ContainsKey(bundleName))
            {
                Debug.LogError("The AssetBundle '" + bundleName + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            return loaded[bundleName] = new AssetBundle { name = bundleName, assets = assets };
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return assets.Where(a => a.name == name).Select(Resources.As<T>).FirstOrDefault(t => t != null);
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return assets.Select(Resources.As<T>).Where(t => t != null).ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(name);
            destroyed = true;
        }

        internal static void Clear()
        {
            registered.Clear();
            loaded.Clear();
        }
    }
}
