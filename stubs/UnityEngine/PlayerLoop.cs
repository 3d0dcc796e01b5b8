// Stand-in for the Unity engine: the player loop. It holds the scene, calls the scripts' messages frame by
// frame over simulated time, runs coroutines and Invoke, boots the app, and takes the user's input and
// shows the screen as text. The player program and the tests both drive the app through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        // Each frame advances simulated time by this step.
        public const float FrameTime = 0.05f;

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Request> requests = new List<Request>();
        static readonly Dictionary<string, MethodInfo[]> methodCache = new Dictionary<string, MethodInfo[]>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysPending = new HashSet<KeyCode>();
        static List<StaticField> statics;

        public static int FrameCount { get; private set; }

        public static float Time { get; private set; }

        // What the app logged and its calls to the phone's native side.
        public static readonly List<string> Log = new List<string>();
        public static readonly List<string> NativeCalls = new List<string>();

        // Where log lines go as well (the player prints errors); null keeps them in Log only.
        public static Action<string, bool> LogSink;

        public static bool QuitRequested { get; internal set; }

        #region boot
        // Starts the app afresh, as a phone launching it: a new scene, the app's static state as at load,
        // the data folder of PRIVERIA_DATA, then the app's [RuntimeInitializeOnLoadMethod] methods.
        public static void Boot()
        {
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            requests.Clear();
            keysDown.Clear();
            keysPending.Clear();
            Log.Clear();
            NativeCalls.Clear();
            FrameCount = 0;
            Time = 0f;
            QuitRequested = false;
            Application.Reset();
            Screen.Reset();
            Resources.Reset();
            WWW.Reset();
            PlayerPrefs.Reload();
            List<Assembly> app = AppAssemblies();
            ResetStatics(app);
            foreach (Assembly asm in app)
            {
                foreach (Type type in SafeTypes(asm))
                {
                    foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Every marked method runs here at boot, in the order reflection lists
                        // them, whatever RuntimeInitializeLoadType its attribute names. Unity runs
                        // each one at the stage it chooses, and after the first scene has loaded
                        // when none is given.
                        if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                        {
                            Guard(() => m.Invoke(null, null));
                        }
                    }
                }
            }
        }

        // The app's scripts and the plugins: assemblies built against this engine, tests left out.
        static List<Assembly> AppAssemblies()
        {
            try
            {
                Assembly.Load("Assembly-CSharp");
            }
            catch (IOException)
            {
            }
            List<Assembly> found = new List<Assembly>();
            Queue<Assembly> queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            while (queue.Count > 0)
            {
                Assembly asm = queue.Dequeue();
                AssemblyName[] refs = asm.GetReferencedAssemblies();
                if (found.Contains(asm) || asm == typeof(PlayerLoop).Assembly || asm.IsDynamic
                    || !refs.Any(r => r.Name == "UnityEngine") || refs.Any(r => r.Name.StartsWith("xunit")))
                {
                    continue;
                }
                found.Add(asm);
                foreach (AssemblyName r in refs)
                {
                    try
                    {
                        queue.Enqueue(Assembly.Load(r));
                    }
                    catch (IOException)
                    {
                    }
                }
            }
            return found;
        }

        static Type[] SafeTypes(Assembly asm)
        {
            try
            {
                return asm.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        sealed class StaticField
        {
            public FieldInfo field;
            public object value;
        }

        // The first boot records every static field as the app had it at load; later boots put them back.
        static void ResetStatics(List<Assembly> app)
        {
            if (statics == null)
            {
                statics = new List<StaticField>();
                foreach (Type type in app.SelectMany(SafeTypes).Where(t => !t.ContainsGenericParameters))
                {
                    Guard(() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle));
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsLiteral)
                        {
                            statics.Add(new StaticField { field = f, value = CopyOf(f.GetValue(null)) });
                        }
                    }
                }
                return;
            }
            foreach (StaticField s in statics)
            {
                object current = s.field.GetValue(null);
                if (!s.field.IsInitOnly)
                {
                    s.field.SetValue(null, CopyOf(s.value));
                }
                else if (current is IDictionary dict && s.value is IDictionary saved)
                {
                    dict.Clear();
                    foreach (DictionaryEntry e in saved)
                    {
                        dict[e.Key] = e.Value;
                    }
                }
                else if (current is IList list && !(current is Array) && s.value is IList savedList)
                {
                    list.Clear();
                    foreach (object o in savedList)
                    {
                        list.Add(o);
                    }
                }
            }
        }

        // Collections are kept as copies so that what the app later adds to them does not stay.
        static object CopyOf(object value)
        {
            if ((value is IList && !(value is Array)) || value is IDictionary)
            {
                return Activator.CreateInstance(value.GetType(), value);
            }
            return value;
        }
        #endregion

        #region frames
        /// <summary>
        /// A frame here calls only Start, Update, due Invokes, coroutines and LateUpdate.
        /// FixedUpdate, OnGUI and the physics step, which Unity also runs each frame, are never
        /// called by it.
        /// </summary>
        public static void Frame()
        {
            FrameCount++;
            Time += FrameTime;
            keysDown.Clear();
            keysDown.UnionWith(keysPending);
            keysPending.Clear();
            foreach (Request r in requests)
            {
                if (r.doneFrame == 0 && r.task.IsCompleted)
                {
                    r.doneFrame = FrameCount;
                }
            }
            requests.RemoveAll(r => r.doneFrame != 0 && FrameCount > r.doneFrame + 1);

            MonoBehaviour[] live = behaviours.ToArray();
            foreach (MonoBehaviour mb in live)
            {
                if (!mb.destroyed && mb.enabledState && !mb.started)
                {
                    mb.started = true;
                    CallMessage(mb, "Start", null, false);
                }
            }
            foreach (MonoBehaviour mb in live)
            {
                if (!mb.destroyed && mb.enabledState && mb.started)
                {
                    CallMethod(mb, "Update", null, false);
                }
            }
            RunInvokes();
            ResumeCoroutines(false);
            foreach (MonoBehaviour mb in live)
            {
                if (!mb.destroyed && mb.enabledState && mb.started)
                {
                    CallMethod(mb, "LateUpdate", null, false);
                }
            }
            ResumeCoroutines(true);
            FlushDestroy();
        }

        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                WaitForRequests();
                Frame();
            }
        }

        // Runs frames until no web request is pending (and at least half a second), as a user waits for the screen.
        public static void RunUntilIdle()
        {
            Stopwatch clock = Stopwatch.StartNew();
            for (int i = 0; !QuitRequested; i++)
            {
                WaitForRequests();
                Frame();
                if ((requests.Count == 0 && i >= 10) || clock.Elapsed.TotalSeconds > 60)
                {
                    break;
                }
            }
        }

        // While a request is on the wire, real time passes, not the app's frames.
        static void WaitForRequests()
        {
            Task[] pending = requests.Where(r => !r.task.IsCompleted).Select(r => r.task).ToArray();
            if (pending.Length > 0)
            {
                Task.WaitAny(pending, 30000);
            }
        }

        sealed class Request
        {
            public Task task;
            public int doneFrame;
        }

        // A web request counts as pending until the frame after it completed, when its waiter has resumed.
        internal static void TrackRequest(Task task)
        {
            requests.Add(new Request { task = task });
        }
        #endregion

        #region scene
        internal static void AddRoot(GameObject go)
        {
            roots.Add(go);
        }

        internal static void MoveRootLast(GameObject go)
        {
            if (roots.Remove(go))
            {
                roots.Add(go);
            }
        }

        internal static void Reparent(Transform t, Transform newParent)
        {
            GameObject go = t.gameObject;
            if (t.parentTransform != null)
            {
                t.parentTransform.children.Remove(t);
            }
            else
            {
                roots.Remove(go);
            }
            t.parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(t);
                SetAsset(go, newParent.gameObject.isAsset);
            }
            else if (!go.isAsset)
            {
                roots.Add(go);
            }
            RefreshActivation(go);
        }

        static void SetAsset(GameObject go, bool asset)
        {
            go.isAsset = asset;
            foreach (Transform child in go.transform.children)
            {
                SetAsset(child.gameObject, asset);
            }
        }

        // Every object of the scene, parents before children.
        internal static IEnumerable<GameObject> SceneObjects(bool activeOnly)
        {
            foreach (GameObject root in roots.ToArray())
            {
                foreach (GameObject go in Subtree(root, activeOnly))
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<GameObject> Subtree(GameObject go, bool activeOnly)
        {
            if (go.destroyed || (activeOnly && !go.activeSelf))
            {
                yield break;
            }
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
            {
                foreach (GameObject g in Subtree(child.gameObject, activeOnly))
                {
                    yield return g;
                }
            }
        }

        // GameObject.Find: an active object by name, or by a path of names.
        internal static GameObject FindActive(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in SceneObjects(true))
            {
                if (MatchesPath(go, path, name.StartsWith("/")))
                {
                    return go;
                }
            }
            return null;
        }

        static bool MatchesPath(GameObject go, string[] path, bool fromRoot)
        {
            Transform t = go.transform;
            for (int i = path.Length - 1; i >= 0; i--)
            {
                if (t == null || t.gameObject.name != path[i])
                {
                    return false;
                }
                t = t.parentTransform;
            }
            return !fromRoot || t == null;
        }

        internal static IEnumerable<Object> AllObjects()
        {
            foreach (GameObject go in SceneObjects(false).Concat(Resources.LoadedAssets().SelectMany(a => a is GameObject g ? Subtree(g, false) : Enumerable.Empty<GameObject>())))
            {
                yield return go;
                foreach (Component c in go.components.ToArray())
                {
                    yield return c;
                }
            }
        }
        #endregion

        #region script life
        internal static void Register(MonoBehaviour mb)
        {
            behaviours.Add(mb);
        }

        internal static void Activate(MonoBehaviour mb)
        {
            Refresh(mb);
        }

        // After a change of active state: Awake, OnEnable and OnDisable as each script's state now asks.
        internal static void RefreshActivation(GameObject go)
        {
            foreach (GameObject g in Subtree(go, false).ToArray())
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.destroyed)
                    {
                        Refresh(mb);
                    }
                }
            }
        }

        static void Refresh(MonoBehaviour mb)
        {
            bool active = mb.gameObject.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                CallMethod(mb, "Awake", null, false);
                foreach (KeyValuePair<FieldInfo, object> made in mb.madeForFields)
                {
                    if (!ReferenceEquals(made.Key.GetValue(mb), made.Value))
                    {
                        Object.Destroy(made.Value is Component c ? c.gameObject : (GameObject)made.Value);
                    }
                }
                mb.madeForFields.Clear();
            }
            bool enable = active && mb.enabledFlag && mb.awoken && !mb.destroyed;
            if (enable && !mb.enabledState)
            {
                mb.enabledState = true;
                CallMethod(mb, "OnEnable", null, false);
            }
            else if (!enable && mb.enabledState)
            {
                mb.enabledState = false;
                CallMethod(mb, "OnDisable", null, false);
            }
            if (!active)
            {
                StopCoroutines(mb);
            }
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        static void FlushDestroy()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (obj.destroyed)
                {
                    continue;
                }
                if (obj is GameObject go)
                {
                    DestroyObject(go);
                }
                else if (obj is Component c && !(c is Transform))
                {
                    DestroyComponent(c);
                    c.gameObject.components.Remove(c);
                }
                else if (!(obj is Component))
                {
                    obj.destroyed = true;
                }
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void DestroyObject(GameObject go)
        {
            Transform t = go.transform;
            if (t.parentTransform != null)
            {
                t.parentTransform.children.Remove(t);
            }
            else
            {
                roots.Remove(go);
            }
            foreach (GameObject g in Subtree(go, false).ToArray())
            {
                foreach (Component c in g.components.ToArray())
                {
                    DestroyComponent(c);
                }
                g.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.enabledState)
                {
                    mb.enabledState = false;
                    CallMethod(mb, "OnDisable", null, false);
                }
                if (mb.awoken)
                {
                    CallMethod(mb, "OnDestroy", null, false);
                }
                StopCoroutines(mb);
                CancelInvokes(mb, null);
            }
            c.destroyed = true;
        }
        #endregion

        #region messages
        // Calls a script method by name, found as Unity finds message methods (private ones included).
        internal static object CallMethod(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo[] methods = Methods(mb.GetType(), name);
            MethodInfo withArg = methods.FirstOrDefault(m => m.GetParameters().Length == 1);
            MethodInfo without = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
            MethodInfo chosen = hasArg ? withArg ?? without : without ?? withArg;
            if (chosen == null)
            {
                return null;
            }
            object[] args = chosen.GetParameters().Length == 0 ? null : new object[] { arg };
            object result = null;
            Guard(() => result = chosen.Invoke(mb, args));
            return result;
        }

        // A message: a coroutine-shaped one (IEnumerator Start) is run as a coroutine.
        internal static object CallMessage(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            object result = CallMethod(mb, name, arg, hasArg);
            if (result is IEnumerator routine)
            {
                StartCoroutine(mb, routine);
            }
            return result;
        }

        static MethodInfo[] Methods(Type type, string name)
        {
            string key = type.AssemblyQualifiedName + ":" + name;
            MethodInfo[] found;
            if (!methodCache.TryGetValue(key, out found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters));
                    if (list.Count > 0)
                    {
                        break;
                    }
                }
                found = list.ToArray();
                methodCache[key] = found;
            }
            return found;
        }

        // Runs app code; an exception is logged and play goes on, as in Unity.
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                Write(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace, true);
            }
        }

        internal static void Write(string line, bool error)
        {
            if (Log.Count > 5000)
            {
                Log.RemoveRange(0, 1000);
            }
            Log.Add(line);
            LogSink?.Invoke(line, error);
        }
        #endregion

        #region coroutines and Invoke
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (mb.gameObject == null || !mb.gameObject.activeInHierarchy)
            {
                Write("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!", true);
                return null;
            }
            Coroutine co = new Coroutine(mb, routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == mb).ToArray())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    co.done = true;
                    break;
                }
                IEnumerator top = co.stack.Peek();
                bool moved = false;
                bool failed = true;
                Guard(() =>
                {
                    moved = top.MoveNext();
                    failed = false;
                });
                if (failed)
                {
                    co.done = true;
                    break;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingOn = current;
                co.resumeFrame = FrameCount + 1;
                if (current is WaitForSeconds wait)
                {
                    co.resumeAt = Time + wait.seconds;
                }
                return;
            }
            coroutines.Remove(co);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.owner.destroyed)
                {
                    coroutines.Remove(co);
                    continue;
                }
                object w = co.waitingOn;
                bool ready;
                if (endOfFrame)
                {
                    ready = w is WaitForEndOfFrame;
                }
                else if (w is WaitForEndOfFrame)
                {
                    ready = false;
                }
                else if (w is WaitForSeconds)
                {
                    ready = Time >= co.resumeAt - 0.0001f;
                }
                else if (w is Coroutine other)
                {
                    ready = other.done;
                }
                else if (w is AsyncOperation op)
                {
                    ready = op.isDone;
                }
                else
                {
                    ready = FrameCount >= co.resumeFrame;
                }
                if (ready)
                {
                    Step(co);
                }
            }
        }

        sealed class InvokeEntry
        {
            public MonoBehaviour mb;
            public string name;
            public float at;
            public float rate;
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float delay, float rate)
        {
            invokes.Add(new InvokeEntry { mb = mb, name = name, at = Time + delay, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour mb, string name)
        {
            invokes.RemoveAll(e => e.mb == (object)mb && (name == null || e.name == name));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (!invokes.Contains(e))
                {
                    continue;
                }
                if (e.mb.destroyed)
                {
                    invokes.Remove(e);
                }
                else if (Time >= e.at - 0.0001f)
                {
                    if (e.rate > 0f)
                    {
                        e.at += e.rate;
                    }
                    else
                    {
                        invokes.Remove(e);
                    }
                    CallMethod(e.mb, e.name, null, false);
                }
            }
        }
        #endregion

        #region input
        static GameObject Target(string name)
        {
            return FindActive(name);
        }

        // The first object from the named one up its parents that has a handler of the kind, as the event system sends it.
        static List<T> Handlers<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parentTransform)
            {
                List<T> found = t.gameObject.components.Where(c => !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)).OfType<T>().ToList();
                if (found.Count > 0)
                {
                    return found;
                }
            }
            return new List<T>();
        }

        // A tap on an active button, toggle or click listener by name.
        public static bool Click(string name)
        {
            GameObject go = Target(name);
            if (go == null)
            {
                return false;
            }
            List<IPointerClickHandler> handlers = Handlers<IPointerClickHandler>(go);
            foreach (IPointerClickHandler h in handlers)
            {
                Guard(() => h.OnPointerClick(new PointerEventData()));
            }
            FlushDestroy();
            return handlers.Count > 0;
        }

        // Typing into an input field (its text, then the end of editing); a bare text shows what was typed.
        public static bool Type(string name, string text)
        {
            GameObject go = Target(name);
            InputField input = go == null ? null : go.Find(typeof(InputField)) as InputField;
            if (input != null)
            {
                Guard(() => input.text = text);
                Guard(() => input.onEndEdit.Invoke(text));
            }
            else if (go != null && go.Find(typeof(Text)) is Text label)
            {
                label.text = text;
            }
            else
            {
                return false;
            }
            FlushDestroy();
            return true;
        }

        public static bool Toggle(string name)
        {
            GameObject go = Target(name);
            UI.Toggle toggle = go == null ? null : go.Find(typeof(UI.Toggle)) as UI.Toggle;
            if (toggle == null)
            {
                return false;
            }
            Guard(() => toggle.isOn = !toggle.isOn);
            FlushDestroy();
            return true;
        }

        // A key press, seen by Input.GetKey/GetKeyDown in the next frame.
        public static void Key(KeyCode key)
        {
            keysPending.Add(key);
        }

        // A finger dragging a list up (to see what is below) or down.
        public static bool Drag(string name, bool up)
        {
            GameObject go = Target(name);
            if (go == null)
            {
                return false;
            }
            PointerEventData data = new PointerEventData();
            data.delta = new Vector2(0f, up ? 400f : -400f);
            List<IBeginDragHandler> begin = Handlers<IBeginDragHandler>(go);
            foreach (IBeginDragHandler h in begin)
            {
                Guard(() => h.OnBeginDrag(data));
            }
            foreach (IDragHandler h in Handlers<IDragHandler>(go))
            {
                Guard(() => h.OnDrag(data));
            }
            foreach (IEndDragHandler h in Handlers<IEndDragHandler>(go))
            {
                Guard(() => h.OnEndDrag(data));
            }
            FlushDestroy();
            return begin.Count > 0;
        }

        // The phone's native side answering, as UnitySendMessage(object, method, arg) does.
        public static bool Send(string objectName, string method, string arg)
        {
            GameObject go = Target(objectName);
            if (go == null)
            {
                return false;
            }
            go.SendMessage(method, arg);
            FlushDestroy();
            return true;
        }
        #endregion

        #region screen
        // The screen as text: each active window or list item (an instantiated prefab) and under it the active
        // inputs, toggles, buttons, other things that take a tap, texts and images.
        public static string ScreenText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in roots.ToArray())
            {
                Describe(root, 0, sb);
            }
            return sb.ToString();
        }

        static void Describe(GameObject go, int depth, StringBuilder sb)
        {
            if (go.destroyed || !go.activeSelf)
            {
                return;
            }
            if (go.instantiated)
            {
                sb.Append(' ', depth * 2).Append('[').Append(go.name).Append("]\n");
                depth++;
            }
            List<string> parts = new List<string>();
            foreach (Component c in go.components)
            {
                if (c.destroyed || (c is Behaviour b && !b.enabled))
                {
                    continue;
                }
                if (c is InputField input)
                {
                    parts.Add("input \"" + input.text + "\"");
                }
                else if (c is UI.Toggle toggle)
                {
                    parts.Add("toggle " + (toggle.isOn ? "on" : "off"));
                }
                else if (c is Button button)
                {
                    parts.Add(button.interactable ? "button" : "button (disabled)");
                }
                else if (c is IPointerClickHandler)
                {
                    parts.Add("clickable");
                }
                else if (c is Text text && !string.IsNullOrEmpty(text.text))
                {
                    parts.Add("\"" + text.text + "\"");
                }
                else if (c is Image image && image.sprite != null)
                {
                    parts.Add("image " + image.sprite.name);
                }
                else if (c is RawImage raw && raw.texture != null)
                {
                    parts.Add("image " + raw.texture.name + " " + raw.texture.width + "x" + raw.texture.height);
                }
            }
            if (parts.Count > 0)
            {
                sb.Append(' ', depth * 2).Append(go.name).Append(": ").Append(string.Join(", ", parts)).Append('\n');
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Describe(child.gameObject, depth, sb);
            }
        }
        #endregion
    }
}
