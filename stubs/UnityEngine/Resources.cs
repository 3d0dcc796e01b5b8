// Stand-in for the Unity engine: Resources. Prefabs are blank placeholders named after their path; other
// assets load from the app's Resources folder when a file is there, else they are blank placeholders too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string Folder
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        /// <summary>
        /// For GameObject, Object, Sprite, AudioClip and texture types, a path with no file still
        /// gives an asset here: a blank prefab, or a sprite, clip or texture with no bytes. Unity's
        /// Resources.Load returns null for a path it cannot find.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            Object asset;
            if (!loaded.TryGetValue(key, out asset) || asset == null)
            {
                asset = Make(path, type);
                loaded[key] = asset;
            }
            return asset;
        }

        /// <summary>
        /// The asset is loaded at once and set on the request before the request is returned, where
        /// Unity loads it over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            ResourceRequest request = new ResourceRequest();
            request.loaded = Load<T>(path);
            return request;
        }

        /// <summary>
        /// Nothing is unloaded here, whereas Unity frees the assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return PlayerLoop.AllObjects().Where(type.IsInstanceOfType).ToArray();
        }

        static Object Make(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            string file = FindFile(path);
            byte[] bytes = file == null ? new byte[0] : File.ReadAllBytes(file);
            string ext = file == null ? string.Empty : Path.GetExtension(file).ToLowerInvariant();
            bool audio = ext == ".mp3" || ext == ".wav" || ext == ".ogg";
            if (type == typeof(GameObject) || (type == typeof(Object) && (file == null || ext == ".prefab")))
            {
                GameObject prefab = BlankPrefab(name);
                if (ext == ".prefab")
                {
                    ReadPrefab(prefab, File.ReadAllLines(file));
                }
                return prefab;
            }
            if (type == typeof(Sprite))
            {
                return new Sprite(name, new Texture2D(name, bytes));
            }
            if (type == typeof(AudioClip) || (type == typeof(Object) && audio))
            {
                return new AudioClip(name, bytes);
            }
            if (typeof(Texture).IsAssignableFrom(type) || type == typeof(Object))
            {
                return new Texture2D(name, bytes);
            }
            return null;
        }

        static string FindFile(string path)
        {
            string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string name = Path.GetFileName(path);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
        }

        // A placeholder prefab: an asset outside the scene whose missing children and components are made on demand.
        internal static GameObject BlankPrefab(string name)
        {
            GameObject prefab = new GameObject(name, true);
            prefab.blank = true;
            return prefab;
        }

        // A prefab file, where a job needs one, holds the part of the view the scripts do not make themselves:
        // one object a line, children two spaces deeper than their parent, the first line being the root;
        // after the name: "tag=X", "inactive", "empty=FIELD" (a script's field the scene leaves empty), "Toggle=on",
        // a component's class name (an engine UI class or a script, e.g. "Button", "InputField",
        // "UIChildrenDraw_LevelItem"), and last "Text=..." (rest of line).
        static void ReadPrefab(GameObject prefab, string[] lines)
        {
            List<GameObject> path = new List<GameObject>();
            foreach (string raw in lines)
            {
                string line = raw.TrimEnd();
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                int depth = (line.Length - line.TrimStart().Length) / 2;
                string rest = line.Trim();
                string text = null;
                int textAt = rest.IndexOf("Text=", StringComparison.Ordinal);
                if (textAt >= 0)
                {
                    text = rest.Substring(textAt + 5);
                    rest = rest.Substring(0, textAt).Trim();
                }
                string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                GameObject go = prefab;
                if (depth > 0)
                {
                    go = new GameObject(words[0], true);
                    go.blank = true;
                    PlayerLoop.Reparent(go.transform, path[depth - 1].transform);
                }
                path.RemoveRange(depth, path.Count - depth);
                path.Add(go);
                foreach (string word in words.Skip(1))
                {
                    if (word.StartsWith("tag="))
                    {
                        go.tag = word.Substring(4);
                    }
                    else if (word.StartsWith("empty="))
                    {
                        go.emptyFields = go.emptyFields ?? new HashSet<string>();
                        go.emptyFields.Add(word.Substring(6));
                    }
                    else if (word == "inactive")
                    {
                        go.activeFlag = false;
                    }
                    else if (word.StartsWith("Toggle"))
                    {
                        go.AddComponent<UI.Toggle>().isOn = word == "Toggle=on";
                    }
                    else
                    {
                        go.AddComponent(ComponentType(word));
                    }
                }
                if (text != null)
                {
                    go.AddComponent<UI.Text>().text = text;
                }
            }
        }

        static Type ComponentType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name) ?? a.GetType("UnityEngine.UI." + name))
                .First(t => t != null && typeof(Component).IsAssignableFrom(t));
        }

        internal static IEnumerable<Object> LoadedAssets()
        {
            return loaded.Values.Where(a => a != null);
        }

        internal static void Reset()
        {
            loaded.Clear();
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Each call writes the whole file at once, whereas Unity keeps changes in memory until
        /// Save is called or the app quits.
        /// </summary>
        public static void SetString(string key, string value)
        {
            values[key] = value ?? string.Empty;
            Save();
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        // Kept as one key and one escaped value a line in the data folder.
        public static void Save()
        {
            File.WriteAllLines(FilePath, values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }

        internal static void Reload()
        {
            values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
            {
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                    {
                        values[Uri.UnescapeDataString(line.Substring(0, eq))] = Uri.UnescapeDataString(line.Substring(eq + 1));
                    }
                }
            }
        }
    }
}
