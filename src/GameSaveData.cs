/*
 * Holds the player's settings and stores them in one binary file under
 * Application.persistentDataPath, together with rank, medals, best floor, social IDs and bundle
 * hash gathered from other systems. Save copies everything into the private SaveData struct and
 * serializes it with BinaryFormatter. Load reads it back through SaveDataBinder, which refuses
 * types outside a short list, and hands each value back to its owner. OnEnable publishes the asset
 * as the static inst. Save and Load expect Highscores.inst to exist, and on a release build whose
 * version differs from the file, Load restores only the settings.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using LORRITRO.Unlockables;
using System;

[System.Serializable, CreateAssetMenu]
public class GameSaveData : ScriptableObject {


    [System.Serializable]
    public struct MedalSaveData
    {
        public string name;
        public bool unlocked;
        /// <summary>
        /// Left at its default by MedalSerializer.Save, which fills only name and unlocked.
        /// </summary>
        public Var[] vars;
    }

    [System.Serializable]
    public class MedalSerializer
    {
        public List<MedalSaveData> medals = new List<MedalSaveData>();

        public MedalSerializer()
        {

        }

        public MedalSerializer Save()
        {
            // Each call rebuilds the list from scratch, so a medal removed from Resources drops
            // out of the next save.
            medals = new List<MedalSaveData>();

            var achievements = Resources.LoadAll<MedalData>("Achievements");

            foreach (var medal in achievements)
            {
                MedalSaveData data = new MedalSaveData();
                data.name = medal.name;
                data.unlocked = medal.unlocked;

                medals.Add(data);
            }

            // Returns itself so the snapshot can be stored directly; GameSaveData.Save stores the
            // same instance it just filled.
            return this;
        }

        public void Load()
        {
            if (medals == null)
                return;
            var dict = new Dictionary<string, MedalData>();

            var achievements = Resources.LoadAll<MedalData>("Achievements");

            foreach (var medal in achievements)
            {
                // Dictionary.Add throws if two assets under Achievements share a name.
                dict.Add(medal.name, medal);
            }

            foreach (var data in medals)
            {
                // Saved medals with no matching asset are skipped, and assets missing from the
                // save keep their current unlocked state.
                if (dict.ContainsKey(data.name))
                {
                    var medal = dict[data.name];

                    medal.unlocked = data.unlocked;
                    
                }
            }
        }
    }

    [System.Serializable]
    private struct SaveData
    {
        public System.DateTime startingDate;

        public string version;
        public float SFX_VOLUME;
        public float MUSIC_VOLUME;
        public float INPUT_SENSITIVITY;
        public bool shareScorePopup;
        public ControlMode INPUT_MODE;
        public string selectedCompanion;
        public int EXP;
        public int RANK;
        public int maxFloor;
        public string userID;
        public string friendIDs;
        public string bundle_hash;
        public MedalSerializer medalSerializer;
    }

    /// <summary>
    /// Only lets the save file create the game's own types and plain data.
    /// </summary>
    private sealed class SaveDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Rebuilds the assembly-qualified name the formatter asks for, and rejects it if it
            // does not resolve or fails IsAllowed.
            Type type = Type.GetType(typeName + ", " + assemblyName);

            if (type == null || !IsAllowed(type))
                throw new SerializationException("Unexpected type in save data: " + typeName);

            return type;
        }

        static bool IsAllowed(Type type)
        {
            // Arrays and List<T> are judged by their element types. MedalSaveData[] and
            // List<MedalSaveData> pass because MedalSaveData belongs to the game assembly, while
            // any other generic, such as a Dictionary, is refused.
            if (type.IsArray)
                return IsAllowed(type.GetElementType());

            if (type.IsGenericType)
            {
                if (type.GetGenericTypeDefinition() != typeof(List<>))
                    return false;

                foreach (var argument in type.GetGenericArguments())
                {
                    if (!IsAllowed(argument))
                        return false;
                }

                return true;
            }

            // Besides primitives, enums, string and DateTime, only types declared in the same
            // assembly as GameSaveData are allowed.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime)
                || type.Assembly == typeof(GameSaveData).Assembly;
        }
    }

    public static bool BetaVersion = true;

    public static GameSaveData inst;

    [Range(0, 1)]
    public float SFX_VOLUME = 1;
    [Range(0, 1)]
    public float MUSIC_VOLUME = 1;
    [Range(0, 1)]
    public float INPUT_SENSITIVITY = 1;
    public bool SHARE_SCORE_POPUP = true;
    public string selectedCompanion = "comp1";

    public System.DateTime startingDate;

    public ControlMode INPUT_MODE;

    public MedalSerializer medalSerializerData;


    private void OnEnable()
    {
        inst = this;
        Debug.Log("Settings Initialized");
    }

    public void SetMusicSource(AudioSource source)
    {
        Debug.Log(source.name);
    }

    public void Save()
    {
        string path = Application.persistentDataPath + "/savedata.dat";
        SaveData data;
        data = new SaveData();

        // DateTime.MinValue means no start date has been saved or loaded yet, so the first save
        // stamps the current time.
        if(startingDate == DateTime.MinValue)
        {
            startingDate = System.DateTime.Now;
            UnityEngine.Debug.Log("Starting new player!");
        }

        data.startingDate = startingDate;
        data.version = LORRITRO.CFG.CFG.VersionNumber;
        data.INPUT_SENSITIVITY = this.INPUT_SENSITIVITY;
        data.MUSIC_VOLUME = this.MUSIC_VOLUME;
        data.SFX_VOLUME = this.SFX_VOLUME;
        data.INPUT_MODE = this.INPUT_MODE;
        data.shareScorePopup = this.SHARE_SCORE_POPUP;
        data.selectedCompanion = this.selectedCompanion;

        data.EXP = LORRITRO.CFG.CFG.Rank.Exp;
        data.RANK = LORRITRO.CFG.CFG.Rank.RankID;

        medalSerializerData.Save();

        data.medalSerializer = medalSerializerData;

        data.maxFloor = LORRITRO.CFG.CFG.Stats.MaxFloor;
        data.userID = Highscores.inst.GetUserID();
        data.friendIDs = Highscores.inst.GetFriends();
        data.bundle_hash = LORRITRO.CFG.CFG.Bundle_Hash;

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.OpenWrite(path);
        bf.Serialize(file, data);
        file.Close();
        Debug.Log("Saved to: " + path);
    }

    /// <summary>
    /// Loads the game
    /// </summary>
    public void Load()
    {
        string path = Application.persistentDataPath + "/savedata.dat";
        if(File.Exists(path))
        {
            BinaryFormatter bf = new BinaryFormatter();
            // Only Load sets a binder; Save serializes without one.
            bf.Binder = new SaveDataBinder();
            SaveData data;
            using (FileStream file = File.OpenRead(path))
                data = (SaveData)bf.Deserialize(file);


            // Settings are restored before the version check, so they survive even when a release
            // build discards the rest.
            startingDate = data.startingDate;

            UnityEngine.Debug.Log("Starting Date: " + startingDate);

            INPUT_MODE = data.INPUT_MODE;
            SFX_VOLUME = data.SFX_VOLUME;
            MUSIC_VOLUME = data.MUSIC_VOLUME;
            INPUT_SENSITIVITY = data.INPUT_SENSITIVITY;
            SHARE_SCORE_POPUP = data.shareScorePopup;

            if(LORRITRO.CFG.CFG.VersionNumber != data.version)
            {
                Debug.Log("Version mismatch detected in save file updating to new save format");

                // A version ending in "r" marks a release build. Returning here leaves companion,
                // rank, medals, best floor, bundle hash and social IDs at their current values.
                // Any other mismatch only logs and then loads everything.
                if(LORRITRO.CFG.CFG.VersionNumber.EndsWith("r"))
                {
                    Debug.Log("Release version detected resetting stats.");
                    BetaVersion = false;
                    return;
                }
            }


            selectedCompanion = data.selectedCompanion;

            LORRITRO.CFG.CFG.Rank.Load(data.EXP, data.RANK);

            medalSerializerData = data.medalSerializer;

            medalSerializerData.Load();

            LORRITRO.CFG.CFG.Stats.MaxFloor = data.maxFloor;

            // A blank stored hash leaves the current bundle hash unchanged.
            if(data.bundle_hash.Trim() != string.Empty)
            {
                LORRITRO.CFG.CFG.Bundle_Hash = data.bundle_hash;
            }

            Highscores.inst.SetUserID(data.userID);
            Highscores.inst.SetFriends(data.friendIDs);

            Debug.Log("Loaded from: " + path);
        }
        else
        {
            Debug.Log("No save data to load from: " + path);
        }


     
    }

    
	
}
