// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// ScriptableObject and the attributes the scripts use. Lifecycle (Awake/OnEnable/Start/OnDisable/OnDestroy),
// Invoke and coroutines follow Unity's rules; the frame loop itself is in Player.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string p_name) { } }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenu : Attribute { public string fileName, menuName; public int order; }

    public enum Space { World, Self }

    public class Object
    {
        static int s_nextId = 1;
        readonly int m_id = s_nextId++;
        internal bool m_destroyed;
        public virtual string name { get; set; }

        public override string ToString() => name + " (" + GetType().Name + ")";
        public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && m_destroyed);
        public override int GetHashCode() => m_id;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object p_obj, float p_delay = 0f) { if (!IsNull(p_obj)) Player.DestroyLater(p_obj, p_delay); }
        /// <summary>
        /// Unity applies DontDestroyOnLoad only to a root GameObject or a component on one, and
        /// logs a warning otherwise. This stub instead marks the root of whatever hierarchy the
        /// object sits in.
        /// </summary>
        public static void DontDestroyOnLoad(Object p_obj)
        {
            GameObject go = p_obj as GameObject ?? (p_obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
        }

        public static T Instantiate<T>(T p_original, Transform p_parent) where T : Object => (T)Player.Clone(p_original, p_parent, null, null);
        public static T Instantiate<T>(T p_original, Vector3 p_pos, Quaternion p_rot) where T : Object => (T)Player.Clone(p_original, null, p_pos, p_rot);
        public static T Instantiate<T>(T p_original, Vector3 p_pos, Quaternion p_rot, Transform p_parent) where T : Object => (T)Player.Clone(p_original, p_parent, p_pos, p_rot);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type p_type)
        {
            foreach (Object o in FindObjectsOfType(p_type)) return o;
            return null;
        }
        public static Object[] FindObjectsOfType(Type p_type)
        {
            List<Object> l = new List<Object>();
            foreach (GameObject go in Player.Live())
            {
                if (!go.activeInHierarchy) continue;
                if (p_type.IsInstanceOfType(go)) l.Add(go);
                foreach (Component c in go.m_components)
                    if (p_type.IsInstanceOfType(c) && !c.m_destroyed) l.Add(c);
            }
            return l.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true, m_dontDestroy, m_isAsset;
        public Transform transform { get; internal set; }
        public string tag = "Untagged";
        public int layer;
        public GameObject gameObject => this;

        public GameObject(string p_name, params Type[] p_components)
        {
            name = p_name;
            bool rect = Array.IndexOf(p_components, typeof(RectTransform)) >= 0;
            transform = rect ? new RectTransform() : new Transform();
            transform.Attach(this);
            Player.Created(this);
            foreach (Type t in p_components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (was != activeInHierarchy) Player.ActiveChanged(this, activeInHierarchy);
        }

        /// <summary>
        /// This is a plain string comparison, so a tag that was never defined just gives false.
        /// Unity reports an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string p_tag) => tag == p_tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type p_type)
        {
            if (p_type == typeof(RectTransform) || p_type == typeof(Transform))
            {
                if (!(transform is RectTransform) && p_type == typeof(RectTransform)) transform.ReplaceWith(new RectTransform());
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(p_type, true);
            c.Attach(this);
            m_components.Add(c);
            Player.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type p_type)
        {
            if (p_type.IsInstanceOfType(transform)) return transform;
            foreach (Component c in m_components) if (p_type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() { List<T> l = new List<T>(); Collect(l, false, true); return l.ToArray(); }
        public T GetComponentInChildren<T>(bool p_includeInactive = false) { List<T> l = new List<T>(); Collect(l, true, p_includeInactive); return l.Count > 0 ? l[0] : default; }
        public T[] GetComponentsInChildren<T>(bool p_includeInactive = false) { List<T> l = new List<T>(); Collect(l, true, p_includeInactive); return l.ToArray(); }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy) { T c = t.gameObject.GetComponent<T>(); if (c != null && !c.Equals(null)) return c; }
            return default;
        }

        internal void Collect<T>(List<T> p_list, bool p_children, bool p_includeInactive, bool p_self = true)
        {
            if (!p_includeInactive && !activeInHierarchy && !p_self) return;
            if (transform is T tt) p_list.Add(tt);
            foreach (Component c in m_components) if (c is T t && !c.m_destroyed) p_list.Add(t);
            if (p_children) foreach (Transform ch in transform.m_children.ToArray()) ch.gameObject.Collect(p_list, true, p_includeInactive, false);
        }

        public static GameObject FindGameObjectWithTag(string p_tag)
        {
            foreach (GameObject go in Player.Live()) if (go.tag == p_tag && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>
        /// Components with no matching method are skipped silently. Unity's default SendMessage
        /// reports an error when no component receives the message.
        /// </summary>
        public void SendMessage(string p_method, object p_arg = null) { foreach (Component c in m_components.ToArray()) c.Call(p_method, p_arg); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; private set; }
        internal virtual void Attach(GameObject p_go) { gameObject = p_go; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject != null ? gameObject.name : base.name; set { if (gameObject != null) gameObject.name = value; else base.name = value; } }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool p_includeInactive = false) => gameObject.GetComponentInChildren<T>(p_includeInactive);
        public T[] GetComponentsInChildren<T>(bool p_includeInactive = false) => gameObject.GetComponentsInChildren<T>(p_includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public void SendMessage(string p_method, object p_arg = null) => gameObject.SendMessage(p_method, p_arg);

        internal object Call(string p_method, object p_arg = null)
        {
            for (Type t = GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != p_method) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0) return m.Invoke(this, null);
                    if (ps.Length == 1) return m.Invoke(this, new[] { p_arg });
                }
            }
            return null;
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set { if (m_enabled == value) return; m_enabled = value; Player.EnabledChanged(this); }
        }
        public bool isActiveAndEnabled => m_enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken, m_started, m_onEnabled;
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator p_routine) => Player.StartCoroutine(this, p_routine);
        public void StopCoroutine(Coroutine p_routine) { if (p_routine != null) p_routine.m_done = true; }
        public void StopAllCoroutines() { foreach (Coroutine c in m_coroutines) c.m_done = true; m_coroutines.Clear(); }

        public void Invoke(string p_method, float p_time) => Player.AddInvoke(this, p_method, p_time, -1);
        public void InvokeRepeating(string p_method, float p_time, float p_rate) => Player.AddInvoke(this, p_method, p_time, p_rate);
        public void CancelInvoke() => Player.CancelInvoke(this);

    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type p_type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(p_type, true);
            // The name is set to the type's name here. In Unity a new ScriptableObject starts with
            // an empty name.
            so.name = p_type.Name;
            return so;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float m_seconds; public WaitForSeconds(float p_seconds) { m_seconds = p_seconds; } }
    public sealed class WaitForSecondsRealtime : YieldInstruction { internal float m_seconds; public WaitForSecondsRealtime(float p_seconds) { m_seconds = p_seconds; } }
    public abstract class CustomYieldInstruction : YieldInstruction, IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> m_f; public WaitUntil(Func<bool> p_f) { m_f = p_f; } public override bool keepWaiting => !m_f(); }
    public sealed class WaitWhile : CustomYieldInstruction { readonly Func<bool> m_f; public WaitWhile(Func<bool> p_f) { m_f = p_f; } public override bool keepWaiting => m_f(); }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal float m_resumeAt;
        internal bool m_done;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        internal void Finish() { isDone = true; }
    }
}
