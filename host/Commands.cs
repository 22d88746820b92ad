// The host's input commands, one a line. A NAME is the rest of the line (spaces allowed), less the
// numbers that follow it; names are of active objects (a path "A/B" works too).
//   frames N            run N frames
//   wait S              run S seconds of frames (unscaled)
//   key K               press key K (a KeyCode name) for one frame, release it, run one more frame
//   hold K / release K  hold or release key K (no frame runs)
//   axis V              set the "Horizontal" axis to V
//   click               mouse button 0 down for one frame, then up for one
//   tap NAME            pointer down, up and click on NAME (EventSystem.SendPointer: its
//                       EventTriggers, then its Button's onClick if interactable)
//   press NAME / lift NAME   pointer down / pointer up only
//   drag NAME DX DY     pointer down (selects NAME), begin drag, drag by (DX, DY), end drag, up
//   slider NAME V       set the Slider on NAME to V
//   gui LABEL[|LABEL]   queue IMGUI clicks on the LABELs, run one frame (a label twice: its first two controls)
//   guitext LABEL|TEXT  queue TEXT for the IMGUI text field after LABEL, run one frame
//   guislider LABEL|V   queue V for the IMGUI slider after LABEL, run one frame
//   scene N             load build index N
//   quit                close the player (Application.Quit), run one frame
//   menu ASSET|ITEM     run ITEM of the inspector's context menu ([ContextMenu]) of the asset at Resources path ASSET
//   show                print the screen (see HostApp.Screen)
//   # ...               a comment
// Level code adds its own commands to Commands.table (handler gets the rest of the line).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Commands
{
    public static readonly Dictionary<string, Action<string>> table = new Dictionary<string, Action<string>>
    {
        ["frames"] = a => Engine.Run(int.Parse(a)),
        ["wait"] = a => Engine.Run((int)Math.Ceiling(Num(a) / Engine.FrameStep - 1e-4)),
        ["key"] = a => { Input.SetKey(Key(a), true); Engine.Frame(); Input.SetKey(Key(a), false); Engine.Frame(); },
        ["hold"] = a => Input.SetKey(Key(a), true),
        ["release"] = a => Input.SetKey(Key(a), false),
        ["axis"] = a => Input.SetAxis("Horizontal", Num(a)),
        ["click"] = a => { Input.SetMouseButton(0, true); Engine.Frame(); Input.SetMouseButton(0, false); Engine.Frame(); },
        ["tap"] = a => Tap(Find(a)),
        ["press"] = a => Pointer(Find(a), Vector2.zero, EventTriggerType.PointerDown),
        ["lift"] = a => Pointer(Find(a), Vector2.zero, EventTriggerType.PointerUp),
        ["drag"] = a => Drag(a),
        ["slider"] = a => { var n = Split(a, 1); Find(n.name).GetComponent<Slider>().value = n.nums[0]; },
        ["gui"] = a => { foreach (var l in a.Split('|')) GUI.QueueClick(l); Engine.Frame(); },
        ["guitext"] = a => { var i = a.IndexOf('|'); GUI.QueueText(a.Substring(0, i), a.Substring(i + 1)); Engine.Frame(); },
        ["guislider"] = a => { var i = a.IndexOf('|'); GUI.QueueSlider(a.Substring(0, i), Num(a.Substring(i + 1))); Engine.Frame(); },
        ["scene"] = a => SceneManager.LoadScene(int.Parse(a)),
        ["quit"] = a => { Application.Quit(); Engine.Frame(); },
        ["menu"] = a => Menu(Resources.Load<UnityEngine.Object>(a.Split('|')[0]), a.Split('|')[1]),
        ["show"] = a => Console.WriteLine(HostApp.Screen()),
    };

    public static void Do(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
            return;
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp);
        string rest = sp < 0 ? string.Empty : line.Substring(sp + 1).Trim();
        if (!table.TryGetValue(cmd, out var handler))
        {
            Console.WriteLine("Unknown command: " + cmd);
            return;
        }
        handler(rest);
    }

    public static float Num(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    /// <summary>Splits "NAME n1 n2" into the name and its count trailing numbers.</summary>
    public static (string name, float[] nums) Split(string a, int count)
    {
        var parts = a.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int n = parts.Length - count;
        return (string.Join(" ", parts.Take(n)), parts.Skip(n).Select(Num).ToArray());
    }

    static void Menu(UnityEngine.Object asset, string item)
    {
        asset.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .First(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == item).Invoke(asset, null);
    }

    static KeyCode Key(string name)
    {
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    /// <summary>The active object of that name (or path) created last.</summary>
    public static GameObject Find(string name)
    {
        var go = name.Contains('/') ? GameObject.Find(name)
            : UnityEngine.Object.FindObjectsOfType<Transform>().LastOrDefault(t => t.name == name)?.gameObject;
        if (go == null)
            throw new ArgumentException("No active object named " + name);
        return go;
    }

    /// <summary>Sends the pointer events to go in order, as the input module would.</summary>
    public static void Pointer(GameObject go, Vector2 delta, params EventTriggerType[] types)
    {
        var data = new PointerEventData(EventSystem.current) { delta = delta };
        foreach (var type in types)
            EventSystem.SendPointer(go, type, data);
    }

    static void Tap(GameObject go)
    {
        var button = go.GetComponent<Button>();
        if (button != null && !button.interactable)
            Console.WriteLine("Not interactable: " + go.name);
        Pointer(go, Vector2.zero, EventTriggerType.PointerDown, EventTriggerType.PointerUp, EventTriggerType.PointerClick);
    }

    static void Drag(string a)
    {
        var n = Split(a, 2);
        Pointer(Find(n.name), new Vector2(n.nums[0], n.nums[1]), EventTriggerType.PointerDown, EventTriggerType.BeginDrag,
            EventTriggerType.Drag, EventTriggerType.EndDrag, EventTriggerType.PointerUp);
    }
}
