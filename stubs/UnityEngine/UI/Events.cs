// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime and persistent listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A listener wired in a prefab: a method of an object, called with the event's
    /// arguments or with the one fixed argument. Copied with the prefab, like any serialized field.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField]
        List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized]
        List<Delegate> listeners;

        List<Delegate> Listeners { get { return listeners ?? (listeners = new List<Delegate>()); } }

        /// <summary>Stand-in hook for the host's prefabs (Unity wires these in the editor).</summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
        }

        protected void AddDelegate(Delegate call) { Listeners.Add(call); }

        protected void RemoveDelegate(Delegate call) { Listeners.Remove(call); }

        public void RemoveAllListeners() { Listeners.Clear(); }

        /// <summary>Calls the persistent listeners, then answers the runtime ones to call.</summary>
        protected IEnumerable<T> Calls<T>(params object[] args) where T : Delegate
        {
            foreach (var call in persistentCalls.ToArray())
            {
                if (call.target == null)
                    continue;
                object[] callArgs = call.argument != null ? new[] { call.argument } : args;
                var method = call.target.GetType()
                    .GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                    .Where(m => m.Name == call.methodName && Fits(m.GetParameters(), callArgs))
                    .OrderByDescending(m => m.GetParameters().Length).First();
                method.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null,
                    method.GetParameters().Length == 0 ? null : callArgs, null);
            }
            return Listeners.Cast<T>().ToArray();
        }

        // A method with no parameters, or with parameters that take the arguments.
        static bool Fits(ParameterInfo[] parameters, object[] args)
        {
            return parameters.Length == 0 || parameters.Length == args.Length
                && parameters.Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(fits => fits);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
        public void Invoke()
        {
            foreach (var call in Calls<UnityAction>())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void Invoke(T0 arg0)
        {
            foreach (var call in Calls<UnityAction<T0>>(arg0))
                call(arg0);
        }
    }
}
