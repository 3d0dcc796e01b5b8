// Stand-in for SimpleJSON (JSON DOM for Unity): the internal node kinds (object, scalar value, missing).
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    // a JSON object; keeps its keys in the order of the text
    internal sealed class JSONObject : JSONNode
    {
        private readonly List<KeyValuePair<string, JSONNode>> _items = new List<KeyValuePair<string, JSONNode>>();
        private readonly Dictionary<string, int> _index = new Dictionary<string, int>();

        // a repeated key keeps its first place and its last value
        internal void Set(string key, JSONNode value)
        {
            int i;
            if (_index.TryGetValue(key, out i))
            {
                _items[i] = new KeyValuePair<string, JSONNode>(key, value);
            }
            else
            {
                _index[key] = _items.Count;
                _items.Add(new KeyValuePair<string, JSONNode>(key, value));
            }
        }

        public override JSONNode this[string aKey]
        {
            get
            {
                int i;
                return aKey != null && _index.TryGetValue(aKey, out i) ? _items[i].Value : JSONMissing.Instance;
            }
        }

        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < _items.Count ? _items[aIndex].Value : JSONMissing.Instance; }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < _items.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                WriteString(sb, _items[i].Key);
                sb.Append(':');
                _items[i].Value.WriteTo(sb);
            }
            sb.Append('}');
        }
    }

    // a string, number, true/false or null; Value is the string itself or the literal's text
    internal sealed class JSONValue : JSONNode
    {
        private readonly string _value;
        private readonly bool _isString;

        internal JSONValue(string value, bool isString)
        {
            _value = value;
            _isString = isString;
        }

        public override string Value
        {
            get { return _value; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            if (_isString)
            {
                WriteString(sb, _value);
            }
            else
            {
                sb.Append(_value);
            }
        }
    }

    // what a key or index that is not there reads as (SimpleJSON's lazy creator): equal to null, empty, safe to index
    internal sealed class JSONMissing : JSONNode
    {
        internal static readonly JSONMissing Instance = new JSONMissing();

        private JSONMissing()
        {
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append("null");
        }
    }
}
