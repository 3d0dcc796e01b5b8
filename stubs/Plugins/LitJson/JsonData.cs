// Stand-in for LitJSON (LitJson): JsonData, a parsed JSON value read by key.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace LitJson
{
    public class JsonData
    {
        // string, int, long, double, bool, Dictionary<string, JsonData> or List<JsonData>; JSON null is a null JsonData
        private readonly object _value;

        internal JsonData(object value)
        {
            _value = value;
        }

        // a missing key throws KeyNotFoundException, as LitJson's dictionary lookup does
        public JsonData this[string prop_name]
        {
            get
            {
                Dictionary<string, JsonData> obj = _value as Dictionary<string, JsonData>;
                if (obj == null)
                {
                    throw new InvalidOperationException("Instance of JsonData is not a dictionary");
                }
                return obj[prop_name];
            }
        }

        // a string gives its raw text (no quotes), a number or bool its ToString()
        public override string ToString()
        {
            if (_value is Dictionary<string, JsonData>)
            {
                return "JsonData object";
            }
            if (_value is List<JsonData>)
            {
                return "JsonData array";
            }
            return Convert.ToString(_value, CultureInfo.InvariantCulture);
        }
    }
}
