// Stand-in for SimpleJSON (JSON DOM for Unity): JSONArray.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> _list = new List<JSONNode>();

        /// <summary>
        /// These members are internal here, so only parsing builds arrays, while SimpleJSON's
        /// JSONArray can be created and filled by the app.
        /// </summary>
        internal JSONArray()
        {
        }

        internal void Add(JSONNode item)
        {
            _list.Add(item);
        }

        // out of range gives a missing node
        public override JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < _list.Count ? _list[aIndex] : JSONMissing.Instance; }
        }

        public override int Count
        {
            get { return _list.Count; }
        }

        public override JSONArray AsArray
        {
            get { return this; }
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < _list.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                _list[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }
}
