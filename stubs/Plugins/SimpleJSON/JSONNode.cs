// Stand-in for SimpleJSON (JSON DOM for Unity): JSONNode, the read-only members the app calls, parsed with System.Text.Json.
using System;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>
    /// A JSON value. Reading a key or an index that is not there gives a "missing" node:
    /// it reads as empty, compares equal to null and can be indexed again without throwing.
    /// </summary>
    public abstract class JSONNode
    {
        private static readonly JsonDocumentOptions ParseOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        #region Reading

        public virtual JSONNode this[string aKey]
        {
            get { return JSONMissing.Instance; }
        }

        // on an object: the value at that position, in the order of the text
        public virtual JSONNode this[int aIndex]
        {
            get { return JSONMissing.Instance; }
        }

        // strings unescaped, numbers as their raw JSON text, "true"/"false", "null"; "" for objects, arrays and missing nodes
        public virtual string Value
        {
            get { return string.Empty; }
        }

        // elements of an array, properties of an object, else 0
        public virtual int Count
        {
            get { return 0; }
        }

        public int AsInt
        {
            get
            {
                int v;
                return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
            }
        }

        // "" and "false" are false; any other text ("true", "1", "0", "null"...) is true
        public bool AsBool
        {
            get
            {
                string v = Value;
                return v.Length > 0 && v != "false";
            }
        }

        // this node if it is an array, else an empty array
        public virtual JSONArray AsArray
        {
            get { return new JSONArray(); }
        }

        #endregion

        #region Conversions and comparison

        public static implicit operator string(JSONNode d)
        {
            return ReferenceEquals(d, null) ? null : d.Value;
        }

        // a missing node equals null (a JSON null literal is a value: it does not)
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aNull = ReferenceEquals(a, null) || a is JSONMissing;
            bool bNull = b == null || b is JSONMissing;
            return aNull && bNull;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // the node as JSON text
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        internal abstract void WriteTo(StringBuilder sb);

        #endregion

        #region Parsing

        /// <summary>Parses JSON text; empty text gives a missing node, malformed text throws JsonException.</summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
            {
                return JSONMissing.Instance;
            }
            using (JsonDocument doc = JsonDocument.Parse(aJSON, ParseOptions))
            {
                return FromElement(doc.RootElement);
            }
        }

        private static JSONNode FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONObject obj = new JSONObject();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        obj.Set(p.Name, FromElement(p.Value));
                    }
                    return obj;
                case JsonValueKind.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        arr.Add(FromElement(item));
                    }
                    return arr;
                case JsonValueKind.String:
                    return new JSONValue(e.GetString(), true);
                case JsonValueKind.Number:
                    return new JSONValue(e.GetRawText(), false);
                case JsonValueKind.True:
                    return new JSONValue("true", false);
                case JsonValueKind.False:
                    return new JSONValue("false", false);
                default:
                    return new JSONValue("null", false);
            }
        }

        #endregion

        // A quoted JSON string, escaped as JSON allows.
        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append(System.Text.Json.JsonSerializer.Serialize(s));
        }
    }
}
