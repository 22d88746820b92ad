// Part of the Unity engine stand-in: what the engine's serializer does for Instantiate and new objects (field copies, fresh values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 10;
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields the serializer keeps: in the game's types, public ones and [SerializeField]
        /// private ones of a serializable type; in the stand-in's own types, every field not marked
        /// [NonSerialized] (their state lives in private fields and auto-properties).</summary>
        static FieldInfo[] Fields(Type type)
        {
            if (!fieldCache.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(Declared))
                    {
                        if (f.IsNotSerialized || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
                            continue;
                        if (t.Assembly == engine
                            || !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType))
                            list.Add(f);
                    }
                fieldCache[type] = fields = list.ToArray();
            }
            return fields;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (IsList(t))
                return IsElement(t.GetGenericArguments()[0]);
            return IsElement(t);
        }

        internal static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        static bool IsElement(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || t.IsValueType && t.Assembly == engine || IsPlainSerializable(t);
        }

        /// <summary>A [Serializable] class or struct of the game (or a [Serializable] class of the
        /// stand-in such as UnityEvent), copied by value; the runtime's own types are not.</summary>
        static bool IsPlainSerializable(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System")
                && t != typeof(object) && !t.IsAbstract && !t.IsPrimitive && !t.IsEnum
                && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && !t.IsGenericTypeDefinition
                && !IsList(t);
        }

        /// <summary>A new instance by the parameterless constructor, or, for a class without one,
        /// without any constructor (field initializers do not run), as the engine's serializer does.</summary>
        static object New(Type t)
        {
            return t.IsValueType || t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Fresh values in null serializable fields: "" for strings, empty lists and arrays,
        /// new [Serializable] objects (filled in turn); object references stay null.</summary>
        internal static void FillNulls(object target, int depth = 0)
        {
            if (depth > MaxDepth)
                return;
            foreach (var f in Fields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == engine && !IsSerializable(f.FieldType))
                    continue;
                var value = f.GetValue(target);
                if (value == null)
                {
                    value = Fresh(f.FieldType);
                    if (value != null)
                        f.SetValue(target, value);
                }
                if (value != null && IsPlainSerializable(value.GetType()) && !value.GetType().IsValueType)
                    FillNulls(value, depth + 1);
            }
        }

        static object Fresh(Type t)
        {
            if (t == typeof(string))
                return "";
            if (t.IsArray)
                return Array.CreateInstance(t.GetElementType(), 0);
            if (IsList(t) || IsPlainSerializable(t) && !t.IsValueType)
                return New(t);
            return null;
        }

        /// <summary>Instantiate: a GameObject (or a component's GameObject) with its hierarchy, or a
        /// ScriptableObject; references into the copied hierarchy point at the copies.</summary>
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var clone = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, clone, new Dictionary<Object, Object>(), 0);
                clone.name = so.name + "(Clone)";
                FillNulls(clone);
                clone.Enable();
                return clone;
            }
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(source.transform, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component c)
                {
                    CopyFields(c, pair.Value, map, 0);
                    FillNulls(pair.Value);
                }
            if (parent != null)
                copy.transform.SetParentQuietly(parent, worldPositionStays);
            if (position.HasValue)
                copy.transform.SetPositionAndRotation(position.Value, rotation.Value);
            Lifecycle.SyncHierarchy(copy);
            return map[original];
        }

        /// <summary>New objects and components for the tree, without lifecycle yet.</summary>
        static GameObject CopyTree(Transform t, Dictionary<Object, Object> map, Transform copyParent = null)
        {
            var src = t.gameObject;
            var go = new GameObject(src.name, t is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.SetActiveQuietly(src.activeSelf);
            go.tag = src.tag;
            go.layer = src.layer;
            go.hideFlags = src.hideFlags;
            map[src] = go;
            map[t] = go.transform;
            if (copyParent != null)
                go.transform.SetParentQuietly(copyParent, false);
            foreach (var c in src.components)
                if (c != t)
                {
                    var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(clone);
                    map[c] = clone;
                }
            foreach (var child in t.children)
                CopyTree(child, map, go.transform);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(from.GetType()))
                f.SetValue(to, Copy(f.GetValue(from), map, depth));
        }

        /// <summary>A copied value: references into the hierarchy remapped, other objects kept,
        /// lists, arrays and [Serializable] values copied deeply.</summary>
        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || depth > MaxDepth)
                return value;
            var type = value.GetType();
            if (value is Object o)
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (type.IsPrimitive || type.IsEnum || value is string)
                return value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (IsList(type))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                    copy.Add(Copy(item, map, depth + 1));
                return copy;
            }
            if (IsPlainSerializable(type))
            {
                var copy = type.IsValueType ? value : New(type);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }
    }
}
