// Part of the Unity engine stand-in: UnityEngine.SceneManagement; the host builds each scene through SceneManager.sceneBuilder.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Stand-in hook: the host builds the scene of a build index.</summary>
        public static Action<int> sceneBuilder;
        static Scene active;
        static int? pending;
        static AsyncOperation pendingOperation;

        public static Scene GetActiveScene() { return active; }

        /// <summary>Loads at the next safe point of the frame loop, or at once outside a frame.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            pending = sceneBuildIndex;
            pendingOperation = null;
            if (!Engine.inFrame)
                RunPendingLoad();
        }

        /// <summary>Loads in a coming frame, once allowSceneActivation is true.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            pending = sceneBuildIndex;
            return pendingOperation = new AsyncOperation();
        }

        /// <summary>Destroys every root object but the kept (DontDestroyOnLoad) ones and prefabs, then
        /// builds the new scene.</summary>
        internal static void RunPendingLoad()
        {
            if (pending == null)
                return;
            var operation = pendingOperation;
            if (operation != null && !operation.allowSceneActivation)
                return;
            int index = pending.Value;
            pending = null;
            pendingOperation = null;
            foreach (var go in GameObject.all.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroy && !go.prefab)
                    Engine.DestroyNow(go);
            active = new Scene { buildIndex = index };
            sceneBuilder?.Invoke(index);
            if (operation != null)
                operation.isDone = true;
        }

        internal static void Clear()
        {
            sceneBuilder = null;
            active = default(Scene);
            pending = null;
            pendingOperation = null;
        }
    }
}
