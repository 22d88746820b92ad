// The Unity player's part: content, scene builder, the [RuntimeInitializeOnLoadMethod] methods, and
// what the screen shows. Program feeds it standard input; tests call it directly.
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class HostApp
{
    public static void Start(int scene = 0)
    {
        Engine.Reset();
        ReloadDomain(typeof(Game).Assembly, typeof(Facebook.Unity.FB).Assembly);
        Content.Register();
        SceneManager.sceneBuilder = i => { if (i == 2) LevelScene.Build(); else MenuScene.Build(); };
        SceneManager.LoadScene(scene);
        // After the first scene loads, as the player runs them.
        var methods = typeof(Game).Assembly.GetTypes()
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)));
        foreach (var m in methods)
            m.Invoke(null, null);
    }

    /// <summary>A new start begins with fresh statics, as a new player process does: each static
    /// field goes back to its default and the static constructor runs again.</summary>
    static void ReloadDomain(params Assembly[] assemblies)
    {
        foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters))
        {
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly)
                    f.SetValue(null, f.FieldType.IsValueType ? System.Activator.CreateInstance(f.FieldType) : null);
            if (type.TypeInitializer == null)
                continue;
            // Reflection will not run a static constructor twice; a call from IL does.
            var rerun = new DynamicMethod("cctor", null, System.Type.EmptyTypes, type.Module, true);
            var il = rerun.GetILGenerator();
            il.Emit(OpCodes.Call, type.TypeInitializer);
            il.Emit(OpCodes.Ret);
            rerun.Invoke(null, null);
        }
    }

    public static void Do(string commandLine)
    {
        Commands.Do(commandLine);
    }

    /// <summary>Scene, time scale and score; the popup PopupManager tracks and the open pages; the
    /// active texts (object: text); the labels the last IMGUI pass drew.</summary>
    public static string Screen()
    {
        var s = new StringBuilder();
        s.AppendLine("scene " + SceneManager.GetActiveScene().buildIndex + "  timeScale " + Time.timeScale + "  score " + GameManager.Score);
        var tracked = (GameObject)typeof(PopupManager).GetField("_basicPopupInst", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(PopupManager.inst);
        s.AppendLine("popup " + (tracked != null ? tracked.name : "-") + "  pages "
            + string.Join(", ", Object.FindObjectsOfType<ModalPage>().Select(p => p.name)));
        // In the order the screen lays them out: parent before child, siblings by index.
        foreach (var t in Object.FindObjectsOfType<Text>().Select(t => t.transform.root).Distinct()
            .SelectMany(r => r.GetComponentsInChildren<Text>()))
            s.AppendLine("  " + (t.name == "Text" ? t.transform.parent.name + "/" : "") + t.name + ": " + t.text.Replace("\n", " / "));
        var set = GameSaveData.inst;
        s.AppendLine("settings SFX " + set.SFX_VOLUME + " MUSIC " + set.MUSIC_VOLUME + " SENSITIVITY " + set.INPUT_SENSITIVITY
            + " INPUT " + set.INPUT_MODE + " companion " + set.selectedCompanion);
        s.AppendLine("sliders " + string.Join(", ", Object.FindObjectsOfType<Slider>().Select(x => x.name + " " + x.value))
            + "  mixer dB" + string.Concat(new[] { "MusicVolume", "EffectsVolume", "FirewallEfxVolume" }
                .Select(n => Content.Mixer.GetFloat(n, out var db) ? " " + n + " " + db : "")));
        var edit = Object.FindObjectOfType<DragInputs>();
        if (edit != null)
            s.AppendLine("controls" + (edit.enabled ? " (editing)" : "") + string.Concat(new[] { edit.fireBtn, edit.jumpBtn, edit.abilityBtn, edit.stickBtn }
                .Select(b => " " + b.name + " " + (Vector2)b.localPosition + " alpha " + b.GetComponent<Image>().color.a)));
        var music = GameObject.FindGameObjectWithTag("music")?.GetComponent<AudioSource>();
        if (music != null)
            s.AppendLine("music " + (music.isPlaying ? music.clip.name : "-"));
        s.Append("gui " + string.Join(" | ", GUI.drawn));
        return s.ToString();
    }
}
