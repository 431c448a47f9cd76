// Stand-in for UnityEngine's renderer-side components: Camera (orthographic projection), renderers, sprites and
// textures, Animator (parameters plus a plain event table, no animation system), ParticleSystem, audio and
// GUILayout. Nothing is drawn: each keeps its state (colour, sprite, playing clip) for the game and tests to read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// A new Camera is orthographic here, whereas Unity's Camera defaults to perspective.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float aspect => (float)Screen.width / Screen.height;
        public int scaledPixelWidth => Screen.width;
        public int scaledPixelHeight => Screen.height;
        /// <summary>
        /// Takes the first object tagged MainCamera even if its Camera is disabled. Unity's
        /// Camera.main returns only an enabled camera with that tag.
        /// </summary>
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        /// <summary>
        /// Always uses the orthographic mapping and ignores the camera's rotation, unlike Unity,
        /// which also handles perspective and rotated cameras.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect, c.y + (p.y / Screen.height - 0.5f) * 2f * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * Screen.width, ((p.y - c.y) / (2f * orthographicSize) + 0.5f) * Screen.height, p.z - c.z);
        }
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), Vector3.forward);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteMaskInteraction maskInteraction;
    }

    public class SpriteMask : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] m_positions = new Vector3[0];
        public Color startColor = Color.white, endColor = Color.white;
        public AnimationCurve widthCurve = new AnimationCurve();
        public int positionCount { get => m_positions.Length; set => Array.Resize(ref m_positions, value); }
        /// <summary>
        /// Grows positionCount to fit the array, whereas Unity's SetPositions leaves positionCount
        /// as it is.
        /// </summary>
        public void SetPositions(Vector3[] p_positions) { positionCount = Mathf.Max(positionCount, p_positions.Length); Array.Copy(p_positions, m_positions, p_positions.Length); }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float p_time, float p_value) { time = p_time; value = p_value; inTangent = outTangent = 0; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public List<Keyframe> m_keys = new List<Keyframe>();
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] p_keys) { m_keys.AddRange(p_keys); }
        public Keyframe[] keys { get => m_keys.ToArray(); set { m_keys = new List<Keyframe>(value); } }
        public int AddKey(float p_time, float p_value) { return AddKey(new Keyframe(p_time, p_value)); }
        /// <summary>
        /// A key at an existing time is inserted after that key as a duplicate, whereas Unity's
        /// AddKey adds nothing and returns -1.
        /// </summary>
        public int AddKey(Keyframe p_key)
        {
            int i = m_keys.FindIndex(k => k.time > p_key.time);
            if (i < 0) i = m_keys.Count;
            m_keys.Insert(i, p_key);
            return i;
        }
        // Linear between keys: enough for the widths and curves the scripts sample.
        public float Evaluate(float p_time)
        {
            if (m_keys.Count == 0) return 0;
            if (p_time <= m_keys[0].time) return m_keys[0].value;
            for (int i = 1; i < m_keys.Count; i++)
                if (p_time <= m_keys[i].time)
                    return Mathf.Lerp(m_keys[i - 1].value, m_keys[i].value, Mathf.InverseLerp(m_keys[i - 1].time, m_keys[i].time, p_time));
            return m_keys[m_keys.Count - 1].value;
        }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { RGBA32, RGB24, ARGB32 }

    public class Texture2D : Texture
    {
        Color[] m_pixels;
        public Texture2D(int p_width, int p_height, TextureFormat p_format = TextureFormat.RGBA32, bool p_mipChain = false)
        {
            width = p_width; height = p_height; m_pixels = new Color[p_width * p_height];
        }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = c; }
        public Color[] GetPixels() => (Color[])m_pixels.Clone();
        /// <summary>Uploads the set pixels to the GPU copy that a sprite shows; nothing is rendered here.</summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D p_texture, Rect p_rect, Vector2 p_pivot, float p_pixelsPerUnit = 100f) =>
            new Sprite { texture = p_texture, rect = p_rect, pivot = p_pivot, pixelsPerUnit = p_pixelsPerUnit, name = p_texture != null ? p_texture.name : "Sprite" };
    }

    /// <summary>Parameters as Unity keeps them; clips are not played. The start gives a face's Animator its
    /// animation events as a table: after a trigger the named method is sent when its time is up.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        readonly List<(string on, float seconds, string method)> m_events = new List<(string, float, string)>();
        readonly List<(float at, string method)> m_due = new List<(float, string)>();
        public string lastTrigger { get; private set; }

        public void AddEvent(string p_triggerOrState, float p_seconds, string p_method) => m_events.Add((p_triggerOrState, p_seconds, p_method));

        void Fire(string p_name)
        {
            if (m_events.Exists(e => e.on == p_name)) m_due.Clear();
            foreach (var e in m_events) if (e.on == p_name) m_due.Add((Time.time + e.seconds, e.method));
        }

        internal static void UpdateAll(float p_dt)
        {
            foreach (GameObject go in Player.Live())
                foreach (Animator a in go.GetComponents<Animator>())
                    foreach (var d in a.m_due.ToArray())
                        if (d.at <= Time.time + 1e-4f) { a.m_due.Remove(d); if (a.isActiveAndEnabled) a.SendMessage(d.method); }
        }

        public void SetTrigger(string p_name) { m_params[p_name] = true; lastTrigger = p_name; Fire(p_name); }
        public void SetBool(string p_name, bool p_value) => m_params[p_name] = p_value;
        /// <summary>A float falling below 0 also fires "name<0" (a state entered on that condition, e.g. "EmoteTimer<0").</summary>
        public void SetFloat(string p_name, float p_value) { if (p_value < 0f && GetFloat(p_name) >= 0f) Fire(p_name + "<0"); m_params[p_name] = p_value; }
        public void SetInteger(string p_name, int p_value) => m_params[p_name] = p_value;
        public bool GetBool(string p_name) => m_params.TryGetValue(p_name, out object v) && v is bool b && b;
        public float GetFloat(string p_name) => m_params.TryGetValue(p_name, out object v) && v is float f ? f : 0f;
        public int GetInteger(string p_name) => m_params.TryGetValue(p_name, out object v) && v is int i ? i : 0;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = true; }
        public void Stop() { isPlaying = false; foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = false; }
        /// <summary>
        /// Does nothing here, unlike Unity's Clear, which removes the live particles.
        /// </summary>
        public void Clear() { }

    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>
        /// playOnAwake is only stored: nothing starts the clip on awake, unlike Unity.
        /// </summary>
        public bool loop, mute, playOnAwake;
        public bool isPlaying { get; private set; }
        public AudioClip lastOneShot { get; private set; }
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip p_clip, float p_volume = 1f) { lastOneShot = p_clip; }
    }

    public static class GUILayout
    {
        public static bool Button(string p_text, params object[] p_options)
        {
            if (EngineHost.PressedGUIButton != p_text) return false;
            EngineHost.PressedGUIButton = null;
            return true;
        }
        public static void BeginVertical(params object[] p_options) { }
        public static void EndVertical() { }
    }
}
