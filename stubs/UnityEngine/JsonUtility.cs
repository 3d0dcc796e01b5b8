// Stand-in for the Unity engine: JsonUtility, with Unity's serialisation rules — public fields and
// [SerializeField] private ones (no properties), nested [Serializable] classes and structs, arrays and List<T>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // Unity stops following nested objects at this depth.
        const int MaxDepth = 10;

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            object target = Create(typeof(T));
            Overwrite(json, target);
            return (T)target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException("objectToOverwrite");
            }
            if (objectToOverwrite.GetType().IsValueType)
            {
                throw new ArgumentException("Cannot overwrite a boxed value type; use FromJson.");
            }
            Overwrite(json, objectToOverwrite);
        }

        /// <summary>
        /// Has no prettyPrint flag and always writes compact JSON, unlike Unity, which also offers
        /// ToJson(obj, prettyPrint) for indented output.
        /// </summary>
        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            // Of the engine's objects only MonoBehaviour gets through; any other Object throws
            // here, whereas Unity also accepts a ScriptableObject.
            if (obj is Object && !(obj is MonoBehaviour))
            {
                throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            }
            StringBuilder sb = new StringBuilder();
            WriteObject(sb, obj, 0);
            return sb.ToString();
        }

        static void Overwrite(string json, object target)
        {
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                ReadObject(doc.RootElement, target, 0);
            }
        }

        #region which fields
        // Fields as Unity serialises them: base class first; public or [SerializeField]; not static,
        // readonly, const or [NonSerialized]; of a type the serialiser supports. Engine base classes add nothing.
        static List<FieldInfo> Fields(Type type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t.Assembly != typeof(JsonUtility).Assembly; t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            if (IsEngineStruct(type))
            {
                chain.Add(type);
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool shown = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (shown && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Supported(f.FieldType, true))
                    {
                        fields.Add(f);
                    }
                }
            }
            return fields;
        }

        static bool IsEngineStruct(Type t)
        {
            return t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Assembly == typeof(JsonUtility).Assembly;
        }

        static bool IsPlain(Type t)
        {
            return (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr)) || t.IsEnum || t == typeof(string);
        }

        /// <summary>
        /// Engine objects never count as serialisable here, so a field holding one is left out of
        /// reading and writing, unlike Unity, which writes such a reference in a MonoBehaviour as
        /// its instance ID.
        /// </summary>
        static bool IsSerializableObject(Type t)
        {
            if (IsEngineStruct(t))
            {
                return true;
            }
            // The app's own [Serializable] types; the framework's (Dictionary and the like) are not serialised.
            return !t.IsAbstract && !t.IsInterface && !t.IsArray && !typeof(Object).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                return t.GetElementType();
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return t.GetGenericArguments()[0];
            }
            return null;
        }

        // Arrays and lists are supported one level deep only (no arrays of arrays), as in Unity.
        static bool Supported(Type t, bool allowCollection)
        {
            if (IsPlain(t) || IsSerializableObject(t))
            {
                return true;
            }
            Type element = ElementType(t);
            return allowCollection && element != null && Supported(element, false);
        }
        #endregion

        #region reading
        static object Create(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            if (type.IsAbstract || typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        static void ReadObject(JsonElement json, object target, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                JsonElement value;
                if (json.TryGetProperty(f.Name, out value))
                {
                    object current = f.GetValue(target);
                    object read;
                    if (TryRead(value, f.FieldType, current, depth, out read))
                    {
                        f.SetValue(target, read);
                    }
                }
            }
        }

        // Reads a value of the field's type; a value of another kind leaves the field as it was.
        static bool TryRead(JsonElement json, Type type, object current, int depth, out object result)
        {
            result = null;
            if (type == typeof(string))
            {
                if (json.ValueKind != JsonValueKind.String)
                {
                    return false;
                }
                result = json.GetString();
                return true;
            }
            if (type == typeof(bool))
            {
                if (json.ValueKind != JsonValueKind.True && json.ValueKind != JsonValueKind.False)
                {
                    return false;
                }
                result = json.GetBoolean();
                return true;
            }
            if (IsPlain(type))
            {
                if (json.ValueKind != JsonValueKind.Number)
                {
                    return false;
                }
                return TryNumber(json, type, out result);
            }
            Type element = ElementType(type);
            if (element != null)
            {
                if (json.ValueKind != JsonValueKind.Array)
                {
                    return false;
                }
                IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement item in json.EnumerateArray())
                {
                    object read;
                    items.Add(TryRead(item, element, null, depth + 1, out read) ? read : Default(element));
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    items.CopyTo(array, 0);
                    result = array;
                }
                else
                {
                    result = items;
                }
                return true;
            }
            if (json.ValueKind != JsonValueKind.Object || depth >= MaxDepth)
            {
                return false;
            }
            object target = current ?? Create(type);
            ReadObject(json, target, depth + 1);
            result = target;
            return true;
        }

        static bool TryNumber(JsonElement json, Type type, out object result)
        {
            Type t = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
            object n;
            if (t == typeof(float))
            {
                n = json.GetSingle();
            }
            else if (t == typeof(double))
            {
                n = json.GetDouble();
            }
            else
            {
                long whole;
                ulong big;
                if (t == typeof(ulong) && json.TryGetUInt64(out big))
                {
                    whole = unchecked((long)big);
                }
                else if (!json.TryGetInt64(out whole))
                {
                    whole = (long)json.GetDouble();
                }
                n = Narrow(whole, t);
            }
            result = type.IsEnum ? Enum.ToObject(type, n) : n;
            return true;
        }

        // Whole numbers wrap into smaller types, as a C cast would.
        static object Narrow(long v, Type t)
        {
            unchecked
            {
                if (t == typeof(int))
                {
                    return (int)v;
                }
                if (t == typeof(uint))
                {
                    return (uint)v;
                }
                if (t == typeof(short))
                {
                    return (short)v;
                }
                if (t == typeof(ushort))
                {
                    return (ushort)v;
                }
                if (t == typeof(byte))
                {
                    return (byte)v;
                }
                if (t == typeof(sbyte))
                {
                    return (sbyte)v;
                }
                if (t == typeof(char))
                {
                    return (char)v;
                }
                if (t == typeof(ulong))
                {
                    return (ulong)v;
                }
                return v;
            }
        }

        static object Default(Type t)
        {
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }
        #endregion

        #region writing
        static void WriteObject(StringBuilder sb, object obj, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                Type t = f.FieldType;
                if (depth >= MaxDepth && !IsPlain(t))
                {
                    continue;
                }
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                WriteString(sb, f.Name);
                sb.Append(':');
                WriteValue(sb, f.GetValue(obj), t, depth);
            }
            sb.Append('}');
        }

        // Unity has no null: a null string is written "", a null object with its defaults, a null list [].
        static void WriteValue(StringBuilder sb, object value, Type type, int depth)
        {
            if (type == typeof(string))
            {
                WriteString(sb, (string)value ?? "");
            }
            else if (type == typeof(bool))
            {
                sb.Append((bool)value ? "true" : "false");
            }
            else if (type == typeof(float))
            {
                sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type == typeof(double))
            {
                sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (type.IsEnum)
            {
                sb.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
            }
            else if (type == typeof(char))
            {
                sb.Append(((int)(char)value).ToString(CultureInfo.InvariantCulture));
            }
            else if (IsPlain(type))
            {
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (ElementType(type) != null)
            {
                Type element = ElementType(type);
                sb.Append('[');
                if (value != null)
                {
                    bool first = true;
                    foreach (object item in (IEnumerable)value)
                    {
                        if (!first)
                        {
                            sb.Append(',');
                        }
                        first = false;
                        WriteValue(sb, item, element, depth + 1);
                    }
                }
                sb.Append(']');
            }
            else
            {
                WriteObject(sb, value ?? Create(type), depth + 1);
            }
        }

        // A quoted JSON string, escaped as JSON allows.
        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append(System.Text.Json.JsonSerializer.Serialize(s));
        }
        #endregion
    }
}
