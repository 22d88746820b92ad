using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Loads the game's asset bundles, from serverURL when DebugCFG.LOAD_FROM_BUNDLES is set and from
/// the build's StreamingAssets otherwise, and hands out their assets by bundle name.
/// </summary>
public static class AssetBundleManager
{
    public static string serverURL = "http://bundles.example:8080";
    // The version of the CFG the bundles brought
    public static string bundleVersion;

    static Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();
    // Runs the downloads; hidden and kept across scenes
    static MonoBehaviour runner;

    public static AssetBundle CompanionBundle { get { return Get("companions"); } }

    /// <summary>
    /// Calls back once every named bundle has been loaded; a bundle that fails is logged and left
    /// out. A bundle already loaded is unloaded first, so reloading picks up new content.
    /// </summary>
    public static void LoadBundles(List<string> names, Action callback)
    {
        int pending = names.Count;
        Action<string, AssetBundle> loaded = (name, bundle) =>
        {
            if (bundle != null)
                bundles[name] = bundle;
            if (--pending == 0)
                callback();
        };

        foreach (var name in names)
        {
            var old = Get(name);
            if (old != null)
            {
                old.Unload(false);
                bundles.Remove(name);
            }

            if (LORRITRO.CFG.CFG.DebugCFG.LOAD_FROM_BUNDLES)
            {
                if (runner == null)
                {
                    runner = new GameObject("AssetBundleManager", typeof(DummyBehaviour)).GetComponent<DummyBehaviour>();
                    runner.gameObject.hideFlags = HideFlags.HideInHierarchy;
                    UnityEngine.Object.DontDestroyOnLoad(runner.gameObject);
                }
                runner.StartCoroutine(Download(name, loaded));
            }
            else
            {
                loaded(name, AssetBundle.LoadFromFile(System.IO.Path.Combine(Application.streamingAssetsPath, name)));
            }
        }
    }

    static IEnumerator Download(string name, Action<string, AssetBundle> loaded)
    {
        var req = UnityWebRequestAssetBundle.GetAssetBundle(serverURL + "/" + name);
        yield return req.SendWebRequest();

        if (req.isNetworkError || req.isHttpError)
        {
            Debug.LogError("Could not download bundle " + name + ": " + req.error);
            loaded(name, null);
        }
        else
        {
            loaded(name, DownloadHandlerAssetBundle.GetContent(req));
        }
    }

    static AssetBundle Get(string bundle)
    {
        AssetBundle b;
        bundles.TryGetValue(bundle, out b);
        return b;
    }

    public static T Load<T>(string bundle, string name) where T : UnityEngine.Object
    {
        return Get(bundle).LoadAsset<T>(name);
    }

    /// <summary>
    /// Empty until the bundle is loaded.
    /// </summary>
    public static T[] LoadAll<T>(string bundle) where T : UnityEngine.Object
    {
        var b = Get(bundle);
        return b != null ? b.LoadAllAssets<T>() : new T[0];
    }
}
