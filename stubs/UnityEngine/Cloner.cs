// Stand-in for the Unity engine: Instantiate. A clone copies the hierarchy, its components and what Unity
// would have serialised of them; references inside the copied hierarchy point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original)
        {
            if (original is GameObject go)
            {
                return CloneHierarchy(go);
            }
            if (original is Component c)
            {
                GameObject copy = CloneHierarchy(c.gameObject);
                int index = c.gameObject.components.IndexOf(c);
                return copy.components[index];
            }
            return original.ShallowCopy();
        }

        internal static void Place(Object clone, Vector3 position, Quaternion rotation)
        {
            Transform t = clone is GameObject go ? go.transform : (clone as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
        }

        static GameObject CloneHierarchy(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyObject(original, map);
            copy.name = original.name + "(Clone)";
            copy.instantiated = true;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields((Component)pair.Value, from, map);
                }
            }
            PlayerLoop.AddRoot(copy);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Value is MonoBehaviour mb)
                {
                    PlayerLoop.Register(mb);
                }
            }
            PlayerLoop.RefreshActivation(copy);
            return copy;
        }

        static GameObject CopyObject(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name, false);
            copy.activeFlag = original.activeFlag;
            copy.blank = original.blank;
            copy.emptyFields = original.emptyFields;
            copy.tag = original.tag;
            copy.layer = original.layer;
            map[original] = copy;
            RectTransform from = (RectTransform)original.transform, to = (RectTransform)copy.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            map[from] = to;
            foreach (Component c in original.components)
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    Component made = GameObject.Create(c.GetType());
                    made.gameObject = copy;
                    copy.components.Add(made);
                    map[c] = made;
                }
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childCopy = CopyObject(child.gameObject, map);
                childCopy.transform.parentTransform = to;
                to.children.Add(childCopy.transform);
            }
            return copy;
        }

        // The engine's own components keep all their state but their listeners; scripts keep what Unity
        // serialises: public and [SerializeField] fields of serialisable kinds.
        static void CopyFields(Component to, Component from, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b)
            {
                ((Behaviour)to).enabledFlag = b.enabledFlag;
            }
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // UnityEvent fields are skipped for every component, so a clone's events stay
                    // as the freshly made component has them; Unity copies their persistent
                    // listeners.
                    if (f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    if (!engine && (f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serialisable(f.FieldType)))
                    {
                        continue;
                    }
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static bool Serialisable(Type type)
        {
            if (type.IsArray)
            {
                return Serialisable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serialisable(type.GetGenericArguments()[0]);
            }
            // Any non-generic struct passes here, marked [Serializable] or not; Unity copies only
            // its own structs and those marked [Serializable].
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsValueType && !type.IsGenericType) || type.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            // A [Serializable] class instance is returned as is, so original and clone share one
            // object; Unity gives the clone its own copy of such a value.
            return value;
        }
    }
}
