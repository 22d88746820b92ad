// Part of the Unity engine stand-in: UnityEngine.GameObject (components, activation, tags, finds, messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>Every GameObject not yet destroyed (prefabs too), in creation order.</summary>
        internal static readonly List<GameObject> all = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal Transform m_Transform;
        internal bool dontDestroy, prefab;
        bool m_Active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            all.Add(this);
            m_Transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(m_Transform);
            foreach (var type in components)
                if (type != typeof(RectTransform) && type != typeof(Transform))
                    AddComponent(type);
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf { get { return m_Active; } }

        /// <summary>Prefab assets are out of every scene, so never active in the hierarchy.</summary>
        public bool activeInHierarchy { get { return !destroying && !destroyed && activeChain && !transform.root.gameObject.prefab; } }

        /// <summary>This object and all its parents are active (prefab or not).</summary>
        internal bool activeChain
        {
            get
            {
                for (var t = m_Transform; t != null; t = t.parent)
                    if (!t.gameObject.m_Active)
                        return false;
                return true;
            }
        }

        internal void SetActiveQuietly(bool value)
        {
            m_Active = value;
        }

        public void SetActive(bool value)
        {
            if (m_Active == value)
                return;
            m_Active = value;
            Lifecycle.SyncHierarchy(this);
        }

        /// <summary>Stand-in hook for the host: makes this root object a prefab asset, kept out of every
        /// scene (no lifecycle, not found), copied by Instantiate.</summary>
        public void MakePrefab()
        {
            prefab = true;
            Lifecycle.SyncHierarchy(this);
        }

        public bool CompareTag(string tag)
        {
            // Only the strings are compared, so a tag that is not defined gives false here, unlike
            // Unity, which throws for a tag missing from the tag list.
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var required in r.types)
                    if (GetComponent(required) == null)
                        AddComponent(required);
            if (componentType == typeof(RectTransform))
            {
                if (!(m_Transform is RectTransform))
                    m_Transform.ReplaceWith(new RectTransform());
                return m_Transform;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            Serializer.FillNulls(c);
            if (c is MonoBehaviour mb)
                mb.Sync();
            return c;
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
                Engine.behaviours.Add(mb);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t)
                    return t;
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        /// <summary>Depth first, this object first; inactive objects only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeChain)
                Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            found.AddRange(t.gameObject.components.OfType<T>());
            foreach (var child in t.children)
                if (includeInactive || child.gameObject.m_Active)
                    Collect(child, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeChain)
                {
                    var c = t.gameObject.GetComponent<T>();
                    if (c != null)
                        return c;
                }
            return default(T);
        }

        /// <summary>The first active object of that name, or at that path ("a/b", "/root/b").</summary>
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var go in all.ToArray())
            {
                if (go.destroyed || go.name != parts[0] || rooted && go.transform.parent != null || !go.activeInHierarchy)
                    continue;
                var t = parts.Length == 1 ? go.transform : go.transform.Find(parts[1]);
                if (t != null && t.gameObject.activeInHierarchy)
                    return t.gameObject;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined finds nothing here and gives null, unlike Unity, which
            // throws for a tag missing from the tag list.
            return all.ToArray().FirstOrDefault(go => !go.destroyed && go.tag == tag && go.activeInHierarchy);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Deliver(new[] { this }, methodName, value, options);
        }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            var targets = new List<GameObject>();
            for (var t = transform; t != null; t = t.parent)
                targets.Add(t.gameObject);
            Deliver(targets, methodName, value, options);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            SendMessageUpwards(methodName, null, options);
        }

        public void BroadcastMessage(string methodName)
        {
            Deliver(transform.Hierarchy().Select(t => t.gameObject).ToList(), methodName, null, SendMessageOptions.RequireReceiver);
        }

        /// <summary>Calls the method (public or not, no parameter or one taking the value) on every
        /// MonoBehaviour of the active targets, enabled or not.</summary>
        static void Deliver(IList<GameObject> targets, string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var go in targets)
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.destroyed)
                        continue;
                    var m = Lifecycle.FindMessage(mb.GetType(), methodName, value);
                    if (m == null)
                        continue;
                    received = true;
                    Lifecycle.Invoke(m, mb, m.GetParameters().Length == 0 ? null : new[] { value });
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
