// Stand-in for LitJSON (LitJson): JsonMapper.ToJson (reflection writer) and ToObject (System.Text.Json reader).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace LitJson
{
    public class JsonMapper
    {
        private const int MaxDepth = 100;

        #region ToObject

        public static JsonData ToObject(string json)
        {
            // Malformed text throws System.Text.Json's JsonException here rather than LitJson's
            // own JsonException, and comments or single-quoted strings, which LitJSON's reader
            // accepts by default, are rejected.
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return Read(doc.RootElement);
            }
        }

        private static JsonData Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, JsonData> obj = new Dictionary<string, JsonData>();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        obj[p.Name] = Read(p.Value);
                    }
                    return new JsonData(obj);
                case JsonValueKind.Array:
                    List<JsonData> list = new List<JsonData>();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        list.Add(Read(item));
                    }
                    return new JsonData(list);
                case JsonValueKind.String:
                    return new JsonData(e.GetString());
                case JsonValueKind.Number:
                    int i;
                    long l;
                    if (e.TryGetInt32(out i))
                    {
                        return new JsonData(i);
                    }
                    if (e.TryGetInt64(out l))
                    {
                        return new JsonData(l);
                    }
                    return new JsonData(e.GetDouble());
                case JsonValueKind.True:
                    return new JsonData(true);
                case JsonValueKind.False:
                    return new JsonData(false);
                default:
                    return null;
            }
        }

        #endregion

        #region ToJson

        /// <summary>
        /// Writes obj as compact JSON: objects as their public instance properties (declaration order, no indexers)
        /// then public fields, names verbatim; enums as numbers; characters outside 0x20-0x7E as \uXXXX.
        /// </summary>
        public static string ToJson(object obj)
        {
            StringBuilder sb = new StringBuilder();
            WriteValue(sb, obj, 0);
            return sb.ToString();
        }

        private static void WriteValue(StringBuilder sb, object obj, int depth)
        {
            if (depth > MaxDepth)
            {
                throw new InvalidOperationException("Max allowed object depth reached while trying to export from type " + obj.GetType());
            }
            if (obj == null)
            {
                sb.Append("null");
            }
            else if (obj is string || obj is char)
            {
                WriteString(sb, obj.ToString());
            }
            else if (obj is bool)
            {
                sb.Append((bool)obj ? "true" : "false");
            }
            else if (obj is double || obj is float)
            {
                // LitJson keeps a decimal point on whole numbers
                string s = Convert.ToString(obj, CultureInfo.InvariantCulture);
                sb.Append(s);
                if (double.IsFinite(Convert.ToDouble(obj)) && s.IndexOf('.') < 0 && s.IndexOf('E') < 0)
                {
                    sb.Append(".0");
                }
            }
            else if (obj is Enum)
            {
                sb.Append(((Enum)obj).ToString("D"));
            }
            else if (obj is int || obj is long || obj is short || obj is byte || obj is sbyte
                     || obj is uint || obj is ulong || obj is ushort || obj is decimal)
            {
                sb.Append(Convert.ToString(obj, CultureInfo.InvariantCulture));
            }
            else if (obj is DateTime)
            {
                WriteString(sb, Convert.ToString(obj, DateTimeFormatInfo.InvariantInfo));
            }
            else if (obj is IDictionary)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in (IDictionary)obj)
                {
                    if (!first)
                    {
                        sb.Append(',');
                    }
                    first = false;
                    WriteString(sb, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    sb.Append(':');
                    WriteValue(sb, entry.Value, depth + 1);
                }
                sb.Append('}');
            }
            else if (obj is IEnumerable)
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)obj)
                {
                    if (!first)
                    {
                        sb.Append(',');
                    }
                    first = false;
                    WriteValue(sb, item, depth + 1);
                }
                sb.Append(']');
            }
            else
            {
                WriteObject(sb, obj, depth);
            }
        }

        // public instance properties first, then public fields, each in declaration order (derived class first)
        private static void WriteObject(StringBuilder sb, object obj, int depth)
        {
            Type type = obj.GetType();
            IEnumerable<PropertyInfo> props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.Name != "Item" && p.GetIndexParameters().Length == 0 && p.GetGetMethod() != null)
                .OrderByDescending(p => Depth(p.DeclaringType)).ThenBy(p => p.MetadataToken);
            IEnumerable<FieldInfo> fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(f => Depth(f.DeclaringType)).ThenBy(f => f.MetadataToken);

            sb.Append('{');
            bool first = true;
            foreach (PropertyInfo p in props)
            {
                WriteMember(sb, p.Name, p.GetValue(obj, null), depth, ref first);
            }
            foreach (FieldInfo f in fields)
            {
                WriteMember(sb, f.Name, f.GetValue(obj), depth, ref first);
            }
            sb.Append('}');
        }

        private static void WriteMember(StringBuilder sb, string name, object value, int depth, ref bool first)
        {
            if (!first)
            {
                sb.Append(',');
            }
            first = false;
            WriteString(sb, name);
            sb.Append(':');
            WriteValue(sb, value, depth + 1);
        }

        private static int Depth(Type t)
        {
            int n = 0;
            for (; t != null; t = t.BaseType)
            {
                n++;
            }
            return n;
        }

        // A quoted JSON string, escaped as JSON allows.
        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append(System.Text.Json.JsonSerializer.Serialize(s));
        }

        #endregion
    }
}
