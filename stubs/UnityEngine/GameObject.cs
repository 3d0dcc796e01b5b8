// Stand-in for the Unity engine: GameObject, its components and its place in the scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true;
        // An asset (a loaded prefab and what hangs under it) is not in the scene.
        internal bool isAsset;
        // Under a blank placeholder prefab, missing children and components are made on demand.
        internal bool blank;
        // The fields of its scripts that the scene leaves empty (a prefab file's "empty=NAME"); null when none.
        internal HashSet<string> emptyFields;
        // Made by Instantiate: the screen shows it as a window or item of its own.
        internal bool instantiated;
        string goName;
        Transform tr;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            goName = name ?? string.Empty;
            tr = new RectTransform();
            tr.gameObject = this;
            components.Add(tr);
            PlayerLoop.AddRoot(this);
        }

        // A child or prefab made by the engine itself, outside the scene's roots.
        internal GameObject(string name, bool asset)
        {
            goName = name ?? string.Empty;
            isAsset = asset;
            tr = new RectTransform();
            tr.gameObject = this;
            components.Add(tr);
        }

        internal override string GetName()
        {
            return goName;
        }

        internal override void SetName(string value)
        {
            goName = value ?? string.Empty;
        }

        public Transform transform
        {
            get { return tr; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return activeFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeFlag)
                {
                    return false;
                }
                Transform parent = tr.parentTransform;
                return parent == null ? !isAsset : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeFlag == value || destroyed)
            {
                return;
            }
            activeFlag = value;
            PlayerLoop.RefreshActivation(this);
        }

        public static GameObject Find(string name)
        {
            return PlayerLoop.FindActive(name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in PlayerLoop.SceneObjects(false))
            {
                if (go.tag == tag)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }

        #region components
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = Create(type);
            Attach(c);
            return c;
        }

        // A script's constructor may take only optional parameters (Unity calls it with their defaults).
        internal static Component Create(Type type)
        {
            ConstructorInfo ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .OrderBy(c => c.GetParameters().Length).FirstOrDefault(c => c.GetParameters().All(p => p.IsOptional));
            if (ctor == null)
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            return (Component)ctor.Invoke(ctor.GetParameters().Select(p => p.DefaultValue).ToArray());
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (blank)
            {
                FillReferences(c);
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                PlayerLoop.Register(mb);
                if (activeInHierarchy)
                {
                    PlayerLoop.Activate(mb);
                }
            }
        }

        // A script on a blank prefab gets the references the prefab's inspector set: each empty serialised
        // field of an engine or plugin type points at the descendant named after the field, made when missing.
        void FillReferences(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    bool reference = ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.IsDefined(typeof(AddedAtRuntimeAttribute), true));
                    if (!reference || ft.Assembly == t.Assembly || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)
                        || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) != null || (emptyFields != null && emptyFields.Contains(f.Name)))
                    {
                        continue;
                    }
                    Transform found = Deep(tr, f.Name);
                    GameObject child = (found ?? tr.Find(f.Name)).gameObject;
                    object value = ft == typeof(GameObject) ? (object)child : child.FindOrMake(ft);
                    f.SetValue(c, value);
                    if (found == null && c is MonoBehaviour mb)
                    {
                        mb.madeForFields.Add(new KeyValuePair<FieldInfo, object>(f, value));
                    }
                }
            }
        }

        // A descendant by name, the prefab's own children first.
        static Transform Deep(Transform parent, string name)
        {
            foreach (Transform child in parent.children)
            {
                Transform found = child.gameObject.name == name ? child : Deep(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal Component Find(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        // On a blank prefab a component that the prefab would have held is added when asked for.
        internal Component FindOrMake(Type type)
        {
            Component c = Find(type);
            if (c == null && blank && !type.IsAbstract && typeof(Component).IsAssignableFrom(type) && !type.IsDefined(typeof(AddedAtRuntimeAttribute), true))
            {
                c = AddComponent(type);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)FindOrMake(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return FindOrMake(type);
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>(false);
            if (all.Length > 0)
            {
                return all[0];
            }
            return GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            results.Clear();
            Collect(this, false, results);
        }

        internal static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (go.destroyed || (!includeInactive && !go.activeInHierarchy && !go.isAsset))
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (!c.destroyed && c is T t)
                {
                    found.Add(t);
                }
            }
            foreach (Transform child in go.tr.children.ToArray())
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }
        #endregion

        // Calls a script method by name on every script of this object, as Unity's messages do.
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed)
                {
                    PlayerLoop.CallMessage(mb, methodName, value, value != null);
                }
            }
        }
    }
}
