// Stand-in for the Unity player loop: the registry of live objects, object lifecycle, the frame driver
// (fixed time step), coroutines, Invoke, Destroy at the end of the frame, Instantiate's deep copy, scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Player
    {
        static readonly List<GameObject> s_live = new List<GameObject>();
        static readonly List<MonoBehaviour> s_toStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> s_toDestroy = new List<(Object, float)>();
        static readonly List<Invocation> s_invokes = new List<Invocation>();
        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        static List<GameObject> s_building;
        static string s_pendingScene;
        static AsyncOperation s_pendingOp;
        internal static string ActiveSceneName = "";

        class Invocation { public MonoBehaviour owner; public string method; public float at, rate; }

        internal static List<GameObject> Live() => new List<GameObject>(s_live);

        internal static void Reset()
        {
            foreach (GameObject go in s_live) { go.m_destroyed = true; foreach (Component c in go.m_components) c.m_destroyed = true; go.transform.m_destroyed = true; }
            s_live.Clear(); s_toStart.Clear(); s_coroutines.Clear(); s_toDestroy.Clear(); s_invokes.Clear(); Scenes.Clear();
            s_building = null; s_pendingScene = null; s_pendingOp = null; ActiveSceneName = "";
            DG.Tweening.TweenRunner.Clear();
        }

        // ---- creation and lifecycle ----
        internal static void Created(GameObject p_go)
        {
            s_live.Add(p_go);
            s_building?.Add(p_go);
        }

        internal static void ComponentAdded(Component p_c)
        {
            if (s_building != null || p_c.gameObject.m_isAsset) return;
            if (p_c is MonoBehaviour mb && p_c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour p_mb)
        {
            if (p_mb.m_destroyed) return;
            if (!p_mb.m_awoken) { p_mb.m_awoken = true; Lifecycle(p_mb, "Awake"); }
            if (p_mb.enabled && !p_mb.m_onEnabled && !p_mb.m_destroyed && p_mb.gameObject.activeInHierarchy)
            {
                p_mb.m_onEnabled = true;
                Lifecycle(p_mb, "OnEnable");
                if (!p_mb.m_started && !s_toStart.Contains(p_mb)) s_toStart.Add(p_mb);
            }
        }

        static void Sleep(MonoBehaviour p_mb)
        {
            if (!p_mb.m_onEnabled) return;
            p_mb.m_onEnabled = false;
            Lifecycle(p_mb, "OnDisable");
            if (!p_mb.gameObject.activeInHierarchy) p_mb.StopAllCoroutines();
        }

        internal static void ActiveChanged(GameObject p_go, bool p_active)
        {
            if (s_building != null || p_go.m_isAsset) return;
            List<MonoBehaviour> l = new List<MonoBehaviour>();
            p_go.Collect(l, true, true);
            foreach (MonoBehaviour mb in l)
            {
                if (!mb.gameObject.activeInHierarchy == p_active) continue;
                if (p_active) Wake(mb); else Sleep(mb);
            }
        }

        internal static void EnabledChanged(Behaviour p_b)
        {
            if (!(p_b is MonoBehaviour mb) || s_building != null || p_b.gameObject.m_isAsset || !p_b.gameObject.activeInHierarchy || !mb.m_awoken) return;
            if (mb.enabled) Wake(mb); else Sleep(mb);
        }

        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Method(Type p_type, string p_name)
        {
            if (s_methods.TryGetValue((p_type, p_name), out MethodInfo found)) return found;
            for (Type t = p_type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(p_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            return s_methods[(p_type, p_name)] = found;
        }

        static void Lifecycle(MonoBehaviour p_mb, string p_name)
        {
            MethodInfo m = Method(p_mb.GetType(), p_name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(p_mb, null);
                if (r is IEnumerator e && p_name == "Start") StartCoroutine(p_mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        // ---- building scenes and prefabs ----
        internal static List<GameObject> Build(Action p_build)
        {
            List<GameObject> outer = s_building;
            s_building = new List<GameObject>();
            try { p_build(); return s_building; }
            finally { List<GameObject> built = s_building; s_building = outer; outer?.AddRange(built); }
        }

        internal static void MakeAsset(GameObject p_root)
        {
            List<Transform> l = new List<Transform>();
            p_root.Collect(l, true, true);
            foreach (Transform t in l) { t.gameObject.m_isAsset = true; s_live.Remove(t.gameObject); s_building?.Remove(t.gameObject); }
        }

        static void WakeAll(List<GameObject> p_objects)
        {
            foreach (GameObject go in p_objects)
            {
                if (go.m_destroyed || go.m_isAsset || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_components.ToArray()) if (c is MonoBehaviour mb) Wake(mb);
            }
        }

        /// <summary>
        /// Swaps the scene within this call and destroys the old root objects before checking the
        /// name, so an unregistered name leaves no scene loaded. Unity's SceneManager.LoadScene
        /// finishes the swap only in the next frame, and on an unknown name it logs an error and
        /// keeps the current scene.
        /// </summary>
        internal static void LoadScene(string p_name)
        {
            foreach (GameObject go in Live()) if (!go.m_destroyed && !go.transform.root.gameObject.m_dontDestroy && go.transform.parent == null) DestroyNow(go);
            ActiveSceneName = p_name;
            if (!Scenes.TryGetValue(p_name, out Action build)) { Debug.LogError("Scene '" + p_name + "' couldn't be loaded: it is not registered"); return; }
            WakeAll(Build(build));
        }

        internal static AsyncOperation LoadSceneAsync(string p_name)
        {
            s_pendingScene = p_name;
            return s_pendingOp = new AsyncOperation();
        }

        // ---- frame ----
        internal static void Step()
        {
            Time.Advance(EngineHost.FrameTime);
            Input.NextFrame();
            while (s_toStart.Count > 0)
            {
                MonoBehaviour mb = s_toStart[0];
                s_toStart.RemoveAt(0);
                if (mb.m_destroyed || mb.m_started || !mb.isActiveAndEnabled) continue;
                mb.m_started = true;
                Lifecycle(mb, "Start");
            }
            // No FixedUpdate is ever sent from this loop, unlike Unity, which calls it on every
            // active MonoBehaviour.
            ForEachActive("Update");
            RunInvokes();
            RunCoroutines();
            ForEachActive("LateUpdate");
            // OnGUI gets one call per frame here, whereas Unity sends it once for each GUI event,
            // often several times a frame.
            ForEachActive("OnGUI");
            DG.Tweening.TweenRunner.Update(Time.deltaTime);
            Animator.UpdateAll(Time.deltaTime);
            if (s_pendingScene != null)
            {
                string name = s_pendingScene; AsyncOperation op = s_pendingOp;
                s_pendingScene = null;
                LoadScene(name);
                op.Finish();
            }
            DestroyDue();
        }

        static void ForEachActive(string p_method)
        {
            foreach (GameObject go in Live())
            {
                if (go.m_destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_started && mb.isActiveAndEnabled && !mb.m_destroyed) Lifecycle(mb, p_method);
            }
        }

        internal static void Quit()
        {
            foreach (GameObject go in Live())
                foreach (Component c in go.m_components.ToArray())
                    if (c is MonoBehaviour mb) Lifecycle(mb, "OnApplicationQuit");
        }

        // ---- destroy ----
        internal static void DestroyLater(Object p_obj, float p_delay) => s_toDestroy.Add((p_obj, Time.time + p_delay));

        static void DestroyDue()
        {
            foreach (var d in s_toDestroy.ToArray())
                if (d.at <= Time.time + 1e-4f) { s_toDestroy.Remove(d); if (d.obj) DestroyNow(d.obj); }
        }

        /// <summary>
        /// A Transform falls through to the last branch and is only marked destroyed, whereas Unity
        /// refuses to destroy a Transform and logs an error.
        /// </summary>
        internal static void DestroyNow(Object p_obj)
        {
            if (p_obj is GameObject go)
            {
                List<Transform> l = new List<Transform>();
                go.Collect(l, true, true);
                foreach (Transform t in l) foreach (Component c in t.gameObject.m_components.ToArray()) if (c is MonoBehaviour mb) Sleep(mb);
                foreach (Transform t in l)
                {
                    foreach (Component c in t.gameObject.m_components.ToArray()) DestroyComponent(c);
                    t.gameObject.m_destroyed = true; t.m_destroyed = true;
                    s_live.Remove(t.gameObject);
                }
                go.transform.m_parent?.m_children.Remove(go.transform);
            }
            else if (p_obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb) Sleep(mb);
                DestroyComponent(c);
                c.gameObject.m_components.Remove(c);
            }
            else p_obj.m_destroyed = true;
        }

        static void DestroyComponent(Component p_c)
        {
            if (p_c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                CancelInvoke(mb);
                if (mb.m_awoken) Lifecycle(mb, "OnDestroy");
            }
            p_c.m_destroyed = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour p_owner, IEnumerator p_routine)
        {
            Coroutine co = new Coroutine { m_owner = p_owner };
            if (p_routine == null) { co.m_done = true; return co; }
            co.m_stack.Push(p_routine);
            p_owner.m_coroutines.Add(co);
            Advance(co);
            if (!co.m_done) s_coroutines.Add(co);
            return co;
        }

        static bool Waiting(Coroutine p_co)
        {
            switch (p_co.m_wait)
            {
                case WaitForSeconds _:
                // WaitForSecondsRealtime is timed against Time.time, just like WaitForSeconds,
                // whereas Unity measures it in unscaled real time.
                case WaitForSecondsRealtime _: return Time.time + 1e-4f < p_co.m_resumeAt;
                case CustomYieldInstruction c: return c.keepWaiting;
                case Coroutine c: return !c.m_done;
                case AsyncOperation a: return !a.isDone;
                default: return false;
            }
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done || co.m_owner.m_destroyed) { co.m_done = true; s_coroutines.Remove(co); continue; }
                if (Waiting(co)) continue;
                Advance(co);
                if (co.m_done) s_coroutines.Remove(co);
            }
        }

        static void Advance(Coroutine p_co)
        {
            while (!p_co.m_done)
            {
                IEnumerator top = p_co.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); more = false; p_co.m_stack.Clear(); }
                if (!more)
                {
                    if (p_co.m_stack.Count > 0) p_co.m_stack.Pop();
                    if (p_co.m_stack.Count == 0) { p_co.m_done = true; p_co.m_owner.m_coroutines.Remove(p_co); }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { p_co.m_stack.Push(nested); continue; }
                p_co.m_wait = y;
                if (y is WaitForSeconds w) p_co.m_resumeAt = Time.time + w.m_seconds;
                if (y is WaitForSecondsRealtime wr) p_co.m_resumeAt = Time.time + wr.m_seconds;
                return;
            }
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour p_owner, string p_method, float p_time, float p_rate) =>
            s_invokes.Add(new Invocation { owner = p_owner, method = p_method, at = Time.time + p_time, rate = p_rate });
        internal static void CancelInvoke(MonoBehaviour p_owner) => s_invokes.RemoveAll(i => i.owner == p_owner);

        static void RunInvokes()
        {
            foreach (Invocation i in s_invokes.ToArray())
            {
                if (i.owner.m_destroyed) { s_invokes.Remove(i); continue; }
                if (i.at > Time.time + 1e-4f || !s_invokes.Contains(i)) continue;
                if (i.rate > 0) i.at += i.rate; else s_invokes.Remove(i);
                if (i.owner.isActiveAndEnabled || i.rate < 0) i.owner.Call(i.method);
            }
        }

        // ---- Instantiate: a deep copy of the hierarchy, references inside it pointing at the copies ----
        internal static Object Clone(Object p_original, Transform p_parent, Vector3? p_pos, Quaternion? p_rot)
        {
            if (p_original is ScriptableObject so)
            {
                ScriptableObject copy = ScriptableObject.CreateInstance(so.GetType());
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject source = p_original as GameObject ?? ((Component)p_original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<GameObject> made = Build(() => CloneTree(source.transform, p_parent, map));
            GameObject root = (GameObject)map[source];
            root.name = source.name + "(Clone)";
            if (p_pos.HasValue) root.transform.position = p_pos.Value;
            if (p_rot.HasValue) root.transform.rotation = p_rot.Value;
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            if (s_building == null) WakeAll(made);
            return p_original is GameObject ? root : map[p_original];
        }

        static void CloneTree(Transform p_source, Transform p_parent, Dictionary<Object, Object> p_map)
        {
            GameObject src = p_source.gameObject;
            GameObject go = new GameObject(src.name, p_source is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.tag = src.tag; go.layer = src.layer; go.m_activeSelf = src.m_activeSelf;
            p_map[src] = go; p_map[p_source] = go.transform;
            Transform t = go.transform;
            if (p_parent != null) { t.m_parent = p_parent; p_parent.m_children.Add(t); }
            t.localPosition = p_source.localPosition; t.localRotation = p_source.localRotation; t.localScale = p_source.localScale;
            if (p_source is RectTransform rs && t is RectTransform rt) { rt.sizeDelta = rs.sizeDelta; rt.anchorMin = rs.anchorMin; rt.anchorMax = rs.anchorMax; rt.pivot = rs.pivot; rt.offsetMin = rs.offsetMin; rt.offsetMax = rs.offsetMax; }
            foreach (Component c in src.m_components)
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(go);
                go.m_components.Add(copy);
                p_map[c] = copy;
            }
            foreach (Transform child in p_source.m_children) CloneTree(child, t, p_map);
        }

        internal static bool IsSerialized(FieldInfo p_f) =>
            !p_f.IsStatic && !p_f.IsInitOnly && !p_f.IsNotSerialized && (p_f.IsPublic || p_f.IsDefined(typeof(SerializeField), false) || p_f.DeclaringType.Namespace != null && p_f.DeclaringType.Namespace.StartsWith("UnityEngine"));

        static void CopyFields(object p_from, object p_to, Dictionary<Object, Object> p_map)
        {
            for (Type t = p_from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t == typeof(MonoBehaviour) ? new FieldInfo[0] : t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) || (f.DeclaringType.Namespace ?? "").StartsWith("UnityEngine") || f.Name == "m_enabled")
                        f.SetValue(p_to, Copy(f.GetValue(p_from), p_map));
        }

        /// <summary>
        /// Public delegate fields and other Serializable types such as Dictionary are deep-copied
        /// into the clone here, and delegates are retargeted to the copies. Unity's serializer
        /// skips both, so in a Unity clone those fields keep the values from their initializers.
        /// </summary>
        static object Copy(object p_value, Dictionary<Object, Object> p_map)
        {
            switch (p_value)
            {
                case null: return null;
                case Object o: return p_map.TryGetValue(o, out Object m) ? m : o;
                case string _: return p_value;
                case Array a:
                    Array arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Copy(arr.GetValue(i), p_map), i);
                    return arr;
                case Delegate d: return Redirect(d, p_map);
                case IList list when p_value.GetType().IsGenericType:
                    IList nl = (IList)Activator.CreateInstance(p_value.GetType());
                    foreach (object e in list) nl.Add(Copy(e, p_map));
                    return nl;
            }
            Type type = p_value.GetType();
            if (type.IsPrimitive || type.IsEnum || !(type.IsSerializable || type.Namespace != null && type.Namespace.StartsWith("UnityEngine"))) return p_value;
            object clone = type.IsValueType ? p_value : Activator.CreateInstance(type, true);
            if (type.IsValueType && type.Namespace == "UnityEngine") return p_value;
            foreach (FieldInfo f in AllFields(type)) f.SetValue(clone, Copy(f.GetValue(p_value), p_map));
            return clone;
        }

        static IEnumerable<FieldInfo> AllFields(Type p_type)
        {
            for (Type t = p_type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) yield return f;
        }

        static Delegate Redirect(Delegate p_d, Dictionary<Object, Object> p_map)
        {
            Delegate result = null;
            foreach (Delegate d in p_d.GetInvocationList())
            {
                Delegate nd = d.Target is Object o && p_map.TryGetValue(o, out Object m) ? Delegate.CreateDelegate(d.GetType(), m, d.Method) : d;
                result = Delegate.Combine(result, nd);
            }
            return result;
        }
    }
}
