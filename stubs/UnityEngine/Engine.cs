// Stand-in for the Unity engine (not the real engine; no rendering/audio/physics): the frame loop, messages, coroutines, levels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal static class Engine
    {
        const double Eps = 1e-5;
        const BindingFlags All = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal sealed class Invocation
        {
            internal MonoBehaviour target;
            internal MethodInfo method;
            internal double due;
        }

        internal static long seq;
        internal static double time;
        internal static float dt;
        internal static int frame, suspended;
        internal static bool stepping;
        internal static GameObject newOwner;
        internal static string loadedLevel = "", pendingLevel;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        internal static readonly List<AssetBundle> bundles = new List<AssetBundle>();
        internal static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        internal static readonly List<WWW> downloads = new List<WWW>();
        internal static readonly Dictionary<string, KeyValuePair<Action, bool>> levels = new Dictionary<string, KeyValuePair<Action, bool>>();
        internal static readonly HashSet<KeyCode> keysPending = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>();
        internal static HashSet<(long, long)> contacts = new HashSet<(long, long)>();
        static readonly Dictionary<(Type, string, int), MethodInfo[]> methods = new Dictionary<(Type, string, int), MethodInfo[]>();

        // ---- objects ----

        internal static bool Live(GameObject go)
        {
            if (go is null || go.destroyed) return false;
            for (Transform t = go.tr; ; t = t.parentTr)
            {
                GameObject g = t.gameObject;
                if (!g.self || g.dying || g.destroyed) return false;
                if (t.parentTr is null) return !g.isPrefab;
            }
        }

        internal static Component Attach(GameObject go, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent: '" + type.Name + "' is not a component type.");
            Component c;
            newOwner = go;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); return null; }
            finally { newOwner = null; }
            c.owner = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c is Collider2D col) colliders.Add(col);
            return c;
        }

        internal static void MakeRect(GameObject go)
        {
            Transform old = go.tr;
            newOwner = go;
            var r = new RectTransform { owner = go };
            newOwner = null;
            r.CopyFrom(old);
            r.parentTr = old.parentTr;
            if (r.parentTr is not null) r.parentTr.children[r.parentTr.children.IndexOf(old)] = r;
            foreach (Transform ch in old.children) { ch.parentTr = r; r.children.Add(ch); }
            go.components[go.components.IndexOf(old)] = r;
            go.tr = r;
            old.destroyed = true;
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o) || o.dying) return;
            if (o is GameObject go) DestroyGameObject(go);
            else if (o is Transform t)
                Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
            else if (o is Component c) DestroyComponent(c);
            else o.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.destroyed || go.dying) return;
            go.dying = true;
            foreach (Transform ch in go.tr.children.ToArray()) DestroyGameObject(ch.gameObject);
            foreach (Component c in go.components.ToArray())
                if (!(c is Transform)) DestroyComponent(c);
            Transform p = go.tr.parentTr;
            if (p is not null) p.children.RemoveAll(x => ReferenceEquals(x, go.tr));
            go.tr.parentTr = null;
            go.tr.destroyed = go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed || c.dying) return;
            c.dying = true;
            if (c is MonoBehaviour mb)
            {
                if (mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
                if (mb.awoken) Send(mb, "OnDestroy");
                StopCoroutines(mb);
                invokes.RemoveAll(i => ReferenceEquals(i.target, mb));
            }
            c.destroyed = true;
            c.gameObject.components.RemoveAll(x => ReferenceEquals(x, c));
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root;
            suspended++;
            try
            {
                root = CopyTree(src, null, map, pairs);
                foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
                root.name = src.name + "(Clone)";
            }
            finally { suspended--; }
            RefreshTree(root);
            return map.TryGetValue(original, out Object result) ? result : null;
        }

        static GameObject CopyTree(GameObject src, GameObject parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name, src.tr is RectTransform ? new[] { typeof(RectTransform) } : null) { tag = src.tag };
            go.self = src.self;
            map[src] = go;
            map[src.tr] = go.tr;
            go.tr.CopyFrom(src.tr);
            if (parent is not null) { go.tr.parentTr = parent.tr; parent.tr.children.Add(go.tr); }
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component d = Attach(go, c.GetType());
                if (d is null) continue;
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (Transform ch in src.tr.children) CopyTree(ch.gameObject, go, map, pairs);
            return go;
        }

        // Copies what Unity serializes: public or [SerializeField] fields of serializable types; the
        // rest keeps the clone's own initial values. Lists and arrays are copied, and references into
        // the copied hierarchy point at the copies.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                CopySerialized(t, src, dst, map);
            dst.CopyFrom(src);
        }

        static void CopySerialized(Type t, object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in t.GetFields(All))
                if (!f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
                    f.SetValue(dst, Copy(f.GetValue(src), map));
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(Engine).Assembly) return t.IsValueType;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)
                && !(t.Namespace ?? "").StartsWith("System");
        }

        static object Copy(object v, Dictionary<Object, Object> map)
        {
            if (v is null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object c) ? c : v;
            Type type = v.GetType();
            if (v is Array arr)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Copy(arr.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object e in list) copy.Add(Copy(e, map));
                return copy;
            }
            if (type.IsPrimitive || type.IsEnum || v is string || type.IsValueType) return v;
            object clone = Activator.CreateInstance(type, true);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType) CopySerialized(t, v, clone, map);
            return clone;
        }

        // ---- messages ----

        // The script methods of that name and parameter count, any access level, the most derived first (cached per type).
        internal static MethodInfo[] FindMethods(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                list.AddRange(t.GetMethods(All).Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc));
            return methods[(type, name, argc)] = list.ToArray();
        }

        internal static MethodInfo FindMethod(Type type, string name, int argc) => FindMethods(type, name, argc).FirstOrDefault();

        static bool FitArgument(Type p, object value, bool convert, out object arg)
        {
            arg = value;
            if (value == null) { if (p.IsValueType) arg = Activator.CreateInstance(p); return true; }
            if (p.IsInstanceOfType(value)) return true;
            if (!convert) return false;
            try { arg = p.IsEnum && value is string s ? Enum.Parse(p, s) : Convert.ChangeType(value, p, CultureInfo.InvariantCulture); return true; }
            catch (Exception) { return false; }
        }

        internal static object Call(object target, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            catch (Exception e) { LogException(e); }
            return null;
        }

        internal static object Send(MonoBehaviour mb, string name) => Call(mb, FindMethod(mb.GetType(), name, 0), null);

        internal static void LogException(Exception e)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static void Refresh(MonoBehaviour mb)
        {
            if (suspended > 0 || mb.destroyed || mb.dying) return;
            GameObject go = mb.gameObject;
            if (!mb.awoken && Live(go))
            {
                mb.awoken = true;
                Send(mb, "Awake");
                if (mb.destroyed || mb.dying) return;
            }
            bool live = Live(go);
            bool on = live && mb.enabled && mb.awoken;
            if (on && !mb.onEnabled) { mb.onEnabled = true; Send(mb, "OnEnable"); }
            else if (!on && mb.onEnabled) { mb.onEnabled = false; Send(mb, "OnDisable"); }
            if (!Live(go)) StopCoroutines(mb);
        }

        internal static void RefreshTree(GameObject go)
        {
            if (suspended > 0 || go.destroyed) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb) Refresh(mb);
            foreach (Transform ch in go.tr.children.ToArray()) RefreshTree(ch.gameObject);
        }

        // SendMessage (convert = false) and Host.Call (convert = true: a string argument is converted to the parameter's type).
        internal static void SendMessage(GameObject go, string name, object value, bool hasValue, bool convert = false)
        {
            if (!convert && !Live(go)) return; // Unity sends no messages to inactive objects
            bool any = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                MethodInfo m0 = FindMethod(mb.GetType(), name, 0), m = null;
                object[] args = null;
                if (hasValue || m0 == null)
                    foreach (bool conv in convert ? new[] { false, true } : new[] { false })
                        foreach (MethodInfo m1 in FindMethods(mb.GetType(), name, 1))
                            if (m == null && FitArgument(m1.GetParameters()[0].ParameterType, value, conv, out object a)) { m = m1; args = new[] { a }; }
                if (m == null) { m = m0; args = null; }
                if (m == null) continue;
                any = true;
                if (Call(mb, m, args) is IEnumerator e) StartCoroutine(mb, e);
            }
            if (!any) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("Coroutine couldn't be started: the routine is null."); return null; }
            if (mb.destroyed || mb.dying || !Live(mb.gameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.lastFrame = frame;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (!more || co.done) { co.done = true; return; }
            co.wait = co.routine.Current;
            if (co.wait is WaitForSeconds w) co.until = time + w.seconds;
        }

        static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case WaitForSeconds _: return time + Eps >= co.until;
                case WWW w: return w.isDone;
                case AsyncOperation a: return a.isDone;
                case Coroutine c: return c.done;
                // Any other yielded value, WaitForEndOfFrame and WaitForFixedUpdate included,
                // resumes in the next frame's coroutine pass, whereas Unity resumes those at the
                // end of the current frame or after the next FixedUpdate.
                default: return true;
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines)
                if (ReferenceEquals(co.owner, mb)) co.done = true;
        }

        // ---- the frame ----

        internal static void Step(float seconds)
        {
            if (stepping) throw new InvalidOperationException("Host.Step was called from inside a frame.");
            stepping = true;
            try
            {
                PublishDownloads();
                keysNow.Clear();
                keysNow.UnionWith(keysPending);
                keysPending.Clear();
                dt = seconds;
                time += seconds;
                frame++;

                for (int i = 0; i < behaviours.Count; i++)
                {
                    MonoBehaviour b = behaviours[i];
                    if (b.started || !b.onEnabled || b.destroyed || b.dying) continue;
                    b.started = true;
                    if (Send(b, "Start") is IEnumerator e) StartCoroutine(b, e);
                }

                int n = behaviours.Count;
                for (int i = 0; i < n; i++)
                {
                    MonoBehaviour b = behaviours[i];
                    // Only Start and Update are sent each frame; FixedUpdate, LateUpdate and
                    // Unity's other per-frame messages never reach scripts in this stub.
                    if (b.started && b.onEnabled && !b.destroyed && !b.dying) Send(b, "Update");
                }

                for (bool resumed = true; resumed; )
                {
                    resumed = false;
                    for (int i = 0; i < coroutines.Count; i++)
                    {
                        Coroutine co = coroutines[i];
                        if (co.done || co.lastFrame == frame || !Ready(co)) continue;
                        Advance(co);
                        resumed = true;
                    }
                }

                foreach (Invocation inv in invokes.Where(i => time + Eps >= i.due).OrderBy(i => i.due).ToList())
                {
                    if (!invokes.Remove(inv) || Object.IsNull(inv.target)) continue;
                    Call(inv.target, inv.method, null);
                }

                // Triggers are checked after Update, coroutines and Invoke calls, whereas Unity
                // runs its physics step, and with it OnTriggerEnter2D, before Update.
                CheckTriggers();

                while (pendingDestroys.Count > 0)
                {
                    Object o = pendingDestroys[0];
                    pendingDestroys.RemoveAt(0);
                    DestroyNow(o);
                }
                Compact();

                if (pendingLevel != null)
                {
                    string level = pendingLevel;
                    pendingLevel = null;
                    LoadLevel(level);
                }
            }
            finally
            {
                keysNow.Clear();
                stepping = false;
            }
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done);
            invokes.RemoveAll(i => i.target.destroyed);
        }

        static void PublishDownloads()
        {
            // Lets a running download finish within the next frame or two of game time (at most 0.1 s of real time a frame),
            // then shows the scripts what each download has done, until the next frame.
            try { if (downloads.Count > 0) Task.WaitAll(downloads.Select(w => w.task).ToArray(), 100); }
            catch (AggregateException) { }
            foreach (WWW w in downloads) w.Publish();
            downloads.RemoveAll(w => w.isDone);
        }

        /// <summary>
        /// Only BoxCollider2D pairs on different objects are tested, without rotation or any
        /// Rigidbody2D, and only entries are reported; Unity also needs a Rigidbody2D on one side
        /// and sends OnTriggerStay2D and OnTriggerExit2D.
        /// </summary>
        static void CheckTriggers()
        {
            var boxes = colliders.OfType<BoxCollider2D>().Where(c => !c.destroyed && c.enabled && Live(c.gameObject)).ToList();
            var now = new HashSet<(long, long)>();
            var enters = new List<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    BoxCollider2D a = boxes[i], b = boxes[j];
                    if (ReferenceEquals(a.gameObject, b.gameObject) || !Overlap(a, b)) continue;
                    var key = (a.id, b.id);
                    now.Add(key);
                    if (!contacts.Contains(key)) enters.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
                }
            contacts = now;
            foreach (var p in enters)
            {
                SendTrigger(p.Key.gameObject, p.Value);
                SendTrigger(p.Value.gameObject, p.Key);
            }
        }

        static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            Box(a, out float ax, out float ay, out float aw, out float ah);
            Box(b, out float bx, out float by, out float bw, out float bh);
            return Math.Abs(ax - bx) < aw + bw && Math.Abs(ay - by) < ah + bh;
        }

        static void Box(BoxCollider2D c, out float x, out float y, out float ex, out float ey)
        {
            Vector3 p = c.transform.position, s = c.transform.lossyScale;
            x = p.x;
            y = p.y;
            ex = c.size.x * Math.Abs(s.x) / 2f;
            ey = c.size.y * Math.Abs(s.y) / 2f;
        }

        static void SendTrigger(GameObject go, Collider2D other)
        {
            if (Object.IsNull(go)) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken)
                    Call(mb, FindMethod(mb.GetType(), "OnTriggerEnter2D", 1), new object[] { other });
        }

        // ---- levels ----

        internal static bool CanLoad(string name) =>
            name != null && levels.TryGetValue(name, out var l) && (!l.Value || bundles.Exists(b => b.levels.Contains(name)));

        internal static bool CheckLevel(string name)
        {
            if (CanLoad(name)) return true;
            Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        internal static void LoadLevel(string name)
        {
            if (!CheckLevel(name)) return;
            foreach (GameObject go in objects.ToArray())
                if (go.tr.parentTr is null && !go.keep && !go.isPrefab) DestroyNow(go);
            Compact();
            loadedLevel = name;
            suspended++;
            try { levels[name].Key(); }
            catch (Exception e) { LogException(e); }
            finally { suspended--; }
            if (suspended == 0)
                foreach (GameObject go in objects.ToArray())
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb) Refresh(mb);
            foreach (AsyncOperation op in pendingOps) { op.isDone = true; op.progress = 1f; }
            pendingOps.Clear();
        }
    }

    public static class Time
    {
        public static float deltaTime => Engine.dt;
        public static float time => (float)Engine.time;
        /// <summary>
        /// Fixed at 1 with no setter, unlike Unity, where timeScale can be set to slow, speed up or
        /// pause scaled time.
        /// </summary>
        public static float timeScale { get; } = 1f;
    }

    public enum KeyCode
    {
        Escape = 27, Alpha1 = 49, Alpha2, Alpha3, Alpha4, A = 97
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public static class Input
    {
        /// <summary>
        /// This has a public setter, unlike Unity, where deviceOrientation is read-only.
        /// </summary>
        public static DeviceOrientation deviceOrientation { get; set; }
        public static bool GetKeyDown(KeyCode key) => Engine.keysNow.Contains(key);
    }

    public struct Resolution
    {
        public int height { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1024 by 768 unless changed internally, rather than read from
        /// a display as in Unity.
        /// </summary>
        public static int width { get; internal set; } = 1024;
        public static int height { get; internal set; } = 768;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static Resolution currentResolution => new Resolution { height = height };
    }

    public static class Application
    {
        public static string loadedLevelName => Engine.loadedLevel;
        /// <summary>
        /// A fixed value rather than the application's configured identifier as in Unity.
        /// </summary>
        public static string bundleIdentifier { get; } = "com.company.product";
        /// <summary>
        /// Stored but never read: frames advance only through Engine.Step.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        public static bool CanStreamedLevelBeLoaded(string levelName) => Engine.CanLoad(levelName);

        public static void LoadLevel(string name)
        {
            if (Engine.CheckLevel(name)) Engine.pendingLevel = name;
        }

        /// <summary>
        /// The operation completes all at once when the level loads at the end of the current step,
        /// progress jumping from 0 to 1, unlike Unity's loading spread over frames.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation();
            if (Engine.CheckLevel(name))
            {
                Engine.pendingLevel = name;
                Engine.pendingOps.Add(op);
            }
            else op.isDone = true;
            return op;
        }

        /// <summary>
        /// The URL is only logged and added to Host.OpenedUrls; unlike Unity, nothing is opened.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
            Host.OpenedUrls.Add(url);
        }

        /// <summary>
        /// Only a flag is set and the program keeps running, where Unity closes the player.
        /// </summary>
        public static void Quit() => Host.QuitRequested = true;
    }

    public static class Debug
    {
        static void Write(string kind, object message, bool error)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (Host.Logged)
            {
                Host.Logged.Add(kind + ": " + text);
                (error ? Console.Error : Console.Out).WriteLine(text);
            }
        }

        public static void Log(object message) => Write("Log", message, false);
        public static void LogWarning(object message) => Write("Warning", message, true);
        public static void LogError(object message) => Write("Error", message, true);
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
    }

    public static class QualitySettings
    {
        public static int masterTextureLimit { get; set; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>
        /// This never returns null, whereas Unity's Resources.Load returns null for a path with no
        /// asset.
        /// </summary>
        public static T Load<T>(string path) where T : Object => (T)Placeholder(path, typeof(T));

        /// <summary>
        /// Nothing is unloaded; the returned operation is already done.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };

        // The game's art is missing: every path loads as a blank asset of the asked type, named by the path.
        static Object Placeholder(string path, Type type)
        {
            string key = type.FullName + ":" + path;
            if (loaded.TryGetValue(key, out Object o) && !o.destroyed) return o;
            if (type == typeof(GameObject) || type == typeof(Object)) o = Host.NewPrefab(path);
            else if (typeof(Component).IsAssignableFrom(type)) o = Host.NewPrefab(path).AddComponent(type);
            else { o = (Object)Activator.CreateInstance(type, true); o.name = path; }
            return loaded[key] = o;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate { }

    public sealed class WaitForEndOfFrame { }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal double until;
        internal int lastFrame;
        internal bool done;

        internal Coroutine() { }
    }

    public class AsyncOperation
    {
        internal AsyncOperation() { }

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}
