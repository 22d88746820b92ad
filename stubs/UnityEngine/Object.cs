// Part of the Unity engine stand-in: UnityEngine.Object, the base of engine objects (identity, destroy, find, copy).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed, destroying;
        string m_Name = "";

        public string name
        {
            get { return this is Component c ? c.gameObject.name : m_Name; }
            set { if (this is Component c) c.gameObject.name = value; else m_Name = value; }
        }

        public HideFlags hideFlags { get; set; }

        /// <summary>A destroyed object compares equal to null, as in the engine.</summary>
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x.destroyed, yNull = y is null || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

        /// <summary>Destroys at the end of the frame, or once t seconds of game time have passed.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!(obj is null))
                Engine.pendingDestroys.Add((obj, Time.timeD + t));
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            // allowDestroyingAssets is ignored in this stub, whereas Unity refuses to destroy an
            // asset unless it is true.
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
                return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return AllLive<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return AllLive<T>().ToArray();
        }

        /// <summary>Stand-in hook (physics, finds): the components of type T (class or interface) on
        /// GameObjects active in the hierarchy, enabled or not, in creation order. A snapshot.</summary>
        internal static List<T> AllLive<T>()
        {
            var found = new List<T>();
            var all = GameObject.all;
            for (int i = 0; i < all.Count; i++)
            {
                var go = all[i];
                if (go.destroyed || !go.activeInHierarchy)
                    continue;
                foreach (var c in go.components)
                    if (c is T t && !c.destroyed)
                        found.Add(t);
            }
            return found;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Serializer.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Serializer.Instantiate(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Serializer.Instantiate(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Serializer.Instantiate(original, parent, false, position, rotation);
        }
    }
}
