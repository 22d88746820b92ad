// Part of the Unity engine stand-in: finding and calling the engine messages (Awake, Update, OnEnable...) by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>Instance methods of that name with no or one parameter, public or not, the most
        /// derived first.</summary>
        static MethodInfo[] Methods(Type type, string name)
        {
            if (!cache.TryGetValue((type, name), out var found))
            {
                var list = new List<MethodInfo>();
                for (var t = type; t != null; t = t.BaseType)
                    list.AddRange(t.GetMethods(Declared).Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod));
                cache[(type, name)] = found = list.ToArray();
            }
            return found;
        }

        /// <summary>The parameterless message method, if the type has one.</summary>
        internal static MethodInfo Find(Type type, string name)
        {
            return Methods(type, name).FirstOrDefault(m => m.GetParameters().Length == 0);
        }

        /// <summary>The method for SendMessage: one taking the value, else a parameterless one.</summary>
        internal static MethodInfo FindMessage(Type type, string name, object value)
        {
            var methods = Methods(type, name);
            var withArg = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && Accepts(m.GetParameters()[0].ParameterType, value));
            var without = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
            return value != null ? withArg ?? without : without ?? withArg;
        }

        static bool Accepts(Type type, object value)
        {
            return value == null ? !type.IsValueType || Nullable.GetUnderlyingType(type) != null : type.IsInstanceOfType(value);
        }

        /// <summary>Calls the message if the object has it; an exception is logged, as the engine does,
        /// and the frame goes on. A Start that is a coroutine is started as one.</summary>
        internal static void Call(Object target, string name)
        {
            var m = Find(target.GetType(), name);
            if (m != null && Invoke(m, target, null) is IEnumerator routine && target is MonoBehaviour mb)
                mb.StartCoroutine(routine);
        }

        internal static object Invoke(MethodInfo m, Object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException, target);
                return null;
            }
        }

        /// <summary>Syncs every MonoBehaviour in the object's hierarchy (after SetActive, SetParent...).</summary>
        internal static void SyncHierarchy(GameObject go)
        {
            foreach (var t in go.transform.Hierarchy())
                foreach (var mb in t.gameObject.components.OfType<MonoBehaviour>().ToArray())
                    mb.Sync();
        }
    }
}
