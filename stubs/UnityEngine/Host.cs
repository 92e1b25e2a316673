// Stand-in for the Unity engine (not the real engine; no rendering/audio/physics): the player's side (Host) and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    // What the Unity player does around the scripts: steps frames, loads levels, takes input, shows texts.
    public static class Host
    {
        public static float StepSeconds = 1f / 30f;
        public static readonly List<string> Logged = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested;

        public static void Step() => Engine.Step(StepSeconds);

        public static void Run(float seconds)
        {
            for (double passed = 0; passed + 1e-5 < seconds; passed += StepSeconds) Step();
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            for (double passed = 0; ; passed += StepSeconds)
            {
                if (condition()) return true;
                if (passed + 1e-5 >= maxSeconds) return false;
                Step();
            }
        }

        public static void RegisterLevel(string name, Action build, bool inBundle = false) =>
            Engine.levels[name] = new KeyValuePair<Action, bool>(build, inBundle);

        public static void LoadLevelNow(string name) => Engine.LoadLevel(name);

        public static GameObject NewPrefab(string name) => new GameObject(name) { isPrefab = true };

        public static void PressKey(KeyCode key) => Engine.keysPending.Add(key);

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static List<KeyValuePair<string, string>> Texts()
        {
            var list = new List<KeyValuePair<string, string>>();
            foreach (GameObject go in Engine.objects)
            {
                if (!Engine.Live(go)) continue;
                foreach (Component c in go.components)
                {
                    if (c is TextMesh tm) list.Add(new KeyValuePair<string, string>(go.name, tm.text ?? ""));
                    else if (c is UI.Text t && t.enabled) list.Add(new KeyValuePair<string, string>(go.name, t.text ?? ""));
                }
            }
            return list;
        }

        public static GameObject Find(string name) => SceneObjects().Find(go => go.name == name);

        public static List<GameObject> SceneObjects() =>
            Engine.objects.FindAll(go => !go.destroyed && !go.transform.root.gameObject.isPrefab);

        public static void Call(GameObject go, string method, object arg) => Engine.SendMessage(go, method, arg, arg != null, true);

        public static void Reset()
        {
            foreach (GameObject go in Engine.objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components) c.destroyed = true;
            }
            Engine.objects.Clear();
            Engine.behaviours.Clear();
            Engine.colliders.Clear();
            Engine.coroutines.Clear();
            Engine.invokes.Clear();
            Engine.pendingDestroys.Clear();
            Engine.bundles.Clear();
            Engine.pendingOps.Clear();
            Engine.downloads.Clear();
            Engine.levels.Clear();
            Engine.keysPending.Clear();
            Engine.contacts.Clear();
            Resources.loaded.Clear();
            Engine.pendingLevel = null;
            Engine.loadedLevel = "";
            Engine.time = 0;
            Engine.dt = 0f;
            Engine.frame = 0;
            Engine.suspended = 0;
            StepSeconds = 1f / 30f;
            SetScreen(1024, 768);
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Input.deviceOrientation = DeviceOrientation.Unknown;
            Application.targetFrameRate = -1;
            Physics2D.gravity = new Vector2(0f, -9.81f);
            QualitySettings.masterTextureLimit = 0;
            Caching.CleanCache();
            PlayerPrefs.Forget();
            Random.seed = 0;
            Logged.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
        }

        // The app quits: every scene object is destroyed (OnDisable, OnDestroy), then PlayerPrefs are saved.
        public static void Shutdown()
        {
            foreach (GameObject go in Engine.objects.ToArray())
                if (go.tr.parentTr is null && !go.isPrefab) Engine.DestroyNow(go);
            PlayerPrefs.Save();
        }
    }

    // Kept in the JSON file named by UNITY_PREFS (default PlayerPrefs.json), read at first use.
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            WriteIndented = true
        };

        /// <summary>
        /// Values go to a JSON file resolved against the working directory, unlike Unity, which
        /// keeps PlayerPrefs in platform storage such as the Windows registry or a macOS plist.
        /// </summary>
        static string FilePath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PREFS");
                return string.IsNullOrEmpty(p) ? "PlayerPrefs.json" : p;
            }
        }

        static Store Data
        {
            get
            {
                if (store != null) return store;
                store = new Store();
                try
                {
                    if (File.Exists(FilePath)) store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), options) ?? new Store();
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: can't read " + FilePath + ": " + e.Message); }
                return store;
            }
        }

        internal static void Forget() => store = null;

        static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.strings.Remove(key);
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Data.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; }
        public static string GetString(string key, string defaultValue) => Data.strings.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value ?? ""; }

        public static void Save()
        {
            if (store == null) return;
            try { File.WriteAllText(FilePath, JsonSerializer.Serialize(store, options)); }
            catch (Exception e) { Debug.LogError("PlayerPrefs: can't write " + FilePath + ": " + e.Message); }
        }
    }
}
