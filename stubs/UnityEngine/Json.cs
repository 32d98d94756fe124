// Stand-in for Unity's JsonUtility: public and [SerializeField] fields only, as Unity serializes
// them (nested serializable classes, structs, lists, arrays, enums as numbers). The same field
// walker serves SaveGame's serializer, which also writes dictionaries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        /// <summary>
        /// Null values, null nested classes among them, are written as JSON null here; Unity's
        /// JsonUtility does not support null for custom classes and writes an instance with default
        /// fields instead.
        /// </summary>
        public static string ToJson(object obj) { return FieldJson.Write(obj, false); }
        public static T FromJson<T>(string json) { return (T)FieldJson.Read(json, typeof(T)); }
    }

    internal static class FieldJson
    {
        public static string Write(object obj, bool dictionaries) { return ToNode(obj, dictionaries).ToJsonString(); }

        public static object Read(string json, Type type)
        {
            using (var document = JsonDocument.Parse(json)) return FromElement(document.RootElement, type);
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            // A field's type need not be marked [Serializable] here; Unity skips fields whose
            // class lacks that attribute.
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType));
        }

        static bool IsDictionary(Type type) { return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>); }

        static JsonNode ToNode(object value, bool dictionaries)
        {
            if (value == null) return null;
            var type = value.GetType();
            if (value is string || type.IsPrimitive) return JsonValue.Create(value);
            if (type.IsEnum) return JsonValue.Create(Convert.ToInt32(value));
            if (IsDictionary(type))
            {
                var map = new JsonObject();
                if (dictionaries) foreach (DictionaryEntry entry in (IDictionary)value) map[entry.Key.ToString()] = ToNode(entry.Value, true);
                return map;
            }
            if (value is IEnumerable list) return new JsonArray(list.Cast<object>().Select(v => ToNode(v, dictionaries)).ToArray());
            var obj = new JsonObject();
            foreach (var field in Fields(type)) if (!IsDictionary(field.FieldType) || dictionaries) obj[field.Name] = ToNode(field.GetValue(value), dictionaries);
            return obj;
        }

        static object FromElement(JsonElement element, Type type)
        {
            if (element.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
            if (type == typeof(bool)) return element.ValueKind == JsonValueKind.True;
            if (type.IsEnum) return Enum.ToObject(type, element.GetInt32());
            if (type == typeof(long)) return element.TryGetInt64(out long l) ? l : (long)element.GetDouble();
            if (type.IsPrimitive) return Convert.ChangeType(element.GetDouble(), type);
            if (IsDictionary(type))
            {
                var map = (IDictionary)Activator.CreateInstance(type);
                var valueType = type.GetGenericArguments()[1];
                foreach (var p in element.EnumerateObject()) map[p.Name] = FromElement(p.Value, valueType);
                return map;
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                foreach (var item in element.EnumerateArray()) list.Add(FromElement(item, itemType));
                if (!type.IsArray) return list;
                var array = Array.CreateInstance(itemType, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            var obj = Activator.CreateInstance(type, true);
            foreach (var field in Fields(type))
            {
                JsonElement value;
                if (element.TryGetProperty(field.Name, out value)) field.SetValue(obj, FromElement(value, field.FieldType));
            }
            return obj;
        }
    }
}
