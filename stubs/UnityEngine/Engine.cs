// Part of the Unity engine stand-in: the frame loop the host drives (stand-in only; no such class in the engine).
//
// Internal hooks other parts of the stand-in use:
// - Object.AllLive<T>(): components of type T on objects active in the hierarchy (physics, finds).
// - Physics2D.Simulate(float dt) (physics file): called once per fixed step, after FixedUpdate.
// - GUI.BeginFrame()/GUI.EndFrame() (IMGUI): around the OnGUI pass.
// - AsyncOperation.isDone/progress (internal set): coroutines yielding an operation resume once done.
// - AssetBundle.Find(string name): loads the registered bundle of that name (null if none).
// - Lifecycle.FindMessage(type, name, arg) / Lifecycle.Invoke(method, target, args): message calls.
// - GameObject.MakePrefab() (public, for the host): a root object kept out of every scene.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Seconds of a frame, also the fixed step.</summary>
        public static float FrameStep = 1f / 60f;

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
        internal static bool inFrame;
        internal static int frameIndex;
        static double fixedTime;
        static bool quitSent;

        /// <summary>One frame: fixed steps (FixedUpdate, physics), a pending scene load, Start, Update,
        /// coroutines, Start of what they made, LateUpdate, OnGUI, end-of-frame coroutines, destroys; then input flags clear
        /// and time advances.</summary>
        public static void Frame()
        {
            inFrame = true;
            frameIndex++;
            try
            {
                fixedTime += FrameStep * Time.timeScale;
                while (Time.timeScale > 0 && fixedTime >= FrameStep - Time.Epsilon)
                {
                    fixedTime -= FrameStep;
                    Time.inFixedStep = true;
                    Send("FixedUpdate");
                    Physics2D.Simulate(FrameStep);
                    Time.inFixedStep = false;
                }
                SceneManager.RunPendingLoad();
                foreach (var mb in Live())
                    StartOnce(mb);
                Send("Update");
                Resume(false);
                foreach (var mb in Live())
                    StartOnce(mb);
                Send("LateUpdate");
                GUI.BeginFrame();
                Send("OnGUI");
                GUI.EndFrame();
                Resume(true);
                DestroyDue();
                if (Application.quitRequested && !quitSent)
                {
                    quitSent = true;
                    Send("OnApplicationQuit");
                }
            }
            finally
            {
                Time.inFixedStep = false;
                inFrame = false;
            }
            Input.EndFrame();
            Time.frameCount++;
            Time.timeD += FrameStep * Time.timeScale;
            Time.unscaledTimeD += FrameStep;
            behaviours.RemoveAll(mb => mb.destroyed);
            coroutines.RemoveAll(c => c.done);
            GameObject.all.RemoveAll(go => go.destroyed);
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
                Frame();
        }

        /// <summary>For tests: destroys every object (kept ones and prefabs too), clears the registries,
        /// scene, input and time, and gives logging back to the default handler.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.all.ToArray())
                if (go.transform.parent == null)
                    DestroyNow(go);
            GameObject.all.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            Resources.Clear();
            AssetBundle.Clear();
            SceneManager.Clear();
            Input.Clear();
            Time.timeScale = 1f;
            Time.timeD = Time.unscaledTimeD = fixedTime = 0;
            Time.frameCount = frameIndex = 0;
            Application.quitRequested = quitSent = false;
            Debug.unityLogger.logEnabled = true;
            Debug.unityLogger.logHandler = Debug.defaultLogHandler;
        }

        /// <summary>The behaviours whose OnEnable ran (enabled, on an active object), a snapshot.</summary>
        static IEnumerable<MonoBehaviour> Live()
        {
            return behaviours.Where(mb => mb.isOn && !mb.destroyed).ToArray();
        }

        static void StartOnce(MonoBehaviour mb)
        {
            if (mb.started || !mb.isOn || mb.destroyed)
                return;
            mb.started = true;
            Lifecycle.Call(mb, "Start");
        }

        /// <summary>Calls the message on each live behaviour that has it, Start first if it is due.</summary>
        static void Send(string message)
        {
            foreach (var mb in Live())
            {
                var m = Lifecycle.Find(mb.GetType(), message);
                if (m == null)
                    continue;
                StartOnce(mb);
                if (mb.isOn && !mb.destroyed)
                    Lifecycle.Invoke(m, mb, null);
            }
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
                if (c.Ready(endOfFrame))
                    c.Step();
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines)
                if (c.owner == owner)
                    c.done = true;
        }

        static void DestroyDue()
        {
            var due = pendingDestroys.Where(p => Time.timeD >= p.due - Time.Epsilon).ToList();
            pendingDestroys.RemoveAll(due.Contains);
            foreach (var p in due)
                DestroyNow(p.obj);
        }

        /// <summary>Destroys at once: a GameObject with everything below it (OnDisable, then OnDestroy
        /// for those that woke), a component, or an asset.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed || obj.destroying || obj is Component owned && owned.gameObject.destroying)
                return;
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            obj.destroying = true;
            if (obj is GameObject go)
            {
                var tree = go.transform.Hierarchy();
                foreach (var t in tree)
                    t.gameObject.destroying = true;
                var mbs = tree.SelectMany(t => t.gameObject.components.OfType<MonoBehaviour>()).ToArray();
                foreach (var mb in mbs)
                    mb.Sync();
                foreach (var mb in mbs)
                    if (mb.awoken)
                        Lifecycle.Call(mb, "OnDestroy");
                go.transform.parent?.children.Remove(go.transform);
                foreach (var t in tree)
                {
                    t.gameObject.destroyed = true;
                    foreach (var c in t.gameObject.components)
                        c.destroyed = true;
                }
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    mb.Sync();
                    if (mb.awoken)
                        Lifecycle.Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject)
                {
                    Lifecycle.Call(obj, "OnDisable");
                    Lifecycle.Call(obj, "OnDestroy");
                }
                obj.destroyed = true;
            }
        }
    }
}
