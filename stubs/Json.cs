// Stand-in for the engine's JsonUtility: writes an object's public and [SerializeField] fields,
// and FromJsonOverwrite sets only the fields the text names (lists are replaced whole).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Builds JSON text from an object's fields and fills an existing object from JSON by
    /// reflection. ToJson recurses through Write, and FromJsonOverwrite parses the text and hands
    /// each named property to Read, which builds lists, arrays and nested objects anew.
    /// </summary>
    public static class JsonUtility
    {
        static IEnumerable<FieldInfo> Fields(Type t) =>
            t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))));

        public static string ToJson(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object v)
        {
            switch (v)
            {
                // A null string or nested object is written as null here, where Unity writes an
                // empty string or a default object instead.
                case null: sb.Append("null"); break;
                case string s: sb.Append(JsonSerializer.Serialize(s)); break;
                case bool b: sb.Append(b ? "true" : "false"); break;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case int: sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); break;
                case IList list:
                    sb.Append('[');
                    for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); Write(sb, list[i]); }
                    sb.Append(']');
                    break;
                default:
                    sb.Append('{');
                    bool first = true;
                    foreach (FieldInfo f in Fields(v.GetType()))
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        sb.Append('"').Append(f.Name).Append("\":");
                        Write(sb, f.GetValue(v));
                    }
                    sb.Append('}');
                    break;
            }
        }

        public static void FromJsonOverwrite(string json, object obj)
        {
            using JsonDocument doc = JsonDocument.Parse(json);
            Overwrite(doc.RootElement, obj);
        }

        static void Overwrite(JsonElement e, object obj)
        {
            foreach (JsonProperty p in e.EnumerateObject())
            {
                FieldInfo f = Fields(obj.GetType()).FirstOrDefault(x => x.Name == p.Name);
                if (f != null) f.SetValue(obj, Read(p.Value, f.FieldType));
            }
        }

        static object Read(JsonElement e, Type t)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.Null ? null : e.GetString();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t == typeof(int)) return (int)e.GetDouble();
            if (t == typeof(float)) return (float)e.GetDouble();
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type item = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                foreach (JsonElement x in e.EnumerateArray()) list.Add(Read(x, item));
                if (!t.IsArray) return list;
                Array a = Array.CreateInstance(item, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            object o = Activator.CreateInstance(t);
            Overwrite(e, o);
            return o;
        }
    }
}
