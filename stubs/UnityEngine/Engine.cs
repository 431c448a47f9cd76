// Stand-in for UnityEngine's static services: Time, Input (the touchscreen, mouse mirrored from the first touch),
// Screen, Application, SystemInfo, Debug (one line each on standard output), PlayerPrefs (a JSON file whose path
// is the MPP_PLAYERPREFS environment variable), JsonUtility, Resources and SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance(float p_dt) { deltaTime = p_dt; time += p_dt; frameCount++; }
        internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        class FingerState { public int id; public Vector2 pos, framePos; public bool down = true, began = true, canceled, m_ended; }
        static readonly List<FingerState> s_fingers = new List<FingerState>();
        static Touch[] s_touches = new Touch[0];
        public static bool multiTouchEnabled = true;

        internal static void Finger(int p_id, Vector2 p_pos, bool p_down, bool p_canceled = false)
        {
            FingerState f = s_fingers.Find(x => x.id == p_id);
            if (f == null) { if (!p_down) return; s_fingers.Add(f = new FingerState { id = p_id, framePos = p_pos }); }
            if (p_down) f.pos = p_pos; else { f.down = false; f.canceled = p_canceled; }
        }

        internal static void NextFrame()
        {
            s_fingers.RemoveAll(f => f.m_ended);
            List<Touch> l = new List<Touch>();
            foreach (FingerState f in s_fingers)
            {
                TouchPhase ph = f.began ? TouchPhase.Began : !f.down ? (f.canceled ? TouchPhase.Canceled : TouchPhase.Ended) : f.pos != f.framePos ? TouchPhase.Moved : TouchPhase.Stationary;
                // tapCount is always 1 here; Unity counts quick repeated taps.
                l.Add(new Touch { fingerId = f.id, position = f.pos, rawPosition = f.pos, deltaPosition = f.began ? Vector2.zero : f.pos - f.framePos, deltaTime = Time.deltaTime, tapCount = 1, phase = ph });
                if (!f.down && !f.began) f.m_ended = true;
                f.began = false; f.framePos = f.pos;
            }
            s_touches = l.ToArray();
        }
        internal static void Reset() { s_fingers.Clear(); s_touches = new Touch[0]; }

        public static Touch[] touches => (Touch[])s_touches.Clone();
        public static int touchCount => s_touches.Length;
        public static Vector3 mousePosition => s_touches.Length > 0 ? (Vector3)s_touches[0].position : s_lastMouse;
        static Vector3 s_lastMouse => s_fingers.Count > 0 ? (Vector3)s_fingers[0].pos : Vector3.zero;
        static bool First(TouchPhase p_phase) => s_touches.Length > 0 && s_touches[0].phase == p_phase;
        public static bool GetMouseButtonDown(int p_button) => p_button == 0 && First(TouchPhase.Began);
        public static bool GetMouseButtonUp(int p_button) => p_button == 0 && (First(TouchPhase.Ended) || First(TouchPhase.Canceled));
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080x1920 and 420 dpi; Unity reports the device's screen.
        /// </summary>
        public static int width = 1080, height = 1920;
        public static float dpi = 420f;
        /// <summary>
        /// This is the whole screen; Unity gives a smaller area on devices with notches or rounded
        /// corners.
        /// </summary>
        public static Rect safeArea => new Rect(0, 0, width, height);
    }

    public static class Application
    {
        /// <summary>
        /// Always false here; Unity gives true inside the editor.
        /// </summary>
        public static bool isEditor => false;
        public static int targetFrameRate = -1;
        /// <summary>
        /// This only prints; Unity opens the link in the browser.
        /// </summary>
        public static void OpenURL(string p_url) => Console.WriteLine("OpenURL: " + p_url);
    }

    public static class QualitySettings
    {
        public static int masterTextureLimit;
    }

    public static class SystemInfo
    {
        public static int systemMemorySize = 4096;
    }

    public static class Debug
    {
        public static void Log(object p_message) => Console.WriteLine(p_message);
        public static void LogWarning(object p_message) => Console.WriteLine("Warning: " + p_message);
        public static void LogError(object p_message) => Console.WriteLine("Error: " + p_message);
        public static void LogException(Exception p_ex) => Console.WriteLine("Exception: " + p_ex);
        /// <summary>
        /// Draws nothing; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float d = 0, bool t = true) { }
        public static void DrawRay(Vector3 a, Vector3 b, Color c = default, float d = 0, bool t = true) { }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> s_values;
        internal static string FilePath => Environment.GetEnvironmentVariable("MPP_PLAYERPREFS")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".minipoppop", "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (s_values == null)
                    s_values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
                return s_values;
            }
        }

        internal static void Reload() { s_values = null; }
        /// <summary>
        /// The file is written on every set; Unity keeps changes in memory until Save or quit.
        /// </summary>
        static void Put(string p_key, object p_value) { Values[p_key] = JsonSerializer.SerializeToElement(p_value); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }

        public static void SetInt(string p_key, int p_value) => Put(p_key, p_value);
        public static void SetString(string p_key, string p_value) => Put(p_key, p_value);
        public static int GetInt(string p_key, int p_default = 0) => Values.TryGetValue(p_key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (e.TryGetInt32(out int i) ? i : (int)e.GetDouble()) : p_default;
        public static string GetString(string p_key, string p_default = "") => Values.TryGetValue(p_key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : p_default;
        public static void DeleteAll() { Values.Clear(); Save(); }
    }

    /// <summary>Unity's JsonUtility: public and [SerializeField] fields, nested [Serializable] types, arrays and lists.
    /// A field holding an asset (UnityEngine.Object) is its resource path.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object p_obj) => ToJson(p_obj, false);
        public static string ToJson(object p_obj, bool p_pretty) => Write(p_obj).ToJsonString(new JsonSerializerOptions { WriteIndented = p_pretty });
        public static T FromJson<T>(string p_json) => (T)FromJson(p_json, typeof(T));
        public static object FromJson(string p_json, Type p_type)
        {
            object o = New(p_type);
            Fill(o, JsonNode.Parse(p_json));
            return o;
        }
        public static void FromJsonOverwrite(string p_json, object p_obj) => Fill(p_obj, JsonNode.Parse(p_json));

        // Like Unity, a type without a parameterless constructor is made without running one.
        static object New(Type p_type) => p_type.IsValueType || p_type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(p_type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(p_type);

        internal static IEnumerable<FieldInfo> Fields(Type p_type)
        {
            List<Type> chain = new List<Type>();
            for (Type t = p_type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsStatic && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) yield return f;
        }

        static void Fill(object p_obj, JsonNode p_node)
        {
            if (!(p_node is JsonObject jo)) return;
            foreach (FieldInfo f in Fields(p_obj.GetType()))
                if (jo.TryGetPropertyValue(f.Name, out JsonNode v)) f.SetValue(p_obj, Read(v, f.FieldType));
        }

        static object Read(JsonNode p_node, Type p_type)
        {
            if (p_node == null) return p_type.IsValueType ? Activator.CreateInstance(p_type) : null;
            if (p_type == typeof(string)) return p_node.GetValue<JsonElement>().ToString();
            if (p_type.IsEnum)
            {
                JsonElement e = p_node.GetValue<JsonElement>();
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(p_type, e.GetString()) : Enum.ToObject(p_type, e.GetInt64());
            }
            if (p_type == typeof(bool)) { JsonElement e = p_node.GetValue<JsonElement>(); return e.ValueKind == JsonValueKind.Number ? e.GetInt32() != 0 : e.GetBoolean(); }
            if (p_type.IsPrimitive) return Convert.ChangeType(p_node.GetValue<JsonElement>().GetDouble(), p_type);
            if (typeof(Object).IsAssignableFrom(p_type)) return Resources.Load(p_node.GetValue<JsonElement>().GetString(), p_type);
            if (p_type.IsArray)
            {
                JsonArray ja = p_node.AsArray();
                Array a = Array.CreateInstance(p_type.GetElementType(), ja.Count);
                for (int i = 0; i < ja.Count; i++) a.SetValue(Read(ja[i], p_type.GetElementType()), i);
                return a;
            }
            if (p_type.IsGenericType && p_type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)Activator.CreateInstance(p_type);
                foreach (JsonNode n in p_node.AsArray()) l.Add(Read(n, p_type.GetGenericArguments()[0]));
                return l;
            }
            object o = New(p_type);
            Fill(o, p_node);
            return o;
        }

        static JsonNode Write(object p_value)
        {
            switch (p_value)
            {
                // A null string, list or class field becomes null here; Unity writes an empty
                // value instead.
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt64(e));
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                // Unity writes an asset field as its instance ID, not as a name.
                case Object o: return JsonValue.Create(o.name);
                case IList l:
                    JsonArray ja = new JsonArray();
                    foreach (object x in l) ja.Add(Write(x));
                    return ja;
            }
            if (p_value.GetType().IsPrimitive) return JsonValue.Create(Convert.ToInt64(p_value));
            JsonObject jo = new JsonObject();
            foreach (FieldInfo f in Fields(p_value.GetType())) jo[f.Name] = Write(f.GetValue(p_value));
            return jo;
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        internal static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string p_path) where T : Object => Load(p_path, typeof(T)) as T;
        public static Object Load(string p_path) => Load(p_path, typeof(Object));
        public static Object Load(string p_path, Type p_type)
        {
            if (p_path == null) return null;
            if (s_prefabs.TryGetValue(p_path, out GameObject prefab))
                return p_type.IsInstanceOfType(prefab) ? prefab : prefab.GetComponent(p_type);
            if (s_loaded.TryGetValue(p_path, out Object cached) && p_type.IsInstanceOfType(cached)) return cached;
            string file = Path.Combine(Root, p_path + ".json");
            Object asset;
            if (File.Exists(file))
            {
                string json = File.ReadAllText(file);
                Type t = typeof(ScriptableObject).IsAssignableFrom(p_type) && p_type != typeof(ScriptableObject) ? p_type : ScriptType(json, p_path);
                if (t == null) { Debug.LogError("Resources: no type for " + p_path); return null; }
                ScriptableObject so = ScriptableObject.CreateInstance(t);
                so.name = p_path;
                s_loaded[p_path] = so;
                JsonUtility.FromJsonOverwrite(json, so);
                MethodInfo awake = Player.Method(t, "Awake");
                awake?.Invoke(so, null);
                return so;
            }
            if (p_type == typeof(GameObject) || typeof(Component).IsAssignableFrom(p_type) || typeof(ScriptableObject).IsAssignableFrom(p_type) || p_type == typeof(Object)) return null;
            // Art and sound (Sprite, Texture2D, AudioClip, ...) are blank placeholders named by their path.
            asset = (Object)Activator.CreateInstance(p_type, true);
            asset.name = p_path;
            s_loaded[p_path] = asset;
            return asset;
        }

        // The ScriptableObject type of an asset file: its "m_Script" entry, else the type named as its folder.
        static Type ScriptType(string p_json, string p_path)
        {
            string name = JsonNode.Parse(p_json)?["m_Script"]?.GetValue<string>() ?? p_path.Split('/')[0];
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name);
                if (t != null && typeof(ScriptableObject).IsAssignableFrom(t)) return t;
            }
            return null;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> l = new List<T>();
            foreach (GameObject go in Player.Live().Concat(s_prefabs.Values))
            {
                if (go is T g) l.Add(g);
                foreach (T c in go.GetComponentsInChildren<T>(true)) if (!l.Contains(c)) l.Add(c);
            }
            foreach (Object o in s_loaded.Values) if (o is T t) l.Add(t);
            return l.ToArray();
        }

        /// <summary>
        /// This completes at once and frees nothing; Unity unloads over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Finish(); return op; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Player.ActiveSceneName };
        public static AsyncOperation LoadSceneAsync(string p_name) => Player.LoadSceneAsync(p_name);
    }
}
