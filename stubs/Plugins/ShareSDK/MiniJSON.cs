// Stand-in for ShareSDK's bundled MiniJSON (cn.sharesdk.unity3d.MiniJSON): Hashtable/ArrayList JSON encode and decode.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace cn.sharesdk.unity3d
{
    public class MiniJSON
    {
        /// <summary>JSON text to Hashtable / ArrayList / string / double / bool / null; null when the text is not JSON.</summary>
        public static object jsonDecode(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            try
            {
                // JsonDocument rejects nesting deeper than 64 levels, so such text gives null
                // here, while MiniJSON's own recursive parser has no such cap.
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return Read(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>IDictionary as an object, other collections as an array, strings, numbers, bools and null; anything else as its ToString().</summary>
        public static string jsonEncode(object json)
        {
            StringBuilder sb = new StringBuilder();
            Write(sb, json);
            return sb.ToString();
        }

        private static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Hashtable table = new Hashtable();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        table[p.Name] = Read(p.Value);
                    }
                    return table;
                case JsonValueKind.Array:
                    ArrayList list = new ArrayList();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        list.Add(Read(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static void Write(StringBuilder sb, object value)
        {
            if (value == null)
            {
                sb.Append("null");
            }
            else if (value is bool)
            {
                sb.Append((bool)value ? "true" : "false");
            }
            else if (value is IDictionary)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    if (!first)
                    {
                        sb.Append(',');
                    }
                    first = false;
                    WriteString(sb, entry.Key.ToString());
                    sb.Append(':');
                    Write(sb, entry.Value);
                }
                sb.Append('}');
            }
            else if (value is IEnumerable && !(value is string))
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first)
                    {
                        sb.Append(',');
                    }
                    first = false;
                    Write(sb, item);
                }
                sb.Append(']');
            }
            else if (value is int || value is long || value is short || value is byte || value is sbyte || value is uint
                     || value is ulong || value is ushort || value is float || value is double || value is decimal)
            {
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else
            {
                WriteString(sb, Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        // A quoted JSON string, escaped as JSON allows.
        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append(System.Text.Json.JsonSerializer.Serialize(s));
        }
    }
}
