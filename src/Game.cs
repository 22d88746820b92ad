/*
 * Starts the game. main runs automatically when the runtime loads, reads the local config, and
 * requests the asset bundles. Once they arrive, BundlesLoadedCallback loads the bundle's CFG and
 * version, then sets up medals, the save, events, biomes, stat listeners and debug tools. It may
 * also reload the current scene, restore the time scale, load control settings and create
 * persistent objects.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using LORRITRO;
using LORRITRO.CFG;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using LORRITRODebug;
using LORRITRO.Unlockables;

public class Game : MonoBehaviour {

    static string oldVersion;

    [RuntimeInitializeOnLoadMethod]
    public static void main() {

        RemoteSettings.ForceUpdate();

        CFG cfg = Resources.Load<CFG>("cfg/_CFG");
        Highscores highscores = Resources.Load<Highscores>("");
        PopupManager popupManager = Resources.Load<PopupManager>("");
        GameSaveData data = Resources.Load<GameSaveData>("");
        Debug.Log("CFG loaded: " + cfg);

        // This is the version from the config inside the build, saved before the bundle's config
        // replaces it.
        oldVersion = cfg.versionNumber;
        LoadBundles();

    }

    public static void LoadBundles() {
        try {
            if(!Debug.isDebugBuild) {
                // Logging is switched off for release builds before any bundle work starts.
                Debug.unityLogger.logEnabled = false;
            }
            List<string> bundles = new List<string>() { "cfg", "events", "medals", "companions", "biomes" };
            Debug.Log("Loading asset bundles from server.", CFG.Instance);

            AssetBundleManager.LoadBundles(bundles, BundlesLoadedCallback);
        }
        catch (Exception e) {
            Debug.LogException(e);
            // Time.timeScale is set to 1 on both the failure path and the success path.
            Time.timeScale = 1;
        }
    }

    static void BundlesLoadedCallback() {
        // The bundle's CFG is loaded first because the bundle version and later setup steps read
        // CFG.
        AssetBundleManager.Load<CFG>("cfg", "_CFG");
        AssetBundleManager.bundleVersion = CFG.VersionNumber;
        Debug.Log("Bundles loaded from server version: " + CFG.BundleVersion, CFG.Instance);

        MedalData.Init();

        // The save is read once, into the bundle's CFG, ranks and medals.
        GameSaveData.inst.Load();

        CustomEvent.LoadEvents();

        StageSpawner.LoadBiomes();

        Stats.AddListeners();

        DebugManager.InitializeOnLoad();

        // If the game started in build scene 2, that scene is loaded again so it starts with the
        // bundle data.
        if(SceneManager.GetActiveScene().buildIndex == 2) {
            SceneManager.LoadScene(2);
        }
        Time.timeScale = 1;


        CFG.ControlsCFG.Load();

        InitPersistantObjects();
    }

    static void InitPersistantObjects() {
        // This debug config flag turns off the creation of persistent objects.
        if(!CFG.DebugCFG.LOAD_PERSISTANT_OBJECTS) {
            return;
        }
        GameObject[] persistantObjects = Resources.LoadAll<GameObject>("Persistant Objects");
        foreach(GameObject obj in persistantObjects) {
            GameObject go = Instantiate(obj);
            // Each prefab in Resources/"Persistant Objects" gets one instance that stays alive
            // across scene loads.
            DontDestroyOnLoad(go);
        }
    }

}
