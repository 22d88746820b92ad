// Stand-in for UnityEngine.JsonUtility: JSON to and from the public and [SerializeField] fields of a type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return default(T);
            return (T)Parse(json, root => Read(root, typeof(T)));
        }

        /// <summary>Fields named in the JSON are overwritten, the others keep their values.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            Parse(json, root => ReadInto(root, objectToOverwrite));
        }

        public static string ToJson(object obj)
        {
            // A null obj throws here at obj.GetType(); Unity's ToJson returns an empty string for
            // null.
            var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream))
                Write(writer, obj, obj.GetType());
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        static object Parse(string json, Func<JsonElement, object> read)
        {
            try
            {
                using (var doc = JsonDocument.Parse(json))
                    return read(doc.RootElement);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        // Public and [SerializeField] fields, base classes included; object references are left out.
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            // Field types are not checked for [Serializable] here, so a field holding a plain
            // class is still read and written; Unity skips such fields.
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized
                        && !typeof(Object).IsAssignableFrom(field.FieldType))
                        yield return field;
        }

        static object Read(JsonElement e, Type type)
        {
            if (e.ValueKind == JsonValueKind.Null)
                return null;
            if (type == typeof(string))
                return e.GetString();
            if (type == typeof(bool))
                return e.GetBoolean();
            if (type.IsEnum)
                return Enum.ToObject(type, e.GetInt64());
            if (type.IsPrimitive)
                return Convert.ChangeType(e.GetDouble(), type);
            if (type.IsArray)
            {
                var array = Array.CreateInstance(type.GetElementType(), e.GetArrayLength());
                int i = 0;
                foreach (var item in e.EnumerateArray())
                    array.SetValue(Read(item, type.GetElementType()), i++);
                return array;
            }
            if (Serializer.IsList(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in e.EnumerateArray())
                    list.Add(Read(item, type.GetGenericArguments()[0]));
                return list;
            }
            return ReadInto(e, Activator.CreateInstance(type, true));
        }

        static object ReadInto(JsonElement e, object obj)
        {
            foreach (var field in Fields(obj.GetType()))
                if (e.TryGetProperty(field.Name, out var value))
                    field.SetValue(obj, Read(value, field.FieldType));
            return obj;
        }

        // Like the engine, nulls are written as empty strings, lists, arrays and objects.
        static void Write(Utf8JsonWriter w, object value, Type type)
        {
            if (type == typeof(string))
                w.WriteStringValue((string)value ?? string.Empty);
            else if (type == typeof(bool))
                w.WriteBooleanValue((bool)value);
            else if (value is float f)
                w.WriteNumberValue(f);
            else if (type.IsEnum || type.IsPrimitive)
                w.WriteNumberValue(Convert.ToDouble(value));
            else if (type.IsArray || Serializer.IsList(type))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                foreach (var item in (IEnumerable)value ?? Array.Empty<object>())
                    Write(w, item, element);
                w.WriteEndArray();
            }
            else
            {
                value = value ?? Activator.CreateInstance(type, true);
                w.WriteStartObject();
                foreach (var field in Fields(type))
                {
                    w.WritePropertyName(field.Name);
                    Write(w, field.GetValue(value), field.FieldType);
                }
                w.WriteEndObject();
            }
        }
    }
}
