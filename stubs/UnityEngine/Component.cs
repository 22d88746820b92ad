// Part of the Unity engine stand-in: Component, Behaviour, MonoBehaviour and ScriptableObject.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }

        public Transform transform { get { return m_GameObject.transform; } }

        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

        public bool CompareTag(string tag) { return m_GameObject.tag == tag; }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessageUpwards(string methodName, object value)
        {
            m_GameObject.SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, options); }

        public void BroadcastMessage(string methodName)
        {
            m_GameObject.BroadcastMessage(methodName);
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        /// <summary>Switching it calls OnEnable/OnDisable on a MonoBehaviour of an active object.</summary>
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (this is MonoBehaviour mb)
                    mb.Sync();
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Awake was called; Start was called; OnEnable was called and OnDisable not since.</summary>
        [NonSerialized] internal bool awoken, started, isOn;

        /// <summary>Brings the lifecycle in line with the object's state: Awake on the first activation,
        /// then OnEnable/OnDisable as the behaviour becomes live or not; leaving the active hierarchy
        /// ends its coroutines.</summary>
        internal void Sync()
        {
            if (destroyed)
                return;
            bool live = !destroying && gameObject.activeInHierarchy;
            if (live && !awoken)
            {
                awoken = true;
                Lifecycle.Call(this, "Awake");
                live = !destroying && gameObject.activeInHierarchy;
            }
            bool on = live && enabled;
            if (on != isOn)
            {
                isOn = on;
                Lifecycle.Call(this, on ? "OnEnable" : "OnDisable");
            }
            if (!live)
                Engine.StopCoroutines(this);
        }

        /// <summary>Runs the routine at once up to its first yield; it then resumes as its yields say.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this)
                routine.done = true;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        /// <summary>Fresh values in null serializable fields, then Awake and OnEnable.</summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Serializer.FillNulls(so);
            so.Enable();
            return so;
        }

        internal void Enable()
        {
            Lifecycle.Call(this, "Awake");
            Lifecycle.Call(this, "OnEnable");
        }
    }
}
